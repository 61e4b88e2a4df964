/*
 * Describes the root index as a tree of sections: categories, a tag group, extra addresses, the
 * user account, feedback, help, push notifications and a puzzle game, mostly held as strings. App
 * keeps one instance in ApiRoot, writes it into PhoneApplicationService state on deactivation and
 * reads it back on reactivation when the instance was not preserved, so every member is part of
 * what gets saved. Two setters have side effects: ApiMore.loadimage and
 * Notification.NotificationApi.tile copy non-empty values into SettingHelper, so those values
 * outlive the object.
 */
using System.Collections.Generic;
using DorreTor.module;

namespace DorreTor.api
{
    /// <summary>
    /// Every section type is nested here, so outside code names them as ApiRoot.ApiBrowse,
    /// ApiRoot.ApiUser and so on.
    /// </summary>
    public class ApiRoot:Api
    {
        /// <summary>
        /// 全部分类
        /// </summary>
        public ApiBrowse[] browse { get; set; }

        /// <summary>
        /// 首页出来（首页url地址）
        /// </summary>
        public string home { get; set; }

        /// <summary>
        /// 少年趣图（猜你喜欢地址)
        /// </summary>
        public string tryluck { get; set; }

        /// <summary>
        /// 标签地址
        /// </summary>
        public ApiSearch tag { get; set; }

        /// <summary>
        /// 更多
        /// </summary>
        public ApiMore more { get; set; }
        /// <summary>
        /// User account addresses, with nested follow, cloud, album and face groups.
        /// </summary>
        public ApiUser user { get; set; }

        /// <summary>
        /// 是否过滤大图
        /// </summary>
        public bool filter { get; set; }
        /// <summary>
        /// 问题反馈
        /// </summary>
        public Feedback feedback { get; set; }
        /// <summary>
        /// Imagehelp and Feedback derive from no base class, unlike most sections here, which
        /// derive from Api.
        /// </summary>
        public Imagehelp imagehelp { get; set; }

        /// <summary>
        /// Push notification section; its nested api object persists a tile address whenever one is
        /// assigned.
        /// </summary>
        public Notification mpns { get; set; }

        /// <summary>
        /// 拼图游戏
        /// </summary>
        public PuzzleGame game { get; set; }

        /// <summary>
        /// 分类
        /// </summary>
        public class ApiBrowse: Api
        {
            /// <summary>
            /// 分类Id
            /// </summary>
            public string id { get; set; }

            /// <summary>
            /// 分类名
            /// </summary>
            public string name { get; set; }

            /// <summary>
            /// 分类图
            /// </summary>
            public string image { get; set; }

            /// <summary>
            /// 分类地址
            /// </summary>
            public string api { get; set; }
            public string description { get; set; }
        }

        /// <summary>
        /// Tag and search section: two images and several address strings, with no logic.
        /// </summary>
        public class ApiSearch: Api
        {
            /// <summary>
            /// 标签图片
            /// </summary>
            public string image { get; set; }

            /// <summary>
            /// 标签图片2
            /// </summary>
            public string image2 { get; set; }

            /// <summary>
            /// 标签云
            /// </summary>
            public string cloud { get; set; }

            /// <summary>
            /// 切换搜索类型
            /// </summary>
            public string search { get; set; }

            /// <summary>
            /// 智能搜索
            /// </summary>
            public string ir_search { get; set; }
        }
        /// <summary>
        /// A grab bag of extra addresses; of all its members, only loadimage has logic.
        /// </summary>
        public class ApiMore: Api
        {
            ///<summary>
            /// 问题反馈
            ///</summary>
            public string feedback { get; set; }
            public string feedback_close { get; set; }
            /// <summary>
            /// 帮助中心
            /// </summary>
            public string imagehelp { get; set; }

            /// <summary>
            /// 推送通道异常通知
            /// </summary>
            public string exception { get; set; }

            /// <summary>
            /// 版本更新
            /// </summary>
            public string version { get; set; }

            public string showinfo { get; set; }
            public string notification { get; set; }
            public string advert_welcome { get; set; }
            /// <summary>
            /// 微蜂巢
            /// </summary>
            public string weifengke { get; set; }
            public string image_text { get; set; }
            /// <summary>
            /// 是否加载原图
            /// </summary>
            private string _loadimage;
            /// <summary>
            /// 是否加载原图
            /// </summary>
            public string loadimage
            {
                get { return _loadimage; }
                set
                {
                    // The value is stored first and persisted only when non-empty. Assigning null
                    // or empty clears this object's copy but leaves the saved setting as it was.
                    _loadimage = value;
                    if (!string.IsNullOrEmpty(_loadimage))
                    {
                        // Saved under the key loadimage, so the setting always holds the last
                        // non-empty value from any ApiMore instance.
                        SettingHelper.AddOrUpdateValue<string>("loadimage",_loadimage);
                    }

                }
            }
            /// <summary>
            /// 推荐
            /// </summary>
            public string recommend { get; set; }
            public string number_download { get; set; }
            public string message { get; set; }
        }
        /// <summary>
        /// Account endpoints as strings, plus nested groups whose classes also carry only strings
        /// or further nested groups.
        /// </summary>
        public class ApiUser: Api
        {
            public string bgimage { get; set; }
            public string login { get; set; }
            public string register { get; set; }
            public string favorites { get; set; }
            public string download { get; set; }
            public string share { get; set; }
            public string puzzle { get; set; }

            /// <summary>
            /// 上传时选择的标签
            /// </summary>
            public string tag_image { get; set; }
            /// <summary>
            /// 删除下载记录
            /// </summary>
            public string remove_download { get; set; }
            /// <summary>
            /// 拿到免费下载次数
            /// </summary>
            public string counter { get; set; }
            /// <summary>
            /// 用户未登录、登录失败退出视图
            /// </summary>
            public string init { get; set; }
            /// <summary>
            /// 回到账户页面接口
            /// </summary>
            public string account { get; set; }

            /// <summary>
            /// 桌面同步
            /// </summary>
            public string sync { get; set; }

            /// <summary>
            /// 检查是否需要提示升级
            /// </summary>
            public string sync_state { get; set; }

            /// <summary>
            /// 官方购买主页
            /// </summary>
            public string goods { get; set; }
            public string smart { get; set; }

            /// <summary>
            /// 关注
            /// </summary>
            public Follow follow { get; set; }

            /// <summary>
            /// 云壁纸
            /// </summary>
            public Cloud cloud { get; set; }

            /// <summary>
            /// Typed as the nested Album class, the same type Cloud.album uses.
            /// </summary>
            public Album album { get; set; }

            public Face face { get; set; }
            /// <summary>
            /// Follow has a fans address plus user and tag groups with the same list, create and
            /// remove shape.
            /// </summary>
            public class Follow
            {
                public string fans { get; set; }
                public FUser user { get; set; }
                public FTag tag { get; set; }

                public class FUser
                {
                    public string list { get; set; }
                    public string create { get; set; }
                    public string remove { get; set; }
                }
                public class FTag
                {
                    public string list { get; set; }
                    public string create { get; set; }
                    public string remove { get; set; }
                }
            }
            /// <summary>
            /// 云壁纸
            /// </summary>
            public class Cloud
            {
                /// <summary>
                /// 云相册
                /// </summary>
                public Album album { get; set; }
            }
            /// <summary>
            /// Album is declared inside ApiUser, and both ApiUser.album and Cloud.album resolve to
            /// it, so both paths share one type.
            /// </summary>
            public class Album
            {
                public string list { get; set; }
                public string create { get; set; }
                public string remove { get; set; }
                public Upload upload { get; set; }

                /// <summary>
                /// Upload carries its own remove address, separate from the album-level remove.
                /// </summary>
                public class Upload
                {
                    public string image { get; set; }
                    public string verify { get; set; }
                    public string remove { get; set; }
                }
            }
            /// <summary>
            /// 桌面脸谱
            /// </summary>
            public class Face
            {
                /// <summary>
                /// 上传头像
                /// </summary>
                public string upload { get; set; }
            }
        }
        /// <summary>
        /// 问题反馈
        /// </summary>
        public class Feedback
        {

            /// <summary>
            /// 新的回复
            /// </summary>
            public bool new_reply { get; set; }

            public string api { get; set; }
        }
        public class Imagehelp
        {
            public string api { get; set; }
        }
        /// <summary>
        /// MPNS推送通知
        /// </summary>
        public class Notification:Api
        {
            /// <summary>
            /// 0:关闭
            /// 1：开启
            /// 2：部分
            /// </summary>
            public string name { get; set; }
            /// <summary>
            /// Notification has two tile members: its own tile is a list of strings, while
            /// NotificationApi.tile is a single string with a persisting setter.
            /// </summary>
            public NotificationApi api { get; set; }

            /// <summary>
            /// 需要开启tile
            /// </summary>
            public List<string> tile { get; set; }
            public class NotificationApi : Api
            {
                public string mpns { get; set; }

                private string _tile;
                public string tile
                {
                    get { return _tile; }
                    set
                    {
                        // Same pattern as loadimage: the value is kept, then saved under tileUrl
                        // only when non-empty, so null or empty never overwrites an earlier saved
                        // address.
                        _tile = value;
                        if (!string.IsNullOrEmpty(_tile))
                        {
                            SettingHelper.AddOrUpdateValue<string>("tileUrl", _tile);
                        }
                    }
                }
                
            }
        }
        /// <summary>
        /// The game section wraps a puzzle group that holds the get_score and set_score addresses.
        /// </summary>
        public class PuzzleGame:Api
        {
            /// <summary>
            /// 拼图游戏
            /// </summary>
            public PuzzleGameApi puzzle { get; set; }
            public class PuzzleGameApi:Api
            {
                public string get_score { get; set; }
                public string set_score { get; set; }
            }

        }
        
    }
}
