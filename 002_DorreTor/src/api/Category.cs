/*
 * Plain data holders: a Category pairs a name with a list of CategoryApi entries, each giving a
 * name, URL, background image and numeric id.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace DorreTor.api
{
    public class CategoryApi
    {
        public string name { get; set; }
        public string url { get; set; }
        public string bgimage { get; set; }
        public int id { get; set; }
    }


    public class Category
    {
        public string name { get; set; }
        public List<CategoryApi> api { get; set; }
    }
}
