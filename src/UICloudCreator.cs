/*
 * Spawns a pooled cloud under this transform every 6 to 10 seconds of real time, each with a
 * random size, height, lifetime and drift.
 */
using System.Collections; using System.Collections.Generic; using UnityEngine;

public class UICloudCreator : MonoBehaviour {
	float lastCloudTime;
	float nextCloudTime;
	float minInterval = 6f;
	float maxInterval = 10f;
	float minMoveX = 550f;
	float maxMoveX = 700f;
	float minLifetime = 35f;
	float maxLifetime = 40f;
	int minSize = 20;
	int maxSize = 70;
	void Start() {
        // Real time keeps clouds coming while Time.timeScale is zero, and the first cloud appears
        // on the first Update.
        nextCloudTime = Time.realtimeSinceStartup;
    }
	void Update () {
		if (Time.realtimeSinceStartup >= nextCloudTime) {
			lastCloudTime = Time.realtimeSinceStartup;
            nextCloudTime = lastCloudTime + Random.Range(minInterval, maxInterval);
			GenerateCloud();
		}
	}
	void GenerateCloud() {
        GameObject cloud = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI, "UI_Cloud", null);
		cloud.transform.SetParent(transform);
		cloud.transform.localScale = Vector3.one;
		cloud.transform.localEulerAngles = Vector3.zero;
		RectTransform t = (RectTransform)cloud.transform;
		float val = Random.Range(minSize, maxSize + 1);
		// Rounds the integer size from 20 to 70 to a multiple of ten, and a remainder of exactly 5
		// rounds down: 47 becomes 50, 45 becomes 40.
		if (val%10f > 5f) {
			val = val + (10f - val % 10f);
		}
		else {
			val = val - (val % 10f);
		}
		t.sizeDelta = new Vector2(val, val);
		Vector3 pos = new Vector3(0f, Random.Range(-15,25), 0f);
		cloud.transform.localPosition = pos;
		// Alpha comes from the size through GetLinearlyInterpolatedYForX with the points (20, 0.4)
		// and (60, 1).
		cloud.GetComponent<UICloud>().Init(Random.Range(minLifetime, maxLifetime),Random.Range(minMoveX, maxMoveX), VELTEREL_Utilities.GetLinearlyInterpolatedYForX(val, 20f, 0.4f, 60f, 1f));
	}
}
