/*
 * Keeps one scheduled local notification. Start cancels the one whose ID was stored in
 * ObscuredPrefs, then a coroutine schedules a new one and stores its ID, so each launch pushes the
 * notification back to a full delay from now.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using UnityEngine;

public class PushNotificationScript : MonoBehaviour
{
    [SerializeField]
    private int hours;
    [SerializeField]
    private int minutes;
    [SerializeField]
    private int seconds;
    [SerializeField]
    private string titleText = "Gumball something";
    [SerializeField]
    private string messageText = "This is the message that they'll see";

    [SerializeField, Space(10), Header("Amount of time until notification shows up")]
    [Header("Change to test"), Header("Client wants this to be 7 days")]
    private int days = 7;

    void Start()
    {
        // -1 means no ID has been stored yet, so nothing is cancelled.
        int notificationId = ObscuredPrefs.GetInt("pushNotification", -1);

        //First Clear out all notifications
        if(notificationId != -1)
            LocalNotification.CancelNotification(notificationId);
        
        StartCoroutine(PushNextFrame(notificationId));
    }

    IEnumerator PushNextFrame(int pushNot)
    {
        yield return new WaitForSeconds(0.05f);

        // The passed ID is replaced with 1, so after the first run the stored and cancelled ID is
        // 1.
        pushNot = 1;

        // With the defaults of days 7 and the rest 0, the delay is 604800 seconds.
        System.TimeSpan tSpan = new System.TimeSpan(days, hours, minutes, seconds);

        LocalNotification.SendNotification(pushNot, (long)tSpan.TotalSeconds, titleText, messageText, new Color32(0xff, 0x44, 0x44, 255), true, true, true, string.Empty, LocalNotification.NotificationExecuteMode.Inexact);

        ObscuredPrefs.SetInt("pushNotification", pushNot);
        ObscuredPrefs.Save();
    }
}
