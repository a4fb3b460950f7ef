/*
 * Animates and collects one pooled pickup. Initialize stores its type, amount and resting local
 * position. Update bobs the pickup around that position and, during boost, pulls it sideways
 * toward the player. The first trigger contact with the local player during play raises onPickup
 * and plays sound and haptics, then the pickup floats up and returns to the pool. ResetToDefaults
 * cancels that tween and clears the collected flag for reuse.
 */
using MoreMountains.NiceVibrations;
using System;
using UnityEngine;

/// <summary>
/// Items which can be picked up from Env blocks.
/// </summary>
public class Pickup : MonoBehaviour, IResetToDefaults
{
    public GameObject pickupObj;

    Material pickupMat;
    PickupType _pickuptype;
    int _amt;
    bool _isCollected;
    Vector3 _initPos;
    const float maxAngleRotate = 30;
    bool _showText;
    public static event System.Action<PickupType, int, GameObject> onPickup;

    private void Awake()
    {
        if(pickupObj == null)
        {
            pickupObj = gameObject;        
        }
    }

    /// <summary>
    /// Must run before the first Update, because it also caches the GameManager that Update reads.
    /// </summary>
    public void Initialize(PickupType ptype, int amt = 1, bool showText = false)
    {
        print("Init Pickup: " + ptype);
        _pickuptype = ptype;
        _amt = amt;
        _isCollected = false;
        // Taken after the pickup is positioned, so bobbing and the collect animation are measured
        // from the placed spot.
        _initPos = transform.localPosition;
        _showText = showText;
        gm = GameManager.Instance;
    }

    GameManager gm;
    private void Update()
    {
        if (!_isCollected )
        {
            if (gm.IsBoostActive)
            {
                Vector3 pPos = GameManager.Instance.LocalPlayer.transform.position;
                if (transform.position.z - pPos.z < 12f)
                {
                    transform.localPosition = new Vector3(Mathf.Lerp(transform.localPosition.x, gm.LocalPlayer.transform.position.x, Time.deltaTime * 6f* gm.GetBoostExtraMult()), _initPos.y + Mathf.Sin(Time.time * 3f) * 0.016f * 3f, transform.localPosition.z);
                }
                
            }else
            {
                // The bob amplitude is 0.016 times 3, about 0.05 units, at 3 radians per second.
                transform.localPosition = new Vector3(transform.localPosition.x, _initPos.y + Mathf.Sin(Time.time * 3f) * 0.016f * 3f, transform.localPosition.z);
            }
        }
    }

    private void OnTriggerEnter(Collider col)
    {
        // Matches the player's attached Rigidbody, so the player's child colliders also count.
        if(col.attachedRigidbody != null && col.attachedRigidbody.gameObject == GameManager.Instance.LocalPlayer && !_isCollected && GameManager.Instance.isGameInProgress)
        {
            _isCollected = true;

            if (_showText)
            {
                Show3DText("+" + _amt, 7f, 1.25f);
            }

            // Raised before the sound and tween, so PickupGenerator drops this object from its
            // list before anything returns it to the pool.
            if (onPickup != null)
            {
                onPickup(_pickuptype, _amt, gameObject);
            }
            switch (_pickuptype)
            {
                case PickupType.Alphabet:
                    AudioManager.Instance.PlayAudioClip("LetterPickup");
                    break;

                case PickupType.Gem:
                    AudioManager.Instance.PlayAudioClip("GemPickup");
                    break;
            }

            if (GameManager.Instance.canVibrate && MMVibrationManager.HapticsSupported())
            {
                MMVibrationManager.Haptic(HapticTypes.Selection);
            }
            // Over 0.5 s the pickup rises up to 3 units above its rest height, then goes back to
            // the pool.
            LeanTween.value(gameObject, 0f, 1f, 0.5f).setOnUpdate((float val) =>
            {
                if(pickupMat != null)
                {
                    pickupMat.SetFloat("_Alpha", val);
                }
                transform.localPosition = new Vector3(transform.localPosition.x, _initPos.y + val * 3f, transform.localPosition.z);
            }).setOnComplete(()=>
            {
                ObjectPool.Instance.ReturnItemToPool(gameObject);
            }).setEase(LeanTweenType.easeOutCubic);

        }
    }

    void Show3DText(string msg, float fontSize = 5f, float yDelta = 0.5f)
    {
        GameObject textObj = ObjectPool.Instance.GetItemFromPool(Tags.GameTags.Misc, "3DText");
        Vector3 pos = GameManager.Instance.LocalPlayer.transform.position;
        // The text appears 2 units ahead of and 0.75 units above the player, not at the pickup.
        pos.z += 2f;
        pos.y += 0.75f;
        textObj.transform.position = pos;
        textObj.GetComponent<Text3D>().Init(msg, fontSize, yDelta);
    }

    public void ResetToDefaults()
    {
        // Stops a pending collect tween so its completion cannot return this object again after
        // reuse.
        LeanTween.cancel(gameObject);
        if (pickupMat != null)
        {
            pickupMat.SetFloat("_Alpha", 0f);
        }

        _isCollected = false;
    }
}
