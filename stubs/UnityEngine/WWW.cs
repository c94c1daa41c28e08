// Part of the stand-in for the Unity engine: WWW, a web request whose end a coroutine can wait for.
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task<HttpResponseMessage> request;

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            var message = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (postData != null) message.Content = new ByteArrayContent(postData);
            foreach (var h in headers ?? new Dictionary<string, string>()) message.Headers.TryAddWithoutValidation(h.Key, h.Value);
            request = client.SendAsync(message);
        }

        public bool isDone => request.IsCompleted;
    }
}
