// Stand-in for UnityEngine.WWW (Unity engine): a real HTTP GET with HttpClient, done in the background; a coroutine that yields the request waits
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

		internal HttpGet(string url)
		{
			Task.Run(() => Run(url));
		}

		async Task Run(string url)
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
			m_Get = new HttpGet(url);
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

// src only names this namespace (a `using` in DMPatchManager.cs); its requests go through WWW.
namespace UnityEngine.Networking
{
}
