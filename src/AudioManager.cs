/*
 * Plays sound effects and playlist music through a pool of AudioSource components on this
 * GameObject, and applies saved volume settings to the mixer. GetSource moves a source out of the
 * pool and into playingSources or loopingSources for effects, or into playListSource for music.
 * PlayClipAndReturn and StopPlayList put sources back. Volume fades use LeanTween value tweens.
 * isBusyStoppingAudioSources marks a stop in progress, and the playlist coroutine waits for it to
 * clear. pausedStateList keeps paused sources counted as busy, because a paused source reports
 * isPlaying false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

public class AudioManager : VELTEREL_WB_Singleton<AudioManager>, IInitCallBack
{
    public enum SourceType { Music, SFX }

    public int InitialPoolSize;
    public AudioMixer masterMixer;
    public AudioMixerGroup musicGroup;
    public AudioMixerGroup soundEffectsGroup;

    /// <summary>
    /// Idle sources. GetSource takes them from the end of the list.
    /// </summary>
    public List<AudioSource> audioSourcePool = new List<AudioSource>();
    /// <summary>
    /// Non-looping effect sources currently in use. Looping ones go to loopingSources, and the
    /// music source is in neither list.
    /// </summary>
    public List<AudioSource> playingSources = new List<AudioSource>();
    public List<AudioSource> loopingSources = new List<AudioSource>();
    /// <summary>
    /// Filled by PauseAllAudio and emptied by ResumeAllAudio. The polling loops read it so that a
    /// paused source is not treated as finished.
    /// </summary>
    private List<AudioSource> pausedStateList = new List<AudioSource>();
    private float fadeOutDuration = .25f;
    private float fadeInDuration = 1f;

    /// <summary>
    /// While set, StopAllAudio and StopMusic start no second stop and call their callback at once.
    /// </summary>
    private bool isBusyStoppingAudioSources;
    private bool isPlayingMusic;
    private Coroutine playlistCoroutine;
    private AudioSource playListSource;
    /// <summary>
    /// The uniqueId of the current playlist fade-out, kept so that StopPlayList can cancel it. It
    /// is -1 before the first fade.
    /// </summary>
    private int playListFadeId = -1;

    private bool didTouchUI;
    private const float musicSourceVolume = 0.75f;
    private string audioPath = "Audio/";

    /// <summary>
    /// A failed Resources.Load is cached as null too, so a missing name is not loaded again and
    /// only yields null from PlayAudioClip.
    /// </summary>
    private Dictionary<string, AudioClip> soundCache = new Dictionary<string, AudioClip>();

    public void Init(Action callBack)
    {
        // The pool is built before volumes are applied and before Init reports completion, so
        // sources exist when callers start playing.
        LoadAudioSourcePool();

        InitSoundVolumes();
        SceneManager.sceneLoaded += SceneManager_sceneLoaded;

        callBack();
        InitComplete();
    }

    /// <summary>
    /// Mixer values are applied again on every scene load.
    /// </summary>
    private void SceneManager_sceneLoaded(Scene scene, LoadSceneMode mode)
    {
        InitSoundVolumes();
    }

    private void GameManager_resumeGame()
    {
        InitSoundVolumes();
    }

    private void GameManager_pauseGame()
    {
        // Silences only the effects group. GameManager_resumeGame restores every level from
        // PlayerPrefs.
        masterMixer.SetFloat("sfxVol", -80f);
    }

	private void InitComplete()
	{
		UISplashScreen.UnRegisterSingleton(this.gameObject);
	}

    private void InitSoundVolumes()
    {
        // Saved values are mixer decibels; 0 is full level and -80 is treated as silent. The
        // settings sliders' minimum of -40 stands for silence.
        float musicVolume = PlayerPrefs.GetFloat("MusicVolume", 0f);
        float sfxVolume = PlayerPrefs.GetFloat("SFXVolume", 0f);
        // Example: a saved -40 becomes -80 (silent), while a saved -12 is applied as -12.
        masterMixer.SetFloat("musicVol", musicVolume == -40f ? -80f : musicVolume);
        masterMixer.SetFloat("sfxVol", sfxVolume == -40f ? -80f : sfxVolume);

        int muteOn = PlayerPrefs.GetInt("MuteToggle", 0);
        // Mute overrides both sliders by setting the master group to -80 whatever they hold.
        masterMixer.SetFloat("masterVol", muteOn == 1 ? -80f : 0f);
    }

    private void Update()
    {
    }

	/// <summary>
	/// Returns the source so the caller can stop it, or null for a null clip without taking a
	/// source. Playback starts inside PlayClipAndReturn after the delay, so the returned source may
	/// not be playing yet.
	/// </summary>
	public AudioSource PlayAudioClip(AudioClip clip, float volume = 1f, float pitch = 1f, bool isLoop = false, bool isFadeIn = false, LeanTweenType fadeType = LeanTweenType.linear, float delay = 0f)
	{
        AudioSource retVal = null;
        if(clip != null)
        {
            retVal = GetSource(SourceType.SFX, isLoop);
            retVal.loop = isLoop;
            retVal.clip = clip;
            retVal.pitch = pitch;

            if (!isFadeIn)
            {
                retVal.volume = volume;
            }
            else
            {
                retVal.volume = 0f;
                // The tween starts at once rather than after the delay: with delay 2 s, the 1 s
                // fade from 0 to volume is over before the clip starts.
                LeanTween.value(base.gameObject, (float val) => { retVal.volume = val; }, retVal.volume, volume, fadeInDuration).setEase(fadeType);
            }

            StartCoroutine(PlayClipAndReturn(retVal, delay));
        }
        return retVal;
	}

    /// <summary>
    /// The current playlist is faded out first. The new source is taken only in the completion
    /// callback, after the old one has gone back to the pool. A null list does nothing.
    /// </summary>
    public void PlayPlayList(List<AudioClip> clips, float volume = musicSourceVolume, bool isLoop = true, bool isRandom = false)
    {
        if(clips != null)
        {
            isBusyStoppingAudioSources = true;
            StopPlayList(() => {

                isBusyStoppingAudioSources = false;
                // playListSource is assigned inside the argument, so pause, resume and the next
                // stop can reach the new source.
                playlistCoroutine = StartCoroutine(PlayListOfAudioClips(clips, playListSource = GetSource(SourceType.Music, false), volume, isLoop, isRandom));
            });
        }
    }

    /// <summary>
    /// Example: "Jump" loads "Audio/Jump" on first use and is read from soundCache after that.
    /// </summary>
    public AudioSource PlayAudioClip(string clipName, float volume = 1f, float pitch = 1f, bool isLoop = false, bool isFadeIn = false, LeanTweenType fadeType = LeanTweenType.linear, float delay = 0f)
    {
        AudioClip clip;
        if (!soundCache.ContainsKey(clipName))
        {
            clip = Resources.Load<AudioClip>(audioPath + clipName);
            soundCache.Add(clipName, clip);
        }
        else
        {
            clip = soundCache[clipName];
        }

        if(clip != null)
        {
            return PlayAudioClip(clip, volume, pitch, isLoop, isFadeIn, fadeType, delay);
        }
        return null;
    }

    /// <summary>
    /// Routes the source to the effects group and hands it to PlayClipAndReturn, which returns it
    /// to the pool once it has finished.
    /// </summary>
    public void PlayAudioSource(AudioSource s)
    {
        if(s != null && s.clip != null)
        {
            ConnectSourceToGroup(s, SourceType.SFX);
            s.Play();
            StartCoroutine(PlayClipAndReturn(s));
        }
    }

    /// <summary>
    /// The source is taken and registered but not played. It goes back to the pool only through
    /// PlayClipAndReturn, for example via PlayAudioSource. The clip may be null if the load failed.
    /// </summary>
    public AudioSource GetNewAudioSourceWithClip(string clipName, bool isLoop = false)
    {
        AudioClip clip;
        if (!soundCache.ContainsKey(clipName))
        {
            clip = Resources.Load<AudioClip>(audioPath + clipName);
            soundCache.Add(clipName, clip);
        }
        else
        {
            clip = soundCache[clipName];
        }

        AudioSource s = GetSource(SourceType.SFX, isLoop);
        s.loop = isLoop;
        s.clip = clip;
        s.volume = 1f;

        return s;
    }

    public void SetMusicVolume(float percent)
    {
        // Scales the current volume rather than setting it, so repeated calls compound. Example:
        // 0.5 applied to 0.75 gives 0.375, and a second 0.5 gives 0.1875.
        if (playListSource != null)
            playListSource.volume = percent * playListSource.volume;
    }

    public void StopAudioSource(AudioSource s, float fadeDuration = .5f)
    {
        if(s != null)
        {
            // Only tracked effect sources are faded; the music source and unknown sources are
            // ignored. The fade only stops the source, and PlayClipAndReturn then sees it has
            // stopped and returns it to the pool.
            if(playingSources.Contains(s))
            {
                FadeOutSourceAndStop(s, fadeDuration);
            }
            else if(loopingSources.Contains(s))
            {
                FadeOutSourceAndStop(s, fadeDuration);
            }
        }
    }

    /// <summary>
    /// Stops the playlist, fades every effect over 0.25 s, then waits in WaitForAllAudioToBeStopped
    /// before calling back. If a stop is already in progress, the callback runs immediately without
    /// waiting.
    /// </summary>
    public void StopAllAudio(Action callback)
    {
        if(!isBusyStoppingAudioSources)
        {
            isBusyStoppingAudioSources = true;
            StopPlayList(() => {

                for (int i = 0; i < playingSources.Count; ++i)
                {
                    FadeOutSourceAndStop(playingSources[i], fadeOutDuration);
                }

                for (int i = 0; i < loopingSources.Count; ++i)
                {
                    FadeOutSourceAndStop(loopingSources[i], fadeOutDuration);
                }

                StartCoroutine(WaitForAllAudioToBeStopped(callback));
            });
        }
        else
        {
            callback();
        }
    }

    public void StopMusic(Action callback)
    {
        if (!isBusyStoppingAudioSources)
        {
            // The flag is cleared in the fade's completion callback, before the caller's callback
            // runs.
            isBusyStoppingAudioSources = true;
            StopPlayList(() =>
            {
                isBusyStoppingAudioSources = false;
                callback();
            });
        }
        else
        {
            callback();
        }
    }

    /// <summary>
    /// Pausing makes isPlaying false, so without the pausedStateList entries the polling coroutines
    /// would return these sources to the pool.
    /// </summary>
    public void PauseAllAudio()
    {
        for (int i = 0; i < playingSources.Count; ++i)
        {
            playingSources[i].Pause();
            pausedStateList.Add(playingSources[i]);
        }

        for (int i = 0; i < loopingSources.Count; ++i)
        {
            loopingSources[i].Pause();
            pausedStateList.Add(loopingSources[i]);
        }

        if(playListSource != null && playListSource.isPlaying)
        {
            playListSource.Pause();
            pausedStateList.Add(playListSource);
        }
    }

    public void ResumeAllAudio()
    {
        for (int i = 0; i < playingSources.Count; ++i)
        {
            playingSources[i].UnPause();

            // remove from paused state list
            if (pausedStateList.Contains(playingSources[i]))
            {
                pausedStateList.Remove(playingSources[i]);
            }
        }

        for (int i = 0; i < loopingSources.Count; ++i)
        {
            loopingSources[i].UnPause();

            // remove from paused state list
            if (pausedStateList.Contains(loopingSources[i]))
            {
                pausedStateList.Remove(loopingSources[i]);
            }
        }

        // Unlike PauseAllAudio, this does not check isPlaying, so a stopped music source is simply
        // unpaused again.
        if (playListSource != null)
        {
            playListSource.UnPause();

            // remove from paused state list
            if (pausedStateList.Contains(playListSource))
            {
                pausedStateList.Remove(playListSource);
            }
        }
    }

    public bool IsMusicPlaying()
    {
        if(playListSource != null && playListSource.isPlaying)
        {
            return true;
        }
        return false;
    }

    private void StopPlayList(Action callback)
    {
        // Any exception from StopCoroutine is swallowed. The finally block still clears the
        // reference, so the old playlist coroutine is never stopped twice.
        try
        {
            if (playlistCoroutine != null)
            {
                StopCoroutine(playlistCoroutine);
            }
        }
        catch { }
        finally
        {
            playlistCoroutine = null;
        }

        if (playListSource != null)
        {
            // A fade still running from an earlier stop is replaced, so only the latest caller is
            // called back.
            LeanTween.cancel(playListFadeId);
            // The completion closure reads the playListSource field when the fade ends, stops that
            // source, returns it to the pool, and only then calls back.
            playListFadeId = LeanTween.value(this.gameObject, (float val) => { playListSource.volume = val; }, playListSource.volume, 0f, fadeOutDuration)
                .setOnComplete(() => { playListSource.Stop(); ReturnSourceToPool(playListSource); playListSource = null; callback(); }).uniqueId;
        }
        else
        {
            // With no music source, the callback runs at once with no fade.
            callback();
        }
    }

    private bool GetPauseStateOf(AudioSource s)
    {
        if (pausedStateList.Contains(s))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Waits until a pending stop has finished, then plays each clip on a non-looping source, so
    /// the coroutine itself advances the list. The outer do-while repeats the whole list for as
    /// long as loop is true.
    /// </summary>
    private IEnumerator PlayListOfAudioClips(List<AudioClip> clips, AudioSource s, float volume, bool loop, bool isRandom)
    {
        if (clips.Count > 0)
        {            
            // wait until all audio sources are stopped
            while(isBusyStoppingAudioSources)
            {
                // PlayPlayList clears the flag before starting this coroutine. The wait matters
                // when another stop began in the meantime.
                yield return null;
            }

            // set looping mode on our source
            s.loop = false;
            s.volume = volume;

            // shuffle list

            if(isRandom)
            {
                RandomizePlaylist(clips);
            }

            // With loop false the list is played once.
            do
            {
                for (int i = 0; i < clips.Count; ++i)
                {
                    s.clip = clips[i];
                    s.Play();
                    // Polling once a second means the next clip can start up to 1 s after the
                    // previous one ends. A paused source holds the loop on the current clip.
                    while (s.isPlaying || GetPauseStateOf(s))
                    {
                        yield return new WaitForSeconds(1f);
                    }
                }
            } while (loop);
        }
        yield return null;
    }

    private IEnumerator WaitForAllAudioToBeStopped(Action callback)
    {
        // Waits 0.25 + 1 = 1.25 s, which covers the 0.25 s fades that StopAllAudio started, before
        // clearing the busy flag.
        yield return new WaitForSeconds(fadeOutDuration + 1f);
        isBusyStoppingAudioSources = false;
        callback();
    }

    /// <summary>
    /// Only stops the source. Returning it to the pool is left to the coroutine that polls it.
    /// </summary>
    private void FadeOutSourceAndStop(AudioSource s, float fadeDuration)
    {
        LeanTween.value(this.gameObject, (float val) => { s.volume = val; }, s.volume, 0f, fadeDuration)
            .setOnComplete(() => { s.Stop(); });
    }

    private void RandomizePlaylist(List<AudioClip> clips)
    {
        clips = VELTEREL_Utilities.ShuffleList(clips);
    }

    /// <summary>
    /// When the pool is empty, a new component is added. Later returns put it in the pool too, so
    /// the pool can grow past InitialPoolSize.
    /// </summary>
    private AudioSource GetSource(SourceType type, bool isLoop)
    {
        // get an audio source from our pool
        // if we run out! allocate a new one

        AudioSource returnSource;
        if(audioSourcePool.Count > 0)
        {
            returnSource = audioSourcePool[audioSourcePool.Count - 1];
            audioSourcePool.RemoveAt(audioSourcePool.Count - 1);
        }
        else
        {
            returnSource = this.gameObject.AddComponent<AudioSource>();
        }

        if (type == SourceType.SFX)
        {
            if (isLoop)
            {
                loopingSources.Add(returnSource);
            }
            else
            {
                playingSources.Add(returnSource);
            }
        }

        ConnectSourceToGroup(returnSource, type);
        return returnSource;
    }

    private void ConnectSourceToGroup(AudioSource source, SourceType type)
    {
        switch(type)
        {
            case SourceType.Music:
                source.outputAudioMixerGroup = musicGroup;
                break;
            case SourceType.SFX:
                source.outputAudioMixerGroup = soundEffectsGroup;
                break;
        }
    }

    private void LoadAudioSourcePool()
    {
        // InitialPoolSize is set in the inspector. Zero gives an empty pool, and every request
        // then adds a component.
        for (int i = 0; i < InitialPoolSize; ++i)
        {
            AudioSource s = this.gameObject.AddComponent<AudioSource>();
            audioSourcePool.Add(s);
        }
    }

    private void ReturnSourceToPool(AudioSource s)
    {
        // The Contains check keeps a source from being pooled twice when two paths return it.
        // Volume is not reset here; every path that takes a source from the pool sets its volume.
        if (s != null && !audioSourcePool.Contains(s))
        {
            // clear current clip
            s.clip = null;
            s.pitch = 1f;
            s.loop = false;
            s.Stop();
            audioSourcePool.Add(s);

            // remove it from the list of playing sources or looping sources, return it to pool instead
            if (playingSources.Contains(s))
            {
                playingSources.Remove(s);
            }
            else if (loopingSources.Contains(s))
            {
                loopingSources.Remove(s);
            }
        }
    }

    private IEnumerator PlayClipAndReturn(AudioSource s, float delay = 0f)
    {
        if(delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }

        s.Play();
        // Checks every 0.5 s. A stopped source leaves the loop, while a paused one stays in it
        // through pausedStateList.
        while (s.isPlaying || GetPauseStateOf(s))
        {
            yield return new WaitForSeconds(0.5f);
        }
        ReturnSourceToPool(s);
    }
}
