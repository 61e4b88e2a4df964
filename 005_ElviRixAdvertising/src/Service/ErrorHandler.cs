/*
 * Defines the numeric error codes used across the XLive service layer, a message for each code,
 * and two helpers. MakeErrorResult turns a code into an AsyncProcessResult carrying the code and
 * its message. IsNetworkError tells whether a code lies in the network range below HttpCoreEnd,
 * and XLiveService.ProcessResult uses it to skip reply parsing after a network failure. Codes are
 * grouped by value: network codes below HttpCoreEnd, parsing and transport problems from 4096,
 * then blocks for sessions, leaderboards, scores, achievements, profiles, news, promotions,
 * announcements, social features and ads.
 */
using System.Collections.Generic;

namespace ElviRix.Advertising.Service
{
    internal static class ErrorHandler
    {
        /// <summary>
        /// Zero means success. MakeErrorResult never stamps it on a result, because only positive
        /// codes are copied.
        /// </summary>
        public const int NoError = 0;
        /// <summary>
        /// A catch-all code that sits outside every other block. IsNetworkError treats it as
        /// non-network because it is above HttpCoreEnd.
        /// </summary>
        public const int UnknowError = 16777215;
        /// <summary>
        /// Codes 1 through 767 count as network errors. HttpError, HttpRequestError and the 404
        /// code all fall in that range, so ProcessResult leaves such results untouched instead of
        /// parsing a reply.
        /// </summary>
        public const int HttpError = 1;
        public const int HttpRequestError = 2;
        public const int HttpStatusCodeNotFoundError = 404;
        /// <summary>
        /// The exclusive upper bound of the network range rather than an error itself; its
        /// registered message is empty.
        /// </summary>
        public const int HttpCoreEnd = 768;
        /// <summary>
        /// From here on, codes describe failures once a reply or request object exists: XML
        /// parsing, missing transport objects and caught exceptions. AdvertisingService uses
        /// XmlFormatError, FormatExceptionError, ExceptionError,
        /// CanNotGetTargetInstanceOfTextFormat and CanNotGetSenderFromTransportInstances.
        /// </summary>
        public const int XmlFormatError = 4096;
        public const int CanNotGetTargetInstanceOfTextFormat = 4097;
        public const int CanNotGetSessionInstancesFromTransport = 4098;
        public const int CanNotGetPlayerFromTransport = 4099;
        public const int CanNotGetImageMockTransport = 4100;
        public const int CanNotGetImageHttpTransport = 4101;
        public const int FileNotFoundExceptionMockTransport = 4102;
        public const int GameSessionIsInvalid = 4103;
        public const int ExceptionError = 4104;
        public const int FormatExceptionError = 4105;
        public const int CanNotGetNoEmptyValueFromXmlNode = 4106;
        public const int CanNotGetSenderFromTransportInstances = 4107;
        /// <summary>
        /// The block starting at 4352 covers checks on game sessions, accounts, player tickets and
        /// push-notification registration.
        /// </summary>
        public const int GameIDIsNull = 4352;
        public const int UnknowFeatureStates = 4353;
        public const int GameSessionIDIsNull = 4354;
        public const int AccountNameIsNotEqualWithServer = 4355;
        public const int Anony_IDIsNotEqualWithServer = 4356;
        public const int UnknowPlayType = 4357;
        public const int GameIDIsNotEqualWithServer = 4358;
        public const int GameSessionStatusIsNotActive = 4359;
        public const int GameSessionIsNotEqualWithServer = 4360;
        public const int LogonOrCreateAccountFail = 4361;
        public const int CanNotGetPlayerTicket = 4362;
        public const int GameSessionOwnerisNull = 4363;
        public const int GameSessionOwnerIDIsNotEqualWithServer = 4364;
        public const int GameSessionOwnerAccountNameIsNotEqualWithServer = 4365;
        public const int ClickPlayerTicket = 4366;
        public const int ConcludeStatusIsActiveOrStart = 4367;
        public const int SessionNotValidGetPushNotificationUri = 4368;
        public const int CannotGetPushNotificationUri = 4369;
        public const int XmlParseGetPushNotificationUri = 4370;
        public const int LoginSocialOwnerOrGameSessionisNull = 4371;
        /// <summary>
        /// The block starting at 4608 covers checks on leaderboards, online players and the game
        /// list.
        /// </summary>
        public const int LeaderboardIDAndTitleIsNull = 4608;
        public const int OperatingOnlinePlayerIDIsNull = 4609;
        public const int OperatingOnlinePlayerAccountNannieIsNull = 4610;
        public const int OperatingOnlinePlayerIsAbNormalState = 4611;
        public const int GetLeaderboardsDataTypeCanNotBeNull = 4612;
        public const int GetLeaderboardListInvalidDataType = 4613;
        public const int GetGameListGameIDAndNameError = 4614;
        public const int GetGameListGameCategoriesIsNull = 4615;
        public const int GetGameListIsNotAvailable = 4616;
        /// <summary>
        /// The block starting at 4864 covers leaderboard instances and score submission.
        /// </summary>
        public const int LeaderboardIsNull = 4864;
        public const int SubmitScoreLeaderboardIDNull = 4865;
        public const int SubmitScoreLeaderboardIDIsNotEqualWithServer = 4866;
        /// <summary>
        /// The block starting at 5120 covers achievements read from a transport.
        /// </summary>
        public const int CanNotGetAchievementsFromTransport = 5120;
        public const int AchievementsIDIsNotEqual = 5121;
        /// <summary>
        /// The block starting at 5376 covers queries about the player's games, highest scores,
        /// friends, achievements and profile, and also photo upload.
        /// </summary>
        public const int GetMyGamesIDAndNameIsNull = 5376;
        public const int GetHighestScoresIDAndNameIsNull = 5377;
        public const int GetHighestScoresLeaderboardIsNull = 5378;
        public const int GetFriendsIDIsNull = 5379;
        public const int GetMyAchievementsPlayerIDAndAccountNameIsNull = 5380;
        public const int GetMyAchievementsPlayerIDIsNotEqualWithServer = 5381;
        public const int GetMyAchievementsAccountNameIsNotEqualWithServer = 5382;
        public const int GetPlaterProfileProfileIDIsNull = 5383;
        public const int GetPlaterProfileIsAbNormalOnline = 5384;
        public const int GetPlaterProfileIsAbNormalFollow = 5385;
        public const int GetPlayerProfileCanNotGetProfile = 5386;
        public const int UploadPlayerPhotoUrlOrPhotoIsNull = 5387;
        public const int UploadPlayerPhotoCanNotCreateHttpPostWhenPhoto = 5388;
        public const int UploadPlayerPhotoPostStreamOrUploadDataIsNUll = 5389;
        public const int UploadPlayerPhotoFailed = 5390;
        public const int UploadPlayerPhotoPlayerIsNotLogin = 5392;
        /// <summary>
        /// The block starting at 5632 covers player and news lookups and generic server or XML LINQ
        /// failures. This code shares its message text with CanNotGetPlayerFromTransport, so the
        /// message alone does not identify the code.
        /// </summary>
        public const int CanNotGetPlayerFromTransportInstances = 5632;
        public const int GetPlayerProfileIsAbNormalFollow = 5633;
        public const int GetXNewsIsAbNormalOnline = 5634;
        public const int CanNotGetXNewsFromTransportInstances = 5635;
        public const int PlayerIsAnonymousError = 5636;
        public const int LinqXMLParseFailed = 5637;
        public const int ServerMethodFailed = 5638;
        public const int ReturnStatusIDInconsistentWithLocalStatus = 5639;
        /// <summary>
        /// Promotion rewards have a single code at 5888, and announcements have one at 6144.
        /// </summary>
        public const int PromotionRewardUnknownError = 5888;
        public const int CanNotGetAnnouncementFromTransportInstances = 6144;
        /// <summary>
        /// The block starting at 6400 covers social provider lists, status updates and social
        /// login.
        /// </summary>
        public const int SocialListAccountIDNotSame = 6400;
        public const int SocialListIsNull = 6401;
        public const int InvalidMyStatus = 6402;
        public const int PlayerIdNotMatch = 6403;
        public const int SocialLoginMyPlayerIsNull = 6404;
        public const int XLiveStatusInstanceCanNotBeNull = 6405;
        /// <summary>
        /// The one ad-specific code, placed apart from the game-service blocks at 8192.
        /// </summary>
        public const int AdIdNotMatch = 8192;

        /// <summary>
        /// Maps each code to its message text. It is filled once by the static constructor and only
        /// read afterwards.
        /// </summary>
        private static readonly Dictionary<int, string> ErrorList;

        static ErrorHandler()
        {
            // Keys must be distinct. A repeated value makes the collection initializer throw, the
            // static constructor then fails, and every later use of ErrorHandler throws
            // TypeInitializationException. A new constant also needs an entry here; otherwise
            // MakeErrorResult returns a result without that code.
            ErrorList = new Dictionary<int, string>
                        {
                           { NoError, "" }, 
                            { UnknowError, "Unknow type error" }, 
                            { HttpError, "Http Rquest Error." }, 
                            { HttpRequestError, "Network is invalid." }, 
                            { HttpStatusCodeNotFoundError, 
                                "Http Request Error. HttpStatusCode is NotFound(404), the requested resource does not exist on the server." 
                            }, 
                            { HttpCoreEnd, "" }, 
                            { XmlFormatError, "XML format error" }, 
                            { CanNotGetTargetInstanceOfTextFormat, "Can not get the target instances of Text format" }, 
                            { CanNotGetSessionInstancesFromTransport, "Can not get Game session from Transport instances" }, 
                            { CanNotGetPlayerFromTransport, "Can not get Player from Transport instances" }, 
                            { CanNotGetImageMockTransport, "Can not get image from Mock Transport instances" }, 
                            { CanNotGetImageHttpTransport, "Can not get image from Http Transport instances" }, 
                            { FileNotFoundExceptionMockTransport, "FileNotFoundException from Mock Transport" }, 
                            { GameSessionIsInvalid, "Game Session is Invalid" }, 
                            { ExceptionError, "Exception Error" }, 
                            { FormatExceptionError, "Format Exception Error" }, 
                            { CanNotGetNoEmptyValueFromXmlNode, 
                                "Can not get non-null value from XML node" 
                            }, 
                            { CanNotGetSenderFromTransportInstances, 
                                "Can not get sneder from Transport instances" 
                            }, 
                            { GameIDIsNull, "Game ID is null" }, 
                            { UnknowFeatureStates, "Unknow Feature States" }, 
                            { GameSessionIDIsNull, "Game Session ID is null" }, 
                            { AccountNameIsNotEqualWithServer, 
                                "Account name on server is not same with local player" 
                            }, 
                            { Anony_IDIsNotEqualWithServer, 
                                "Anonymous ID of Session is not same with local Anonymous" 
                            }, 
                            { UnknowPlayType, "Unknow Player type" }, 
                            { GameIDIsNotEqualWithServer, "Game ID of Session is not same with local object" }, 
                            { GameSessionStatusIsNotActive, "Game session is not on active state" }, 
                            { GameSessionIsNotEqualWithServer, "Game session is not same with local system" }, 
                            { LogonOrCreateAccountFail, "Logon or Crate Account Fail, Game session owner still is Anonymous" }, 
                            { CanNotGetPlayerTicket, "Can not get the Player Ticket from Owner player" }, 
                            { GameSessionOwnerisNull, "The Owner of Game Session Can not be null" }, 
                            { GameSessionOwnerIDIsNotEqualWithServer, "The Owner of ID on server is not same with local owner player" }, 
                            { GameSessionOwnerAccountNameIsNotEqualWithServer, 
                                "The Owner of Account name on server is not same with local owner player" 
                            }, 
                            { ClickPlayerTicket, 
                                "Can not get the Player Ticket from current player" 
                            }, 
                            { ConcludeStatusIsActiveOrStart, "Game session states is Active or Start when CloseSession completed" }, 
                            { SessionNotValidGetPushNotificationUri, 
                                "Register PushNotificationUri failed, Game session is not Valid" 
                            }, 
                            { CannotGetPushNotificationUri, 
                                "Register PushNotificationUri failed" 
                            }, 
                            { XmlParseGetPushNotificationUri, 
                                "Register PushNotificationUri failed, XML parse failed" 
                            }, 
                            { LoginSocialOwnerOrGameSessionisNull, 
                                "Social login Owner or GameSession is null" 
                            }, 
                            { LeaderboardIDAndTitleIsNull, 
                                "Leaderboard ID and Title can not be null" 
                            }, 
                            { OperatingOnlinePlayerIDIsNull, 
                                "Online player ID can not be null" 
                            }, 
                            { OperatingOnlinePlayerAccountNannieIsNull, 
                                "The account name of online player can not be null" 
                            }, 
                            { OperatingOnlinePlayerIsAbNormalState, 
                                "Get the invalid state of online player" 
                            }, 
                            { GetLeaderboardsDataTypeCanNotBeNull, 
                                "Can not get Leaderboard DataType from get Leaderboards" 
                            }, 
                            { GetLeaderboardListInvalidDataType, 
                                "Invalid Leaderboard DataType from get Leaderboards" 
                            }, 
                            { GetGameListGameIDAndNameError,"Game ID and Name can not be null when get game list"}, 
                            { GetGameListGameCategoriesIsNull,"GameCategories is null"}, 
                            { GetGameListIsNotAvailable,"The game that is beeing promoted is invalid."}, 
                            { LeaderboardIsNull, 
                                "Leaderboard instance can not be null" 
                            }, 
                            { SubmitScoreLeaderboardIDNull, 
                                "Leaderboard ID can not be null when submit score" 
                            }, 
                            { SubmitScoreLeaderboardIDIsNotEqualWithServer, 
                                "Leaderboard ID is not same with local system when submit score" 
                            }, 
                            { CanNotGetAchievementsFromTransport, 
                                "Can not get achievement from Transport instances" 
                            }, 
                            { AchievementsIDIsNotEqual, 
                                "The achievement ID is not same with profile id" 
                            }, 
                            { GetMyGamesIDAndNameIsNull, 
                                "The ID or Name of player's game can not be null" 
                            }, 
                            { GetHighestScoresIDAndNameIsNull, 
                                "The Game ID or Game Name of player's score can not be null" 
                            }, 
                            { GetHighestScoresLeaderboardIsNull, 
                                "The Leaderboard of player's score can not be null" 
                            }, 
                            { GetFriendsIDIsNull, 
                                "The ID of Firends can not be null" 
                            }, 
                            { GetMyAchievementsPlayerIDAndAccountNameIsNull, 
                                "The Player ID and Account Name of My Achievements can not be null" 
                            }, 
                            { GetMyAchievementsPlayerIDIsNotEqualWithServer, 
                                "The Player ID of My Achievements is not same with local player" 
                            }, 
                            { GetMyAchievementsAccountNameIsNotEqualWithServer, 
                                "The Player Account Name of My Achievements is not same with local player" 
                            }, 
                            { GetPlaterProfileProfileIDIsNull, 
                                "The ID of Player Profile can not be null" 
                            }, 
                            { GetPlaterProfileIsAbNormalOnline, 
                                "Get the invalid online state of Player Profile" 
                            }, 
                            { GetPlaterProfileIsAbNormalFollow, 
                                "Get the invalid Follow state of Player Profile" 
                            }, 
                            { GetPlayerProfileCanNotGetProfile, 
                                "Can not get Player Profile" 
                            }, 
                            { UploadPlayerPhotoUrlOrPhotoIsNull, 
                                "Url or Photo is null when upload a Player photo." 
                            }, 
                            { UploadPlayerPhotoCanNotCreateHttpPostWhenPhoto, 
                                "Can not create a POST http request when upload a Player photo." 
                            }, 
                            { UploadPlayerPhotoPostStreamOrUploadDataIsNUll, 
                                "POST Stream or Upload datas is null when upload a Player photo." 
                            }, 
                            { UploadPlayerPhotoFailed, 
                                "Upload Player photo Failed." 
                            }, 
                            { UploadPlayerPhotoPlayerIsNotLogin, 
                                "The player must be login." 
                            }, 
                            { CanNotGetPlayerFromTransportInstances, 
                                "Can not get Player from Transport instances" 
                            }, 
                            { GetPlayerProfileIsAbNormalFollow, 
                                "Get the invalid Follow state of Player in Follow Method" 
                            }, 
                            { GetXNewsIsAbNormalOnline, 
                                "Get the invalid online state of News Publisher" 
                            }, 
                            { CanNotGetXNewsFromTransportInstances, 
                                "Can not get XNews from Transport instances" 
                            }, 
                            { PlayerIsAnonymousError, 
                                "Can not follow with Anonymous Player" 
                            }, 
                            { LinqXMLParseFailed, 
                                "XML LINQ Parse XML Failed" 
                            }, 
                            { ServerMethodFailed, 
                                "Server Method failed" 
                            }, 
                            { ReturnStatusIDInconsistentWithLocalStatus, 
                                "Return status ID inconsistent with local status" 
                            },
                            { PromotionRewardUnknownError,"Unknown error occured when Receive promotion reward."},
                            { CanNotGetAnnouncementFromTransportInstances, 
                                "Can not get Announcement from Transport instances" 
                            },
                            { SocialListAccountIDNotSame,"GetProviders the member id different from the current user" 
                            },
                            { SocialListIsNull,"GetProviders: SocialList is null" 
                            },
                            { InvalidMyStatus,"AddStatus Error: myStatus is invalid" 
                            },
                            { PlayerIdNotMatch,"AddStatus Error: playerID don't match" 
                            },
                            { SocialLoginMyPlayerIsNull,"Sender is not MyPlayer when get the Social Login Result" 
                            },
                            { XLiveStatusInstanceCanNotBeNull,"XLiveStatus instance can not be null" 
                            },
                            { AdIdNotMatch, "Ad id is not match." },
                        };
        }

        /// <summary>
        /// 是否是网络相关的返回值
        /// </summary>
        public static bool IsNetworkError(int errorCode)
        {
            // The open range runs from 1 to 767: 404 is a network error, while 0, 768 and 4096 are
            // not.
            return errorCode > 0 && errorCode < HttpCoreEnd;
        }

        /// <summary>
        /// 创建一个错误返回结果
        /// </summary>
        public static AsyncProcessResult MakeErrorResult(int errorCode)
        {
            // TryGetValue leaves errorString null for an unknown code, and the check below relies
            // on that.
            string errorString;
            ErrorList.TryGetValue(errorCode, out errorString);
            var result=new AsyncProcessResult();
            // Both conditions must hold. MakeErrorResult(4096) yields code 4096 with "XML format
            // error", while MakeErrorResult(0) or an unregistered code returns a result with its
            // constructor defaults. HttpCoreEnd is registered with an empty string, so
            // MakeErrorResult(768) sets code 768 with an empty message.
            if (errorCode>0 &&errorString!=null )
            {
                result.ErrorCode = errorCode;
                result.ErrorMessage = errorString;

            }
            return result;
        }
    }
}
