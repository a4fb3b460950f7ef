/*
 * Keeps a GameObject across scene loads. After each load it destroys every object with the
 * persistent tag except the first copy that woke, so only that copy survives.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PersistentObject : MonoBehaviour
{
    /// <summary>
    /// Static, so it is shared by every copy; the first Awake to run claims it.
    /// </summary>
    private static GameObject firstCopy;

    private void Awake()
    {
        // Every copy is kept across loads here; duplicates are only removed in the next
        // scene-loaded pass.
        Object.DontDestroyOnLoad(base.gameObject);
        if (firstCopy == null)
            firstCopy = base.gameObject;
        // Each copy subscribes, and OnDestroy unsubscribes, so destroyed copies stop reacting to
        // later loads.
        SceneManager.sceneLoaded += SceneManager_sceneLoaded;
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
    }

    private void SceneManager_sceneLoaded(Scene level, LoadSceneMode mode)
    {
        // Every object with the "PersistentObject" tag but the first copy is destroyed, so the
        // first copy survives.
        GameObject[] persistentObjects = GameObject.FindGameObjectsWithTag(Tags.GetTagFor(Tags.GameTags.PersistenObject));
        // With only one tagged object, nothing is destroyed.
        if (persistentObjects.Length > 1)
        {
            for (int i = 0; i < persistentObjects.Length; i++)
            {
                if (persistentObjects[i] != firstCopy)
                    Object.Destroy(persistentObjects[i]);
            }
        }
    }
}
