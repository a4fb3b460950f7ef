// Stand-in for the VoxelBusters Native Plugins (namespace VoxelBusters.NativePlugins) as the game
// calls it: NPBinding.NotificationService (local notifications), NPBinding.Sharing (the share sheet)
// and NPBinding.UI. It keeps what it was given - the scheduled notifications by id, the last share
// sheet shown - and answers the share completion at once.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    public enum eNotificationRepeatInterval { NONE }

    public enum eShareResult { CLOSED }

    public class CrossPlatformNotification
    {
        public class iOSSpecificProperties
        {
            public bool HasAction { get; set; }
            public int BadgeCount { get; set; }
        }

        public class AndroidSpecificProperties
        {
            public string ContentTitle { get; set; }
            public string TickerText { get; set; }
        }

        public string AlertBody { get; set; }
        public DateTime FireDate { get; set; }
        public eNotificationRepeatInterval RepeatInterval { get; set; }
        public AndroidSpecificProperties AndroidProperties { get; set; }
        public iOSSpecificProperties iOSProperties { get; set; }
    }

    public class NotificationService
    {
        int lastId;

        /// <summary>The notifications waiting to fire, by the id ScheduleLocalNotification returned.</summary>
        public readonly Dictionary<string, CrossPlatformNotification> scheduledNotifications = new Dictionary<string, CrossPlatformNotification>();

        public string ScheduleLocalNotification(CrossPlatformNotification notification)
        {
            lastId++;
            string id = lastId.ToString();
            scheduledNotifications.Add(id, notification);
            return id;
        }

        public void CancelAllLocalNotifications()
        {
            scheduledNotifications.Clear();
        }
    }

    public class ShareSheet
    {
        public string Text { get; set; }

        /// <summary>The image given to AttachImage.</summary>
        public Texture2D Image { get; private set; }

        public void AttachImage(Texture2D texture)
        {
            Image = texture;
        }
    }

    public class Sharing
    {
        public delegate void SharingCompletion(eShareResult result);

        /// <summary>The last share sheet shown.</summary>
        public ShareSheet lastShownView;

        /// <summary>Shows the sheet; with no one here to pick a service, it is closed and the completion answered.</summary>
        public void ShowView(ShareSheet view, SharingCompletion onCompletion)
        {
            lastShownView = view;
            if (onCompletion != null)
            {
                onCompletion(eShareResult.CLOSED);
            }
        }
    }

    public class NativeUI
    {
        public void SetPopoverPointAtLastTouchPosition()
        {
        }
    }

    public static class NPBinding
    {
        public static NotificationService NotificationService { get; private set; } = new NotificationService();
        public static Sharing Sharing { get; private set; } = new Sharing();
        public static NativeUI UI { get; private set; } = new NativeUI();
    }
}
