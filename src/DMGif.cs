using UnityEngine;
using System.IO;

/// <summary>
/// A GIF asset: its bytes, kept for a decoder.
/// </summary>
public class DMGif : DMObject
{
	public class DMStream : Object
	{
		public MemoryStream stream;

		public DMStream(MemoryStream stream)
		{
			this.stream = stream;
		}
	}

	public DMGif(string guid, DMStream s) : base(guid, s)
	{
	}
}
