/*
 * Makes a letter pickup bob in place until the local player touches it during a game. On that
 * touch it raises a static event carrying the first character of its object name, plays a sound,
 * and tweens the material's _Alpha from 0 to 1 while lifting it, then hands the object back to the
 * pool. Initialize must run first so Update has a base height, and ResetToDefaults cancels the
 * tween and sets _Alpha back to 0.
 */
using System;
using UnityEngine;

public class AlphabetPickup : MonoBehaviour, IResetToDefaults
{
    /// <summary>
    /// Listeners receive the first character of the pickup's GameObject name, so the letter comes
    /// from how the object is named.
    /// </summary>
    public static event Action<char> onAlphabetPickup;

    private Material mat;

    private bool _isCollected;

    private ParticleSystem fx;

    private float defY;

    private const float maxAngleRotate = 30f;

    private void Awake()
    {
        // Reading .material gives this renderer its own material instance, so setting _Alpha here
        // does not change other pickups.
        mat = GetComponent<MeshRenderer>().material;
        fx = GetComponentInChildren<ParticleSystem>();
    }

    public void Initialize()
    {
        // The bob in Update oscillates around this height, so it has to be captured after the
        // pickup is placed.
        defY = base.transform.localPosition.y;
        _isCollected = false;
    }

    private void Update()
    {
        if (!_isCollected)
        {
            // Time times 3 gives a period of about 2.09 s (2π / 3), and the 0.016 factor keeps the
            // bob within ±0.016 of defY.
            base.transform.localPosition = new Vector3(base.transform.localPosition.x, defY + Mathf.Sin(Time.time * 3f) * 0.016f, base.transform.localPosition.z);
        }
    }
    
    private void OnTriggerEnter(Collider col)
    {
        // Only the local player's rigidbody counts, and only while a game is in progress and the
        // letter is still uncollected.
        if (col.attachedRigidbody != null && col.attachedRigidbody.gameObject == VELTEREL_WB_Singleton<GameManager>.Instance.LocalPlayer && !_isCollected && VELTEREL_WB_Singleton<GameManager>.Instance.isGameInProgress)
        {
            // Set first so further trigger contacts during the tween do nothing, and so Update
            // stops bobbing and does not fight the lift tween.
            _isCollected = true;

            if (onAlphabetPickup != null)
            {
                onAlphabetPickup(base.gameObject.name[0]);
            }

            VELTEREL_WB_Singleton<AudioManager>.Instance.PlayAudioClip("LetterPickup", 0.25f);
            LeanTween.value(base.gameObject, 0f, 1f, 1.5f).setOnUpdate(delegate (float val)
            {
                if(mat != null)
                {
                    mat.SetFloat("_Alpha", val);
                }
                // Y is set absolutely, from 0 up to 1.5 as val rises over 1.5 s with cubic
                // ease-out; it is not added to defY.
                base.transform.localPosition = new Vector3(base.transform.localPosition.x, val * 1.5f, base.transform.localPosition.z);
            }).setOnComplete(delegate
            {
                VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(base.gameObject);
            })
                .setEase(LeanTweenType.easeOutCubic);
            fx.Stop();
        }
    }

    public void ResetToDefaults()
    {
        LeanTween.cancel(base.gameObject);
        if(mat != null)
        {
            mat.SetFloat("_Alpha", 0f);
        }        
    }
}
