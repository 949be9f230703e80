// Stand-in for Unity's WWW and WWWForm: real HTTP through System.Net.Http (GET, or urlencoded form POST) on a background task.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString(CultureInfo.InvariantCulture));
    }

    // A yielded WWW keeps the coroutine waiting until the response (or failure) is in.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        static readonly List<Task> running = new List<Task>();

        // Host side: simulated frames run faster than the wire, so the host can wait for the requests in flight.
        public static bool WaitPending(int millisecondsTimeout = 10000)
        {
            Task[] all;
            lock (running) all = running.ToArray();
            return Task.WaitAll(all, millisecondsTimeout);
        }

        readonly CancellationTokenSource cts = new CancellationTokenSource();
        volatile bool done;
        byte[] m_Bytes = new byte[0];
        string m_Error, m_Text;

        public string url { get; }

        public WWW(string url) : this(url, (WWWForm)null) { }
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            var fields = form?.fields.ToArray();
            var task = Task.Run(() => Send(fields));
            lock (running) { running.RemoveAll(t => t.IsCompleted); running.Add(task); }
        }

        async Task Send(KeyValuePair<string, string>[] fields)
        {
            try
            {
                using var req = new HttpRequestMessage(fields == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (fields != null) req.Content = new FormUrlEncodedContent(fields);
                using var resp = await client.SendAsync(req, cts.Token);
                m_Bytes = await resp.Content.ReadAsByteArrayAsync(cts.Token);
                if (!resp.IsSuccessStatusCode) m_Error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
            }
            catch (Exception e) { m_Error = e.Message; }
            finally { done = true; }
        }

        public override bool keepWaiting => !done;
        public string error => done ? m_Error : null;
        public string text
        {
            get
            {
                if (!done) { Debug.LogError("The reply is not here yet; wait for the request to finish first."); return ""; }
                // The reply is always decoded as UTF-8 and cached on first read; Unity's decodes
                // with the charset named in the reply's Content-Type, falling back to UTF-8.
                return m_Text ??= Encoding.UTF8.GetString(m_Bytes);
            }
        }

        public void Dispose() { if (!done) cts.Cancel(); }
    }
}
