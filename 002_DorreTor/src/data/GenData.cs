/*
 * Plain data item holding name, icon, tag and ell_colors strings plus two doubles, btk_bomm and
 * btk_right.
 */
namespace DorreTor.data
{
    public class GenData
    {
        public string name { get; set; }
        public string icon { get; set; }
        public string tag { get; set; }
        public string ell_colors { get; set; }
        public double btk_bomm { get; set; }
        public double btk_right{get;set;}
    }
}
