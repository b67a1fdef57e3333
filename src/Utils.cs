using System;
using System.Text;
using System.IO;

public static class Utils
{
	/// <summary>
	/// Reads a UInt32 length prefix followed by that many UTF-8 bytes.
	/// </summary>
	public static string ReadCustomString(this BinaryReader reader)
	{
		int count = (int)reader.ReadUInt32();
		byte[] rawString = reader.ReadBytes(count);
		return System.Text.Encoding.UTF8.GetString(rawString);
	}

	public static void CopyToStream(Stream src, Stream dst, byte[] buffer, int numBytes)
	{
		// Copies exactly numBytes using the given buffer; a source that ends early throws.
		while (numBytes > 0)
		{
			int amount = Math.Min(buffer.Length, numBytes);
			int read = src.Read(buffer, 0, amount);
			if (read == 0)
			{
				throw new EndOfStreamException();
			}
			dst.Write(buffer, 0, read);
			numBytes -= read;
		}
	}
}
