/*
 * Stores a shard's starting local pose so ResetToDefaults can put it back, stopped and without
 * gravity, and turns gravity on again each time it is enabled.
 */
using UnityEngine;

public class BrokenPiece : MonoBehaviour, IResetToDefaults
{
    private Vector3 _defPos;

    private Quaternion _defRot;

    public Rigidbody rb;

    public MeshRenderer mr;

    private void Awake()
    {
        // Captured once in Awake, so every reset restores the pose the shard had when the object
        // was first created.
        _defPos = base.transform.localPosition;
        _defRot = base.transform.localRotation;
    }

    public void SetMat(Material sharedMat)
    {
        mr.sharedMaterial = sharedMat;
    }

    private void OnEnable()
    {
        rb.useGravity = true;
    }

    public void ResetToDefaults()
    {
        base.transform.localPosition = _defPos;
        base.transform.localRotation = _defRot;
        rb.useGravity = false;
        rb.velocity = Vector3.zero;
        rb.angularVelocity = Vector3.zero;
    }
}
