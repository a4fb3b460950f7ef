using UnityEngine;

/// <summary>
/// Spawns clouds around its parent platform on a random timer while the weather is not clear; each
/// cloud is unparented after placement so it drifts independently.
/// </summary>
public class CloudCreator : MonoBehaviour {
    private float minInterval = 6.0f; // min time interval between two clouds
    private float maxInterval = 10.0f; // max time interval between two clouds
    private float minMoveX = -80.0f;  // min move speed the cloud
    /// <summary>
    /// Speeds are negative, so clouds always move toward negative x; Random.Range accepts min
    /// greater than max here.
    /// </summary>
    private float maxMoveX = -120.0f; // max move speed the cloud
    private float minLifetime = 30.0f; // min lifetime for a cloud to fly in the air
    private float maxLifetime = 40.0f; // max lifetime for a cloud to fly in the air
    private float minScale = 0.3f; // min scale of the cloud
    private float maxScale = 0.7f; // max scale of the cloud

    private float lastCloudTime;  // last time a cloud was generated
    private float nextCloudTime; // next time a cloud will be generated
    private GameObject envBlock; // the normal standing platform envblock

    private int cloudCount;



	// Use this for initialization
	void Awake () {


        envBlock = transform.parent.gameObject;
    }
	
	void OnEnable () {
        cloudCount = 0;
        // Setting the next time to now makes the first cloud try to spawn on the first Update
        // after enabling.
        nextCloudTime = Time.realtimeSinceStartup;
	}

    private void Update()
    {

        // generate cloud at random interval between min and max
        if (Time.realtimeSinceStartup >= nextCloudTime)
        {
            lastCloudTime = Time.realtimeSinceStartup;
            // The timer advances even when GenerateCloud returns early for clear weather, so
            // checks keep happening every 6 to 10 seconds.
            nextCloudTime = lastCloudTime + Random.Range(minInterval, maxInterval);
            GenerateCloud();
        }
    }

    // Generates a called and assigns lifetime and speed
    private void GenerateCloud()
    {
        // In clear weather no cloud is spawned and cloudCount stays unchanged.
        if (VELTEREL_WB_Singleton<GameManager>.Instance.currWeather == WeatherType.Clear) return;
        //get an item from the pool
        GameObject cloud = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.Misc, "Cloud_"+UnityEngine.Random.Range(1,3));
        //set cloud parent to current platform
        cloud.transform.SetParent(transform);
        //reset scale and angles
        cloud.transform.localScale = Vector3.zero;
        cloud.transform.localEulerAngles = Vector3.zero;
        float scale = Random.Range(minScale, maxScale);
        LeanTween.value(cloud, Vector3.zero, Vector3.one * scale, 1)
                    .setOnUpdate((Vector3 sc) =>
                    {
                        cloud.transform.localScale = sc;
                    });
        //set cloud position
        Vector3 newCloudPos = Vector3.zero;

        // The first three clouds are offset 20 to 70 units toward negative x; later ones start at
        // the platform's x.
        if (cloudCount < 3)
            newCloudPos = new Vector3(Random.Range(-20, -70), Random.Range(-1f,1f), Random.Range(-10.0f, 10.0f));
        else
            newCloudPos = new Vector3(0,Random.Range(-1f, 1f), Random.Range(-10.0f, 10.0f));    //spawns the clouds between two libs

        cloud.transform.localPosition = newCloudPos;
        // Position is set in platform-local space first, then the parent is dropped so the cloud
        // keeps that world position but no longer follows the platform.
        cloud.transform.SetParent(null);

        cloud.GetComponent<Cloud>().Init(Random.Range(minLifetime,maxLifetime),Random.Range(minMoveX,maxMoveX));//sends new life time and speed to the cloud
        cloudCount++;
    }

}
