/*
 * Drives one pooled obstacle. Init picks which of three mesh renderers is shown and tints the
 * collision particles to match. A trigger reacts once to the local player by swapping in the
 * broken pieces and reporting the hit to GameManager, and entering a SnowArea trigger re-runs Init
 * with the snow look. While boost is on, the obstacle slides sideways toward the player, and a
 * boost that starts turns an unbreakable obstacle breakable. The entered, isSnowBlock and
 * isBoostActive flags carry over between these calls until ResetToDefaults clears them for reuse.
 */
using MoreMountains.NiceVibrations;
using UnityEngine;

public enum ObstacleType
{
    Breakable,
    Unbreakable
}


/// <summary>
/// Obstacle Behavioural Script in game.
/// </summary>
public class Obstacle : MonoBehaviour , IResetToDefaults
{
    public BoxCollider TrigCol;
    public GameObject BrokenObj;
    public MeshRenderer BreakableMR;
    public MeshRenderer BreakableSnowMR;

    public MeshRenderer UnbreakableMR;
    public ParticleSystem CollisionFX;
    BrokenObstacle brokenObst;
    ObstacleType _type;
    bool entered;
    bool isSnowBlock;
    bool isBoostActive;

    /// <summary>
    /// Particle tint for each look; an alpha of 140 out of 255 makes the burst about 55% opaque.
    /// </summary>
    Color breakableFXCol = new Color32(154, 124, 79, 140);
    Color breakableSnowFXCol = new Color32(255, 255, 255, 140);

    Color unbreakableFXCol = new Color32(47, 47, 47, 140);

    private void OnEnable()
    {
        PlayerController.onBoostStatus += PlayerController_onBoostStatus;
    }

    private void OnDisable()
    {
        PlayerController.onBoostStatus -= PlayerController_onBoostStatus;
    }

    /// <summary>
    /// Only a boost that starts converts the obstacle; when boost ends, the type stays as it is.
    /// </summary>
    private void PlayerController_onBoostStatus(bool active)
    {
        isBoostActive = active;
        if (active && _type == ObstacleType.Unbreakable)
        {
            Init(ObstacleType.Breakable);
        }
    }

    private void Awake()
    {
        brokenObst = BrokenObj.GetComponent<BrokenObstacle>();
    }

    private void Update()
    {
        if (isBoostActive)
        {
            Vector3 pPos = GameManager.Instance.LocalPlayer.transform.position;
            // Measures the z distance ahead of the player; anything under 12 passes, including
            // obstacles already behind the player.
            if (transform.position.z - pPos.z < 12f)
            {
                // The lerp factor scales with frame time and the boost multiplier, so at 60 fps
                // with a multiplier of 1, x closes about 10% of the gap each frame.
                transform.position = Vector3.Lerp(transform.position, new Vector3(pPos.x, transform.position.y, transform.position.z), Time.deltaTime * 6f * GameManager.Instance.GetBoostExtraMult());
            }
        }
    }

    public void Init(ObstacleType obtype)
    {
        _type = obtype;
        // All three renderers are hidden first, so re-running Init never leaves two looks visible.
        BreakableSnowMR.enabled = false;
        BreakableMR.enabled = false;
        UnbreakableMR.enabled = false;
        if (obtype == ObstacleType.Breakable)
        {
            if (isSnowBlock)
            {
                BreakableSnowMR.enabled = true;
            }
            else
            {
                BreakableMR.enabled = true;
            }

        }else
        {
            UnbreakableMR.enabled = true;
        }

        var fxptMain = CollisionFX.main;
        fxptMain.startColor = obtype == ObstacleType.Breakable ?  isSnowBlock ? breakableSnowFXCol: breakableFXCol : unbreakableFXCol;
        brokenObst.Init(obtype, isSnowBlock);
        // Synced from GameManager so that an obstacle spawned during a boost also starts tracking
        // the player.
        isBoostActive = GameManager.Instance.IsBoostActive;
    }
    private void OnTriggerEnter(Collider col)
    {
        // entered makes the hit count once; later contacts from the player only reach the SnowArea
        // tag test.
        if(col.gameObject == GameManager.Instance.LocalPlayer && !entered)
        {
            entered = true;
            if (_type == ObstacleType.Breakable)
            {
                if (isSnowBlock)
                {
                    BreakableSnowMR.enabled = false;
                }
                else
                {
                    BreakableMR.enabled = false;
                }

                BrokenObj.SetActive(true);
                ShowCollisionFX();
            }
            else if (GameManager.Instance.LocalPlayer.GetComponent<PlayerController>().Invincible)
            {
                UnbreakableMR.enabled = false;
                BrokenObj.SetActive(true);
                ShowCollisionFX();
            }
            GameManager.Instance.OnObstacleCollide(_type);
        }
        else if(col.CompareTag("SnowArea"))
        {
            isSnowBlock = true;
            Init(_type);
        }
        
    }
    void ShowCollisionFX()
    {
        if(CollisionFX != null)
        {
            CollisionFX.Play();
        }
    }
    public void ResetToDefaults()
    {
        BreakableMR.enabled = true;
        BrokenObj.SetActive(false);
        _type = ObstacleType.Breakable;
        entered = false;
        isSnowBlock = false;
        isBoostActive = false;
    }
}
