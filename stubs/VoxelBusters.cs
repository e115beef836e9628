// Stand-in for the VoxelBusters Native Plugins (VoxelBusters.NativePlugins): share sheet, local notifications and the rate-the-app prompt.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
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
            // No sheet is shown in this stub: the text is logged and the callback runs at once
            // with CLOSED, while the plugin waits for the user to dismiss the native share view.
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

    // A hidden object of the running engine, so that a fresh engine starts with no listeners; the scheduled
    // notifications are kept in the data folder, as a phone keeps them when the game closes.
    public class NotificationService : MonoBehaviour
    {
        Action<CrossPlatformNotification> launched;
        bool loaded;

        public static event Action<CrossPlatformNotification> DidLaunchWithLocalNotificationEvent
        {
            add { Current().launched += value; }
            remove { Current().launched -= value; }
        }

        public static event Action<CrossPlatformNotification> DidReceiveLocalNotificationEvent
        {
            // Handlers given to this event are dropped, so they never run in this stub, unlike the
            // plugin, which calls them when a notification arrives while the game is open.
            add { }
            remove { }
        }

        public readonly List<CrossPlatformNotification> Scheduled = new List<CrossPlatformNotification>();

        static string FilePath => Path.Combine(EngineHost.DataFolder, "notifications.txt");

        internal static NotificationService Current()
        {
            NotificationService service = EngineHost.Service<NotificationService>("Notifications");
            if (!service.loaded) service.Load();
            return service;
        }

        void Load()
        {
            loaded = true;
            if (!File.Exists(FilePath)) return;
            foreach (string line in File.ReadAllLines(FilePath))
            {
                string[] fields = line.Split('\t').Select(Uri.UnescapeDataString).ToArray();
                var userInfo = new Dictionary<string, string>();
                for (int i = 4; i + 1 < fields.Length; i += 2) userInfo[fields[i]] = fields[i + 1];
                Scheduled.Add(new CrossPlatformNotification
                {
                    id = fields[0], FireDate = DateTime.Parse(fields[1], null, DateTimeStyles.RoundtripKind),
                    RepeatInterval = Enum.Parse<eNotificationRepeatInterval>(fields[2]), AlertBody = fields[3], UserInfo = userInfo
                });
            }
        }

        void Save()
        {
            File.WriteAllLines(FilePath, Scheduled.Select(n => string.Join("\t",
                new[] { n.id, n.FireDate.ToString("O"), n.RepeatInterval.ToString(), n.AlertBody ?? "" }
                    .Concat((n.UserInfo ?? new Hashtable()).Keys.Cast<object>().SelectMany(k => new[] { k.ToString(), n.UserInfo[k]?.ToString() ?? "" }))
                    .Select(Uri.EscapeDataString))));
        }

        public void RegisterNotificationTypes(NotificationType types)
        {
        }

        /// <summary>
        /// Notifications are only stored, saved and logged here; none is ever shown at its
        /// FireDate, and LaunchFrom is the only way one reaches the launch handlers.
        /// </summary>
        public string ScheduleLocalNotification(CrossPlatformNotification notification)
        {
            notification.id = (Scheduled.Count + 1).ToString();
            Scheduled.Add(notification);
            Save();
            Debug.Log("Notification " + notification.id + " scheduled for " + notification.FireDate.ToString("O") + ": " + notification.AlertBody);
            return notification.id;
        }

        /// <summary>For whoever plays the device (tests, host): the game is opened from the scheduled notification with this id; false when none has it.</summary>
        public bool LaunchFrom(string notificationId)
        {
            CrossPlatformNotification notification = Scheduled.Find(n => n.id == notificationId);
            if (notification == null) return false;
            if (launched != null) EngineHost.HandleInput(() => launched(notification));
            return true;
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
