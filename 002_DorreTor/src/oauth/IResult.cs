using DorreTor.api;
namespace DorreTor.oauth
{
    /// <summary>
    /// Interface of result
    /// 任何返回的Result对象必须实现此接口
    /// </summary>
    public interface IResult
    {
        /// <summary>
        /// 返回是否成功
        /// </summary>
        /// <returns></returns>
        bool isSucceeded();
        /// <summary>
        /// 返回访问token是否过期
        /// </summary>
        /// <returns></returns>
        bool isTokenExpire();
        /// <summary>
        /// Returns a message about failure or anything else inteads of success
        /// </summary>
        /// <returns></returns>
        string message();
    }

    public delegate void ResultBack(IResult result, ApiItem item);
}
