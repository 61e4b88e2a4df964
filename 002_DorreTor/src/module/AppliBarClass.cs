/*
 * Holds three settable strings, imgUrl, title and tag, with an empty constructor.
 */
namespace DorreTor.module
{
    public class AppliBarClass
    {
        public string imgUrl { get; set; }
        public string title { get; set; }
        public string tag { get; set; }

        public AppliBarClass()
        { 
        }
    }
}
