/*
 * Plays a one-shot burst on an Image when GameManager reports an upgrade of this component's type.
 * The image appears at its original scale and color. Over half a second it doubles in size and
 * fades to clear, then it hides again.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIUpgradeFX : MonoBehaviour 
{
    public UpgradeType type;
    private Vector3 defScale;
    private Image fxImg;
    private Color defCol;
    void Awake () 
    {
       this.fxImg = GetComponent<Image>();
       this.defScale = transform.localScale;
       // GameManager's Instance is read in Awake, so its color for this type is fixed from then
       // on.
       this.defCol = VELTEREL_WB_Singleton<GameManager>.Instance.GetColorForUpgrade(type);
       this.fxImg.color = this.defCol;
       this.fxImg.enabled = false;
    }

    private void OnEnable()
    {
        GameManager.onUpgradeType += GameManager_onUpgradeType;
    }

    private void OnDisable()
    {
        GameManager.onUpgradeType -= GameManager_onUpgradeType;
    }

    private void GameManager_onUpgradeType(UpgradeType ut)
    {
        if (ut == this.type)
        {
            this.ShowFX();
        }
    }

    private void ShowFX()
    {
        this.fxImg.enabled = true;
        this.transform.localScale = this.defScale;
        // Resetting scale and color first undoes any earlier burst that was cut off partway.
        this.fxImg.color = this.defCol;
        
        // Cancelling this object's tweens stops a repeat trigger from stacking a second scale and
        // fade on top of the first.
        LeanTween.cancel(gameObject);
        
        LeanTween.scale(gameObject,   this.defScale * 2, 0.5f).setEase(LeanTweenType.easeOutCubic);
        
        LeanTween.value(gameObject,1,0, .5f).setEase(LeanTweenType.easeOutCubic).setOnUpdate(
        (val)=>
        {
            Color col = this.fxImg.color;
            col.a = val;
            this.fxImg.color = col;
        }).
        setOnComplete(
            ()=>
            {
               // Hiding the image at the end leaves only alpha at 0. The next ShowFX restores the
               // full color.
               this.fxImg.enabled = false;
            });
    }
}
