/*
 * Names the entrance animations an image handler can choose, each with a fixed integer value.
 */
namespace prirelor
{
    public enum AnimType
    {
        Default=0,
        Zoom=1,
        Pinterest=2,
    }
}
