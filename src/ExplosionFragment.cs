/*
 * Gives each fragment a random uniform scale of 0.8 to 1.2 once. Every enable pushes it away from
 * its parent's position, and a reset returns it to its starting local position.
 */
using UnityEngine;

/// <summary>
/// Class to store explosion fragment behaviour and reference
/// </summary>

public class ExplosionFragment : MonoBehaviour, IResetToDefaults
{
    private Rigidbody rb;
    private Vector3 defPos;

    private void Awake()
    {
        rb = GetComponent<Rigidbody>();

        float scaleF = Random.Range(0.8f, 1.2f);
        transform.localScale = new Vector3(scaleF, scaleF, scaleF);
        defPos = transform.localPosition;
    }

    private void OnEnable()
    {
        if (rb != null)
        {
            rb.AddExplosionForce(100f, transform.parent.position, 1);
        }
    }

    public void ResetToDefaults()
    {
        transform.localPosition = defPos;
    }
}
