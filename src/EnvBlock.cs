using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class to ontrol the env block constaining all the environement objects placed on a platform
/// </summary>

public class EnvBlock : MonoBehaviour, IEnvBlock, IResetToDefaults
{
    public GameObject BoundsGO;//gameobject of the enviornement traffic bounds
    public Vector3 _size;

    private Vector3 _sizeLocal;//local size of the block
    private float _zOffsetFromPlayer;
    private MeshFilter mf;
    private bool isInit;
    private Vector3 defBoundsPos;

    private List<MeshRenderer> meshRends = new List<MeshRenderer>();

    private const int baseFXCount = 6;
    private const int increaseFXCount = 3;
    //storing and updating the all blocks Z position,so that ot can be used in level timeline creation in editor
    public static Dictionary<string, float> EnvBlocksZSizes = new Dictionary<string, float>();//dict has which platform all the different placed obstacles

    public static event System.Action<GameObject> envBlockReturned;//called when block returns to object pool

    public Vector3 SizeLocal
    {
        get
        {
            return _sizeLocal;
        }
    }

    #region Interface Implemenatation
    public float GetZOffset()
    {
        return _zOffsetFromPlayer;
    }
    public Vector3 GetSize()
    {
        return _size;
    }

    public void Initialize()
    {
        isInit = true;
        //adjust the bounds to fit the player height, since it looks more natural in the first spawn
        if (BoundsGO != null)
        {
            var glove = VELTEREL_WB_Singleton<GameDataManager>.Instance.GetCurrentSelectedGlove();
            // These two gloves lower the bounds by 0.25 because the player is at a different
            // height.
            if (glove == "Glove_3"|| glove == "Glove_6")//different gloves because player height changes
            {
                var loweredPos = defBoundsPos;
                loweredPos.y -=0.25f;
                BoundsGO.transform.localPosition = loweredPos;
            }
            else
            {
                BoundsGO.transform.localPosition = defBoundsPos;

            }
        }
    }

    public void Initialize(bool isalphabetblock, bool isJumpBlock)
    {
        Initialize();
    }

    public GameObject GetGameObject()
    {
        // Always returns null, not this object.
        return null;
    }

    public void RegisterPickupGenerator(PickupGenerator pickupGenScript)
    {
    }

    public void RegisterObstacleGenerator(ObstaclesGen obsGen)
    {
    }

    #endregion


    private void Awake()
    {
        if (BoundsGO != null)
             defBoundsPos = BoundsGO.transform.localPosition;//original local position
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

    private void Update()
    {
        if (isInit)
        {
            if (VELTEREL_WB_Singleton<GameManager>.Instance.LocalPlayer == null)
            {
                return;
            }
            _zOffsetFromPlayer = transform.position.z - VELTEREL_WB_Singleton<GameManager>.Instance.LocalPlayer.transform.position.z;
            if (_zOffsetFromPlayer < 0)//pass by platform if its negative
            {
                // Recycled once the player is more than half the depth plus 15 past the centre;
                // for depth 20 that is 25 units behind.
                if (Mathf.Abs(_zOffsetFromPlayer) > _size.z / 2f + 10f + 5)
                {
                    // Cleared before returning to the pool so Update cannot return it twice.
                    isInit = false;
                    VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(gameObject);
                }
            }
        }
    }

    public void ResetToDefaults()
    {
        isInit = false;
        // Listeners are notified before the generator takes the block back.
        if (envBlockReturned != null)
            envBlockReturned(gameObject);

        _zOffsetFromPlayer = 0;
        VELTEREL_WB_Singleton<EnvironmentGenerator>.Instance.ReturnEnvBlock(gameObject);
    }
}
