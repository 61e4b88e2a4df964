/*
 * Pairs a generation number with an update time for an ad unit's cached ads.
 */
using System;

namespace ElviRix.Advertising
{
    internal class AdCacheExpiration
    {
        public int Generation { get; set; }

        public DateTime UpdateTime { get; set; }
    }
}
