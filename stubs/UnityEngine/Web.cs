// Stand-in for UnityEngine.WWW and UnityEngine.Networking.UnityWebRequest (Unity engine): a real
// HTTP GET with HttpClient, done in the background; a coroutine that yields the request waits
// until it is done. A failure (bad host, refused connection, an HTTP error status) ends in an
// error message, never an exception.
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>One GET running in the background: the body, the status and the error, once done.</summary>
	sealed class HttpGet
	{
		static readonly HttpClient s_Client = new HttpClient();
		readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
		volatile bool m_Done;
		internal byte[] bytes;
		internal string error;
		internal long status;

		internal HttpGet(string url, Action<HttpGet> done)
		{
			Task.Run(() => Run(url, done));
		}

		async Task Run(string url, Action<HttpGet> done)
		{
			try
			{
				using (HttpResponseMessage r = await s_Client.GetAsync(url, m_Cancel.Token))
				{
					status = (long)r.StatusCode;
					bytes = await r.Content.ReadAsByteArrayAsync(m_Cancel.Token);
					if (!r.IsSuccessStatusCode)
						error = status + " " + r.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				error = m_Cancel.IsCancellationRequested ? "Request aborted" : e.Message;
			}
			m_Done = true;
			if (done != null)
				done(this);
		}

		internal bool isDone
		{
			get { return m_Done; }
		}

		internal void Abort()
		{
			if (!m_Done)
				m_Cancel.Cancel();
		}
	}

	/// <summary>A GET started at construction. Until it is done, bytes are empty and error is null.</summary>
	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly HttpGet m_Get;

		public WWW(string url)
		{
			m_Get = new HttpGet(url, null);
		}

		public override bool keepWaiting
		{
			get { return !m_Get.isDone; }
		}

		public bool isDone
		{
			get { return m_Get.isDone; }
		}

		/// <summary>Null on success; the message of the failure, or the HTTP status ("404 Not Found").</summary>
		public string error
		{
			get { return m_Get.isDone ? m_Get.error : null; }
		}

		public byte[] bytes
		{
			get { return m_Get.isDone && m_Get.bytes != null ? m_Get.bytes : new byte[0]; }
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(bytes); }
		}

		/// <summary>Pictures are not decoded: a new blank placeholder texture once the download succeeded, else null.</summary>
		public Texture2D texture
		{
			get { return m_Get.isDone && m_Get.error == null ? new Texture2D() : null; }
		}

		AssetBundle m_Bundle;

		/// <summary>The downloaded bytes as a bundle (AssetBundle.LoadFromMemory), loaded once.</summary>
		public AssetBundle assetBundle
		{
			get { return m_Bundle ?? (m_Bundle = AssetBundle.LoadFromMemory(bytes)); }
		}

		/// <summary>Aborts the request if it is still running.</summary>
		public void Dispose()
		{
			m_Get.Abort();
		}
	}
}

namespace UnityEngine.Networking
{
	public class DownloadHandler
	{
		internal byte[] m_Data;

		public byte[] data
		{
			get { return m_Data; }
		}

		public string text
		{
			get { return m_Data == null ? null : Encoding.UTF8.GetString(m_Data); }
		}
	}

	/// <summary>Done when its request is.</summary>
	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		internal UnityWebRequestAsyncOperation()
		{
			m_Done = false;
		}
	}

	/// <summary>A GET, sent by SendWebRequest.</summary>
	public class UnityWebRequest : IDisposable
	{
		readonly string m_Url;
		HttpGet m_Get;
		readonly DownloadHandler m_DownloadHandler = new DownloadHandler();

		UnityWebRequest(string url)
		{
			m_Url = url;
		}

		public static UnityWebRequest Get(string uri)
		{
			return new UnityWebRequest(uri);
		}

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			UnityWebRequestAsyncOperation op = new UnityWebRequestAsyncOperation();
			m_Get = new HttpGet(m_Url, get =>
			{
				m_DownloadHandler.m_Data = get.bytes;
				Volatile.Write(ref op.m_Done, true);
			});
			return op;
		}

		public bool isDone
		{
			get { return m_Get != null && m_Get.isDone; }
		}

		/// <summary>Null on success; the message of the failure, or the HTTP status.</summary>
		public string error
		{
			get { return isDone ? m_Get.error : null; }
		}

		/// <summary>The HTTP status; 0 until a response came.</summary>
		public long responseCode
		{
			get { return isDone ? m_Get.status : 0; }
		}

		/// <summary>No response came (bad host, refused connection, aborted).</summary>
		public bool isNetworkError
		{
			get { return isDone && m_Get.error != null && m_Get.status == 0; }
		}

		/// <summary>The response's status is an error (400 or above).</summary>
		public bool isHttpError
		{
			get { return isDone && m_Get.status >= 400; }
		}

		public DownloadHandler downloadHandler
		{
			get { return m_DownloadHandler; }
		}

		public void Dispose()
		{
			if (m_Get != null)
				m_Get.Abort();
		}
	}
}
