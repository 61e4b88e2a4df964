/*
 * Groups a search word with matching items and related tags.
 */
using System.Collections.Generic;

namespace DorreTor.api
{
    public class ApiSearchTag
    {
        public string word { get; set; }
        public List<ApiItem> data { get; set; }

        public List<TagItem> tags { get; set; }
    }
}
