/*
 * Each time this object is enabled, waits startDelay seconds, then plays the clip named
 * audioClipName through AudioManager at the set volume.
 */
using System.Collections;
using UnityEngine;

public class AudioHelper : MonoBehaviour
{
	public string audioClipName;
	public float startDelay;
	public float volume = 1f;

	private void OnEnable()
	{
		StartCoroutine(PlayAudioClip());
	}

	private IEnumerator PlayAudioClip()
	{
		yield return new WaitForSeconds(startDelay);
		VELTEREL_WB_Singleton<AudioManager>.Instance.PlayAudioClip(audioClipName, volume);
	}
}
