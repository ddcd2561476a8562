/*
 * Part of the social network stand-in (a sign-in service with friends and app requests, in place
 * of the social network's SDK): the profile picture every user has here, a blank 50 x 50 PNG
 * image written once to the temporary folder.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Social
{
	internal static class SocialPicture
	{
		private const int SIZE = 50;

		internal static string Path()
		{
			string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "social-blank-picture.png");
			if (!File.Exists(path))
			{
				string part = path + "." + Guid.NewGuid().ToString("N");
				File.WriteAllBytes(part, Png());
				File.Move(part, path, true);
			}
			return path;
		}

		/// <summary>A white, opaque, 8-bit grey image.</summary>
		private static byte[] Png()
		{
			byte[] raw = new byte[SIZE * (SIZE + 1)];
			for (int y = 0; y < SIZE; y++)
			{
				raw[y * (SIZE + 1)] = 0;
				for (int x = 1; x <= SIZE; x++)
				{
					raw[y * (SIZE + 1) + x] = 255;
				}
			}
			byte[] pixels;
			using (MemoryStream packed = new MemoryStream())
			{
				using (ZLibStream zlib = new ZLibStream(packed, CompressionLevel.Optimal))
				{
					zlib.Write(raw, 0, raw.Length);
				}
				pixels = packed.ToArray();
			}

			byte[] header = new byte[13];
			WriteInt(header, 0, SIZE);
			WriteInt(header, 4, SIZE);
			header[8] = 8;

			using (MemoryStream png = new MemoryStream())
			{
				png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, 0, 8);
				Chunk(png, "IHDR", header);
				Chunk(png, "IDAT", pixels);
				Chunk(png, "IEND", new byte[0]);
				return png.ToArray();
			}
		}

		private static void Chunk(Stream png, string type, byte[] data)
		{
			byte[] length = new byte[4];
			WriteInt(length, 0, data.Length);
			png.Write(length, 0, 4);
			byte[] typed = new byte[4 + data.Length];
			Encoding.ASCII.GetBytes(type, 0, 4, typed, 0);
			Array.Copy(data, 0, typed, 4, data.Length);
			png.Write(typed, 0, typed.Length);
			byte[] crc = new byte[4];
			WriteInt(crc, 0, (int)Crc(typed));
			png.Write(crc, 0, 4);
		}

		private static uint Crc(byte[] bytes)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in bytes)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
				{
					crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
				}
			}
			return crc ^ 0xFFFFFFFF;
		}

		private static void WriteInt(byte[] buffer, int offset, int value)
		{
			buffer[offset] = (byte)(value >> 24);
			buffer[offset + 1] = (byte)(value >> 16);
			buffer[offset + 2] = (byte)(value >> 8);
			buffer[offset + 3] = (byte)value;
		}
	}
}
