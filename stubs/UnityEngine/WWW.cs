// Stand-in for the Unity engine: WWW, a real HTTP GET with .NET's HttpClient, started at construction.
// Frames are simulated, so the host's next frame waits for the answer: a request is done (isDone, text,
// bytes, error) from the frame after the one that made it. texture takes the PNG's width and height.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        internal static readonly List<WWW> pending = new List<WWW>();

        readonly Task request;
        readonly int frame;
        byte[] body;
        string failure;
        bool done;
        Texture2D image;

        public WWW(string url)
        {
            this.url = url;
            frame = Time.frames;
            pending.Add(this);
            request = Task.Run(async () =>
            {
                try
                {
                    using (HttpResponseMessage response = await client.GetAsync(url))
                    {
                        body = await response.Content.ReadAsByteArrayAsync();
                        if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
                catch (Exception e)
                {
                    failure = e.Message;
                }
            });
        }

        // Called by the host at the start of each frame: requests made on earlier frames finish now.
        internal static void Settle()
        {
            foreach (WWW w in pending.ToArray())
            {
                if (w.frame >= Time.frames) continue;
                w.request.Wait();
                w.done = true;
                pending.Remove(w);
            }
        }

        public string url { get; private set; }
        public bool isDone { get { return done; } }
        public string error { get { return done ? failure : null; } }
        public byte[] bytes { get { return done && body != null ? body : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        [Obsolete("Please use WWW.text instead")]
        public string data { get { return text; } }

        // Width and height from the PNG header (IHDR); anything else gives Unity's 8x8 "?" image.
        public Texture2D texture
        {
            get
            {
                if (image != null) return image;
                byte[] b = bytes;
                int width = 8, height = 8;
                if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
                {
                    width = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
                    height = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
                }
                image = new Texture2D(width, height);
                return image;
            }
        }
    }
}
