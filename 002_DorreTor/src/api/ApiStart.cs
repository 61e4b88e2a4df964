/*
 * Supplies the fixed addresses the app starts from: initialization parameters, index data and
 * statistics.
 */
namespace DorreTor.api
{
    /// <summary>
    /// 启动类
    /// </summary>
    public class ApiStart:Api
    {
        /// <summary>
        /// 初始化参数
        /// </summary>
        public string init
        {
            // The getter has no setter, so restored state cannot change the address; data and stat
            // work the same way.
            get { return @"http://api.selrovio.example/wp7_v3.php?a=initparam"; }
        }
        /// <summary>
        /// 数据api
        /// </summary>
        public string data
        {
            get { return @"http://api.selrovio.example/wp7_v3.php?a=index"; }
        }

        public string stat
        {
            get { return @"http://clientapi.selrovio.example/analyze.php"; }
        }
    }
}
