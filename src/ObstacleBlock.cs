/*
 * Manages one pooled environment block. Awake measures the block's size from a bounds mesh.
 * Initialize starts every registered ObstaclesGen and may place an alphabet, boost or gem pickup.
 * Update hands the block back to the pool once the player is far enough past it, and
 * ResetToDefaults releases the pickups and obstacles before returning the block to
 * EnvironmentGenerator. ObstaclesGen children register themselves in their own Awake, so they must
 * exist under the block before Initialize runs. isInit gates the distance check, so only
 * initialized blocks can despawn.
 */
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Env block where Obstacles will be generated.
/// </summary>
public class ObstacleBlock : MonoBehaviour, IEnvBlock , IResetToDefaults
{
    /// <summary>
    /// Raised at the start of ResetToDefaults with this block's GameObject, before its contents are
    /// released.
    /// </summary>
    public static event System.Action<GameObject> obstacleBlockReturned;
    public GameObject BoundsGO;

    /// <summary>
    /// World-space extent: the mesh bounds multiplied by the chosen transform's local scale.
    /// </summary>
    public Vector3 _size;
    Vector3 _sizeLocal;
    float _zOffsetFromPlayer;

    MeshFilter mf;
    List<MeshRenderer> meshRends = new List<MeshRenderer>();
    List<PickupGenerator> pugs = new List<PickupGenerator>();
    List<ObstaclesGen> obsGens = new List<ObstaclesGen>();
    bool isInit;

    public Vector3 SizeLocal
    {
        get
        {
            return _sizeLocal;
        }
    }

    Vector3 defBoundsPos;
    GameObject alphabetPickup;
    GameObject boostPickup;
    GameObject gemPickup;
    public static Dictionary<string, float> EnvBlocksZSizes = new Dictionary<string, float>();

    bool _isAlphabetBlock;
    bool _isBoostBlock;
    const int baseFXCount = 6;
    const int increaseFXCount = 3;

    public float GetZOffset()
    {
        return _zOffsetFromPlayer;
    }

    public Vector3 GetSize()
    {
        return _size;
    }

    /// <summary>
    /// Overload without pickups; the two-flag overload calls it before placing its pickups.
    /// </summary>
    public void Initialize()
    {
        isInit = true;
        InitObstaclesGen();
    }

    public void Initialize(bool isalphabetblock, bool isBoostBlock)
    {
        _isAlphabetBlock = isalphabetblock;
        _isBoostBlock = isBoostBlock;
        Initialize();
        if (isalphabetblock)
        {
            InitAlphabetPickup();
        }

        if (isBoostBlock)
        {
            InitBoostPickup();
        }

        // The gem chance applies only to plain blocks, and never to a block named Spacer_Blk.
        if (!isalphabetblock && !isBoostBlock && !gameObject.name.Equals("Spacer_Blk"))
        {
            InitGemPickup();
        }
    }

    void InitGemPickup()
    {
        bool chance = VELTEREL_Utilities.GetChance(5);
        if (chance)
        {
            gemPickup = ObjectPool.Instance.GetItemFromPool(Tags.GameTags.Pickup, "GemPickup");
            gemPickup.transform.SetParent(transform);
            gemPickup.transform.localPosition = GetPickupPosition();
            gemPickup.GetComponent<Pickup>().Initialize(PickupType.Gem, 5, true);
        }
    }

    public GameObject GetGameObject()
    {
        return null;
    }

    public void RegisterPickupGenerator(PickupGenerator pickupGenScript)
    {
        
    }

    public void RegisterObstacleGenerator(ObstaclesGen obsGen)
    {
        // Duplicates are ignored, so Initialize starts each generator once.
        if (!obsGens.Contains(obsGen))
        {
            obsGens.Add(obsGen);
        }
    }

    void Awake()
    {
        if(BoundsGO != null) { defBoundsPos = BoundsGO.transform.localPosition; }
        LoadSizeAndScale();
    }

    public void LoadSizeAndScale()
    {
        MeshRenderer[] meshrendsArr = GetComponentsInChildren<MeshRenderer>();
        for (int i = 0; i < meshrendsArr.Length; i++)
        {
            meshRends.Add(meshrendsArr[i]);
        }
        Vector3 scale = Vector3.one;

        if (BoundsGO != null)
        {
            mf = BoundsGO.GetComponent<MeshFilter>();
            scale = BoundsGO.transform.localScale;
        }
        else
        {
            mf = GetComponent<MeshFilter>();
            scale = base.transform.localScale;
        }
        // Example: a bounds size z of 20 with a local scale z of 1.5 gives _sizeLocal.z 20 and
        // _size.z 30.
        _size = mf.sharedMesh.bounds.size;
        _sizeLocal = new Vector3(_size.x, _size.y, _size.z);
        _size = new Vector3(_size.x * scale.x, _size.y * scale.y, _size.z * scale.z);
    }

    void Update()
    {
        if (isInit)
        {
            // With no player yet there is no offset to measure, so the block waits.
            if(GameManager.Instance.LocalPlayer == null)
            {
                return;
            }
            _zOffsetFromPlayer = transform.position.z - GameManager.Instance.LocalPlayer.transform.position.z;

            // A positive offset means the block is still ahead; only blocks behind the player are
            // considered.
            if (_zOffsetFromPlayer < 0)
            {
                // Example: with _size.z 30, the block is pooled once its centre is more than 25
                // units behind the player, which is half its length plus a 10-unit margin.
                if (Mathf.Abs(_zOffsetFromPlayer) > _size.z / 2f + 10f)
                {
                    // Cleared before returning, so later frames cannot pool the block a second
                    // time.
                    isInit = false;
                    ObjectPool.Instance.ReturnItemToPool(gameObject);
                }
            }
        }
    }


    void InitAlphabetPickup()
    {
        char currChar = GameManager.Instance.GetCurrentCharacterToBePickedUp();
        alphabetPickup = ObjectPool.Instance.GetItemFromPool(Tags.GameTags.Alphabet, currChar.ToString());
        alphabetPickup.transform.SetParent(transform);
        alphabetPickup.transform.localPosition = GetPickupPosition();
        alphabetPickup.GetComponent<Pickup>().Initialize(PickupType.Alphabet, 1, false);
    }

    void InitBoostPickup()
    {
        boostPickup = ObjectPool.Instance.GetItemFromPool(Tags.GameTags.Pickup, "BoostPickup");
        boostPickup.transform.SetParent(transform);
        boostPickup.transform.localPosition = GetPickupPosition();
        boostPickup.GetComponent<Pickup>().Initialize(PickupType.Boost, 1, false);
    }

    Vector3 GetPickupPosition()
    {
        // Integer Random.Range excludes the max, so this picks 1 or 2 and the lateral offset is
        // either +1 or -1.
        float sign = Random.Range(1, 3) == 1 ? 1f : -1f;
        // Also the integer overload, so z is a whole number from -5 to 4.
        float zPos = Random.Range(-5, 5);
        return new Vector3(sign, 1.5f, zPos);
    }

    void InitPickupGens()
    {
        for (int i = 0; i < pugs.Count ; i++)
        {
            pugs[i].GeneratePickups();
        }
    }

    void InitObstaclesGen()
    {
        for (int i = 0; i < obsGens.Count; i++)
        {
            obsGens[i].Initialize();
        }
    }

    public void ResetToDefaults()
    {
        isInit = false;
        // Listeners see the block before its pickups and obstacles are released.
        if (obstacleBlockReturned != null)
        {
            obstacleBlockReturned(gameObject);
        }
  
        _isAlphabetBlock = false;
        _isBoostBlock = false;
        _zOffsetFromPlayer = 0f;
        
        for (int i = 0; i < pugs.Count; i++)
        {
            pugs[i].ReturnPickupsToPool();
        }

        for (int i = 0; i < obsGens.Count; i++)
        {
            obsGens[i].ResetToDefaults();
        }

        if (alphabetPickup != null)
        {
            ObjectPool.Instance.ReturnItemToPool(alphabetPickup);
        }
        alphabetPickup = null;

        if (boostPickup != null)
        {
            ObjectPool.Instance.ReturnItemToPool(boostPickup);
        }
        boostPickup = null;

        if(gemPickup != null)
        {
            ObjectPool.Instance.ReturnItemToPool(gemPickup);
        }
        gemPickup = null;

        _zOffsetFromPlayer = 0f;

        // Called last, after every child item has gone back to the pool.
        EnvironmentGenerator.Instance.ReturnEnvBlock(gameObject);
    }
}
