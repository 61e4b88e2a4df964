/*
 * Pairs a color's icon image path with its list URL.
 */
namespace DorreTor.data
{
    public class SelectColor
    {
        public string Image { get; set; }
        public string Url { get; set; }
    }
}
