/// <summary>
/// File access for patched assets, keyed by the asset GUID. The bytes are kept as they are.
/// </summary>
public class DMFileSecret
{
	public static string ReadAllText(string path, string guid)
	{
		return DMFile.ReadAllText(path);
	}

	public static byte[] ReadAllBytes(string path, string guid)
	{
		return DMFile.ReadAllBytes(path);
	}

	public static bool WriteAllBytes(string path, byte[] data, string guid)
	{
		return DMFile.WriteAllBytes(path, data);
	}

	public static bool WriteAllBytes(string path, byte[] data, string guid, int offset, int count)
	{
		return DMFile.WriteAllBytes(path, data, offset, count);
	}
}
