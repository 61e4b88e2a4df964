/*
 * Fetches recommended items from a given api url into LikeData and reports through comput whether
 * anything arrived. The Busy flag blocks a second request until the UI-thread handling of the
 * first one is finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using DorreTor.api;
using System.Collections.ObjectModel;
using DorreTor.module;
using System.Windows;
using System.Windows.Threading;

namespace DorreTor.data
{
    public class GuessLikeData : NotifyBaseClass
    {
        public delegate void Comput(string msg, DataType type);

        public event Comput comput;

        public GuessLikeData()
        {
            LikeData = new ObservableCollection<ApiItem>();
        }

        public IList<ApiItem> LikeData { get; set; }

        public void RequestGuessData(string guess_api)
        {
            // Busy stays true until the dispatcher callback ends, so a call made while a request
            // is in flight is dropped.
            if (Busy)
            {
                return;
            }
            Busy = true;
            DorreTor.module.HttpHelper.Request(guess_api, (HttpWebRequest request, string response, object[] obj) =>
            {
                // Parsing runs on the thread that delivers the response; only the collection
                // updates and the event go to the dispatcher.
                ApiGuess guessDesi = JsonTryParse.Parse<ApiGuess>(response);
                Deployment.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (guessDesi != null && guessDesi.data != null && guessDesi.data.Count > 0)
                    {
                        // At most 60 items are kept from a response; if 100 are returned, only the
                        // first 60 are added.
                        foreach (ApiItem item in guessDesi.data.Take(60))
                        {
                            LikeData.Add(item);
                        }
                        if (comput != null)
                        {
                            comput("", DataType.Has);
                        }
                    }
                    else
                    {
                        if (comput != null)
                        {
                            // When there is no data, the server's echo message is passed on if
                            // present, otherwise an empty string.
                            comput(guessDesi != null && guessDesi.echo_message != null ? guessDesi.echo_message.data : "", DataType.None);
                        }
                    }
                    Busy = false;
                }));
            });
        }
    }
}
