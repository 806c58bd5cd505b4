// Stand-in for Unity's web requests: a real GET (a file read for file://), done at once.
using System;
using System.IO;
using System.Net.Http;

namespace UnityEngine.Networking;

public class UnityWebRequest : IDisposable
{
    public enum Result { Success, ConnectionError }
    public string url, error;
    public Result result;
    internal byte[] data;

    public UnityWebRequest SendWebRequest()
    {
        try
        {
            // UNITY_WEB_HOST, if set, replaces the URL's scheme and host.
            string host = Environment.GetEnvironmentVariable("UNITY_WEB_HOST");
            Uri uri = new(host == null ? url : host + new Uri(url).PathAndQuery);
            data = uri.IsFile ? File.ReadAllBytes(uri.LocalPath) : new HttpClient().GetByteArrayAsync(uri).Result;
        }
        catch (Exception e)
        {
            result = Result.ConnectionError;
            error = e.GetBaseException().Message;
        }
        return this;
    }

    public void Dispose() => data = null;
}

public static class UnityWebRequestAssetBundle { public static UnityWebRequest GetAssetBundle(string uri) => new() { url = uri }; }
public static class DownloadHandlerAssetBundle { public static AssetBundle GetContent(UnityWebRequest www) => AssetBundle.LoadFromMemory(www.data); }
