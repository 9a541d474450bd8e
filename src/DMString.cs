/*
 * Packs bytes into one complete GZip stream, and unpacks one into a buffer whose size the caller
 * must already know.
 */
using System.IO;
using ICSharpCode.SharpZipLib.GZip;
using UnityEngine;

/// <summary>
/// The persistent data folder, and the codec of DMFile's "DMCompress" container (GZip).
/// </summary>
public class DMString
{
	public static string persistentDataPath
	{
		get { return Application.persistentDataPath; }
	}

	public static byte[] CompressToArray(byte[] data)
	{
		using (MemoryStream ms = new MemoryStream())
		{
			using (GZipOutputStream gz = new GZipOutputStream(ms))
			{
				gz.Write(data, 0, data.Length);
			}
			// ms is read only after the GZip stream is disposed, so its trailer has been written.
			return ms.ToArray();
		}
	}

	public static byte[] UnCompressToArray(byte[] data, int originalSize)
	{
		byte[] buf = new byte[originalSize];
		using (GZipInputStream gz = new GZipInputStream(new MemoryStream(data)))
		{
			int read = 0;
			while (read < originalSize)
			{
				int n = gz.Read(buf, read, originalSize - read);
				// Data that ends before originalSize bytes throws instead of returning a
				// zero-padded buffer.
				if (n <= 0)
					throw new EndOfStreamException();
				read += n;
			}
		}
		return buf;
	}
}
