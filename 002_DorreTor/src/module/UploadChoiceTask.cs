/*
 * UploadImgType and ImageType enums, plus PostBackJson, a void delegate taking one string.
 */
namespace DorreTor.module
{
    public enum UploadImgType
    {
        face,
        image,
        ir_image
    }

    public enum ImageType
    {
        Unknown,
        Jpeg,
        Png,
        Webp
    }
}

namespace DorreTor.oauth
{
    public delegate void PostBackJson(string json);
}
