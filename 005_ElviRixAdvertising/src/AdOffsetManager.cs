/*
 * Lazily creates one shared instance on the first GetManager call and keeps a list of AdOffset
 * records on it for the rest of the process.
 */
using System.Collections.Generic;
using ElviRix.Advertising.Features;
namespace ElviRix.Advertising
{
    class AdOffsetManager
    {
        private static AdOffsetManager _current;
        private AdOffsetManager()
        {
            Offsets = new List<AdOffset>();
        }

        public static AdOffsetManager GetManager()
        {
            return _current ?? (_current = new AdOffsetManager());
        }

        public List<AdOffset> Offsets { get; set; }
    }
}
