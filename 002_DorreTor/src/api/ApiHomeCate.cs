/*
 * Property bag with an integer tid, name, icon and url strings, and a visibility flag.
 */
namespace DorreTor.api
{
    public class ApiHomeCate
    {
        public int tid { get; set; }
        public string name { get; set; }
        public string icon { get; set; }
        public string url { get; set; }
        public bool vis { get; set; }
    }
}
