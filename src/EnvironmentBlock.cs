using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class to ontrol the env block constaining all the environement objects placed on a platform
/// </summary>

public class EnvironmentBlock : MonoBehaviour,IResetToDefaults
{
    public GameObject BoundsGO;//gameobject of the enviornement traffic bounds
    public GameObject PickupLetterHolder;//gameobject that holds an alphabet, should be centar of the platforms

    public Vector3 Size { get => _size; set => _size = value; }

    public Vector3 SizeLocal { get => _sizeLocal; }
    public float ZOffset { get => _zOffsetFromPlayer; }
    public GameObject CheckPointObj { get => _checkPointObj; set => _checkPointObj = value; }
    public GameObject WeatherChangeTriggerObj { get => _weatherChangeTriggerObj; set => _weatherChangeTriggerObj = value; }

    public Vector3 _size;

    private Vector3 _sizeLocal;//local size of the block
    private float _zOffsetFromPlayer;
    private GameObject _checkPointObj;//checkpoint zone or trigger
    private GameObject _weatherChangeTriggerObj;//weather change trigger component
    private MeshFilter mf;

    private GameObject alphabet;
    private bool isInit;
    private DesiredOutlineDimensions dodCache;//cache to hold the reference ot the desired dimensions of the alphabet

    private List<MeshRenderer> meshRends = new List<MeshRenderer>();

    private List<PickupGenerator> pugs = new List<PickupGenerator>();

    public ParticleSystem[] perfectFitFXS;

    private const int baseFXCount = 6;
    private const int increaseFXCount = 3;
    //storing and updating the all blocks Z position,so that ot can be used in level timeline creation in editor
    public static Dictionary<string ,float> EnvBlocksZSizes = new Dictionary<string, float>();//dict has which platform all the different placed obstacles

    public static event System.Action<GameObject> envBlockReturned;//called when block returns to object pool

    private void Awake()
    {
        dodCache = GetComponentInChildren<DesiredOutlineDimensions>();
        LoadSizeAndScale();
    }


    public void LoadSizeAndScale()//load the size of the envbloxk, either the player group or cubes if less than 3
    {
        //get all mesh renderers
        MeshRenderer[] mrs = GetComponentsInChildren<MeshRenderer>();
        for (int i = 0; i < mrs.Length; i++)
        {
            meshRends.Add(mrs[i]);
        }

        Vector3 scale = Vector3.one;
        //get reference of mesh filter using boundgo to calculate based on the bounds
        if (BoundsGO != null)
        {
            mf = BoundsGO.GetComponent<MeshFilter>();
            scale = BoundsGO.transform.localScale;
            // Every bounds mesh gets the shared water-bounds material from the game manager.
            BoundsGO.GetComponent<MeshRenderer>().sharedMaterial = VELTEREL_WB_Singleton<GameManager>.Instance.WaterBoundsMat;
        }
        else  //else reference gameobject itself i.e normal platfrom
        {
            mf = GetComponent<MeshFilter>();
            scale = transform.localScale;
        }

        //get size from mesh filter
        _size = mf.sharedMesh.bounds.size;
        _sizeLocal = new Vector3(_size.x, _size.y, _size.z);
        _size = new Vector3(_size.x * scale.x, _size.y * scale.y, _size.z * scale.z);
    }

    public void Initialize(bool fadeIn=false,float fadeInTime = 0.5f,float blkWidth = 1.5f,bool isAlphabetBlock = false)
    {
        // Only the bounds width changes; height and depth keep their prefab values, so Size
        // computed in Awake does not reflect the new width. A normal platform has no bounds.
        if (BoundsGO != null)
            BoundsGO.transform.localScale = new Vector3(blkWidth, BoundsGO.transform.localScale.y, BoundsGO.transform.localScale.z);
        isInit = true;
        SetEnvColor();
        // A block carries either normal pickups or a single letter, never both.
        if (!isAlphabetBlock)
            InitPickupGens();
        else
            InitPickupAlphabet();


        if(fadeIn)
        FadeIn(fadeInTime);
    }

    private void SetEnvColor()//sets material color for meshes in the env block and adjusts local brightness
    {
        EnvironmentColor envCol = VELTEREL_WB_Singleton<GameManager>.Instance.CurrentEnvColor;

        for (int i = 0; i < meshRends.Count; i++)
        {
            // Accessing material makes a per-renderer copy, so colours here do not affect other
            // blocks.
            meshRends[i].material.SetColor("_FogColor", VELTEREL_Utilities.hexToColor(envCol.BottomColor));
            meshRends[i].material.SetColor("_LightTint", VELTEREL_Utilities.hexToColor(envCol.TintColor));
        }
    }

    private void FadeIn(float time)
    {
        if (meshRends != null)
        {
            for(int i=0;i< meshRends.Count; i++)
            {
                //set the alpha of the block to 1
                meshRends[i].material.SetFloat("_Alpha", 1);
                //reference of the material
                Material mat = meshRends[i].material;
                //lean tween to set the alpha to 0
                LeanTween.value(gameObject, 1, 0, time).setOnUpdate((float val) => 
                {
                    float ah = mat.GetFloat("_Alpha");
                    ah = val;
                    mat.SetFloat("_Alpha", ah);
                }
                ).setOnComplete(()=> 
                {
                    mat.SetFloat("_Alpha", 0);
                }).setEase(LeanTweenType.easeInQuad);
            }
        }
    }

    private void Update()
    {
        if (isInit)
        {
            if (VELTEREL_WB_Singleton<GameManager>.Instance.LocalPlayer == null)
            {
                return;
            }
            _zOffsetFromPlayer = transform.position.z - VELTEREL_WB_Singleton<GameManager>.Instance.LocalPlayer.transform.position.z;
            if(_zOffsetFromPlayer<0)//pass by platform if its negative
            {
                // Returned once the player is more than half the depth plus 15 past the centre.
                if (Mathf.Abs(_zOffsetFromPlayer) > Size.z/2f+15)
                {
                    isInit = false;
                    VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(gameObject);
                }
            }
        }
    }

    private void InitPickupAlphabet()
    {
        var currChar = VELTEREL_WB_Singleton<GameManager>.Instance.GetCurrentCharacterToBePickedUp();
 
        alphabet = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.Alphabet, currChar.ToString());
        alphabet.transform.SetParent(PickupLetterHolder.transform);
        alphabet.transform.localPosition = Vector3.zero;
        alphabet.GetComponent<Pickup>().Initialize(PickupType.Alphabet);

    }

    //generate pickups gathered from pickup genrator on enable
     private void InitPickupGens()
    {
        // Tutorial levels skip pickup generation entirely.
        if (VELTEREL_WB_Singleton<GameManager>.Instance.isTutorialLevel) return;
        for (int i = 0; i < pugs.Count; i++)
            pugs[i].GeneratePickups();

    }

    public void ShowPerfectFitUX(int comboCount, Color col)
    {
        for (int i = 0; i < meshRends.Count; i++)
        {
            // Only meshes whose world x is below 0.1 flash the perfect-fit colour.
            if (meshRends[i].gameObject.transform.position.x < 0.1f)
            {
                // sharedMaterial is tinted, so every object using that material flashes too.
                var mat = meshRends[i].sharedMaterial;
                var defCol = VELTEREL_Utilities.hexToColor(VELTEREL_WB_Singleton<GameManager>.Instance.CurrentEnvColor.TintColor);
                // Flash is two 0.25 second tweens: toward the given colour, then back to the
                // environment tint SetEnvColor gave it.
                LeanTween.value(gameObject, 0, 1, 0.25f)
                    .setOnUpdate((float val) => 
                    {
                        Color cc = Color.Lerp(defCol, col, val);
                        mat.SetColor("_LightTint", cc);
                    })
                    .setOnComplete(()=> 
                    {
                        LeanTween.value(gameObject, 0, 1, 0.25f)
                        .setOnUpdate((float val) =>
                        {
                            Color cc = Color.Lerp(col, defCol, val);
                            mat.SetColor("_LightTint", cc);
                        });
                    });
            }
        }

        // Burst size grows with the combo: 6 plus 3 per combo, so combo 2 gives 12; with zero
        // combo no particles play.
        if (comboCount > 0)
        {
            for (int i = 0; i < perfectFitFXS.Length; i++)
            {
                var em = perfectFitFXS[i].emission;
                var burst = em.GetBurst(0);
                burst.count = baseFXCount + comboCount * increaseFXCount;
                em.SetBurst(0,burst);
            }
            // Every system's burst is set, but only the first is played.
            perfectFitFXS[0].Play();
            
        }

    }

    public void RegisterPickupGenerator(PickupGenerator pug)
    {
        // Duplicates are ignored so a generator cannot spawn pickups twice per block.
        if(!pugs.Contains(pug))
        pugs.Add(pug);
    }

    public void ResetToDefaults()
    {
        isInit = false;
        if (envBlockReturned != null)
            envBlockReturned(gameObject);

        _zOffsetFromPlayer = 0;
        //return checkpoint zone
        if (_checkPointObj != null)
        {
            VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(_checkPointObj);
            _checkPointObj  = null;
        }

        //return weather zone
        if(_weatherChangeTriggerObj != null)
        {
            VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(_weatherChangeTriggerObj);
            _weatherChangeTriggerObj = null;
        }

        for (int i  =0; i< pugs.Count;i++)
        {
            pugs[i].ReturnPickupsToPool();
        }

        // The letter is returned before the block itself so it does not stay parented to a pooled
        // block.
        if(alphabet != null)
        {
            VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(alphabet);
        }

        alphabet = null;


        VELTEREL_WB_Singleton<EnvironmentGenerator>.Instance.ReturnEnvBlock(gameObject);
    }
}
