/*
 * Keeps an object at the Z offset from a camera that it had in Awake, and can also make its X
 * follow a share of the camera's X.
 */
using UnityEngine;

public class CameraZFollower : MonoBehaviour
{
    public Camera followCam;

    public float xVariation;

    private float defDistance;

    private void Awake()
    {
        if (followCam == null)
        {
            followCam = Camera.main;
        }
        defDistance = base.transform.position.z - followCam.transform.position.z;
    }

    private void Update()
    {
        Vector3 camPos = followCam.transform.position;
        Vector3 followPos = base.transform.position;
        followPos.z = camPos.z + defDistance;
        if (xVariation > 0f)
        {
            // xVariation is a percentage taken off the camera's X. With 20 and camera X of 5,
            // followPos.x = 5 × 80 / 100 = 4.
            followPos.x = camPos.x * (100f - xVariation) / 100f;
        }
        base.transform.position = followPos;
    }
}
