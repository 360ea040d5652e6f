// Stand-in for the Unity engine's web requests (UnityEngine.Networking): real HTTP through HttpClient,
// done by the time Send returns. No cookie container: only a Cookie header that the app sets goes out.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        private static readonly HttpClient _client = new HttpClient(new HttpClientHandler { UseCookies = false });

        private readonly HttpRequestMessage _request;
        private HttpResponseMessage _response;

        private UnityWebRequest(HttpMethod method, string url, DownloadHandler downloadHandler)
        {
            _request = new HttpRequestMessage(method, url);
            this.downloadHandler = downloadHandler;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(HttpMethod.Get, uri, new DownloadHandler());

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var request = new UnityWebRequest(HttpMethod.Post, uri, new DownloadHandler());
            request._request.Content = new FormUrlEncodedContent(formData._fields);
            return request;
        }

        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(HttpMethod.Get, uri, new DownloadHandlerTexture());

        public DownloadHandler downloadHandler { get; }

        /// <summary>
        /// A failure to reach the server; an answer with an error status is no error here.
        /// </summary>
        public bool isError { get; private set; }

        public string error { get; private set; }

        /// <summary>
        /// TryAddWithoutValidation refuses content headers such as Content-Type on request headers,
        /// so setting one here is silently dropped, unlike Unity, which sends it.
        /// </summary>
        public void SetRequestHeader(string name, string value) => _request.Headers.TryAddWithoutValidation(name, value);

        public AsyncOperation Send()
        {
            try
            {
                _response = _client.Send(_request);
                var body = new MemoryStream();
                _response.Content.ReadAsStream().CopyTo(body);
                downloadHandler.Receive(body.ToArray(), _response.IsSuccessStatusCode, _request.RequestUri);
            }
            catch (HttpRequestException e)
            {
                isError = true;
                error = e.Message;
            }

            return new AsyncOperation { isDone = true };
        }

        /// <summary>
        /// Only response headers are read, so a content header such as Content-Type or
        /// Content-Length gives null here, unlike Unity, which returns it.
        /// </summary>
        public string GetResponseHeader(string name) =>
            _response != null && _response.Headers.TryGetValues(name, out var values) ? string.Join(", ", values) : null;

        public void Dispose()
        {
            _request.Dispose();
            _response?.Dispose();
        }
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => _fields.Add(new KeyValuePair<string, string>(fieldName, value));
    }

    public class DownloadHandler
    {
        public string text { get; private set; }

        internal virtual void Receive(byte[] data, bool succeeded, Uri uri) => text = Encoding.UTF8.GetString(data);
    }

    public class DownloadHandlerTexture : DownloadHandler
    {
        private static readonly byte[][] _imageSignatures = { new byte[] { 0x89, 0x50, 0x4E, 0x47 }, new byte[] { 0xFF, 0xD8, 0xFF } };

        /// <summary>
        /// Null unless the answer succeeded with PNG or JPEG bytes; named after the file it came from.
        /// </summary>
        public Texture2D texture { get; private set; }

        internal override void Receive(byte[] data, bool succeeded, Uri uri)
        {
            base.Receive(data, succeeded, uri);
            if (succeeded && _imageSignatures.Any(s => data.Take(s.Length).SequenceEqual(s)))
            {
                texture = new Texture2D(1, 1) { name = Path.GetFileName(uri.AbsolutePath) };
            }
        }
    }
}
