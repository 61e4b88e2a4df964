/*
 * Base class for the service classes. It keeps a process-wide table from command name to reply
 * parser, and uses that table to turn a transport's raw reply text into an AsyncProcessResult.
 * Subclasses register their parsers in their constructors. XLiveTransport.EndRequest calls
 * ProcessResult, which picks the parser by the transport's Command. Parsers can use the
 * ErrorHandle overloads to copy an Error reply into a result.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;

namespace ElviRix.Advertising.Service
{
    /// <summary>
    /// 统一service的接口
    /// </summary>
    internal abstract class XLiveService
    {
        #region 静态方法

        /// <summary>
        /// 所有Service方法和命令
        /// </summary>
        protected static readonly Dictionary<string, ParseResultCommand> Command = new Dictionary<string, ParseResultCommand>();

        /// <summary>
        /// 给service注册命令和相应的处理方法
        /// </summary>
        protected void RegisterCommand(string commandName, ParseResultCommand command)
        {
            // Dictionary.Add throws ArgumentException for a name that is already registered,
            // including when the same service type is constructed a second time.
            Command.Add(commandName, command);
        }

        /// <summary>
        /// 根据命令名字查找service是否已经注册过该命令
        /// </summary>
        protected ParseResultCommand FindCommand(string commandName)
        {
            ParseResultCommand parseResultCommand;
            // Returns null for an unregistered name instead of throwing.
            Command.TryGetValue(commandName, out parseResultCommand);
            return parseResultCommand;
        }

        #endregion 静态方法

        #region ProcessResult

        /// <summary>
        /// 处理transport返回的结果
        /// </summary>
        public void ProcessResult(XLiveTransport transport, ref AsyncProcessResult result, string target)
        {
            // A code in the network range keeps the incoming result and skips parsing. Any other
            // result, including null, is replaced by the parser's result, or by SuccessResult when
            // no parser is registered for the command.
            if (result != null && ErrorHandler.IsNetworkError(result.ErrorCode))
            {
                return;
            }
            var parseResultCommand = FindCommand(transport.Command);
            result = parseResultCommand != null ? // 如果已经注册了命令process，运行命令，处理返回值.
                         parseResultCommand(transport, target) :
                         AsyncProcessResult.SuccessResult;  // 如果service没有命令注册，说明不需要处理返回值，直接返回成功.
        }

        #endregion ProcessResult

        #region ErrorHandle

        /// <summary>
        /// 处理XML中返回的错误代码和描述..目前不兼容json..
        /// </summary>
        protected static void ErrorHandle(AsyncProcessResult result, XmlReader reader)
        {
            // Walks every node of the document, not just the root's children. For each ErrorCode,
            // ErrorMessage or Level element, the following text node is copied, and a later
            // duplicate overwrites an earlier one. A non-numeric ErrorCode throws FormatException
            // to the caller.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == "ErrorCode")
                {
                    if (reader.Read() && reader.NodeType == XmlNodeType.Text)
                    {
                        result.ErrorCode = System.Convert.ToInt32(reader.Value);
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == "ErrorMessage")
                {
                    if (reader.Read() && reader.NodeType == XmlNodeType.Text)
                    {
                        result.ErrorMessage = reader.Value;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == "Level")
                {
                    if (reader.Read() && reader.NodeType == XmlNodeType.Text)
                    {
                        result.Level = reader.Value;
                    }
                }
            }
        }


        protected void ErrorHandle(AsyncProcessResult result, XElement root)
        {
            // Reads only the direct children of root, and each child is optional. If int.Parse
            // fails, for example on <ErrorCode>abc</ErrorCode>, the catch replaces the code and
            // message with XmlFormatError and leaves Level as it was. A null result also ends up
            // in the catch and is then left alone.
            try
            {
                var errorCode = root.Element("ErrorCode");
                if (errorCode != null) result.ErrorCode = int.Parse(errorCode.Value);
                var errorMessage = root.Element("ErrorMessage");
                if (errorMessage != null) result.ErrorMessage = errorMessage.Value;
                var level = root.Element("Level");
                if (level != null) result.Level = level.Value;
            }
            catch (System.Exception)
            {
                var error = ErrorHandler.MakeErrorResult(ErrorHandler.XmlFormatError);
                if (result != null)
                {
                    result.ErrorCode = error.ErrorCode;
                    result.ErrorMessage = error.ErrorMessage;
                }
            }
        }

        #endregion //ErrorHandle
    }
}
