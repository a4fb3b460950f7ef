using UnityEngine;

/// <summary>
/// Class to reset the hinge joint limits and rotation
/// </summary>

public class HingeJointBehaviour : MonoBehaviour, IResetToDefaults
{
    private HingeJoint hj;//ref
    private Quaternion rot;

    private void Awake()
    {
        hj = GetComponent<HingeJoint>();
        rot = transform.localRotation;
    }

    private void OnEnable()
    {
        // Limits are off while active and turned back on when reset; rotation is restored both
        // times.
        hj.useLimits = false;
        transform.localRotation = rot;
    }

    public void ResetToDefaults()
    {
        hj.useLimits = true;
        transform.localRotation = rot;
    }
}
