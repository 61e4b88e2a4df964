/*
 * Image formats that ImageInfo can report, with Unknown as zero.
 */
namespace prirelor
{
    public enum ImageType
    {
        Unknown = 0,
        Jpeg = 1,
        Png = 2,
        Webp = 3,
        Webpx = 4

    };
}
