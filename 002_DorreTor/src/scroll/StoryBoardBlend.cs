/*
 * Runs queued UI load actions one at a time on the root frame's dispatcher. Each action receives a
 * callback, and the next action starts only when that callback is invoked. When the queue is found
 * empty, isLoading is cleared and LoadedComplete fires with null sender and args. isLoading and
 * the queue share LoadArrayLock, so only one chain runs at a time.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using Microsoft.Phone.Controls;

namespace DorreTor.scroll
{
    public class StoryBoardBlend
    {
        public event RoutedEventHandler LoadedComplete;
        private RoutedEventHandler itemLoaded;

        private UIElement mEle { get { return Application.Current.RootVisual as PhoneApplicationFrame; } }

        private List<UILoadAction> LoadItems=new List<UILoadAction>();

        private object LoadArrayLock = new object();

        private bool isLoading;

        public StoryBoardBlend()
        {
            // One delegate instance is handed to every action, and each invocation of it pops the
            // next action.
            itemLoaded = new RoutedEventHandler(item_Loaded);
        }

        public void PushLoadAction(UILoadAction loadAction)
        {
            if (loadAction == null)
            {
                return;
            }
            bool start;
            lock(LoadArrayLock)
            {
                LoadItems.Add(loadAction);
                start = !isLoading;
                isLoading = true;
            }
            // Only the push that finds no chain running starts the chain. Later pushes
            // wait for the previous action's loaded callback.
            if (start)
            {
                PopLoadAction();
            }        
        }


        private void PopLoadAction()
        {
            bool done;
            lock (LoadArrayLock)
            {
                done = LoadItems.Count <= 0;
                if (done)
                {
                    isLoading = false;
                }
            }
            if (done)
            {
                if (LoadedComplete != null)
                {
                    LoadedComplete(null, null);
                }
                return;
            }
            // The emptiness check is repeated inside the posted work under the lock before the
            // head action is taken.
            mEle.Dispatcher.BeginInvoke(new Action(() =>
            {
                lock (LoadArrayLock)
                {
                    if (LoadItems.Count <= 0)
                    {
                        isLoading = false;
                        if (LoadedComplete != null)
                        {
                            LoadedComplete(null, null);
                        }
                        return;
                    }
                    UILoadAction item = LoadItems[0];                    
                    // The action runs while the lock is held. Monitor locks are re-entrant, so an
                    // action that invokes the callback synchronously re-enters PopLoadAction on
                    // the same thread, which only posts the next step.
                    item(itemLoaded);
                    // The head is removed only after the action has been called. A push made while
                    // it runs finds the chain running and does not start a second chain.
                    LoadItems.RemoveAt(0);
                }
            }));
        }

       
        void item_Loaded(object sender, RoutedEventArgs e)
        {
            PopLoadAction();
        }
        
    }
}
