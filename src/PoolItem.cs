/*
 * Holds settings for a pooled prefab: a single-use flag, an active-after-return flag, and a count
 * range that defaults to 1 to 1.
 */
using UnityEngine;

public class PoolItem : MonoBehaviour
{
    public bool isSingleUse;

    public bool isActiveAfterReturn;

    public int minCount = 1;

    public int maxCount = 1;
}
