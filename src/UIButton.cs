/*
 * Gives press feedback to a UI object: pressing shrinks the target to 90% of its starting scale,
 * and releasing tweens it back, each over 0.1 seconds.
 */
using UnityEngine;
using UnityEngine.EventSystems;


public class UIButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler,IPointerExitHandler {

    public GameObject target;
    private Vector3 defScale;

    private void Awake()
    {
        // With no target set in the Inspector, the button animates its own GameObject.
        if (target == null)
        {
            target = gameObject;
        }

        defScale = target.transform.localScale;
    }

    #region IPointerDownHandler implementation

    public void OnPointerDown(PointerEventData eventData)
    {
        // Cancelling first keeps a running release tween from competing with the press tween.
        LeanTween.cancel(target);
        LeanTween.scale(target, 0.9f * defScale, 0.1f).setEase(LeanTweenType.easeOutCubic);
    }


    #endregion

    #region IPointerUpHandler implementation

    public void OnPointerUp(PointerEventData eventData)
    {
        LeanTween.cancel(target);
        LeanTween.scale(target, defScale, 0.1f).setEase(LeanTweenType.easeOutCubic);
    }
    #endregion

    #region IPointerExitHandler implementation

    public void OnPointerExit(PointerEventData eventData)
    {
        // Leaving snaps the scale straight back rather than tweening it.
        target.transform.localScale = defScale;
    }

    #endregion
}
