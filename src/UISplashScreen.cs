/*
 * Boot screen that initializes scripts in hierarchy order, tracks registered objects on a loading
 * bar and loads the main level once all of them have unregistered. Objects add themselves with
 * RegisterSingleton and leave with UnRegisterSingleton. LoadScriptsInOrder walks
 * SingletonsParent's transforms and calls Init on each IInitCallBack, waiting for its callback
 * before moving on. It then raises gameDataLoaded.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Tags;
using System.Collections.Generic;


public class UISplashScreen : MonoBehaviour {  
    public CanvasGroup logoCG;  
    public CanvasGroup fadeCG;
    public Slider LoadingBarSlider;

    public delegate void SplashScreenEvent();
    public static event SplashScreenEvent gameDataLoaded;

    /// <summary>
    /// Static so other scripts can register through the static methods without holding a reference
    /// to the screen.
    /// </summary>
    static List<GameObject> singletonList = new List<GameObject>();
    public GameObject SingletonsParent;
    /// <summary>
    /// UnRegisterSingleton reaches the loading bar through this field, which Awake sets; Awake must
    /// therefore run before any unregister call.
    /// </summary>
    private static UISplashScreen _instance;

    public  Transform[] callByOrderGameObjects;

    void Awake()
    {
        _instance = this;
        LoadingBarSlider.value = 0;
        Application.backgroundLoadingPriority = ThreadPriority.Low;
    }

    public static void RegisterSingleton(GameObject go)
    {
        singletonList.Add(go);
    }

    public static void UnRegisterSingleton(GameObject go)
    {               
        // The bar is set from the count before removal; for example, a max of 5 with 5 objects
        // left gives 1, so each unregister advances the bar one step.
        _instance.LoadingBarSlider.value = _instance.LoadingBarSlider.maxValue - singletonList.Count + 1;
      
        if (singletonList.Contains(go))
        {         
            singletonList.Remove(go);
        }
    }

    void Start()
    {
        StartCoroutine(LoadGame());       
    }

    IEnumerator LoadGame()
    {
            yield return new WaitForSeconds(0.5f);

            //load settings-script based
           
            StartCoroutine(LoadScriptsInOrder());
            LoadingBarSlider.minValue = 0;
            // The maximum is the registered count at this moment, so the bar climbs toward it as
            // objects unregister.
            LoadingBarSlider.maxValue = singletonList.Count;

            // Loading waits until every registered object has unregistered.
            while (singletonList.Count > 0)
            {
                yield return null;
            }

            //start loading level
            VELTEREL_WB_Singleton<LevelLoader>.Instance.LoadLevel(GameLevels.MainLevel);
    }

    IEnumerator LoadScriptsInOrder()
    {
        // GetComponentsInChildren includes SingletonsParent itself, so the walk starts with the
        // parent and then goes down the hierarchy.
        callByOrderGameObjects = SingletonsParent.GetComponentsInChildren<Transform>();

        bool loaded = false;
        for (int i = 0; i < callByOrderGameObjects.Length; i++)
        {
            loaded = false;
            IInitCallBack initCallBack = callByOrderGameObjects[i].GetComponent<IInitCallBack>();
            if (initCallBack != null) {
                // The loop waits frame by frame for this callback, so an Init that never calls
                // back halts the rest of the sequence.
                initCallBack.Init(() =>
                {
                    loaded = true;
                });

                while (!loaded) yield return null;
            }
            // Waits one frame between objects, even those without an IInitCallBack.
            yield return null;
        }

        if(gameDataLoaded != null)
        {
            gameDataLoaded();
        }
    }
}
