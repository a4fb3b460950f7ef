/*
 * Spawns a short row of pooled pickups under this child of an environment block when
 * GeneratePickups is called, placing them evenly along z, one per frame. The spawned objects are
 * kept in a list, and any that report collection through Pickup.onPickup are dropped from it.
 * ReturnPickupsToPool sends the rest back and restores the type and amount captured in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// generate pickup in an Envblock.
/// Component Can be added to multiple Env block.(in the ObstacleBlock , a child will contain this script to generate pickups.)
/// </summary>
public class PickupGenerator : MonoBehaviour
{
    public PickupType pickupType;
    public int minCount = 2;
    public int maxCount = 3;
    public PickupAmount pickupAmt = PickupAmount.Small;

    [SerializeField]
    [Range(0, 100)]
    public int spawnProbability;

    public ColorBlock colBlock;

    List<GameObject> pickupList = new List<GameObject>();
    PickupType defPickupType;
    PickupAmount defAmt;
    const float distanceBetweenPickups = 0.6f;

    /// <summary>
    /// The amount passed to each pickup: Small counts as 1, Big as 5.
    /// </summary>
    Dictionary<PickupAmount, int> pickupAmtValues = new Dictionary<PickupAmount, int>()
    {
        {PickupAmount.Small , 1},
        {PickupAmount.Big , 5},
    };

    private void Awake()
    {
        defPickupType = pickupType;
        defAmt = pickupAmt;
        // Zeroed rotation keeps the local z layout aligned with the block.
        transform.localEulerAngles = Vector3.zero;
        IEnvBlock ienv = VELTEREL_Utilities.GetComponentForTypeInParent<IEnvBlock>(gameObject) as IEnvBlock;
        ienv.RegisterPickupGenerator(this);
    }

    private void OnEnable()
    {
        Pickup.onPickup += Pickup_onPickup;
    }

    private void OnDisable()
    {
        Pickup.onPickup -= Pickup_onPickup;
    }

    private void Pickup_onPickup(PickupType ptype, int amt, GameObject pickupObj)
    {
        if (pickupList.Contains(pickupObj))
        {
            pickupList.Remove(pickupObj);
        }
    }

    public void GeneratePickups()
    {
        if(colBlock != null)
        {
            if (colBlock.IsPrimaryBlock)
            {
                // Rolls 1 to 100 inclusive; a spawnProbability of 0 never spawns and 100 always
                // does.
                int chance = Random.Range(1, 101);
                if (chance <= spawnProbability)
                {
                    int n = Random.Range(minCount, maxCount + 1);
                    StartCoroutine(CreatePickups(n));
                }
            }
        }
    }

    IEnumerator CreatePickups(int n)
    {

        int dir = 1;
        for (int i = 0; i < n ; i++)
        {
            GameObject pup = GetPickupObjFor(pickupType);
            Pickup pupscript = pup.GetComponent<Pickup>();
            int mul = (i + 1) / 2;
            // Example with n of 3: z is 0, -0.6, 0.6; with n of 2, the half-gap shift gives 0.3,
            // -0.3.
            float zPos = dir * mul * distanceBetweenPickups;
            if (n % 2 == 0)
            {
                zPos += distanceBetweenPickups / 2f;
            }

            pup.transform.SetParent(transform);
            pup.transform.localPosition = new Vector3(0, 0, zPos);
            // Initialized once placed, so its start height is this spot, not where it was pooled.
            pupscript.Initialize(pickupType, pickupAmtValues[pickupAmt]);
            pickupList.Add(pup);
            dir *= -1;
            yield return null;
        }



    }

    GameObject GetPickupObjFor(PickupType type)
    {
        GameObject pup = null;

        // Only Gem is mapped to a pool item here.
        switch (type)
        {
            case PickupType.Gem:
                pup = ObjectPool.Instance.GetItemFromPool(Tags.GameTags.Pickup, "DiamondPickup");
                break;
        }

        return pup;
    }

    public void ReturnPickupsToPool()
    {
        pickupType = defPickupType;
        pickupAmt = defAmt;
        // Collected pickups were already removed by the onPickup handler, so only uncollected ones
        // are returned.
        for (int i = pickupList.Count - 1; i >= 0 ; i--)
        {
            ObjectPool.Instance.ReturnItemToPool(pickupList[i]);
        }

        pickupList.Clear();
    }

}
