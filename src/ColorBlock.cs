/*
 * Colours a platform block and keeps its width and depth easing toward a target size. The target
 * comes from the environment generator's scale multiplier. A perfect score briefly swells the
 * block, and a landing counts as valid only if the block's colour matches the current colour. At
 * game end the block greys out. Awake must run before Init, since Init reads defScale and mat.
 * Event handlers live only between OnEnable and OnDisable.
 */
using UnityEngine;

public class ColorBlock : MonoBehaviour, IResetToDefaults, IPlatformComponent
{
    public ColorChanger ColChanger;//colour changer component
    private BlockColor activeColor;//block colour
    private Material mat;//block material
    private GameObject _platform;//the referencing platform
    private Vector3 defScale;//default scale of the color block

    private float scaleMult;//multiplier for final scale
    private Vector3 targetScale;//target scale of the color block

    private bool canScale;//can the block scale?
    private bool isPrimaryBlock;//is it the primary block

    private const float maxScaleDelta = 0.25f;//max increase from default scale allowed
    /// <summary>
    /// Awake forces this value onto x and z while y keeps its prefab value, so defScale is (1.6,
    /// prefab y, 1.6).
    /// </summary>
    private const float _startScale = 1.6f;
    public bool canChangeScale = true;//whether or not the block can change its scale
    private float scaleLerpFactor = 0.5f;//scale lerp 
    private float perfectScaleIncreaseFactor = 1.35f;//factor to increase scale if its a perfect hop
    private Color32 grayCol = new Color32(120,120,120,255);//default grey color

    public bool IsPrimaryBlock { get => isPrimaryBlock; set => isPrimaryBlock = value; }
    public GameObject Platform { get => _platform; set => _platform = value; }

    public GameObject GetPlatform()
    {
        return this.Platform;
    }

    void Awake()
    {
        transform.localScale = new Vector3(_startScale, transform.localScale.y, _startScale);
        defScale = transform.localScale;
        //get reference of the mat
        mat = GetComponent<MeshRenderer>().material;
    }

    private void OnEnable()
    {
        PlayerController.onCollideWith += PlayerController_onCollideWith;
        ScoringSystem.onPerfectScore += ScoringSystem_onPerfectScore;
        GameManager.onGameEnd += GameManager_onGameEnd;
    }

    private void OnDisable()
    {
        PlayerController.onCollideWith -= PlayerController_onCollideWith;
        ScoringSystem.onPerfectScore -= ScoringSystem_onPerfectScore;
        GameManager.onGameEnd -= GameManager_onGameEnd;

    }

    private void GameManager_onGameEnd()
    {
        // Primary blocks and blocks carrying a colour changer keep their colour when the game
        // ends.
        if (!isPrimaryBlock && ColChanger == null)
            GreyOut();
    }

    private void ScoringSystem_onPerfectScore(int combo)
    {
        if (!canChangeScale) return;
        // Update's lerp is paused so it does not fight the swell tween.
        canScale = false;
        // Only width and depth grow and each is capped: a targetScale x of 1.6 times 1.35 gives
        // 2.16, which is clipped to 1.6 + 0.25 = 1.85.
        Vector3 perfectScale = targetScale * perfectScaleIncreaseFactor;
        perfectScale.y = defScale.y;

        if (perfectScale.x > defScale.x + maxScaleDelta)
            perfectScale.x = defScale.x + maxScaleDelta;

        if (perfectScale.z > defScale.z + maxScaleDelta)
            perfectScale.z = defScale.z + maxScaleDelta;

        // Cancelling earlier tweens on this object lets a new perfect score restart the swell from
        // the current size.
        LeanTween.cancel(gameObject);
        LeanTween.scale(gameObject, perfectScale, 0.3f)
            .setEase(LeanTweenType.easeOutCubic)
            .setOnComplete(() => canScale = canChangeScale);


    }

    private void PlayerController_onCollideWith(GameObject obj)
    {
        // Every block hears every collision, so only the block that was hit reacts.
        if (obj == gameObject)
        {
            if (isValidHop())
                VELTEREL_WB_Singleton<ScoringSystem>.Instance.IncreaseScore(1);
            else
            {
                VELTEREL_WB_Singleton<GameManager>.Instance.invalidHop = true;
                VELTEREL_WB_Singleton<GameManager>.Instance.CheckForEndOrContinue();

            }
        }
    }

    // assign the block colour and set its material color
    public void Init(BlockColor bcol,bool isprimary = false, bool isColChanger = false)
    {
        isPrimaryBlock = isprimary;
        // A big jump block counts as primary whatever isprimary says, so it keeps its colour at
        // game end.
        if (VELTEREL_WB_Singleton<EnvironmentGenerator>.Instance.isBigJumpBlock())
            IsPrimaryBlock = true;
        canScale = canChangeScale;
        scaleMult = VELTEREL_WB_Singleton<EnvironmentGenerator>.Instance.blkScaleMult;
        // Only x and z take the multiplier: with a multiplier of 0.8, 1.6 becomes 1.28.
        targetScale = new Vector3(defScale.x * scaleMult, defScale.y, defScale.z * scaleMult);

        activeColor = bcol;
        mat.color =  VELTEREL_WB_Singleton<EnvironmentGenerator>.Instance.GetColorForBlockColor(bcol);
        if(ColChanger!=null)
        ColChanger.AssignCol(bcol);
    }

    private void Update()
    {
        if (canScale)
        {
            // Each frame closes a deltaTime × 0.5 share of the remaining gap, so the scale
            // approaches the target gradually without overshooting.
            transform.localScale = Vector3.Lerp(transform.localScale, targetScale, Time.deltaTime * scaleLerpFactor);
        }

    }

    public bool isValidHop()
    {
        if (VELTEREL_WB_Singleton<EnvironmentGenerator>.Instance.CurrentBlockColor == activeColor)
            return true;
        else
            return false;
    }

    public void GreyOut()
    {
        LeanTween.value(gameObject, mat.color, Color.grey, 0.5f)
            .setEase(LeanTweenType.easeOutCubic)
            .setOnUpdate((Color val) => 
            {
                // Tweens from whatever colour the material has now to grey over half a second.
                mat.color = val;
            });
    }

    public void ResetToDefaults()
    {
        isPrimaryBlock = false;
    }


}
