/*
 * Pairs a ctid string with StandardTileData for a live tile.
 */
using Microsoft.Phone.Shell;

namespace DorreTor.api
{
    /// <summary>
    /// 磁铁数据
    /// </summary>
    public class ApiTileData
    {
        public string ctid { get; set; }
        public StandardTileData data { get; set; }
    }
}
