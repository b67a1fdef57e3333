// Stand-in for the Parse SDK (namespace Parse): the configuration is kept, the installation and its
// channels are stored locally (in PlayerPrefs) and no server is ever called; a push reaches the game
// when it is delivered through ParsePush.Deliver.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace Parse
{
    public static class ParseClient
    {
        public struct Configuration
        {
            public string ApplicationId { get; set; }
            public string WindowsKey { get; set; }
            public string Server { get; set; }
        }

        public static Configuration CurrentConfiguration { get; private set; }

        public static void Initialize(Configuration configuration)
        {
            CurrentConfiguration = configuration;
        }

        internal static void Reset()
        {
            CurrentConfiguration = new Configuration();
        }
    }

    public class ParseInstallation
    {
        private const string ChannelsKey = "ParseInstallation.Channels";
        private static ParseInstallation current;

        public IList<string> Channels { get; set; }

        // Loaded from local storage the first time it is asked for, as the SDK does.
        public static ParseInstallation CurrentInstallation
        {
            get
            {
                if (current == null)
                {
                    current = new ParseInstallation();
                    if (PlayerPrefs.HasKey(ChannelsKey))
                        current.Channels = new List<string>(PlayerPrefs.GetString(ChannelsKey, "").Split('\n'));
                }
                return current;
            }
        }

        public Task SaveAsync()
        {
            if (Channels != null)
                PlayerPrefs.SetString(ChannelsKey, string.Join("\n", Channels));
            PlayerPrefs.Save();
            return Task.CompletedTask;
        }

        internal static void Reset()
        {
            current = null;
        }
    }

    public class ParsePushNotificationEventArgs : EventArgs
    {
        internal ParsePushNotificationEventArgs(IDictionary<string, object> payload)
        {
            Payload = payload;
        }

        public IDictionary<string, object> Payload { get; private set; }
    }

    public static class ParsePush
    {
        public static event EventHandler<ParsePushNotificationEventArgs> ParsePushNotificationReceived;

        // Hands a push (its JSON payload as a dictionary) to the game, as the device would on receipt.
        public static void Deliver(IDictionary<string, object> payload)
        {
            if (ParsePushNotificationReceived != null)
                ParsePushNotificationReceived(null, new ParsePushNotificationEventArgs(payload));
        }

        internal static void Reset()
        {
            ParsePushNotificationReceived = null;
        }
    }
}
