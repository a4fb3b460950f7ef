/*
 * Schedules a local reminder while the app is out of focus and clears notifications when focus
 * returns. Init cancels pending notifications and only then sets isInitComplete, so focus changes
 * before Init ends do nothing. On losing focus one notification is scheduled for
 * GameManager.MaxOfflineRewardsTime seconds later, and its ID is stored through GameDataManager.
 */
using System;
using VoxelBusters.NativePlugins;
using UnityEngine;

public class VELTEREL_LocalNotificationsManager : VELTEREL_WB_Singleton<VELTEREL_LocalNotificationsManager>, IInitCallBack
{
	private bool isInitComplete;
	
	public void Init (Action callBack)
	{
		CancelAllNotifications();
		UISplashScreen.UnRegisterSingleton(gameObject);
		callBack.Invoke();
		isInitComplete = true;
	}

	void OnApplicationFocus (bool hasFocus)
	{
		if (isInitComplete) {
			if (!hasFocus) {
				CreateAllNotifications();
			} else {
				CancelAllNotifications();
			}		
		}
	}

	void AskForLocalNotificationPermission ()
	{
	}

	public void CancelAllNotifications ()
	{
		NPBinding.NotificationService.CancelAllLocalNotifications();
	}

	private void CreateAllNotifications ()
	{
		// Scheduled on every loss of focus; regaining focus cancels all local notifications, this
		// one included.
		GameDataManager.Instance.SetRewardID(NPBinding.NotificationService.ScheduleLocalNotification(CreateNotification("Offline earnings", "Your offline earnings are full. Come back and collect them!", GameManager.MaxOfflineRewardsTime, eNotificationRepeatInterval.NONE)));
	}

	private CrossPlatformNotification CreateNotification (string title, string msg, long _fireAfterSec, eNotificationRepeatInterval _repeatInterval)
	{
		// iOS shows a badge of 1 and no action button, while Android gets the title as its content
		// title.
		CrossPlatformNotification.iOSSpecificProperties iosprop = new CrossPlatformNotification.iOSSpecificProperties();
		iosprop.HasAction = false;
		iosprop.BadgeCount = 1;
		
		CrossPlatformNotification.AndroidSpecificProperties androidProp = new CrossPlatformNotification.AndroidSpecificProperties ();
		androidProp.ContentTitle = title;
		androidProp.TickerText = string.Empty; 
		
		
		// Fire time is local clock time now plus the given number of seconds.
		CrossPlatformNotification notification = 
				new CrossPlatformNotification (){ 
				AlertBody = msg,
				FireDate = DateTime.Now.AddSeconds(_fireAfterSec),
				RepeatInterval = _repeatInterval,
				AndroidProperties = androidProp,
				iOSProperties = iosprop
				};
		
		return notification;


	}
}
