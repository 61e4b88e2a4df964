/*
 * Lets the user pick or take a photo and uploads it as their avatar. The chooser returns a 256x256
 * image, which UploadFaceImg posts to ApiRoot.user.face.upload. The JSON reply is parsed as an
 * ApiResult, where state 0 means success. On success the user's init URL is fetched again and the
 * reply goes to oAuth.update. Then, on the UI thread, the given control reloads its data, Choose
 * becomes ExitAndLogin and the static fs event fires. Exceptions in the chooser callback are
 * swallowed.
 */
using System;//EventHandler, Action
using System.Windows;
using System.Windows.Threading;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework.Media;
using DorreTor.api;
using DorreTor.lang;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.Controls;

using System.Collections.Generic;////List<>
using DorreTor.oauth;////UploadFaceImg

namespace DorreTor.module
{
    public class UploadFace
    {
        public delegate void FaceSuccess();

        // faceSuccess 会在修改头像成功之后触发  
        public static event FaceSuccess fs;

        /// <summary>   
        /// 提交头像   
        /// </summary>   
        public static void MoifyUserFace(ctrls.UserTrueControl uc)
        {
            //选择图片   
            PhotoChooserTask photoChooserTask = new PhotoChooserTask();
            // This runs when the chooser returns. A cancel or failure, meaning any TaskResult
            // other than OK, does nothing.
            photoChooserTask.Completed += delegate(object s1, PhotoResult e1)
            {
                try
                {
                    if (e1.TaskResult == TaskResult.OK)
                    {
                        // The chosen photo stream is disposed when this block ends.
                        using (System.IO.Stream ss = e1.ChosenPhoto)
                        {
                            UploadFaceImg upload = new UploadFaceImg();
                            Common.ShowMsg("正在上传头像，请耐心等待...");
                            // The reply handler is attached before PostUrl is called.
                            upload.BackJson += new PostBackJson(delegate(String json)
                            {
                                ApiResult ret = JsonTryParse.Parse<ApiResult>(json);
                                // Any other state shows state and info joined by a hyphen, so
                                // state 3 with info "x" shows "3-x".
                                if (ret.state == 0)//上传头像成功，刷新当前的头像   
                                {
                                    Common.ShowMsg(ret.info);
                                    try
                                    {
                                        // The refresh runs only if every link from ApiRoot to
                                        // user.init is non-null. Otherwise only the success
                                        // message shows.
                                        if (App.Current.ApiRoot != null && App.Current.ApiRoot.user != null && App.Current.ApiRoot.user.init != null)
                                        {
                                            String url = App.Current.ApiRoot.user.init;
                                            HttpHelper.Request(url, delegate(System.Net.HttpWebRequest request, String response, object[] args)
                                            {
                                                // A null response skips the token update, the reload
                                                // and the event.
                                                if (response != null)
                                                {
                                                    App.Current.oAuth.update(response);
                                                    // The control and the event subscribers are called
                                                    // on the UI thread through the dispatcher, not on
                                                    // the HTTP callback's thread.
                                                    Deployment.Current.Dispatcher.BeginInvoke(new Action(() =>
                                                    {
                                                        // A null control skips the reload, but Choose is
                                                        // still set and the event still fires.
                                                        if (uc != null)
                                                        {
                                                            uc.RequestLoveData();
                                                        }
                                                        App.Current.oAuth.Choose = ChooseType.ExitAndLogin;
                                                        // The event is null when nothing has subscribed, so
                                                        // it is only raised when there is at least one
                                                        // handler.
                                                        if (fs != null)//可以多个组件同时订阅该事件  
                                                        {
                                                            fs();
                                                        }
                                                    }));
                                                }
                                            });
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                                else
                                {
                                    Common.ShowMsg(ret.state + "-" + ret.info);
                                }
                            });
                            // Posts the photo stream with an empty array of tag lists.
                            upload.PostUrl(UploadImgType.face, App.Current.ApiRoot.user.face.upload, ss, new List<TagText>[0]);
                        }
                    }
                }
                catch
                {
                }
            };
            // These two pixel sizes make the chooser return a 256x256 image.
            photoChooserTask.PixelHeight = 256;
            photoChooserTask.PixelWidth = 256;
            // Lets the user take a new photo as well as pick an existing one.
            photoChooserTask.ShowCamera = true;
            photoChooserTask.Show();
        }
    }
}
