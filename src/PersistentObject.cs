using UnityEngine;
using UnityEngine.SceneManagement;

public class PersistentObject : MonoBehaviour
{
    private static GameObject firstCopy;

    private void Awake()
    {
        // Keeps this object across scene loads; a fresh copy arrives with each scene.
        Object.DontDestroyOnLoad(base.gameObject);
        if (firstCopy == null)
            firstCopy = base.gameObject;
        SceneManager.sceneLoaded += SceneManager_sceneLoaded;
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
    }

    private void SceneManager_sceneLoaded(Scene level, LoadSceneMode mode)
    {
        // Index 2 is the "PersistentObject" tag. Every match but the first copy is destroyed, so
        // the first copy survives.
        GameObject[] array = GameObject.FindGameObjectsWithTag(Tags.TagValues[2]);
        if (array.Length > 1)
        {
            for (int i = 0; i < array.Length; i++)
            {
                if (array[i] != firstCopy)
                    Object.Destroy(array[i]);
            }
        }
    }
}
