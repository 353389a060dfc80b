// Stand-in for UnityEngine's Texture and Texture2D (+TextureFormat, TextureWrapMode): pixels kept
// on the CPU side as colours; EncodeToPNG writes a real PNG file image.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1
    }

    public abstract class Texture : Object
    {
        /// <summary>
        /// Only stored: nothing in this stub samples the texture, whereas in Unity the mode decides
        /// how coordinates outside 0 to 1 are read.
        /// </summary>
        public TextureWrapMode wrapMode { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        private readonly int _width;
        private readonly int _height;
        private readonly TextureFormat _format;
        // Row by row from the bottom-left pixel, as Unity's GetPixels/SetPixels.
        private readonly Color[] _pixels;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false)
        {
        }

        /// <summary>
        /// mipChain and linear are ignored here: one level of pixels is kept and no colour space is
        /// chosen, where Unity would build mip levels and treat the data as linear or sRGB.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            if (width <= 0 || height <= 0)
            {
                throw new ArgumentException("Texture2D: width and height must be positive");
            }
            _width = width;
            _height = height;
            _format = textureFormat;
            _pixels = new Color[width * height];
        }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length < _pixels.Length)
            {
                throw new ArgumentException("Array size must be at least width*height");
            }
            Array.Copy(colors, _pixels, _pixels.Length);
        }

        public Color[] GetPixels()
        {
            return (Color[])_pixels.Clone();
        }

        // Uploads to the GPU in Unity; pixels are already in place here.
        public void Apply()
        {
        }

        public byte[] EncodeToPNG()
        {
            bool alpha = _format != TextureFormat.RGB24;
            int channels = alpha ? 4 : 3;
            MemoryStream raw = new MemoryStream();
            using (ZLibStream zlib = new ZLibStream(raw, CompressionLevel.Optimal, true))
            {
                byte[] row = new byte[1 + _width * channels];
                // PNG rows run top to bottom; Unity's pixel 0 is bottom-left.
                for (int y = _height - 1; y >= 0; y--)
                {
                    row[0] = 0;
                    for (int x = 0; x < _width; x++)
                    {
                        Color c = _pixels[y * _width + x];
                        int o = 1 + x * channels;
                        row[o] = ToByte(c.r);
                        row[o + 1] = ToByte(c.g);
                        row[o + 2] = ToByte(c.b);
                        if (alpha)
                        {
                            row[o + 3] = ToByte(c.a);
                        }
                    }
                    zlib.Write(row, 0, row.Length);
                }
            }

            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            byte[] header = new byte[13];
            WriteBigEndian(header, 0, (uint)_width);
            WriteBigEndian(header, 4, (uint)_height);
            header[8] = 8;                       // bit depth
            header[9] = (byte)(alpha ? 6 : 2);   // colour type: RGBA or RGB
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", raw.ToArray());
            WriteChunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        private static byte ToByte(float f)
        {
            return (byte)Mathf.Round(Mathf.Clamp01(f) * 255f);
        }

        private static void WriteChunk(Stream stream, string type, byte[] data)
        {
            byte[] typeBytes = Encoding.ASCII.GetBytes(type);
            byte[] length = new byte[4];
            WriteBigEndian(length, 0, (uint)data.Length);
            stream.Write(length, 0, 4);
            stream.Write(typeBytes, 0, 4);
            stream.Write(data, 0, data.Length);
            uint crc = Crc32(0xFFFFFFFFu, typeBytes);
            crc = Crc32(crc, data) ^ 0xFFFFFFFFu;
            byte[] crcBytes = new byte[4];
            WriteBigEndian(crcBytes, 0, crc);
            stream.Write(crcBytes, 0, 4);
        }

        private static void WriteBigEndian(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        private static uint[] _crcTable;

        // CRC-32 (ISO-HDLC polynomial 0xEDB88320), as PNG chunks need.
        private static uint Crc32(uint crc, byte[] data)
        {
            if (_crcTable == null)
            {
                uint[] table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++)
                    {
                        c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    }
                    table[n] = c;
                }
                _crcTable = table;
            }
            for (int i = 0; i < data.Length; i++)
            {
                crc = _crcTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            }
            return crc;
        }
    }
}
