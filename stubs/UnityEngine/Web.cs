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

        private readonly object _lock = new object();
        private bool _done;
        private byte[] _bytes = new byte[0];
        private string _error;

        public WWW(string url) : this(url, (byte[])null)
        {
        }

        public WWW(string url, WWWForm form) : this(url, form.data)
        {
        }

        public WWW(string url, byte[] postData)
        {
            this.url = url;
            Task.Run(() => Fetch(url, postData));
        }

        public string url { get; private set; }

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

        public float progress
        {
            get { return isDone ? 1f : 0f; }
        }

        private async Task Fetch(string url, byte[] postData)
        {
            byte[] body = new byte[0];
            string error = null;
            try
            {
                HttpResponseMessage response = postData == null
                    ? await Client.GetAsync(url)
                    : await Client.PostAsync(url, new ByteArrayContent(postData));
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
            lock (_lock)
            {
                _bytes = body;
                _error = error;
                _done = true;
            }
        }

        public void Dispose()
        {
        }
    }

    public class WWWForm
    {
        private readonly List<string> _fields = new List<string>();

        public void AddField(string fieldName, string value)
        {
            _fields.Add(Uri.EscapeDataString(fieldName) + "=" + Uri.EscapeDataString(value ?? ""));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }

        // The fields, url-encoded as an HTML form posts them.
        public byte[] data
        {
            get { return Encoding.UTF8.GetBytes(string.Join("&", _fields)); }
        }
    }
}
