/*
 * Wraps System.IO calls so that failures come back as null or false instead of exceptions, and
 * defines a small compressed container. WriteCompressAllBytes stores buffers over 512 bytes as the
 * BinaryWriter string "DMCompress", the uncompressed length, the compressed length, then the bytes
 * from DMString.CompressToArray. Smaller buffers are written raw. The readers recognise the marker
 * and pass the payload with its stored size to DMString.UnCompressToArray.
 */
using System;
using System.IO;
using System.IO.Compression;
using ICSharpCode.SharpZipLib.GZip;
using System.Collections;
using DMSimpleJSON;
using UnityEngine;
using System.Text;
using Hashtable = System.Collections.Hashtable;
/// <summary>
/// IO操作，主要用于配置和存储文件。
/// </summary>
public class DMFile
{
    public static void Delete(string path)
    {
        try
        {
            // Any failure, such as a missing directory or a locked file, is swallowed.
            System.IO.File.Delete(path);
        }
        catch (Exception)
        {
        }
    }
    public static string ReadAllText(string path)
    {
        try
        {
            return System.IO.File.ReadAllText(path);
        }
        catch (Exception)
        {
        }
        return null;
    }

    public static bool WriteAllText(string path, string str)
    {
        try
        {
            System.IO.File.WriteAllText(path, str);
        }
        catch (Exception)
        {
            return false;
        }
        return true;
    }

    public static byte[] Uncompress(byte[] buf)
    {
        try
        {
            // BinaryWriter prefixes the 10-character marker with a one-byte length, so its letters
            // sit at offsets 1 to 10. Data without them is returned unchanged, which is how raw
            // files of 512 bytes or fewer pass through.
            if (buf.Length >= 11 && buf[1] == 'D' && buf[2] == 'M' && buf[3] == 'C' && buf[4] == 'o' && buf[5] == 'm' && buf[6] == 'p' && buf[7] == 'r' && buf[8] == 'e' && buf[9] == 's' && buf[10] == 's')
            {

            }
            else
            {
                return buf;
            }
            using (BinaryReader br = new BinaryReader(new MemoryStream(buf)))
            {
                string str = br.ReadString();
                // ReadString re-checks the whole marker including its length byte, so matching
                // letters after a different first byte are still treated as raw.
                if (str != "DMCompress")
                    return buf;
                int sizeNotCompress = br.ReadInt32();
                int sizeCompress = br.ReadInt32();
                return DMString.UnCompressToArray(br.ReadBytes(sizeCompress), sizeNotCompress);
            }
        }
        catch (Exception)
        {
        }
        // Marked data that fails to decode gives null, not the undecoded bytes.
        return null;
    }

    public static byte[] Uncompress(byte[] buf, int offset, int count, ref int newOffset, ref int newCount)
    {
        try
        {
            // This is the same offset-1 marker test, shifted by offset. Unmarked input returns the
            // original array and leaves newOffset and newCount untouched, so callers must preset
            // them to offset and count.
            if (buf.Length >= offset + 11 && buf[offset + 1] == 'D' && buf[offset + 2] == 'M' && buf[offset + 3] == 'C' && buf[offset + 4] == 'o' && buf[offset + 5] == 'm' && buf[offset + 6] == 'p' && buf[offset + 7] == 'r' && buf[offset + 8] == 'e' && buf[offset + 9] == 's' && buf[offset + 10] == 's')
            {

            }
            else
            {
                return buf;
            }
            using (BinaryReader br = new BinaryReader(new MemoryStream(buf, offset, count)))
            {
                string str = br.ReadString();
                if (str != "DMCompress")
                    return buf;
                int sizeNotCompress = br.ReadInt32();
                int sizeCompress = br.ReadInt32();
                buf = DMString.UnCompressToArray(br.ReadBytes(sizeCompress), sizeNotCompress);
                // The decompressed result replaces buf, so the window becomes the whole array.
                newOffset = 0;
                newCount = buf.Length;
            }
        }
        catch (Exception)
        {
        }
        return buf;
    }

    public static string ReadUncompressAllText(byte[] buf)
    {
        if (buf == null)
            return null;
        try
        {
            // Only marked data yields text. A raw file, including one written by
            // WriteCompressAllText at 512 bytes or fewer, gives null here, as does any decoding
            // failure.
            if (buf.Length >= 11 && buf[1] == 'D' && buf[2] == 'M' && buf[3] == 'C' && buf[4] == 'o' && buf[5] == 'm' && buf[6] == 'p' && buf[7] == 'r' && buf[8] == 'e' && buf[9] == 's' && buf[10] == 's')
            {

            }
            else
            {
                return null;
            }
            using (BinaryReader br = new BinaryReader(new MemoryStream(buf)))
            {
                string str = br.ReadString();
                if (str != "DMCompress")
                    return null;
                int sizeNotCompress = br.ReadInt32();
                int sizeCompress = br.ReadInt32();
                buf = DMString.UnCompressToArray(br.ReadBytes(sizeCompress), sizeNotCompress);
                return System.Text.Encoding.UTF8.GetString(buf);
            }
        }
        catch (Exception)
        {
        }
        return null;
    }

    /// <summary>
    /// 相对较大的buf才去压缩。足够用了。
    /// </summary>
    public static bool WriteCompressAllBytes(string path, byte[] buf)
    {
        try
        {
            // A 400-byte buffer is written as it is, while a 600-byte one gets the length-prefixed
            // marker and two int32 sizes ahead of its compressed bytes.
            if (buf.Length > 512)
            {
                byte[] bufCompress = DMString.CompressToArray(buf);
                BinaryWriter bw = new BinaryWriter(new MemoryStream());
                bw.Write("DMCompress");
                bw.Write(buf.Length);
                bw.Write(bufCompress.Length);
                bw.Write(bufCompress);

                Stream fs = new FileStream(path, FileMode.Create);
                buf = ((MemoryStream)bw.BaseStream).GetBuffer();
                fs.Write(buf, 0, buf.Length);
                fs.Close();
            }
            else
            {
                System.IO.File.WriteAllBytes(path, buf);
            }
        }
        catch (Exception)
        {
            return false;
        }
        return true;
    }

    public static bool WriteCompressAllText(string path, string str)
    {
        try
        {
            // A null string throws in GetBytes, and the catch reports it as false.
            return WriteCompressAllBytes(path, System.Text.Encoding.UTF8.GetBytes(str));
        }
        catch (Exception)
        {
        }
        return false;
    }

    public static byte[] ReadAllBytes(string path)
    {

        try
        {
            return System.IO.File.ReadAllBytes(path);
        }
        catch (Exception)
        {
        }
        return null;
    }

    public static bool WriteAllBytes(string path, byte[] bytes)
    {
        try
        {
            System.IO.File.WriteAllBytes(path, bytes);
        }
        catch (Exception)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 提供WriteAllBytes(string path, byte[] bytes, int offset, int count) 方法。
    /// </summary>
    public static bool WriteAllBytes(string path, byte[] bytes, int offset, int count)
    {
        try
        {
            // File.Create overwrites any existing file, and only the count bytes starting at
            // offset are written.
            using (FileStream fileStream = System.IO.File.Create(path))
            {
                if (fileStream == null)
                    return false;
                fileStream.Write(bytes, offset, count);
                fileStream.Close();
            }
        }
        catch (Exception)
        {
            return false;
        }
        return true;
    }
}
