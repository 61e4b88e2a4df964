using System.IO;

namespace DorreTor.module
{
    /// <summary>
    /// Reads a JPEG's size, bit depth and channels from its header without decoding it; any other
    /// format stays Unknown. The stream is left where it was, so it can be decoded afterwards.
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
                byte[] head = reader.ReadBytes(2);
                if (head.Length >= 2 && head[0] == 0xFF && head[1] == 0xD8)
                {
                    ReadJpeg(reader, info);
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
                    info.format = ImageType.Jpeg;
                    info.bits = reader.ReadByte();
                    info.height = BigEndian(reader.ReadBytes(2));
                    info.width = BigEndian(reader.ReadBytes(2));
                    info.channels = reader.ReadByte();
                    return;
                }
                reader.BaseStream.Seek(length - 2, SeekOrigin.Current);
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
