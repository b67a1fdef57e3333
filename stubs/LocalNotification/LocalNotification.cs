// Stand-in for the Android local-notifications plugin (class LocalNotification); nothing reaches a
// device: scheduled and cancelled notifications are recorded in the public lists below.
using System.Collections.Generic;
using UnityEngine;

public class LocalNotification
{
    public enum NotificationExecuteMode { Inexact }

    public class Scheduled
    {
        public int id;
        public long delay;      // seconds from now
        public string title;
        public string message;
    }

    public static readonly List<Scheduled> ScheduledNotifications = new List<Scheduled>();
    public static readonly List<int> CancelledNotifications = new List<int>();

    /// <summary>
    /// bgColor, sound, vibrate, lights, bigIcon and executeMode are ignored in this stub, whereas
    /// the plugin hands them to Android with the notification.
    /// </summary>
    public static void SendNotification(int id, long delay, string title, string message, Color32 bgColor, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "", NotificationExecuteMode executeMode = NotificationExecuteMode.Inexact)
    {
        ScheduledNotifications.Add(new Scheduled { id = id, delay = delay, title = title, message = message });
        Debug.Log("LocalNotification.SendNotification: " + id + " in " + delay + " s: " + title);
    }

    public static void CancelNotification(int id)
    {
        CancelledNotifications.Add(id);
        Debug.Log("LocalNotification.CancelNotification: " + id);
    }

    internal static void Reset()
    {
        ScheduledNotifications.Clear();
        CancelledNotifications.Clear();
    }
}
