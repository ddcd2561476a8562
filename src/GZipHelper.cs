/*
 * Converts text to a Base64 string and back. The packed bytes are a 4-byte prefix holding the
 * uncompressed UTF-8 length, in the machine's byte order, followed by the GZip data. Decompress
 * reads the prefix to size its output buffer.
 */
using System;
using System.IO;
using System.Text;
using Ionic.Zlib;

public static class GZipHelper
{
    public static string Compress(string text)
    {
        byte[] buffer = Encoding.UTF8.GetBytes(text);

        var memoryStream = new MemoryStream();
        // leaveOpen is true, so disposing the GZip stream flushes its trailer while leaving
        // memoryStream readable.
        using (var gZipStream = new GZipStream(memoryStream, CompressionMode.Compress, true))
        {
            gZipStream.Write(buffer, 0, buffer.Length);
        }

        memoryStream.Position = 0;

        var compressedData = new byte[memoryStream.Length];
        memoryStream.Read(compressedData, 0, compressedData.Length);

        // For "hello", the prefix holds 5 and the compressed bytes start at offset 4.
        var gZipBuffer = new byte[compressedData.Length + 4];
        Buffer.BlockCopy(compressedData, 0, gZipBuffer, 4, compressedData.Length);
        Buffer.BlockCopy(BitConverter.GetBytes(buffer.Length), 0, gZipBuffer, 0, 4);

        return Convert.ToBase64String(gZipBuffer);
    }

    public static string Decompress(string text)
    {
        byte[] gZipBuffer = Convert.FromBase64String(text);
        using (var memoryStream = new MemoryStream())
        {
            // The first four bytes give the size of the output buffer.
            int dataLength = BitConverter.ToInt32(gZipBuffer, 0);

            // Skips the length prefix and keeps only the GZip bytes.
            memoryStream.Write(gZipBuffer, 4, gZipBuffer.Length - 4);

            var buffer = new byte[dataLength];

            memoryStream.Position = 0;
            using (var gZipStream = new GZipStream(memoryStream, CompressionMode.Decompress))
            {
                gZipStream.Read(buffer, 0, buffer.Length);
            }

            return Encoding.UTF8.GetString(buffer);
        }
    }
}
