// Stands in for the engine's WWW and WWWForm: real HTTP through HttpClient, which follows the http_proxy setting.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW
    {
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = true });
        static readonly List<Task> inFlight = new List<Task>();

        readonly Task task;
        string errorText, body = "";

        public WWW(string url) : this(url, null) { }

        // GET, or POST form-urlencoded when a form is given; the request runs in the background.
        public WWW(string url, WWWForm form)
        {
            task = Task.Run(async () =>
            {
                try
                {
                    HttpResponseMessage response = form == null
                        ? await client.GetAsync(url)
                        : await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
                    body = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode)
                        errorText = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
                catch (Exception e)
                {
                    errorText = (e.InnerException ?? e).Message;
                }
            });
            lock (inFlight)
            {
                inFlight.RemoveAll(t => t.IsCompleted);
                inFlight.Add(task);
            }
        }

        // Lets the requests still running (such as those sent on quit) finish before the process ends.
        internal static void Finish(int milliseconds)
        {
            Task[] running;
            lock (inFlight)
                running = inFlight.ToArray();
            Task.WaitAll(running, milliseconds);
        }

        public bool isDone { get { return task.IsCompleted; } }

        // A yielded request takes no game time, so a run does not depend on the network's speed: the frame
        // that resumes the waiting coroutine waits for the answer (up to ten seconds).
        internal bool Await() { return task.Wait(10000); }
        public string error { get { return isDone ? errorText : null; } }
        public string text { get { return isDone ? body : ""; } }

        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
    }
}
