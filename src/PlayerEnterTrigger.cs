/*
 * Reacts to the local player entering its collider. A SwipeTutorial trigger raises
 * onPlayerEnterTrigger on every entry, since it never sets entered. An EnterTrigger tweens itself
 * to finalPos over duration once, until it is reset. Enabling the object resets it to the local
 * position captured in Awake. Disabling it cancels tweens, so a reused instance starts clean.
 */
using UnityEngine;

public class PlayerEnterTrigger : MonoBehaviour {

    public static event System.Action<PlayerEnterTriggerType> onPlayerEnterTrigger;

    public PlayerEnterTriggerType type;
    public Vector3 finalPos;
    private bool entered = false;
    private Vector3 defPos;

    public float duration = 1f;

    void Awake()
    {
        defPos = transform.localPosition;
    }

    private void OnEnable()
    {
        ResetToDefaults();
    }

    void OnDisable()
    {
        LeanTween.cancel(this.gameObject);
    }

    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject == VELTEREL_WB_Singleton<GameManager>.Instance.LocalPlayer && entered == false)
        {
            if (type == PlayerEnterTriggerType.SwipeTutorial)
            {
                if (onPlayerEnterTrigger != null)
                {
                    onPlayerEnterTrigger(type);
                }
            }
            else if (type == PlayerEnterTriggerType.EnterTrigger)
            {
                print("Player enter trigger: currPos: " + transform.localPosition);
                entered = true;
                // Any running tween is cancelled first, so the move to finalPos is not fought by
                // an older tween.
                LeanTween.cancel(this.gameObject);
                LeanTween.moveLocal(this.gameObject, finalPos, duration);
            }
        }
    }

    public void ResetToDefaults()
    {
        print("Reset player enter trigger");
        entered = false;
        transform.localPosition = defPos;
    }

}
