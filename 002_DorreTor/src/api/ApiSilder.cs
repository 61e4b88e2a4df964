/*
 * Describes one slide: type, name, detail, analyze value, image and url, all as strings.
 */
namespace DorreTor.api
{
    /// <summary>
    /// 幻灯片信息
    /// </summary>
    public class ApiSilder
    {
        public string type { get; set; }
        public string name { get; set; }
        public string detail { get; set; }
        public string analyze { get; set; }
        public string image { get; set; }
        public string url { get; set; }
    }
}
