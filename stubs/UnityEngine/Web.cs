// Stands in for Unity's engine (UnityEngine): WWW, a real HTTP request made on a background thread and seen
// done on the frames (isDone), and WWWForm.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
        private static readonly List<Task> InFlight = new List<Task>();

        private readonly object _lock = new object();
        private bool _done;
        private byte[] _bytes = new byte[0];
        private string _error;

        public WWW(string url) : this(url, (byte[])null)
        {
        }

        public WWW(string url, byte[] postData)
        {
            lock (InFlight)
            {
                InFlight.Add(Task.Run(() => Fetch(url, postData)));
            }
        }

        // While requests are in flight, a frame lasts its real time at least, so that answers can arrive.
        internal static void WaitInFlight(float seconds)
        {
            Task[] tasks;
            lock (InFlight)
            {
                InFlight.RemoveAll(t => t.IsCompleted);
                tasks = InFlight.ToArray();
            }
            if (tasks.Length > 0)
            {
                // Returns when any one pending request ends or after seconds of real time,
                // whichever comes first; Unity's WWW has no such call.
                Task.WaitAny(tasks, TimeSpan.FromSeconds(seconds));
            }
        }

        public bool isDone
        {
            get
            {
                lock (_lock)
                {
                    return _done;
                }
            }
        }

        public string error
        {
            get
            {
                lock (_lock)
                {
                    return _error;
                }
            }
        }

        public byte[] bytes
        {
            get
            {
                lock (_lock)
                {
                    return _bytes;
                }
            }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }

        // The downloaded image, as a blank texture (the stand-in draws nothing).
        public Texture texture
        {
            get { return new Texture(); }
        }

        // Unity releases the native request here; the stand-in holds none.
        public void Dispose()
        {
        }

        private async Task Fetch(string url, byte[] postData)
        {
            byte[] body = new byte[0];
            string error = null;
            try
            {
                HttpResponseMessage response = postData == null
                    ? await Client.GetAsync(url)
                    : await Client.PostAsync(url, FormContent(postData));
                body = await response.Content.ReadAsByteArrayAsync();
                if (!response.IsSuccessStatusCode)
                {
                    error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
            // Fetch runs on a thread-pool task while scripts poll on the frame thread, so the
            // body, error and done flag are set under one lock, the same one the getters take.
            lock (_lock)
            {
                _bytes = body;
                _error = error;
                _done = true;
            }
        }

        private static HttpContent FormContent(byte[] postData)
        {
            ByteArrayContent content = new ByteArrayContent(postData);
            content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");
            return content;
        }
    }

    public class WWWForm
    {
        private readonly List<string> _fields = new List<string>();

        public void AddField(string fieldName, string value)
        {
            _fields.Add(Uri.EscapeDataString(fieldName) + "=" + Uri.EscapeDataString(value ?? ""));
        }

        // The fields, url-encoded as an HTML form posts them.
        public byte[] data
        {
            get { return Encoding.UTF8.GetBytes(string.Join("&", _fields)); }
        }
    }
}
