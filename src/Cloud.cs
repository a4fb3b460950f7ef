/*
 * Slides a pooled cloud along local X and returns it to the pool when the move ends. Clouds with
 * isStaticInstantiation set start this move on enable using their stored values.
 */
using UnityEngine;

public class Cloud : MonoBehaviour, IResetToDefaults
{
    public bool isStaticInstantiation;
    public float lifetimeStatic;
    public float moveXStatic;

    private void OnEnable()
    {
        // Clears any earlier move, so a reused cloud does not run two tweens at once.
        LeanTween.cancel(base.gameObject);
        if (isStaticInstantiation)
        {
            Init(lifetimeStatic, moveXStatic);
        }
    }

    public void Init(float lifetime, float moveX)
    {
        LeanTween.moveLocalX(gameObject, transform.localPosition.x + moveX, lifetime).setOnComplete(delegate
        {
            VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(base.gameObject);
        });
    }

    public void ResetToDefaults()
    {
        // With the flag cleared, a reused cloud does not start on enable; it waits for Init.
        isStaticInstantiation = false;
    }
}
