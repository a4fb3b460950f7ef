using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands out instances of the scene's prefabs by tag and name, and takes them back for reuse.
/// A prefab is found by its own tag (the Tags value of its GameTags) and its name; instances
/// carry the prefab's name. A PoolItem on the prefab sets how many instances are made up front
/// (minCount), how many are kept (maxCount), whether an instance is used only once
/// (isSingleUse) and whether it stays active when returned (isActiveAfterReturn).
/// </summary>
public class ObjectPool : VELTEREL_WB_Singleton<ObjectPool>
{
    /// <summary>
    /// Every prefab the game takes from the pool, each tagged with its GameTags value.
    /// </summary>
    public List<GameObject> Prefabs = new List<GameObject>();

    private class PooledPrefab
    {
        public GameObject prefab;
        public PoolItem settings;
        public List<GameObject> instances = new List<GameObject>();
        public List<GameObject> freeInstances = new List<GameObject>();
    }

    private Dictionary<string, PooledPrefab> prefabsByKey = new Dictionary<string, PooledPrefab>();
    private Dictionary<GameObject, PooledPrefab> prefabOfInstance = new Dictionary<GameObject, PooledPrefab>();
    private Dictionary<GameObject, Action> onReturnCallbacks = new Dictionary<GameObject, Action>();

    protected override void Awake()
    {
        base.Awake();
        // Only the first pool registers its prefabs; a later copy is left unused.
        if (Instance != this)
        {
            return;
        }
        for (int i = 0; i < Prefabs.Count; i++)
        {
            RegisterPrefab(Prefabs[i]);
        }
        LevelLoader.beforeLevelLoad += LevelLoader_beforeLevelLoad;
    }

    /// <summary>
    /// Every item still handed out belongs to the scene that is leaving, so all come back before a
    /// level load; the callbacks given when they were taken are dropped with that scene.
    /// </summary>
    private void LevelLoader_beforeLevelLoad(string levelName)
    {
        onReturnCallbacks.Clear();
        foreach (PooledPrefab pooled in prefabsByKey.Values)
        {
            foreach (GameObject item in pooled.instances.ToArray())
            {
                ReturnItemToPool(item);
            }
        }
    }

    /// <summary>
    /// Returns an active instance of the prefab with this tag and name, making one when none is
    /// free. onReturn, when given, runs once, when this instance next comes back to the pool.
    /// Null, with an error, when the pool has no such prefab.
    /// </summary>
    public GameObject GetItemFromPool(Tags.GameTags tag, string name, Action onReturn = null)
    {
        PooledPrefab pooled;
        if (!prefabsByKey.TryGetValue(GetKey(Tags.GetTagFor(tag), name), out pooled))
        {
            Debug.LogError("ObjectPool: no prefab " + name + " tagged " + Tags.GetTagFor(tag));
            return null;
        }

        // Instances destroyed with a scene they were moved into are dropped.
        pooled.instances.RemoveAll(p => p == null);
        pooled.freeInstances.RemoveAll(p => p == null);

        GameObject item;
        if (pooled.freeInstances.Count > 0)
        {
            item = pooled.freeInstances[0];
            pooled.freeInstances.RemoveAt(0);
        }
        else
        {
            item = CreateInstance(pooled);
        }

        if (onReturn != null)
        {
            onReturnCallbacks[item] = onReturn;
        }

        item.SetActive(true);
        return item;
    }

    /// <summary>
    /// Takes an instance back: it is deactivated (unless its PoolItem keeps it active), every
    /// IResetToDefaults on it and its children is reset, then the callback given when it was
    /// taken runs, then onReturned. An instance already returned is left alone. An object the
    /// pool did not make is deactivated and reset the same way but not kept.
    /// </summary>
    public void ReturnItemToPool(GameObject item, Action onReturned = null)
    {
        if (item == null)
        {
            return;
        }

        PooledPrefab pooled;
        if (!prefabOfInstance.TryGetValue(item, out pooled))
        {
            Debug.LogWarning("ObjectPool: " + item.name + " was not taken from the pool");
            item.SetActive(false);
            ResetItem(item);
            if (onReturned != null)
            {
                onReturned();
            }
            return;
        }

        if (pooled.freeInstances.Contains(item))
        {
            return;
        }

        bool keepActive = pooled.settings != null && pooled.settings.isActiveAfterReturn;
        if (!keepActive)
        {
            item.SetActive(false);
        }

        // Kept under the pool, which may outlive the scene the item was used in.
        item.transform.SetParent(transform);
        ResetItem(item);

        bool isSingleUse = pooled.settings != null && pooled.settings.isSingleUse;
        bool isOverMax = pooled.settings != null && pooled.freeInstances.Count >= pooled.settings.maxCount;
        if (isSingleUse || isOverMax)
        {
            pooled.instances.Remove(item);
            prefabOfInstance.Remove(item);
            Destroy(item);
        }
        else
        {
            pooled.freeInstances.Add(item);
        }

        Action onReturn;
        if (onReturnCallbacks.TryGetValue(item, out onReturn))
        {
            onReturnCallbacks.Remove(item);
            onReturn();
        }

        if (onReturned != null)
        {
            onReturned();
        }
    }

    private void RegisterPrefab(GameObject prefab)
    {
        if (prefab == null)
        {
            return;
        }

        string key = GetKey(prefab.tag, prefab.name);
        if (prefabsByKey.ContainsKey(key))
        {
            Debug.LogWarning("ObjectPool: prefab " + prefab.name + " tagged " + prefab.tag + " is listed twice");
            return;
        }

        PooledPrefab pooled = new PooledPrefab();
        pooled.prefab = prefab;
        pooled.settings = prefab.GetComponent<PoolItem>();
        prefabsByKey.Add(key, pooled);

        if (pooled.settings != null && !pooled.settings.isSingleUse)
        {
            for (int i = 0; i < pooled.settings.minCount; i++)
            {
                GameObject item = CreateInstance(pooled);
                item.SetActive(false);
                pooled.freeInstances.Add(item);
            }
        }
    }

    /// <summary>
    /// The instance is made from the prefab while the prefab is inactive, so it wakes up only
    /// when it is first handed out.
    /// </summary>
    private GameObject CreateInstance(PooledPrefab pooled)
    {
        bool wasActive = pooled.prefab.activeSelf;
        pooled.prefab.SetActive(false);
        GameObject item = Instantiate(pooled.prefab, transform);
        pooled.prefab.SetActive(wasActive);

        item.name = pooled.prefab.name;
        pooled.instances.Add(item);
        prefabOfInstance.Add(item, pooled);
        return item;
    }

    private void ResetItem(GameObject item)
    {
        IResetToDefaults[] resets = item.GetComponentsInChildren<IResetToDefaults>(true);
        for (int i = 0; i < resets.Length; i++)
        {
            resets[i].ResetToDefaults();
        }
    }

    private string GetKey(string tag, string name)
    {
        return tag + "/" + name;
    }
}
