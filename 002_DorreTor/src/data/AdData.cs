/*
 * Carries one link entry built per item: a display name, a key naming the link kind, the link and
 * an analyze value.
 */
namespace DorreTor.data
{
    public class AdData
    {
        public string Name { get; set; }
        public string Key { get; set; }
        public string Link { get; set; }
        public string Analyze { get; set; }
        public string From { get; set; }
    }
}
