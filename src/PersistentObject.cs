using UnityEngine;
using UnityEngine.SceneManagement;

public class PersistentObject : MonoBehaviour
{
    private void Awake()
    {
        // Keeps this object across scene loads; a fresh copy arrives with each scene.
        Object.DontDestroyOnLoad(base.gameObject);
        SceneManager.sceneLoaded += SceneManager_sceneLoaded;
    }

    private void SceneManager_sceneLoaded(Scene level, LoadSceneMode mode)
    {
        // Index 2 is the "PersistentObject" tag. Every match after the first is destroyed, so one
        // copy survives.
        GameObject[] array = GameObject.FindGameObjectsWithTag(Tags.TagValues[2]);
        if (array.Length > 1)
        {
            for (int i = 1; i < array.Length; i++)
            {
                Object.Destroy(array[i]);
            }
        }
    }
}
