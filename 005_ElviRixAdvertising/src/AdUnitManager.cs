/*
 * Keeps a process-wide registry of AdUnit objects in a static list, with at most one unit per
 * UnitId and Type pair. AddUnit replaces any existing match, GetUnit returns the match or null,
 * and RemoveUnit deletes the entry that has the given unit's keys.
 */
using System.Collections.Generic;
using System.Linq;
namespace ElviRix.Advertising
{
    internal static class AdUnitManager
    {
        static readonly List<AdUnit> UnitList = new List<AdUnit>();

        internal static AdUnit GetUnit(string unitId, AdType type)
        {
            var result = UnitList.FirstOrDefault(u => u.UnitId == unitId && u.Type == type);
            return result;
        }

        internal static void AddUnit(AdUnit unit)
        {
            var oldUnit = UnitList.FirstOrDefault(u => u.UnitId == unit.UnitId && u.Type == unit.Type);
            if (oldUnit != null)
            {
                UnitList.Remove(oldUnit);
            }
            UnitList.Add(unit);
        }

        internal static void RemoveUnit(AdUnit unit)
        {
            var oldUnit = UnitList.FirstOrDefault(u => u.UnitId == unit.UnitId && u.Type == unit.Type);
            if (oldUnit != null)
            {
                UnitList.Remove(oldUnit);
            }
        }
    }
}
