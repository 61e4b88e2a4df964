/*
 * Two carriers: raw bytes with a number, and a number with link and view strings.
 */
namespace DorreTor.api
{
    public class ApiWelComm
    {
        public byte[] bs { get; set; }
        public string number { get; set; }
    }
    public class ApiWelCommAdv
    {
        public string number { get; set; }
        public string link { get; set; }
        public string view { get; set; }
    }
}
