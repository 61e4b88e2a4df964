/*
 * Holds a tag page, made of a link plus tag entries, and each entry picks a display color at
 * random whenever it is read.
 */
using System;
using System.Collections.Generic;

namespace DorreTor.api
{
    public class ApiTag:Api
    {
        public ApiLink link { get; set; }
        public List<TagItem> data { get; set; }
    }
    public class TagItem
    {
        public int tid { get; set; }
        public string name { get; set; }
        public string url { get; set; }
        public string total { get; set; }
        public string image { get; set; }

        public string color
        {
            get
            {
                string str="#e6002e #108000 #fd009b #60db15 #0065fd #7c7a00 #076698 #00cccb #009cff #ffa800 #136fb0 #9d0de8 #9d0542 #010858 #ff5c31";
                Random random = new Random();
                // The string lists fifteen colors and Next(0,15) returns 0 to 14, so every index
                // is valid; for example, n = 2 yields #fd009b. A new Random on each read means
                // repeated reads can differ.
                int n = random.Next(0,15);
                return str.Split(new char[] { ' ' })[n];
            }
        }
    }
}
