/*
 * Asks GameManager to change the weather the first time the local player enters this trigger;
 * ResetToDefaults arms it again.
 */
using System.Collections; using System.Collections.Generic; using UnityEngine;

public class WeatherChanger : MonoBehaviour, IResetToDefaults {
	bool entered;
	void OnTriggerEnter(Collider col) {
		if (col.gameObject == GameManager.Instance.LocalPlayer && !entered) {
			entered = true;
			ChangeWeather();
		}
	}
	void ChangeWeather() {
		GameManager.Instance.ChangeWeather();
	}
	public void ResetToDefaults() {
		entered = false;
	}
}
