// Stand-in for the BestHTTP library's HTTP part (not served by NuGet): requests do real HTTP with
// one shared HttpClient and call back on the host's frame loop. Requests addressed to
// graph.facebook.com go, by a setting, to the stand-in server on this machine.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    public enum HTTPMethods { Get, Post }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public static class HTTPUpdateDelegator
    {
        /// <summary>Asked by Application.Quit: false holds the quit back.</summary>
        public static Func<bool> OnBeforeApplicationQuit;
    }

    public class HTTPRequest
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
        readonly Uri uri;
        readonly HTTPMethods method;
        readonly OnRequestFinishedDelegate callback;
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        readonly List<(string field, byte[] data, string file)> files = new List<(string, byte[], string)>();

        public object Tag { get; set; }

        public HTTPRequest(Uri uri, HTTPMethods methodType, bool isKeepAlive, bool disableCache, OnRequestFinishedDelegate callback)
        {
            this.uri = uri;
            method = methodType;
            this.callback = callback;
        }

        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));

        public void AddBinaryData(string fieldName, byte[] content, string fileName) => files.Add((fieldName, content, fileName));

        /// <summary>Sends in the background; a failure (no answer at all) calls back with a null response.</summary>
        public HTTPRequest Send()
        {
            var message = new HttpRequestMessage(method == HTTPMethods.Post ? HttpMethod.Post : HttpMethod.Get, Address(uri));
            if (method == HTTPMethods.Post) message.Content = Body();
            Task.Run(async () =>
            {
                HTTPResponse response = null;
                string error = null;
                try
                {
                    using var answer = await client.SendAsync(message);
                    response = new HTTPResponse(await answer.Content.ReadAsByteArrayAsync());
                }
                catch (Exception e) { error = e.GetBaseException().Message; }
                PlayerLoop.Post(() =>
                {
                    if (error != null) Debug.Log("HTTP request to " + uri + " failed: " + error);
                    callback?.Invoke(this, response);
                });
            });
            return this;
        }

        HttpContent Body()
        {
            if (files.Count == 0) return new FormUrlEncodedContent(fields);
            var form = new MultipartFormDataContent();
            foreach (var f in fields) form.Add(new StringContent(f.Value, Encoding.UTF8), Quote(f.Key));
            foreach (var (field, data, file) in files)
            {
                var part = new ByteArrayContent(data);
                part.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data") { Name = Quote(field), FileName = Quote(file) };
                part.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                form.Add(part);
            }
            return form;
        }

        // Quoted as browsers send them (name="image"): some servers read only that form.
        static string Quote(string s) => "\"" + s + "\"";

        static Uri Address(Uri uri) => uri.Host != "graph.facebook.com" ? uri
            : new Uri(PlayerLoop.Setting("BG_GRAPH_URL", "http://127.0.0.1:5150").TrimEnd('/') + uri.PathAndQuery);
    }

    public class HTTPResponse
    {
        readonly byte[] data;
        Texture2D texture;
        bool decoded;

        internal HTTPResponse(byte[] data) => this.data = data;

        public string DataAsText => Encoding.UTF8.GetString(data);

        /// <summary>The body as a texture (made once); null when it is not an image.</summary>
        public Texture2D DataAsTexture2D
        {
            get
            {
                if (!decoded)
                {
                    decoded = true;
                    var t = new Texture2D(0, 0);
                    if (t.LoadImage(data)) texture = t;
                }
                return texture;
            }
        }
    }
}
