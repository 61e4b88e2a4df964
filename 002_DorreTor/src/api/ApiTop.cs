namespace DorreTor.api
{
    /// <summary>
    /// state follows the codes in its summary. count is only meaningful when state is 1.
    /// </summary>
    public class ApiTop:Api
    {
        /// <summary>
        /// 返回结果:1：获取成功 -1:用户无上传权限 0：未知错误
        /// </summary>
        public int state { get; set; }
        /// <summary>
        /// 免费下载次数
        /// </summary>
        public int count { get; set; }
    }
}
