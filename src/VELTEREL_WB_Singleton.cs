using UnityEngine;

/// <summary>
/// Base for the game's single-instance services. Instance is the object whose Awake ran first;
/// before that it is looked up in the loaded scene, and failing that a new object carrying T is
/// made and kept across scene loads.
/// A scene singleton that is an IInitCallBack registers itself with the splash screen in Awake,
/// and unregisters from its own Init, so the splash waits for every one of them.
/// </summary>
public class VELTEREL_WB_Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    /// <summary>
    /// True while Instance builds its own object, so that object does not register with the
    /// splash screen: nothing would ever call its Init.
    /// </summary>
    private static bool _isCreatingInstance = false;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = Object.FindObjectOfType<T>();
            }

            if (_instance == null)
            {
                _isCreatingInstance = true;
                GameObject go = new GameObject(typeof(T).Name);
                // Awake runs inside AddComponent and sets _instance.
                T created = go.AddComponent<T>();
                _isCreatingInstance = false;
                _instance = created;
                Object.DontDestroyOnLoad(go);
            }

            return _instance;
        }
    }

    /// <summary>
    /// A subclass that needs its own Awake overrides this and calls base.Awake() first.
    /// </summary>
    protected virtual void Awake()
    {
        // A later copy, such as one arriving with a reloaded scene, leaves the first one in place.
        if (_instance != null && _instance != this)
        {
            return;
        }

        _instance = this as T;

        if (this is IInitCallBack && !_isCreatingInstance)
        {
            UISplashScreen.RegisterSingleton(gameObject);
        }
    }
}
