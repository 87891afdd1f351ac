// Stand-in for the Unity engine's WWW and WWWForm (a real HTTP request, answered before the
// constructor returns) and for the Android bridge (AndroidJavaClass/AndroidJavaObject): the
// device and its account sign-in are not rebuilt; the activity prints each call and answers the
// token and avatar id the host was given.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        public Dictionary<string, string> headers { get { return new Dictionary<string, string>(); } }
    }

    public class WWW
    {
        static HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        // The host's side: a base URL on this machine that takes the place of any other host.
        public static string redirect;
        public string error;
        public byte[] bytes = new byte[0];

        public WWW(string url) : this(url, null, null) { }
        // GET, or POST with data; error is null on success, else the status code and reason.
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            Uri uri = new Uri(url);
            if (redirect != null && !uri.IsLoopback) url = redirect + uri.PathAndQuery;
            HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (postData != null) request.Content = new ByteArrayContent(postData);
            if (headers != null)
                foreach (KeyValuePair<string, string> h in headers)
                    if (h.Key == "Host") request.Headers.Host = h.Value;
                    else request.Headers.TryAddWithoutValidation(h.Key, h.Value);
            try
            {
                HttpResponseMessage response = client.Send(request);
                bytes = response.Content.ReadAsByteArrayAsync().Result;
                if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e) { error = e.InnerException != null ? e.InnerException.Message : e.Message; }
        }

        public bool isDone { get { return true; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public Texture2D texture { get { return new Texture2D { data = bytes }; } }
    }

    public class AndroidJavaObject
    {
        // The host's side: the account token and the current avatar id the device answers.
        public static string token, avatarId;

        public void Call(string methodName, params object[] args)
        {
            EngineHost.Print("Android " + methodName + "(" + string.Join(", ", args) + ")");
            // The device answers as UnitySendMessage does: on a later frame.
            if (methodName == "_ANDROIDAcountManagerGetToken")
                EngineHost.messages.Add(() => GameObject.Find((string)args[0]).SendMessage((string)args[1], token ?? "NO_FOUND_TOKEN"));
        }
        public T Call<T>(string methodName, params object[] args)
        {
            Call(methodName, args);
            object answer = methodName == "_ANDROIDGetCurrentAvaterID" ? avatarId : (object)true;
            return answer is T ? (T)answer : default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        static AndroidJavaObject activity = new AndroidJavaObject();
        public AndroidJavaClass(string className) { }
        public T GetStatic<T>(string fieldName) { return (T)(object)activity; }
    }
}
