/*
 * Base class for request transports. It holds what one request needs (target service, command
 * name, parameters, sender and network settings) and drives the request's completion. BeginRequest
 * marks the Sender as processing, and subclasses send the actual request. When data arrives, a
 * subclass calls EndRequest, which lets the Service parse the text, notifies the Sender and then
 * raises ProcessCompleted.
 */
using System.Collections.Generic;

namespace ElviRix.Advertising.Service
{
    /// <summary>
    /// XLive中所有Transport的基类
    /// </summary>
    internal abstract class XLiveTransport
    {
        private readonly Dictionary<string, string> _parameters = new Dictionary<string, string>();
        protected XLiveTransport(XLiveService service)
        {
            Service = service;
            // APIVersion 2 selects the host "api2.elvirix.com"; version 1 or lower uses
            // "api.elvirix.com".
            APIVersion = 2;
            APIPort = 443;
        }

        /// <summary>
        /// 工厂方法，用于创建XLiveTransport类
        /// </summary>
        public static XLiveTransport Create(XLiveService service)
        {
            // Always returns a RestTransport. A null service is rejected with
            // NullReferenceException rather than ArgumentNullException.
            if (service == null)
            {
                throw new System.NullReferenceException("XLiveService can not be null");
            }
            return new RestTransport(service);
        }

        /// <summary>
        /// 获取domain
        /// </summary>
        protected virtual string DomainName
        {
            get
            {
                // Computed on each read, so changing APIVersion after construction also changes
                // the host used.
                return APIVersion > 1 ? string.Format("api{0}.elvirix.com", APIVersion) : "api.elvirix.com";
            }
        }
        /// <summary>
        /// 请求数据的发起者，处理结果会通过该属性返回发起者并回调发起者对应的 ProcessCompleted 方法来返回本次向服务器的请求结果
        /// </summary>
        public AsyncObject Sender { get; set; }

        /// <summary>
        /// 向服务器发起的请求命名
        /// </summary>
        public string Command { get; set; }

        /// <summary>
        /// 请求参数集合
        /// </summary>
        public Dictionary<string, string> Parameters
        {
            get
            {
                return _parameters;
            }
        }
        /// <summary>
        /// 备用标记
        /// </summary>
        public object Tag { get; set; }

        /// <summary>
        /// 关键的静态开发版本和上线版的服务器标示..
        /// </summary>
        protected static bool DebugMode { get; set; }

        /// <summary>
        /// 访问的服务器Service
        /// </summary>
        public XLiveService Service { get; protected set; }

        #region Network infomation
        /// <summary>
        /// 用于访问新的API版本
        /// </summary>
        public int APIVersion { get; internal set; }
        /// <summary>
        /// 模拟域名端口，和HTTPS结合（https一定需要443的端口）
        /// </summary>
        protected int APIPort { get; set; }

        public bool IsEncrypt { get; set; }

        /// <summary>
        /// 请求是否是Https请求
        /// </summary>
        protected bool IsSecureTransport { get; set; }
        
        #endregion Network infomation

        #region Transport

        /// <summary>
        /// 处理网络请求的方法
        /// </summary>
        public virtual void BeginRequest()
        {
            // Requires Sender to be set before the call; a null Sender throws
            // NullReferenceException here.
            Sender.ProcessStates = AsyncProcessStates.Processing;
        }

        /// <summary>
        /// 在子类中收到网络数据后调用该方法结束网络请求
        /// </summary>
        /// <param name="result">网络处理结果</param>
        /// <param name="text">返回数据的文本格式</param>
        protected void EndRequest(AsyncProcessResult result, string text)
        {
            // result is passed by reference so the service can replace it with the parsed outcome.
            // The Sender and the event handlers below then see that replacement, not the raw
            // transport result.
            Service.ProcessResult(this, ref result, text);
            if (Sender != null)
            {
                // The Sender is notified before any ProcessCompleted handler runs.
                Sender.OnProcessCompleted(new AsyncEventArgs(result));
            }
            OnTransportCompleted(new AsyncEventArgs(result));
        }

        #endregion Transport

        #region ProcessCompleted

        /// <summary>
        /// 网络处理完成事件
        /// </summary>
        public event AsyncEventHandler ProcessCompleted;

        /// <summary>
        /// 网络事件完成的处理
        /// </summary>
        protected void OnTransportCompleted(AsyncEventArgs args)
        {
            if (ProcessCompleted != null)
            {
                // Handlers receive the Sender as the event's sender argument, not the transport.
                ProcessCompleted(Sender, args);
            }
        }

        #endregion ProcessCompleted
    }
}
