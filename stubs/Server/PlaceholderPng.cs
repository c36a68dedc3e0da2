// Stand-in for a Facebook profile picture (not fetched): a blank PNG of one flat colour, the colour worked out from the Facebook id.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Server
{
	static class PlaceholderPng
	{
		public static byte[] Make(int width, int height, string fbId)
		{
			uint hash = 2166136261;	// FNV-1a over the id's characters
			foreach (char c in fbId)
				hash = (hash ^ c) * 16777619;
			// a pale tone: each channel between 128 and 255
			byte r = (byte)(128 | (hash & 0x7F)), g = (byte)(128 | ((hash >> 8) & 0x7F)), b = (byte)(128 | ((hash >> 16) & 0x7F));
			int stride = 1 + width * 3;
			byte[] pixels = new byte[height * stride];
			for (int y = 0; y < height; y++)
			{
				int i = y * stride;
				pixels[i++] = 0;	// filter: none
				for (int x = 0; x < width; x++)
				{
					pixels[i++] = r;
					pixels[i++] = g;
					pixels[i++] = b;
				}
			}
			var png = new MemoryStream();
			png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A });
			byte[] header = new byte[13];
			PutBigEndian(header, 0, (uint)width);
			PutBigEndian(header, 4, (uint)height);
			header[8] = 8;	// bits a channel
			header[9] = 2;	// truecolour; compression, filter and interlace stay 0
			WriteChunk(png, "IHDR", header);
			var compressed = new MemoryStream();
			using (var zlib = new ZLibStream(compressed, CompressionLevel.Optimal, true))
				zlib.Write(pixels);
			WriteChunk(png, "IDAT", compressed.ToArray());
			WriteChunk(png, "IEND", Array.Empty<byte>());
			return png.ToArray();
		}

		static void WriteChunk(Stream to, string type, byte[] data)
		{
			byte[] head = new byte[8];
			PutBigEndian(head, 0, (uint)data.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
			to.Write(head);
			to.Write(data);
			byte[] crc = new byte[4];
			PutBigEndian(crc, 0, ~Crc(Crc(0xFFFFFFFF, head, 4, 4), data, 0, data.Length));	// over type and data
			to.Write(crc);
		}

		static uint Crc(uint crc, byte[] bytes, int start, int count)
		{
			for (int i = start; i < start + count; i++)
			{
				crc ^= bytes[i];
				for (int bit = 0; bit < 8; bit++)
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			return crc;
		}

		static void PutBigEndian(byte[] to, int at, uint value)
		{
			to[at] = (byte)(value >> 24);
			to[at + 1] = (byte)(value >> 16);
			to[at + 2] = (byte)(value >> 8);
			to[at + 3] = (byte)value;
		}
	}
}
