/*
 * Keeps the score of one game session in one of two modes and writes it to the saved highscore
 * when the session ends. IncreaseScore adds discrete points, with a combo bonus for consecutive
 * perfect hits, and raises events, a haptic pulse and a sound for each hit. In Continuous mode,
 * Update instead recomputes a separate score every frame from how far distanceScoringObj has moved
 * along its local z axis. EndSession compares the active mode's score with the stored highscore,
 * saves it, logs statistics and resets the score and combo counters, so it belongs after the last
 * score change of a game.
 */
using UnityEngine;
using System;
using MoreMountains.NiceVibrations;

public class ScoringSystem : VELTEREL_WB_Singleton<ScoringSystem>, IInitCallBack
{
	
	public ScoringSystemType scoringType;
	private int _sessionScore;
	public static event Action onScoreUpdated;
	public static event Action<int> onPerfectScore;
	public static event Action<int> onNormalScore;
	/// <summary>
	/// Count of consecutive perfect hits, capped at 5 and reset to 0 by any normal hit; PlaySFX
	/// uses it to pick the clip.
	/// </summary>
	private int _combo;
	public int SessionScore { get {return _sessionScore;}}
	public int ContinuousSessionScore { get {return _continuousSessionScore;}}
	private int _continuousSessionScore;
	private const float continuousScoreMult = 5f;
	public bool isBest;
	public GameObject distanceScoringObj;
	
	public void Init (Action callBack)
	{
		callBack.Invoke();
		UISplashScreen.UnRegisterSingleton(gameObject);
	}

	void Update ()
	{
		if (scoringType == ScoringSystemType.Single) {
			return;
		}
		if(distanceScoringObj == null) {
			return;
		}
		if (!VELTEREL_WB_Singleton<GameManager>.Instance.isGameInProgress) {
			return;
		}
		// Distance times a multiplier chosen by the current Fuel upgrade level, truncated by the
		// cast, so z 12.7 with multiplier 2 gives 25; the value is overwritten each frame, not
		// accumulated.
		_continuousSessionScore = (int)(distanceScoringObj.transform.localPosition.z * VELTEREL_WB_Singleton<GameDifficultyManager>.Instance.GetDistanceMultBasedOnLevel(VELTEREL_WB_Singleton<GameManager>.Instance.GetCurrUpgradeLevelFor(UpgradeType.Fuel)));
	}

	public void IncreaseScore (int amt, bool isPerfect = false)
	{
		if (isPerfect) {
			_combo++;
			if (_combo > 5) {
				_combo = 5;
			}
			// Example: the third perfect hit in a row with amt 1 adds 1 + 3 = 4, and from the
			// fifth hit on the bonus stays at 5.
			_sessionScore+=amt+_combo;
			if (onPerfectScore != null) {
				onPerfectScore(_combo);
			}
			if (VELTEREL_WB_Singleton<GameManager>.Instance.canVibrate) {
				MMVibrationManager.Haptic(HapticTypes.HeavyImpact);
			}
		} else {
			_combo = 0;
			_sessionScore += amt;
			if (VELTEREL_WB_Singleton<GameManager>.Instance.canVibrate) {
				MMVibrationManager.Haptic(HapticTypes.Selection);
			}
			if (onNormalScore != null) {
				onNormalScore(amt);
			}
		}
		if (onScoreUpdated != null) {
			onScoreUpdated();
		}
		PlaySFX();
	}

	private void PlaySFX ()
	{
		if (_combo == 0) {
			VELTEREL_WB_Singleton<AudioManager>.Instance.PlayAudioClip("BlockStop1", 0.65f, 1f, false, false, LeanTweenType.linear, 0f);
		} else {
			// Combo values 1 to 5 select clips named combo1 to combo5.
			VELTEREL_WB_Singleton<AudioManager>.Instance.PlayAudioClip("combo" + _combo, 0.65f, 1f, false, false, LeanTweenType.linear, 0f);
		}
	}

	private float GetSFXPitch ()
	{
		// Pitch starts at 0.35 and rises 0.03 per point, so it reaches the cap of 1 from a score
		// of 22.
		float pitch = 0.35f + (_sessionScore * 0.03f);
		if (pitch > 1) {
			pitch = 1;
		}
		return pitch;
	}

	public void EndSession ()
	{
		float currHS = GameDataManager.Instance.GetHighscore();
		if (scoringType == ScoringSystemType.Single) {
			if(_sessionScore > currHS) { 
				isBest = true;
			} else {
				isBest = false;
			}
			GameDataManager.Instance.SetHighscore(_sessionScore);
		} else if (scoringType == ScoringSystemType.Continuous) {
			if(_continuousSessionScore > currHS) { 
				// Level-up is flagged only when the run is a new best and also reaches
				// GameManager's next target score.
				if (_continuousSessionScore >= VELTEREL_WB_Singleton<GameManager>.Instance.GetNextTargetScore()) {
					VELTEREL_WB_Singleton<GameManager>.Instance.showLevelUp = true;
				}
				isBest = true;
			} else {
				isBest = false;
			}
			GameDataManager.Instance.SetHighscore(_continuousSessionScore);
		}

		GameStatistics.Instance.LogIncreasingStat("STAT_PLAY_COUNT", 1);
		GameStatistics.Instance.LogMaxStat("STAT_HIGHSCORE", GameDataManager.Instance.GetHighscore());
		
		// Cleared after saving so the next session starts from zero; GetSessionScore returns 0
		// until scoring resumes.
		_sessionScore = 0;
		_continuousSessionScore = 0;
		_combo = 0;

		
	}

	public int GetSessionScore ()
	{
		// Returns the score of whichever mode is active; any other mode value gives 0.
		if (scoringType == ScoringSystemType.Continuous) {
			return _continuousSessionScore;
		} else if (scoringType == ScoringSystemType.Single) {
			return _sessionScore;
		}
		return 0;
	}

	public int GetCombo ()
	{
		return _combo;
	}

}
