// Stand-in for the VoxelBusters Native Plugins (VoxelBusters.NativePlugins): share sheet, local notifications and the rate-the-app prompt.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using VoxelBusters.NativePlugins;

// The binding is global: RateUsPopup calls it without importing the plugin's namespace.
public static class NPBinding
{
    public static Sharing Sharing { get; } = new Sharing();
    public static UserInterface UI { get; } = new UserInterface();
    public static NotificationService NotificationService
    {
        get { return NotificationService.Current(); }
    }
    public static Utility Utility { get; } = new Utility();
}

namespace VoxelBusters.NativePlugins
{
    public enum eShareResult { CLOSED }

    public class ShareSheet
    {
        public string Text { get; set; }
        public string URL { get; set; }
    }

    public class Sharing
    {
        public void ShowView(ShareSheet sheet, Action<eShareResult> onCompletion)
        {
            Debug.Log("Share sheet: " + sheet.Text + " " + sheet.URL);
            onCompletion(eShareResult.CLOSED);
        }
    }

    public class UserInterface
    {
        public void SetPopoverPointAtLastTouchPosition()
        {
        }
    }

    [Flags]
    public enum NotificationType { Badge = 1, Sound = 2, Alert = 4 }

    public enum eNotificationRepeatInterval { NONE, WEEK }

    public class CrossPlatformNotification
    {
        internal string id;

        public string AlertBody { get; set; }
        public DateTime FireDate { get; set; }
        public eNotificationRepeatInterval RepeatInterval { get; set; }
        public IDictionary UserInfo { get; set; }
        public string SoundName { get; set; }
        public iOSSpecificProperties iOSProperties { get; set; }
        public AndroidSpecificProperties AndroidProperties { get; set; }

        public string GetNotificationID()
        {
            return id;
        }

        public class iOSSpecificProperties
        {
            public bool HasAction { get; set; }
            public string AlertAction { get; set; }
        }

        public class AndroidSpecificProperties
        {
            public string ContentTitle { get; set; }
            public string TickerText { get; set; }
            public string LargeIcon { get; set; }
        }
    }

    // A hidden object of the running engine, so that a fresh engine starts with no notifications and no listeners.
    public class NotificationService : MonoBehaviour
    {
        Action<CrossPlatformNotification> launched;

        public static event Action<CrossPlatformNotification> DidLaunchWithLocalNotificationEvent
        {
            add { Current().launched += value; }
            remove { Current().launched -= value; }
        }

        public static event Action<CrossPlatformNotification> DidReceiveLocalNotificationEvent
        {
            add { }
            remove { }
        }

        public readonly List<CrossPlatformNotification> Scheduled = new List<CrossPlatformNotification>();

        internal static NotificationService Current()
        {
            return EngineHost.Service<NotificationService>("Notifications");
        }

        public void RegisterNotificationTypes(NotificationType types)
        {
        }

        public string ScheduleLocalNotification(CrossPlatformNotification notification)
        {
            notification.id = (Scheduled.Count + 1).ToString();
            Scheduled.Add(notification);
            Debug.Log("Notification " + notification.id + " scheduled for " + notification.FireDate.ToString("O") + ": " + notification.AlertBody);
            return notification.id;
        }

        /// <summary>For whoever plays the device (tests, host): the game is opened from the scheduled notification with this id.</summary>
        public void LaunchFrom(string notificationId)
        {
            CrossPlatformNotification notification = Scheduled.Find(n => n.id == notificationId);
            if (launched != null) EngineHost.HandleInput(() => launched(notification));
        }
    }

    public class Utility
    {
        public RateMyApp RateMyApp { get; } = new RateMyApp();
    }

    public class RateMyApp
    {
        /// <summary>The review view (the RateUsPopup object), handed in by the main scene.</summary>
        public static GameObject ReviewView { get; set; }

        GameObject shown;

        /// <summary>A copy of the review view while the game is neither rated nor put off, one at a time.</summary>
        public GameObject AskForReview(int level, bool rated, bool notNow)
        {
            if (rated || notNow || ReviewView == null || shown != null) return null;
            shown = UnityEngine.Object.Instantiate(ReviewView);
            shown.SetActive(true);
            return shown;
        }

        public void OnPressingRateItButton()
        {
            Debug.Log("RateMyApp: rate it");
        }

        public void OnPressingRemindMeLaterButton()
        {
            Debug.Log("RateMyApp: remind me later");
        }
    }
}
