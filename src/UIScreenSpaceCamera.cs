/*
 * Assigns a camera to this object's Canvas on enable and again at Start. With more than two
 * cameras it picks the camera tagged "SecondaryCam"; otherwise it uses Camera.main. Awake fixes
 * the plane distance at 2.
 */
using System.Linq;
using UnityEngine;

public class UIScreenSpaceCamera : MonoBehaviour
{
    Canvas canvas;

	void Awake()
    {
        canvas = GetComponent<Canvas>();
        canvas.planeDistance = 2;
    }
	
    void OnEnable()
    {
        AssignCam();
    }

	void Start ()
    {
        AssignCam();
    }

    void AssignCam()
    {
        if (Camera.allCamerasCount > 2)
        {
            Camera cam = Camera.allCameras.FirstOrDefault(p => p.CompareTag("SecondaryCam"));

            // If no camera carries the tag, the canvas keeps the camera it already had.
            if (cam != null)
            {
                canvas.worldCamera = cam;
            }
        }
        else
        {
            canvas.worldCamera = Camera.main;
        }
    }
}
