/*
 * Grants a gem reward. Initialize points the canvas at the main camera, restarts BurstFX and gives
 * amt gems through GameManager. It then calls onComplete straight away, without waiting for the
 * effect to finish.
 */
using UnityEngine;

public class UIVirtualCurrencyReward : MonoBehaviour
{
    public Canvas canvas;
    public ParticleSystem BurstFX;
    
    private System.Action onCompleteCallback;

    public void Initialize(int amt, System.Action onComplete = null)
    {
        this.canvas.worldCamera = Camera.main;

        // Stopping the effect first makes Play restart the burst from the beginning when the
        // object is reused.
        BurstFX.Stop(true);
        
        this.onCompleteCallback = onComplete;

        BurstFX.Play(true);
        VELTEREL_WB_Singleton<GameManager>.Instance.GiveVirtualCurrency(CurrencyType.Gems, amt);
        if (onComplete != null)
        {
            onComplete();
        }
    }

    private void ReturnObj()
    {
        VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(this.gameObject, null);
    }
}
