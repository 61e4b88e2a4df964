/*
 * Describes a special collection: name, description, image, a link, item list and clickto entries.
 */
using System.Collections.Generic;

namespace DorreTor.api
{
    public class ApiSpecial:Api
    {
        public string name { get; set; }
        public string description { get; set; }
        public string image { get; set; }
        public ApiLink link { get; set; }
        public List<ApiItem> data { get; set; }
        public List<ApiClickto> clickto { get; set; }
    }
}
