/*
 * Holds a page's view and click statistics URLs, each posted to with the device uuid.
 */
using System;

namespace prirelor
{
    public class JStat
    {
        public String view { set; get; }

        public String click { set; get; }
    }
}
