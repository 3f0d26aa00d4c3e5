// Stands in for the Unity engine's web requests: downloads http:// and file:// URLs into a file.
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace UnityEngine.Networking;

public class DownloadHandlerFile
{
    public string path;

    public DownloadHandlerFile(string path)
    {
        this.path = path;
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.Create(path).Close();
    }
}

public class UnityWebRequest
{
    public const string kHttpVerbGET = "GET";
    public enum Result { InProgress, Success, ConnectionError, ProtocolError }
    public DownloadHandlerFile downloadHandler;
    public Result result;
    string url;

    /// <summary>
    /// The method argument is ignored here, unlike Unity, which sends the given verb; every request
    /// is a download into the handler's file.
    /// </summary>
    public UnityWebRequest(string url, string method)
    {
        this.url = url;
    }

    public void Dispose() { }

    public Task SendWebRequest()
    {
        return Task.Run(() =>
        {
            try
            {
                new WebClient().DownloadFile(url, downloadHandler.path);
                result = Result.Success;
            }
            catch (Exception e)
            {
                result = (e as WebException)?.Status == WebExceptionStatus.ProtocolError ? Result.ProtocolError : Result.ConnectionError;
            }
        });
    }
}
