using System.IO;

namespace DorreTor.module
{
    /// <summary>
    /// Reads an image's format, size, bit depth and channels from its header (JPEG, PNG or WebP)
    /// without decoding it. The stream is left where it was, so it can be decoded afterwards.
    /// </summary>
    public static class ImageHelper
    {
        public static ImageInfo handle(Stream stream)
        {
            var info = new ImageInfo { format = ImageType.Unknown };
            long start = stream.Position;
            try
            {
                var reader = new BinaryReader(stream);
                byte[] head = reader.ReadBytes(12);
                if (head.Length >= 2 && head[0] == 0xFF && head[1] == 0xD8)
                {
                    stream.Position = start + 2;
                    ReadJpeg(reader, info);
                }
                else if (head.Length >= 8 && head[0] == 0x89 && head[1] == 'P' && head[2] == 'N' && head[3] == 'G')
                {
                    // IHDR follows the 8-byte signature and the chunk's length and type.
                    stream.Position = start + 16;
                    info.format = ImageType.Png;
                    info.width = BigEndian(reader.ReadBytes(4));
                    info.height = BigEndian(reader.ReadBytes(4));
                    info.bits = reader.ReadByte();
                    int colorType = reader.ReadByte();
                    info.channels = colorType == 2 ? 3 : colorType == 4 ? 2 : colorType == 6 ? 4 : 1;
                }
                else if (head.Length >= 12 && head[0] == 'R' && head[1] == 'I' && head[8] == 'W' && head[9] == 'E')
                {
                    ReadWebp(reader, info);
                }
            }
            catch (EndOfStreamException) { }
            stream.Position = start;
            return info;
        }

        private static void ReadJpeg(BinaryReader reader, ImageInfo info)
        {
            while (true)
            {
                if (reader.ReadByte() != 0xFF) return;
                int marker = reader.ReadByte();
                while (marker == 0xFF) marker = reader.ReadByte();
                if (marker == 0xD9 || marker == 0xDA) return;
                if (marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7)) continue;
                int length = BigEndian(reader.ReadBytes(2));
                // SOF0..SOF15 hold the frame size; C4, C8 and CC are other segments.
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    info.format = ImageType.Jepg;
                    info.bits = reader.ReadByte();
                    info.height = BigEndian(reader.ReadBytes(2));
                    info.width = BigEndian(reader.ReadBytes(2));
                    info.channels = reader.ReadByte();
                    return;
                }
                reader.BaseStream.Seek(length - 2, SeekOrigin.Current);
            }
        }

        private static void ReadWebp(BinaryReader reader, ImageInfo info)
        {
            string chunk = new string(reader.ReadChars(4));
            reader.ReadBytes(4);
            info.format = ImageType.Webp;
            info.bits = 8;
            if (chunk == "VP8 ")
            {
                reader.ReadBytes(6);
                info.width = reader.ReadUInt16() & 0x3FFF;
                info.height = reader.ReadUInt16() & 0x3FFF;
                info.channels = 3;
            }
            else if (chunk == "VP8L")
            {
                reader.ReadByte();
                uint bits = reader.ReadUInt32();
                info.width = (int)(bits & 0x3FFF) + 1;
                info.height = (int)((bits >> 14) & 0x3FFF) + 1;
                info.channels = 4;
            }
            else if (chunk == "VP8X")
            {
                reader.ReadBytes(4);
                byte[] w = reader.ReadBytes(3), h = reader.ReadBytes(3);
                info.width = (w[0] | w[1] << 8 | w[2] << 16) + 1;
                info.height = (h[0] | h[1] << 8 | h[2] << 16) + 1;
                info.channels = 4;
            }
        }

        private static int BigEndian(byte[] b)
        {
            int v = 0;
            foreach (byte x in b) v = (v << 8) | x;
            return v;
        }
    }
}
