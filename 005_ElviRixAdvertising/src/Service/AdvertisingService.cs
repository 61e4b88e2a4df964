/*
 * Sends three kinds of ad request and parses their XML replies: fetching an ad unit's ads,
 * recording a click and recording a display. Each public method fills an AdTransport with a
 * command name, request parameters and a Sender object, subscribes the optional callback, and
 * starts the request. The constructor registers one parser per command name in the shared table
 * inherited from XLiveService, and that table supplies the parser by the transport's Command when
 * the reply arrives. ParseGetAds writes unit settings, ads and cache data back into the AdUnit
 * that was the Sender. The click and display parser only turns an Error reply into an error
 * result.
 */
using System;
using System.Globalization;
using System.Xml;
using System.Xml.Linq;

namespace ElviRix.Advertising.Service
{
    /// <summary>
    /// 广告的service
    /// </summary>
    internal class AdvertisingService : XLiveService
    {
        /// <summary>
        /// Each name is used twice: as the transport's Command for the request, and as the key
        /// under which the matching parser is registered.
        /// </summary>
        private const string ADCLICK = "ad/click";
        private const string ADSHOW = "ad/show";
        private const string UNITADS = "unit/ads";

        protected internal AdvertisingService()
        {
            // Click and display replies share one parser because, for both, only an Error root
            // affects the result. Registration goes into a static table, so building a second
            // AdvertisingService hits duplicate keys in RegisterCommand.
            RegisterCommand(ADCLICK, ParseClicAndShowkAd);
            RegisterCommand(ADSHOW, ParseClicAndShowkAd);
            RegisterCommand(UNITADS,ParseGetAds);
        }
        /// <summary>
        /// 获取广告
        /// </summary>
        public void GetAds(AdUnit adUnit, AsyncEventHandler callback)
        {
            // Only the unit is required. A null callback just means nothing listens on the
            // transport.
            if (adUnit == null)
            {
                throw new ArgumentNullException();
            }
            var transport = new AdTransport(this)
            {
                Command = UNITADS,
            };
            // UnitId selects the unit on the server. OSName is the text of Operator.WP, and
            // OSVersion is the device's full version string.
            transport.Parameters.Add("UnitId",adUnit.UnitId);
            transport.Parameters.Add("OSName", Operator.WP.ToString());
            transport.Parameters.Add("OSVersion", Environment.OSVersion.Version.ToString());
            // ParseGetAds casts Sender back to AdUnit and fills it in place, so the caller reads
            // the results from this same object.
            transport.Sender = adUnit;
            if (callback != null)
            {
                // The handler is attached before BeginRequest starts the request, so it is in
                // place when completion is raised.
                transport.ProcessCompleted += callback;
            }
            transport.BeginRequest();
        }

        /// <summary>
        /// 发送点击广告的记录到服务器
        /// </summary>
        /// <param name="ad">广告</param>
        /// <param name="applicationId">应用Id</param>
        /// <param name="latitude">纬度（如果没用为NaN）</param>
        /// <param name="longitude">经度（如果没用为NaN）</param>
        public void ClickAd(Ad ad, string applicationId, double latitude, double longitude, AsyncEventHandler callback)
        {
            // The ad and a non-blank application id are both required; a null ad throws
            // ArgumentNullException and a blank id throws ArgumentException.
            if (ad == null)
            {
                throw new ArgumentNullException();
            }
            if (string.IsNullOrWhiteSpace(applicationId))
            {
                throw new ArgumentException();
            }
            // ApplicationId, UnitId and AdId are set on the transport itself and are also sent as
            // parameters. Both tracking calls use POST.
            var transport = new AdTransport(this)
            {
                ApplicationId = applicationId,
                UnitId = ad.UnitId,
                AdId = ad.Id,
                Method = "POST",
                Command = ADCLICK,
            };
            //必要字段
            transport.Parameters.Add("AdId", ad.Id);
            transport.Parameters.Add("UnitId", ad.UnitId);
            //可选字段
            transport.Parameters.Add("OSName", Operator.WP.ToString());
            transport.Parameters.Add("OSVersion", Environment.OSVersion.Version.ToString());
            //用户资料，ElviRix.XLiveGameManager.CurrentSession.CurrentPlayer;
            var memberId = Guid.Empty.ToString();
            // These defaults stay unless every reflection step below succeeds, so a missing game
            // library, session or player is reported as anonymous with the default member id.
            var isAnonymous = true;//安全起见，如果获取不到ld认为是匿名的...

            //保护匿名账户
            Type gameManager = Type.GetType("ElviRix.XLiveGameManager, ElviRix");
            if (gameManager != null)
            {
                var session = gameManager.GetProperty("CurrentSession");
                if (session != null)
                {
                    var sessionValue = session.GetValue(null, null);
                    if (sessionValue != null)
                    {
                        var player = sessionValue.GetType().GetProperty("CurrentPlayer");
                        if (player != null)
                        {
                            var playerValue = player.GetValue(sessionValue, null);
                            if (playerValue != null)
                            {
                                var isAnony = playerValue.GetType().GetProperty("IsAnonymous");
                                if (isAnony != null)
                                {
                                    // The casts assume IsAnonymous is a bool and ID is a string.
                                    // Any other type throws InvalidCastException, which is not
                                    // caught here and reaches the caller.
                                    isAnonymous = (bool) isAnony.GetValue(playerValue, null);
                                    if (!isAnonymous)
                                    {
                                        // The ID is read only for a player who is not anonymous,
                                        // so an anonymous player never sends an id.
                                        var id = playerValue.GetType().GetProperty("ID");
                                        if (id != null)
                                        {
                                            memberId = (string) id.GetValue(playerValue, null);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            transport.Parameters.Add("MemberId", memberId);
            transport.Parameters.Add("IsAnonymous", isAnonymous.ToString());
            transport.Parameters.Add("DeviceId", XLiveDeviceManager.GetDeviceUniqueId());
            var advertisingId = string.Empty;
            // The type is resolved by name from the Windows Runtime; where it can't be resolved,
            // the advertising id stays an empty string.
            Type advertisingManager = Type.GetType("Windows.System.UserProfile.AdvertisingManager, Windows, ContentType=WindowsRuntime");
            if (advertisingManager != null)
            {
                var advertisingIdProperty=advertisingManager.GetProperty("AdvertisingId");
                if (advertisingIdProperty != null)
                {
                    var idValue = advertisingIdProperty.GetValue(null, null);
                    if (idValue != null)
                    {
                        advertisingId = (string) idValue;
                    }
                }
            }
            transport.Parameters.Add("AdvertisingId",advertisingId);
            // NaN is sent as "0". Other values use the invariant culture, so 31.5 goes out as
            // "31.5" even on a device whose locale writes "31,5".
            transport.Parameters.Add("Latitude", double.IsNaN(latitude) ? "0" : latitude.ToString(CultureInfo.InvariantCulture));
            transport.Parameters.Add("Longitude", double.IsNaN(longitude) ? "0" : longitude.ToString(CultureInfo.InvariantCulture));

            // ParseClicAndShowkAd requires Sender to be an Ad and returns an error result
            // otherwise.
            transport.Sender = ad;
            if (callback != null)
            {
                transport.ProcessCompleted += callback;
            }
            transport.BeginRequest();
        }
        /// <summary>
        /// 发送广告展示记录到服务器
        /// </summary>
        public void ShowAd(Ad ad, string applicationId, double latitude, double longitude, AsyncEventHandler callback)
        {
            // Builds exactly the same parameters as ClickAd and differs only in using the ADSHOW
            // command, so any change to the tracked fields must be made in both methods.
            if (ad == null)
            {
                throw new ArgumentNullException();
            }
            if (string.IsNullOrWhiteSpace(applicationId))
            {
                throw new ArgumentException();
            }
            var transport = new AdTransport(this)
            {
                ApplicationId = applicationId,
                UnitId = ad.UnitId,
                AdId = ad.Id,
                Method = "POST",
                Command = ADSHOW,
            };
            //必要字段
            transport.Parameters.Add("AdId", ad.Id);
            transport.Parameters.Add("UnitId", ad.UnitId);
            //可选字段
            transport.Parameters.Add("OSName", Operator.WP.ToString());
            transport.Parameters.Add("OSVersion", Environment.OSVersion.Version.ToString());
            //用户资料，ElviRix.XLiveGameManager.CurrentSession.CurrentPlayer;
            var memberId = Guid.Empty.ToString();
            var isAnonymous = true;//安全起见，如果获取不到ld认为是匿名的...

            //保护匿名账户
            Type gameManager = Type.GetType("ElviRix.XLiveGameManager, ElviRix");
            if (gameManager != null)
            {
                var session = gameManager.GetProperty("CurrentSession");
                if (session != null)
                {
                    var sessionValue = session.GetValue(null, null);
                    if (sessionValue != null)
                    {
                        var player = sessionValue.GetType().GetProperty("CurrentPlayer");
                        if (player != null)
                        {
                            var playerValue = player.GetValue(sessionValue, null);
                            if (playerValue != null)
                            {
                                var isAnony = playerValue.GetType().GetProperty("IsAnonymous");
                                if (isAnony != null)
                                {
                                    isAnonymous = (bool) isAnony.GetValue(playerValue, null);
                                    if (!isAnonymous)
                                    {
                                        var id = playerValue.GetType().GetProperty("ID");
                                        if (id != null)
                                        {
                                            memberId = (string) id.GetValue(playerValue, null);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            transport.Parameters.Add("MemberId", memberId);
            transport.Parameters.Add("IsAnonymous", isAnonymous.ToString());
            transport.Parameters.Add("DeviceId", XLiveDeviceManager.GetDeviceUniqueId());
            var advertisingId = string.Empty;
            Type advertisingManager = Type.GetType("Windows.System.UserProfile.AdvertisingManager, Windows, ContentType=WindowsRuntime");
            if (advertisingManager != null)
            {
                var advertisingIdProperty=advertisingManager.GetProperty("AdvertisingId");
                if (advertisingIdProperty != null)
                {
                    var idValue = advertisingIdProperty.GetValue(null, null);
                    if (idValue != null)
                    {
                        advertisingId = (string) idValue;
                    }
                }
            }
            transport.Parameters.Add("AdvertisingId",advertisingId);
            // The same rule as ClickAd applies: NaN becomes "0", and other values use the
            // invariant culture.
            transport.Parameters.Add("Latitude", double.IsNaN(latitude) ? "0" : latitude.ToString(CultureInfo.InvariantCulture));
            transport.Parameters.Add("Longitude", double.IsNaN(longitude) ? "0" : longitude.ToString(CultureInfo.InvariantCulture));

            transport.Sender = ad;
            if (callback != null)
            {
                transport.ProcessCompleted += callback;
            }
            transport.BeginRequest();
        }

        #region private methods
        /// <summary>
        /// 解析广告点击记录的返回值
        /// </summary>
        private AsyncProcessResult ParseClicAndShowkAd(XLiveTransport transport, object target)
        {
            // This fresh result is returned unchanged when the reply parses and its root is not
            // Error. The Ad itself is only checked, never modified.
            var result = new AsyncProcessResult();
            var textTartget = target as string;
            // Each guard returns a ready-made error result before any XML is parsed.
            if (textTartget == null)
            {
                result = ErrorHandler.MakeErrorResult(ErrorHandler.CanNotGetTargetInstanceOfTextFormat);
                return result;
            }
            var ad = transport.Sender as Ad;
            if (ad == null)
            {
                result = ErrorHandler.MakeErrorResult(ErrorHandler.CanNotGetSenderFromTransportInstances);
                return result;
            }
            try
            {
                var root = XElement.Parse(textTartget);
                // Only the root element's name is compared. ErrorHandle then copies ErrorCode,
                // ErrorMessage and Level from its children into result.
                if (root.Name == "Error") //判断有没有错误发生.
                {
                    ErrorHandle(result, root);
                }
            }
            catch (XmlException xmlException)
            {
                // MakeErrorResult supplies the code and its fixed message. The exception's own
                // message then replaces that text, and the exception is kept for the caller.
                result = ErrorHandler.MakeErrorResult(ErrorHandler.XmlFormatError);
                result.ErrorMessage = xmlException.Message;
                result.InnerException = xmlException;
            }
            catch (FormatException formatException)
            {
                result = ErrorHandler.MakeErrorResult(ErrorHandler.FormatExceptionError);
                result.ErrorMessage = formatException.Message;
                result.InnerException = formatException;
            }
            catch (Exception exception)
            {//基本上没有特殊异常不会出现这个Exception但是作为保险.
                // Catches any exception not handled above and reports it as ExceptionError, with
                // the exception's message and the exception itself attached.
                result = ErrorHandler.MakeErrorResult(ErrorHandler.ExceptionError);
                result.ErrorMessage = exception.Message;
                result.InnerException = exception;
            }
            return result;
        }
        /// <summary>
        /// 解析获取广告列表的结果
        /// </summary>
        private AsyncProcessResult ParseGetAds(XLiveTransport transport, object target)
        {
            var result = new AsyncProcessResult();
            var textTartget = target as string;
            if (textTartget == null)
            {
                result = ErrorHandler.MakeErrorResult(ErrorHandler.CanNotGetTargetInstanceOfTextFormat);
                return result;
            }
            var adUnit = transport.Sender as AdUnit;
            if (adUnit == null)
            {
                result = ErrorHandler.MakeErrorResult(ErrorHandler.CanNotGetSenderFromTransportInstances);
                return result;
            }
            try
            {
                var root = XElement.Parse(textTartget);
                // An Error reply returns before any unit data is touched, so the AdUnit keeps its
                // earlier settings and ads.
                if (root.Name == "Error") //判断有没有错误发生.
                {
                    ErrorHandle(result, root);
                    return result;
                }
                // Unit and Ads are both required. If either is missing, the resulting null
                // dereference is caught below as ExceptionError.
                var unit = root.Element("Unit");
                // Unit settings are written before any ad is parsed, so a failure on a later ad
                // leaves the new settings next to the old ad list.
                ParseAdUnitInfo(adUnit, unit);
                var adsElements = root.Element("Ads").Elements("Ad");
                var resultAds = new System.Collections.Generic.List<Ad>();
                foreach (var adsElement in adsElements)
                {
                    var adInfo=ParseAdInfo(adsElement);
                    // Ad elements carry no unit id here, so each ad is stamped with the requesting
                    // unit's id for later click and display calls.
                    adInfo.UnitId = adUnit.UnitId;
                    resultAds.Add(adInfo);
                }
                // The list is handed over only after every Ad element has parsed, so an exception
                // inside the loop never reaches SetAds.
                adUnit.SetAds(resultAds);
                var cache = root.Element("Cache");
                // Cache is optional, but when it is present both attributes must exist. UpdateTime
                // is parsed with Convert.ToDateTime, which follows the device's current culture.
                if (cache!=null)
                {
                    adUnit.Cache = new AdCacheExpiration
                        {
                            Generation = System.Convert.ToInt32(cache.Attribute("Generation").Value), 
                            UpdateTime = System.Convert.ToDateTime(cache.Attribute("UpdateTime").Value)
                        };
                }
            }
            catch (XmlException xmlException)
            {
                result = ErrorHandler.MakeErrorResult(ErrorHandler.XmlFormatError);
                result.ErrorMessage = xmlException.Message;
                result.InnerException = xmlException;
            }
            catch (FormatException formatException)
            {
                // This also catches UriFormatException from a relative or malformed content URI,
                // because that type derives from FormatException.
                result = ErrorHandler.MakeErrorResult(ErrorHandler.FormatExceptionError);
                result.ErrorMessage = formatException.Message;
                result.InnerException = formatException;
            }
            catch (Exception exception)
            {//基本上没有特殊异常不会出现这个Exception但是作为保险.
                // Reached, for example, by a missing Unit or Ads element (NullReferenceException)
                // or by an unknown enum name (ArgumentException from Enum.Parse).
                result = ErrorHandler.MakeErrorResult(ErrorHandler.ExceptionError);
                result.ErrorMessage = exception.Message;
                result.InnerException = exception;
            }
            return result;
        }

        /// <summary>
        /// 解析广告单元信息
        /// </summary>
        private void ParseAdUnitInfo(AdUnit unit,XElement element)
        {
            // Every attribute and the Tag child are required; a missing one throws
            // NullReferenceException into ParseGetAds. Enum text matches case-insensitively. The
            // Boolean attributes accept "true" or "False" in any case but reject "1" with a
            // FormatException.
            unit.Type = (AdType)Enum.Parse(typeof(AdType), element.Attribute("AdType").Value, true);
            unit.AutoRefreshInterval = System.Convert.ToInt32(element.Attribute("AutoRefreshInterval").Value);
            unit.IsAutoCollapse = System.Convert.ToBoolean(element.Attribute("IsAutoCollapse").Value);
            unit.IsDebug = System.Convert.ToBoolean(element.Attribute("IsDebug").Value);
            unit.IsAutoRefresh = System.Convert.ToBoolean(element.Attribute("IsAutoRefresh").Value);
            unit.Tag = element.Element("Tag").Value;
        }

        /// <summary>
        /// 解析广告信息
        /// </summary>
        private Ad ParseAdInfo(XElement element)
        {
            // Width and Height must be whole numbers; Convert.ToInt32 rejects "480.0" with a
            // FormatException.
            var ad = new Ad
                {
                    Id=element.Attribute("AdId").Value,
                    Type=(AdType)Enum.Parse(typeof(AdType),element.Attribute("AdType").Value,true),
                    Height=System.Convert.ToInt32(element.Attribute("Height").Value),
                    Width=System.Convert.ToInt32(element.Attribute("Width").Value),
                };
            var content = element.Element("Content");
            ad.ContentType = (AdContentType)Enum.Parse(typeof(AdContentType), content.Attribute("ContentType").Value, true);
            // The Content text must be an absolute URI. A relative one throws UriFormatException,
            // which is reported as FormatExceptionError.
            ad.ContentUri = new Uri(content.Value, UriKind.Absolute);
            
            var click=element.Element("Click");
            ad.ClickMethod=(AdClickMethod) Enum.Parse(typeof (AdClickMethod), click.Attribute("Method").Value, true);
            // ClickUri is stored as the raw string and, unlike ContentUri, is not parsed as a Uri
            // here.
            ad.ClickUri = click.Value;

            // Every ad must have a Tag element, though its text may be empty.
            ad.Tag = element.Element("Tag").Value;
            return ad;
        }
        #endregion private methods
    }
}
