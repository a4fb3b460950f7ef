using UnityEngine;

/// <summary>
/// Achievements on the social platform. The game defines no achievements, so a refresh has nothing
/// to report.
/// </summary>
public class VELTEREL_AchievementsManager : VELTEREL_WB_Singleton<VELTEREL_AchievementsManager>
{
	public void RefreshAchievements ()
	{
		Debug.Log("Achievements refreshed: none defined");
	}
}
