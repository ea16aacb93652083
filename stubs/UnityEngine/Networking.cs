// Stand-in for the engine's web access (WWW and UnityEngine.Networking). file:// and jar:file://
// URLs (an Android package's assets, read from streamingAssetsPath) and http:// to this machine are
// fetched for real on a background task; the data reaches the download handler on the main thread,
// in the frame after it arrived. Any other host is reached only when CARS_HOST_MAP names it
// ("name=127.0.0.1:port,..." or "name=/folder", served from that folder); otherwise the request
// fails as it does offline.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public class DownloadHandler : IDisposable
	{
		internal readonly MemoryStream _kept = new MemoryStream();

		public bool isDone { get; internal set; }

		public byte[] data
		{
			get { return GetData(); }
		}

		public string text
		{
			get
			{
				var bytes = GetData();
				return bytes == null ? null : System.Text.Encoding.UTF8.GetString(bytes);
			}
		}

		protected virtual byte[] GetData()
		{
			return _kept.ToArray();
		}

		protected virtual bool ReceiveData(byte[] data, int dataLength)
		{
			_kept.Write(data, 0, dataLength);
			return true;
		}

		protected virtual void ReceiveContentLength(int contentLength)
		{
		}

		protected virtual float GetProgress()
		{
			return isDone ? 1f : 0f;
		}

		protected virtual void CompleteContent()
		{
		}

		internal float Progress
		{
			get { return GetProgress(); }
		}

		/// <summary>Hands the whole body over in chunks; false if the handler aborted.</summary>
		internal bool Deliver(byte[] body, int chunkSize)
		{
			ReceiveContentLength(body.Length);
			for (var offset = 0; offset < body.Length; offset += chunkSize)
			{
				var length = Math.Min(chunkSize, body.Length - offset);
				var chunk = new byte[length];
				Array.Copy(body, offset, chunk, 0, length);
				if (!ReceiveData(chunk, length))
					return false;
			}
			CompleteContent();
			isDone = true;
			return true;
		}

		public virtual void Dispose()
		{
		}
	}

	public class DownloadHandlerBuffer : DownloadHandler
	{
	}

	public class DownloadHandlerScript : DownloadHandler
	{
		private readonly int _chunkSize;

		public DownloadHandlerScript()
		{
			_chunkSize = 4096;
		}

		public DownloadHandlerScript(byte[] preallocatedBuffer)
		{
			_chunkSize = Math.Max(1, preallocatedBuffer.Length);
		}

		internal int ChunkSize
		{
			get { return _chunkSize; }
		}

		protected override byte[] GetData()
		{
			return null;
		}
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		public UnityWebRequest webRequest { get; internal set; }
	}

	public class UnityWebRequest : IDisposable
	{
		private static readonly List<UnityWebRequest> _running = new List<UnityWebRequest>();
		private Task<byte[]> _transfer;
		private UnityWebRequestAsyncOperation _operation;

		public UnityWebRequest(string url)
		{
			this.url = url;
		}

		public static UnityWebRequest Get(string uri)
		{
			return new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerBuffer() };
		}

		public string url { get; set; }

		public string method { get; set; } = "GET";

		public DownloadHandler downloadHandler { get; set; }

		public string error { get; private set; }

		public bool isDone { get; private set; }

		public bool isNetworkError
		{
			get { return error != null; }
		}

		public bool isHttpError
		{
			get { return false; }
		}

		public long responseCode { get; private set; }

		public ulong downloadedBytes { get; private set; }

		public float downloadProgress
		{
			get { return downloadHandler == null ? (isDone ? 1f : 0f) : downloadHandler.Progress; }
		}

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			_operation = new UnityWebRequestAsyncOperation { webRequest = this };
			_transfer = Fetch(url);
			_running.Add(this);
			return _operation;
		}

		public UnityWebRequestAsyncOperation Send()
		{
			return SendWebRequest();
		}

		public void Abort()
		{
			Finish("Request aborted");
		}

		public void Dispose()
		{
			_running.Remove(this);
			if (downloadHandler != null)
				downloadHandler.Dispose();
		}

		private void Finish(string failure)
		{
			_running.Remove(this);
			error = failure;
			isDone = true;
			if (_operation != null)
				_operation.isDone = true;
		}

		/// <summary>Completes the transfers that ended: runs each frame, on the main thread.</summary>
		internal static void Pump()
		{
			// A frame lasts real time too: it gives a transfer that is still on its way a moment.
			var waiting = _running.Where(r => !r._transfer.IsCompleted).Select(r => (Task)r._transfer).ToArray();
			if (waiting.Length > 0)
				Task.WaitAny(waiting, 50);
			foreach (var request in _running.Where(r => r._transfer.IsCompleted).ToList())
			{
				if (request._transfer.IsFaulted)
				{
					var failure = request._transfer.Exception.GetBaseException();
					request.responseCode = StatusOf(failure);
					request.Finish(failure.Message);
					continue;
				}
				var body = request._transfer.Result;
				request.responseCode = 200;
				request.downloadedBytes = (ulong)body.Length;
				var handler = request.downloadHandler;
				var script = handler as DownloadHandlerScript;
				var delivered = handler == null || handler.Deliver(body, script != null ? script.ChunkSize : Math.Max(1, body.Length));
				request.Finish(delivered ? null : "Request aborted by the download handler");
			}
		}

		/// <summary>The HTTP status a failure stands for: a missing file is 404, a request the
		/// server refused keeps its status, and no answer at all is 0.</summary>
		private static long StatusOf(Exception failure)
		{
			var refused = failure as System.Net.Http.HttpRequestException;
			if (refused != null && refused.StatusCode.HasValue)
				return (long)refused.StatusCode.Value;
			return failure is FileNotFoundException || failure is DirectoryNotFoundException ? 404 : 0;
		}

		/// <summary>The body of a URL, read on a background task.</summary>
		internal static Task<byte[]> Fetch(string url)
		{
			const string jar = "jar:file://";
			if (url.StartsWith(jar))
			{
				var bang = url.IndexOf("!/assets", StringComparison.Ordinal);
				var asset = url.Substring(bang + "!/assets".Length).TrimStart('/');
				return Task.Run(() => File.ReadAllBytes(Path.Combine(Application.streamingAssetsPath, asset)));
			}
			Uri uri;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
				return Task.Run(() => File.ReadAllBytes(url));
			var mapped = MapHost(uri);
			if (mapped == null)
				return Task.FromException<byte[]>(new IOException("Cannot resolve destination host"));
			if (mapped.IsFile)
				return Task.Run(() => File.ReadAllBytes(mapped.LocalPath));
			return Task.Run(async () =>
			{
				using (var client = new System.Net.Http.HttpClient { Timeout = TimeSpan.FromSeconds(10) })
				{
					var response = await client.GetAsync(mapped);
					response.EnsureSuccessStatusCode();
					return await response.Content.ReadAsByteArrayAsync();
				}
			});
		}

		/// <summary>Where a URL leads: a file or this machine as it is; a host that CARS_HOST_MAP names
		/// to its folder or to its address here; any other host nowhere.</summary>
		private static Uri MapHost(Uri uri)
		{
			if (uri.IsFile || uri.IsLoopback)
				return uri;
			foreach (var entry in Application.Setting("CARS_HOST_MAP", string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
			{
				var parts = entry.Split('=');
				if (parts.Length != 2 || parts[0].Trim() != uri.Host)
					continue;
				var place = parts[1].Trim();
				if (Path.IsPathRooted(place))
					return new Uri(Path.Combine(place, Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/')));
				var target = new UriBuilder(uri) { Scheme = "http" };
				var hostPort = place.Split(':');
				target.Host = hostPort[0];
				target.Port = hostPort.Length > 1 ? int.Parse(hostPort[1]) : 80;
				return target.Uri;
			}
			return null;
		}
	}
}

namespace UnityEngine
{
	/// <summary>The old web access: a routine yields it until isDone.</summary>
	public class WWW : CustomYieldInstruction, IDisposable
	{
		private readonly Networking.UnityWebRequest _request;

		public WWW(string url)
		{
			this.url = url;
			_request = Networking.UnityWebRequest.Get(url);
			_request.SendWebRequest();
		}

		public string url { get; private set; }

		public bool isDone
		{
			get { return _request.isDone; }
		}

		public string error
		{
			get { return _request.error; }
		}

		public byte[] bytes
		{
			get { return _request.downloadHandler.data; }
		}

		public string text
		{
			get { return _request.downloadHandler.text; }
		}

		public override bool keepWaiting
		{
			get { return !isDone; }
		}

		public void Dispose()
		{
			_request.Dispose();
		}
	}
}

namespace UnityEngine.Assertions
{
	public static class Assert
	{
		public static void IsTrue(bool condition, string message = null)
		{
			if (!condition)
				throw new AssertionException("Assertion failed" + (message == null ? string.Empty : ": " + message));
		}
	}

	public class AssertionException : Exception
	{
		public AssertionException(string message) : base(message)
		{
		}
	}
}
