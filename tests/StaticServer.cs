using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

/// <summary>A static file server on 127.0.0.1 for the tests' patch and texture downloads.</summary>
sealed class StaticServer : IDisposable
{
	public readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
	readonly HttpListener listener = new HttpListener();
	public readonly string url;

	public StaticServer()
	{
		// The url ends in a slash, as HttpListener prefixes require.
		url = "http://127.0.0.1:" + FreePort() + "/";
		listener.Prefixes.Add(url);
		listener.Start();
		new Thread(Serve) { IsBackground = true }.Start();
	}

	public static int FreePort()
	{
		// Binding port 0 lets the system pick a free port, which is read and then released.
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	void Serve()
	{
		while (listener.IsListening)
		{
			HttpListenerContext c;
			// GetContext throws once the listener is closed, which ends the thread.
			try { c = listener.GetContext(); } catch (Exception) { return; }
			byte[] body;
			lock (files)
				files.TryGetValue(c.Request.Url.AbsolutePath.TrimStart('/'), out body);
			c.Response.StatusCode = body == null ? 404 : 200;
			if (body != null)
				c.Response.OutputStream.Write(body, 0, body.Length);
			c.Response.Close();
		}
	}

	public void Dispose()
	{
		listener.Close();
	}
}
