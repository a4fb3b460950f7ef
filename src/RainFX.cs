/*
 * Shows the rain particles only while the weather is Rainy.
 */
using UnityEngine;

public class RainFX : MonoBehaviour {

	private ParticleSystem rainfx;

	void Awake()
	{
		rainfx = GetComponent<ParticleSystem>();
	}

	void OnEnable()
	{
		GameManager.onWeatherChange += GameManager_onWeatherChange;
	}

	void OnDisable()
	{
		GameManager.onWeatherChange -= GameManager_onWeatherChange;
	}

	void GameManager_onWeatherChange(WeatherType currWeather)
	{
		// Stopping first means any weather other than Rainy turns the rain off, and a repeated
		// Rainy event restarts the effect.
		rainfx.Stop();

		if (currWeather == WeatherType.Rainy)
		{
			rainfx.Play();
		}
	}

}
