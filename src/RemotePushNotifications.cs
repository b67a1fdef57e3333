/*
 * Sets up Parse push for this install. Start configures the client, caches the current
 * installation and hooks a handler that forwards a payload's objectId to
 * DisplayRichMessageWithObjectId. After a wait, DelayChannels subscribes an installation that has
 * no channels to one named after the device language. GetLanguage and GetISO3Language read the
 * default Java locale through JNI and return fixed strings if any step throws.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using Parse;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RemotePushNotifications : MonoBehaviour
{
    ParseInstallation installation;

    [SerializeField]
    private ObscuredString ApplicationID = "YOUR_PARSE_APPLICATION_ID";
    [SerializeField]
    private ObscuredString DotNetKey = string.Empty;

    void Start()
    {
        ParseClient.Initialize(new ParseClient.Configuration
        {
            ApplicationId = ApplicationID,
            WindowsKey = DotNetKey,
            Server = "https://parseapi.back4app.com/"
        });
        // The coroutine yields before it touches installation, so the assignment just below is
        // done by the time it reads it.
        StartCoroutine(DelayChannels(2.0f));
        installation = ParseInstallation.CurrentInstallation;

        ParsePush.ParsePushNotificationReceived += (sender, args) =>
        {
            IDictionary<string, object> data = args.Payload;
            object objectId = null;
            if (data.TryGetValue("objectId", out objectId))
            {
                // A non-string objectId arrives as null through the as cast.
                DisplayRichMessageWithObjectId(objectId as string);
            }
        };
    }
    IEnumerator DelayChannels(float time)
    {
        // The wait is a fixed 15 seconds, whatever time is passed.
        yield return new WaitForSeconds(15.0f);
        if (installation.Channels != null)
        {
            Debug.Log("Channel " + installation.Channels);
            Debug.Log("Channel num" + installation.Channels.Count);
            for (int i = 0; i < installation.Channels.Count; i++)
            {
                Debug.Log("Channels: " + installation.Channels[i]);
            }

        }
        else
        {
            Debug.Log(string.Format("Creating new channel: {0}", GetLanguage()));
            // A device reporting "en" gets the channel "global_en"; if GetLanguage failed, it gets
            // "global_Unknown".
            installation.Channels = new List<string>
                {
                    string.Format("global_{0}",GetLanguage())
                };
            installation.SaveAsync();
        }
    }

    public static string GetLanguage()
    {
        try
        {
            AndroidJavaClass cls_Locale = new AndroidJavaClass("java.util.Locale");
            AndroidJavaObject obj_Locale = cls_Locale.CallStatic<AndroidJavaObject>("getDefault");
            return obj_Locale.Call<string>("getLanguage");
        }
        catch (System.Exception)
        {
            return "Unknown";
        }
    }

    public static string GetISO3Language()
    {
        try
        {
            AndroidJavaClass cls_Locale = new AndroidJavaClass("java.util.Locale");
            AndroidJavaObject obj_Locale = cls_Locale.CallStatic<AndroidJavaObject>("getDefault");
            return obj_Locale.Call<string>("getISO3Language");
        }
        catch (System.Exception)
        {
            return "Error";
        }
    }

    void DisplayRichMessageWithObjectId(string str)
    {

    }
}
