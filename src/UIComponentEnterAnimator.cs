/*
 * Plays a one-shot entry animation on a UI element each time it becomes active. It hides the
 * CanvasGroup, waits an optional delay, then tweens scale or anchored position together with alpha
 * according to animType. Start records the resting position and runs the first entry, and OnEnable
 * replays it on later activations, so every entry works from the same stored defPos. Only the
 * scale or position tween carries completion: it raises the static enterAnimComplete event and can
 * then return the object to the pool. All tweens run on unscaled time and are owned by this
 * gameObject, so OnDisable cancels them together.
 */
using UnityEngine;

public class UIComponentEnterAnimator : MonoBehaviour
{

    /// <summary>
    /// Optional; when left empty Start looks for one on this object, and with none at all only the
    /// scale or position tween plays.
    /// </summary>
    public CanvasGroup CG;
    public AnimType animType;
    /// <summary>
    /// The enum's integer value is divided by a speed factor to get seconds, so Slow lasts four
    /// times as long as Fast.
    /// </summary>
    public AnimSpeed animSpeed;
    public float animDelay;

    /// <summary>
    /// When set, the element goes back to the pool right after raising enterAnimComplete.
    /// </summary>
    public bool isAutoReturnToPoolAfterAnim;

    private RectTransform rt;

    /// <summary>
    /// Divisor for the scale animations: Normal gives 2 / 4 = 0.5 s, Slow 1 s, Fast 0.25 s.
    /// </summary>
    private const float speedFactorForScale = 4f;

    /// <summary>
    /// Divisor for the fade-and-move animations: Normal gives 2 / 2 = 1 s, Slow 2 s, Fast 0.5 s.
    /// </summary>
    private const float speedFactorForFade = 2f;

    public enum AnimSpeed
    {
        Normal = 2,
        Slow = 4,
        Fast = 1
    }

    public enum AnimType
    {
        BigToNormal, SmallToNormal, FadeOutMovingUp, FadeInFromUp, FadeInFromDown, FadeInFromLeft, FadeInFromRight
    }

    /// <summary>
    /// Resting anchored position, read once in Start; every move tween starts or ends here, so a
    /// later change to the element's layout position is not picked up by entries.
    /// </summary>
    private Vector3 defPos;

    public LeanTweenType easeType = LeanTweenType.easeOutSine;

    /// <summary>
    /// Start scale for BigToNormal: the element shrinks from three times its size down to 1.
    /// </summary>
    private float bigScale = 3f;

    /// <summary>
    /// Start scale for SmallToNormal: the element grows from half size up to 1.
    /// </summary>
    private float smallScale = .5f;

    /// <summary>
    /// Offset in canvas units for the fade-and-move types; x is used by the left and right entries,
    /// y by up and down. It is serialized but hidden, so a value saved in scene or prefab data
    /// replaces this default.
    /// </summary>
    [SerializeField, HideInInspector]
    private Vector3 fadeMoveValues = new Vector3(100f, 100f, 0f);

    /// <summary>
    /// Static, so one handler hears every animator; listeners must compare the GameObject argument
    /// to pick out the element they care about.
    /// </summary>
    public static event System.Action<GameObject> enterAnimComplete;

    /// <summary>
    /// Blocks OnEnable on the first activation, which Unity runs before Start, so the first entry
    /// is not played twice and never runs before rt and defPos are set.
    /// </summary>
    private bool isFirst = true;

    void OnEnable()
    {
        if (!isFirst)
        {
            AnimEnter();
        }
    }

    /// <summary>
    /// Tweens still running are dropped, so they do not fight the next entry or complete twice.
    /// </summary>
    void OnDisable()
    {
        LeanTween.cancel(gameObject);
    }

    /// <summary>
    /// Must set rt and defPos before the first AnimEnter, since every case in ExecuteAnim reads
    /// them.
    /// </summary>
    void Start()
    {
        rt = (RectTransform)transform;
        defPos = rt.anchoredPosition;

        if (CG == null)
        {
            CG = GetComponent<CanvasGroup>();
        }

        AnimEnter();

        isFirst = false;
    }

    void AnimEnter()
    {
        if (CG != null)
        {
            // Hides the element at once so it does not show at full opacity during the delay.
            CG.alpha = 0f;
        }

        // A dummy 0-to-1 value tween serves as a timer; because it is owned by gameObject,
        // OnDisable cancels it like the real tweens, so a disabled element does not start its
        // animation late.
        if (animDelay != 0f)
        {
            LeanTween.value(gameObject, 0f, 1f, animDelay).setOnComplete(() =>
            {
                ExecuteAnim();
            }).setIgnoreTimeScale(true);
        }
        else
        {
            ExecuteAnim();
        }
    }

    /// <summary>
    /// Each case sets up one scale or position tween that owns the completion callback, plus a
    /// parallel alpha tween of the same duration and ease.
    /// </summary>
    void ExecuteAnim()
    {
        switch (animType)
        {
            case AnimType.BigToNormal:

                // Scale goes from 3 to 1 on all axes; at Normal speed that takes 0.5 s.
                LeanTween.value(gameObject, (float val) =>
                {
                    rt.localScale = new Vector3(val, val, val);

                }, bigScale, 1f, (int)animSpeed / speedFactorForScale).setIgnoreTimeScale(true).setEase(easeType).setOnComplete(() =>
                {
                    // Listeners run before any pool return takes the element.
                    if (enterAnimComplete != null)
                        enterAnimComplete(gameObject);

                    if (isAutoReturnToPoolAfterAnim)
                    {
                        VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(gameObject);
                    }
                });

                if (CG != null)
                {
                    // Alpha goes from 0 to 1 over the same duration, so the fade ends together
                    // with the scale.
                    CG.alpha = 0f;
                    LeanTween.value(gameObject, (float val) =>
                    {
                        CG.alpha = val;

                    }, 0f, 1f, (int)animSpeed / speedFactorForScale).setIgnoreTimeScale(true).setEase(easeType);
                }

                break;

            case AnimType.SmallToNormal:

                // Same flow as BigToNormal, but growing from 0.5 to 1.
                LeanTween.value(gameObject, (float val) =>
                {
                    rt.localScale = new Vector3(val, val, val);

                }, smallScale, 1f, (int)animSpeed / speedFactorForScale).setIgnoreTimeScale(true).setEase(easeType).setOnComplete(() =>
                {
                    if (enterAnimComplete != null)
                        enterAnimComplete(gameObject);

                    if (isAutoReturnToPoolAfterAnim)
                    {
                        VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(gameObject);
                    }
                });

                if (CG != null)
                {
                    CG.alpha = 0f;
                    LeanTween.value(gameObject, (float val) =>
                    {
                        CG.alpha = val;

                    }, CG.alpha, 1f, (int)animSpeed / speedFactorForScale).setIgnoreTimeScale(true).setEase(easeType);
                }

                break;

            // The one exit-style type: it rises by fadeMoveValues.y from the resting position
            // while fading out, e.g. defPos.y 0 moves to 100 over 1 s at Normal speed.
            case AnimType.FadeOutMovingUp:

                LeanTween.value(gameObject, (float val) =>
                {
                    // The Vector3 is converted to the Vector2 anchoredPosition, so its z part is
                    // dropped.
                    rt.anchoredPosition = new Vector3(defPos.x, val, defPos.z);

                }, (defPos.y), defPos.y + fadeMoveValues.y, (int)animSpeed / speedFactorForFade).setIgnoreTimeScale(true).setEase(easeType).setOnComplete(() =>
                {
                    if (enterAnimComplete != null)
                        enterAnimComplete(gameObject);

                    if (isAutoReturnToPoolAfterAnim)
                    {
                        VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(gameObject);
                    }
                });

                if (CG != null)
                {
                    // Starts opaque, overriding the zero set in AnimEnter, so the fade runs from 1
                    // to 0.
                    CG.alpha = 1f;
                    LeanTween.value(gameObject, (float val) =>
                    {
                        CG.alpha = val;

                    }, CG.alpha, 0f, (int)animSpeed / speedFactorForFade).setIgnoreTimeScale(true).setEase(easeType);
                }

                break;

            case AnimType.FadeInFromUp:

                // Places the element fadeMoveValues.y above its rest point before the tween
                // starts, then slides it down; e.g. defPos.y 0 starts at 100 and ends at 0.
                Vector3 startPosFIU = new Vector3(defPos.x, defPos.y + fadeMoveValues.y, defPos.z);
                rt.anchoredPosition = startPosFIU;
                LeanTween.value(gameObject, (float val) =>
                {
                    rt.anchoredPosition = new Vector3(defPos.x, val, defPos.z);

                }, startPosFIU.y, (defPos.y), (int)animSpeed / speedFactorForFade).setIgnoreTimeScale(true).setEase(easeType).setOnComplete(() =>
                {
                    if (enterAnimComplete != null)
                        enterAnimComplete(gameObject);

                    if (isAutoReturnToPoolAfterAnim)
                    {
                        VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(gameObject);
                    }
                });

                if (CG != null)
                {
                    CG.alpha = 0f;
                    LeanTween.value(gameObject, (float val) =>
                    {
                        CG.alpha = val;

                    }, CG.alpha, 1f, (int)animSpeed / speedFactorForFade).setIgnoreTimeScale(true).setEase(easeType);
                }

                break;

            case AnimType.FadeInFromDown:

                // Mirror of FadeInFromUp: it starts fadeMoveValues.y below, e.g. at -100, and
                // rises to defPos.y.
                Vector3 startPosFID = new Vector3(defPos.x, defPos.y - fadeMoveValues.y, defPos.z);
                rt.anchoredPosition = startPosFID;
                LeanTween.value(gameObject, (float val) =>
                {
                    rt.anchoredPosition = new Vector3(defPos.x, val, defPos.z);

                }, startPosFID.y, (defPos.y), (int)animSpeed / speedFactorForFade).setIgnoreTimeScale(true).setEase(easeType).setOnComplete(() =>
                {
                    if (enterAnimComplete != null)
                        enterAnimComplete(gameObject);

                    if (isAutoReturnToPoolAfterAnim)
                    {
                        VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(gameObject);
                    }
                });

                if (CG != null)
                {
                    CG.alpha = 0f;
                    LeanTween.value(gameObject, (float val) =>
                    {
                        CG.alpha = val;

                    }, CG.alpha, 1f, (int)animSpeed / speedFactorForFade).setIgnoreTimeScale(true).setEase(easeType);
                }

                break;

            case AnimType.FadeInFromLeft:

                // Starts fadeMoveValues.x to the left of rest, e.g. x -100 for rest x 0, and
                // slides right to it.
                Vector3 startPosFIL = new Vector3(defPos.x - fadeMoveValues.x, defPos.y, defPos.z);
                rt.anchoredPosition = startPosFIL;
                LeanTween.value(gameObject, (float val) =>
                {
                    rt.anchoredPosition = new Vector3(val, defPos.y, defPos.z);

                }, startPosFIL.x, (defPos.x), (int)animSpeed / speedFactorForFade).setIgnoreTimeScale(true).setEase(easeType).setOnComplete(() =>
                {
                    if (enterAnimComplete != null)
                        enterAnimComplete(gameObject);

                    if (isAutoReturnToPoolAfterAnim)
                    {
                        VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(gameObject);
                    }
                });

                if (CG != null)
                {
                    CG.alpha = 0f;
                    LeanTween.value(gameObject, (float val) =>
                    {
                        CG.alpha = val;

                    }, CG.alpha, 1f, (int)animSpeed / speedFactorForFade).setIgnoreTimeScale(true).setEase(easeType);
                }

                break;

            case AnimType.FadeInFromRight:

                // Starts fadeMoveValues.x to the right, e.g. x 100, and slides left to the rest
                // point.
                Vector3 startPosFIR = new Vector3(defPos.x + fadeMoveValues.x, defPos.y, defPos.z);
                rt.anchoredPosition = startPosFIR;
                LeanTween.value(gameObject, (float val) =>
                {
                    rt.anchoredPosition = new Vector3(val, defPos.y, defPos.z);

                }, startPosFIR.x, (defPos.x), (int)animSpeed / speedFactorForFade).setIgnoreTimeScale(true).setEase(easeType).setOnComplete(() =>
                {
                    if (enterAnimComplete != null)
                        enterAnimComplete(gameObject);

                    if (isAutoReturnToPoolAfterAnim)
                    {
                        VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(gameObject);
                    }
                });

                if (CG != null)
                {
                    CG.alpha = 0f;
                    LeanTween.value(gameObject, (float val) =>
                    {
                        CG.alpha = val;

                    }, CG.alpha, 1f, (int)animSpeed / speedFactorForFade).setIgnoreTimeScale(true).setEase(easeType);
                }

                break;
        }
    }

}
