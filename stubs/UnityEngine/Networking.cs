// Stand-in for Unity's web requests (UnityEngine.Networking). There is no real network: the file
// web/<host><path> under the stand-in server folder answers; no file, or the host's net off, is a
// network error.
using System;
using System.IO;

namespace UnityEngine
{
	/// <summary>The folder of the stand-in servers: env STUB_SERVER_DIR, else server/ beside the program.</summary>
	public static class StubServer
	{
		public static string Dir
		{
			get
			{
				var dir = Environment.GetEnvironmentVariable("STUB_SERVER_DIR");
				return string.IsNullOrEmpty(dir) ? Path.Combine(AppContext.BaseDirectory, "server") : dir;
			}
		}
		public static bool Online { get { return Application.internetReachability != NetworkReachability.NotReachable; } }
	}
}

namespace UnityEngine.Networking
{
	public class DownloadHandler
	{
		public byte[] data { get; internal set; }
		public string text { get { return data == null ? null : System.Text.Encoding.UTF8.GetString(data); } }
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation { }

	public class UnityWebRequest
	{
		readonly Uri uri;
		public bool isNetworkError { get; private set; }
		public bool isHttpError { get { return false; } }
		public string error { get; private set; }
		public DownloadHandler downloadHandler { get; } = new DownloadHandler();

		UnityWebRequest(string url) { uri = new Uri(url); }
		public static UnityWebRequest Get(string url) { return new UnityWebRequest(url); }
		public void Dispose() { }

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			var file = Path.Combine(StubServer.Dir, "web", uri.Host, uri.AbsolutePath.TrimStart('/'));
			if (StubServer.Online && File.Exists(file)) downloadHandler.data = File.ReadAllBytes(file);
			else { isNetworkError = true; error = "Cannot resolve destination host"; }
			return new UnityWebRequestAsyncOperation { isDone = true, progress = 1f };
		}
	}
}
