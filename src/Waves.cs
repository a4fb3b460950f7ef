/*
 * Caches the starting local position and the mesh, and at Start raises the object 0.3 above that
 * starting position.
 */
using UnityEngine;

public class Waves : MonoBehaviour
{
    public float scale = 10f;
    public float speed = 1f;
    public float resolution = 1;
    Mesh mesh;
    Vector3[] vertices;
    Vector3[] newvertices;
    float randomizer = 1f;
    Vector3 defPos;

    private void Awake()
    {
        // Awake runs before Start, so defPos holds the position from before the 0.3 lift.
        defPos = transform.localPosition;
    }
    void Start()
    {
        mesh = gameObject.GetComponent<MeshFilter>().mesh;
        gameObject.transform.localPosition = new Vector3(defPos.x, defPos.y + 0.3f, defPos.z);
    }

    void Update()
    {

    }
}
