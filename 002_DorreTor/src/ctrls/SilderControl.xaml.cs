/*
 * Pages horizontally through a collection with a ListBox whose ScrollViewer shows one 480-pixel
 * page at a time, while only a five-item window (sildeColl) of the full list (objColl) is bound to
 * it. Touch drags scroll the viewer directly or, at either end, shift a translate transform. When
 * the gesture completes, a target page boundary is chosen and a 3 ms DispatcherTimer steps the
 * offset 20 pixels per tick until it lands there. After a real page change, a queued dispatcher
 * call slides the window by one item, scrolls back by 480 so the same item stays in view, and
 * raises Changed with the item's full-list position, kept in imgIndex. Index starts as a full-list
 * position and becomes a window position after the first size change; the static MyStatic.isComelt
 * flag must be true for either manipulation handler to act.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Collections;
using DorreTor.scroll;
using DorreTor.api;

namespace DorreTor.ctrls
{
    public partial class SilderControl : UserControl
    {
        /// <summary>
        /// 改变item源的委托
        /// </summary>
        /// <param name="index">当前现实item的索引</param>
        /// <param name="item">当前显示的item</param>
        public delegate void SomethingChangedHandler(int index, ApiItem item);
        /// <summary>
        /// 事件
        /// </summary>
        public event SomethingChangedHandler Changed;
        /// <summary>
        /// 绑定item源，将item源绑定到控件中
        /// </summary>
        public static DependencyProperty ItemSourceProperty =
            DependencyProperty.RegisterAttached("ItemsSource", typeof(IEnumerable), typeof(SilderControl),
            new PropertyMetadata(null, new PropertyChangedCallback(OnItemSourceChanged)));
        /// <summary>
        /// 绑定模板，将模板绑定到控件中
        /// </summary>
        public static DependencyProperty DataTemplateProperty =
            DependencyProperty.RegisterAttached("DataTemplate", typeof(DataTemplate), typeof(SilderControl),
            new PropertyMetadata(null, new PropertyChangedCallback(OnDataTemplateChanged)));
        /// <summary>
        /// 绑定索引，将索引绑定到控件中
        /// </summary>
        public static DependencyProperty IndexProperty =
            DependencyProperty.RegisterAttached("Index", typeof(int), typeof(SilderControl),
            new PropertyMetadata(0, new PropertyChangedCallback(OnIndexChanged)));
        /// <summary>
        /// 最小移动
        /// </summary>
        public static DependencyProperty MinSlideProperty =
            DependencyProperty.RegisterAttached("MinSlide", typeof(int), typeof(SilderControl),
            new PropertyMetadata(100, new PropertyChangedCallback(OnSlideChanged)));
        /// <summary>
        /// 当前现实的Grid
        /// </summary>
        public Grid CurGrid;
        /// <summary>
        /// 当前所属的ListBox
        /// </summary>
        ListBox listBox;
        /// <summary>
        /// 动画计时器
        /// </summary>
        DispatcherTimer timer;

        /// <summary>
        /// ScrollViewer inside the ListBox template, found on first load; all paging reads and sets
        /// its HorizontalOffset in 480-pixel pages.
        /// </summary>
        ScrollViewer scrollViewer;
        /// <summary>
        /// 数据源集合
        /// </summary>
        public ObservableCollection<object> objColl;
        /// <summary>
        /// 显示集合
        /// </summary>
        private ObservableCollection<object> sildeColl;
        /// <summary>
        /// 向左还是向右
        /// </summary>
        bool direction = false;
        /// <summary>
        /// 移动类型
        /// </summary>
        MoveType moveType = MoveType.None;
        /// <summary>
        /// item索引
        /// </summary>
        int imgIndex = 0;
        /// <summary>
        /// Page-aligned offset the timer animates toward; written by GetMove and read by MoveToLeft
        /// and MoveToRight on every tick.
        /// </summary>
        private double targetOffset;

        /// <summary>
        /// item源改变时调用
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        public static void OnItemSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as SilderControl).SetItemSource(d, e.NewValue as IEnumerable);
        }
        /// <summary>
        /// 模板改变时调用
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        public static void OnDataTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as SilderControl).SetDataTemplate(d, e.NewValue as DataTemplate);
        }
        /// <summary>
        /// 索引改变时调用
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        public static void OnIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The type check guards the cast; SetIndex stores the same value again, which does not
            // raise this callback a second time.
            if (e.NewValue is int)
            {
                (d as SilderControl).SetIndex(d, (int)e.NewValue);
            }
        }
        public static void OnSlideChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is int)
            {
                (d as SilderControl).SetMinSlide(d, (int)e.NewValue);
            }
        }
        /// <summary>
        /// 构造方法
        /// </summary>
        public SilderControl()
        {
            InitializeComponent();

            // Here Index comes from the application's stored "Index" value and means a position in
            // the full list; timer1_Tick later turns it into a window position, while imgIndex
            // keeps the full-list value.
            Index = Index = App.Current.Get<int>("Index");
            imgIndex = Index;

            CurGrid = grid;
            listBox = list;
            Loaded += new RoutedEventHandler(SilderControl_Loaded);
            objColl = new ObservableCollection<object>();
            sildeColl = new ObservableCollection<object>();
        }
        /// <summary>
        /// Cleared by scrollViewer_SizeChanged once the starting page has been positioned.
        /// </summary>
        private bool isFirst = true;
        /// <summary>
        /// 加载时调用
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void SilderControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the control re-enters the visual tree; isFirst keeps the
            // timer and handlers from being created twice.
            if (isFirst)
            {
                // The ScrollViewer exists only once the ListBox template has been applied, so it
                // is looked up here rather than in the constructor.
                scrollViewer = this.FindFirstElementInVisualTree<ScrollViewer>(list);
                scrollViewer.SizeChanged += new SizeChangedEventHandler(scrollViewer_SizeChanged);
                timer = new DispatcherTimer();
                // Each tick moves 20 pixels, so this interval sets the animation speed.
                timer.Interval = TimeSpan.FromMilliseconds(3);
                timer.Tick += new EventHandler(timer_Tick);
                // The ListBox only ever shows the five-item window, never objColl directly.
                list.ItemsSource = sildeColl;
                if (Changed != null)
                {
                    // Reports the starting full-list position together with the item stored in the
                    // application under "item", not one read from objColl.
                    Changed(imgIndex, App.Current.Get<ApiItem>("item"));
                }
            }
        }
        void scrollViewer_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (isFirst)
            {
                // Runs the initial positioning once the viewer has been measured, then detaches so
                // later resizes leave the offset alone; removing a new delegate instance works
                // because delegates compare by target and method.
                timer1_Tick();
                scrollViewer.SizeChanged -= new SizeChangedEventHandler(scrollViewer_SizeChanged);
                isFirst = false;
            }
        }

        private void timer1_Tick()
        {
            // Any failure, such as Index outside objColl, is swallowed and leaves the offset and
            // opacity unchanged.
            try
            {
                // Turns Index from a full-list position into a window position: with 10 items and
                // Index 5, SetItemSource filled the window with items 3 to 7, so objColl[5] is
                // found at 2 and the viewer scrolls to 960.
                int i = sildeColl.IndexOf(objColl[Index]);//要查看的对象索引
                Index = i;
                this.scrollViewer.ScrollToHorizontalOffset(Index * 480);//显示要查看的对象图片
                this.list.Opacity = 100;
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// 获取方向
        /// </summary>
        /// <param name="move"></param>
        private void GetMove(double move)
        {
            double currentHorizontalOffset = scrollViewer.HorizontalOffset;
            double xoffset = 480;
            double targetOffset = 0;
            switch (moveType)
            {
                case MoveType.Right:
                    // Next page boundary above the offset: at 1000, 1000 % 480 is 40, so the
                    // target is 1000 + 480 - 40 = 1440; an already aligned offset still advances a
                    // full page.
                    targetOffset = currentHorizontalOffset + xoffset - currentHorizontalOffset % xoffset;
                    break;
                case MoveType.Left:
                    // Page boundary at or below the offset: 1000 gives 960.
                    targetOffset = currentHorizontalOffset - currentHorizontalOffset % xoffset;
                    break;
                // A drag shorter than MinSlide returns to its starting page: true rounds down,
                // false rounds up, so a 50-pixel drag from 960 to 910 rounds up to 960 again.
                case MoveType.None:
                    if (direction)
                    {
                        targetOffset = currentHorizontalOffset - currentHorizontalOffset % xoffset;
                    }
                    else
                    {
                        targetOffset = Math.Ceiling(currentHorizontalOffset / xoffset) * xoffset;
                    }
                    break;
            }

            // The local shadows the field, so the result is copied here before the timer starts.
            this.targetOffset = targetOffset;
            ScrollToHorizontalOffset();
        }
        /// <summary>
        /// 计时器
        /// </summary>
        private void ScrollToHorizontalOffset()
        {

            timer.Start();
        }
        /// <summary>
        /// Fires every 3 ms until a Move method stops the timer; MoveType.None reuses the same
        /// stepping, with direction choosing the side.
        /// </summary>
        void timer_Tick(object sender, EventArgs e)
        {
            if (moveType == MoveType.Left)
            {
                this.MoveToLeft();
            }
            if (moveType == MoveType.Right)
            {
                this.MoveToRight();
            }
            if (moveType == MoveType.None)
            {
                if (direction)
                    this.MoveToLeft();
                else
                    this.MoveToRight();
            }
        }
        private void MoveToLeft()
        {
            // Steps while more than 20 pixels remain, and the else branch then lands exactly on
            // the target: moving from 960 to 480 takes 23 steps down to 500 plus one final snap.
            if (scrollViewer.HorizontalOffset - 20 > this.targetOffset)
            {
                scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset - 20);

                // An exact hit within a step ends the move like the final snap below, shifting the
                // window but without raising Changed.
                if (scrollViewer.HorizontalOffset == this.targetOffset)
                {
                    timer.Stop();
                    // A snap-back keeps the same item, so no index or window change follows.
                    if (moveType == MoveType.None)
                        return;

                    // Each page change returns the outer vertical scroller to its top.
                    if (scroll.VerticalOffset != 0)
                    {
                        scroll.ScrollToVerticalOffset(0);
                    }
                    Deployment.Current.Dispatcher.BeginInvoke(new Action(delegate
                    {
                        try
                        {
                            if (Index < 2)
                            {

                                // Grows the window backwards only while objColl has items before
                                // its first entry, scrolling 480 further right so the shown item
                                // stays in view.
                                int anotherIndex = objColl.IndexOf(sildeColl[0]);
                                if (anotherIndex > 0)
                                {
                                    sildeColl.Remove(sildeColl[4]);
                                    sildeColl.Insert(0, objColl[anotherIndex - 1]);
                                    this.scrollViewer.ScrollToHorizontalOffset(targetOffset + 480);
                                    Index += 1;
                                }
                            }
                        }
                        catch (Exception) { }
                    }));
                    // Window position 0 has no lower position to move to.
                    if (Index < 1)
                        return;
                    Index -= 1;
                }
            }
            else
            {
                //滚动到目标位置后停止移动
                scrollViewer.ScrollToHorizontalOffset(this.targetOffset);
                timer.Stop();
                if (moveType == MoveType.None)
                    return;
                if (scroll.VerticalOffset != 0)
                    scroll.ScrollToVerticalOffset(0);

                // BeginInvoke queues the delegate, so the Index -= 1 below runs first and the
                // delegate sees the new window position. With 10 items, window 3..7 and Index 2,
                // Index becomes 1; the delegate lowers imgIndex from 5 to 4 and raises Changed,
                // drops item 7, inserts item 2 in front, scrolls back by 480 and restores Index to
                // 2, so item 4 sits in the middle.
                Deployment.Current.Dispatcher.BeginInvoke(new Action(delegate
                {
                    try
                    {
                        // Below 2 the new item lies left of the window's middle, so the window is
                        // refilled from the front when earlier items exist.
                        if (Index < 2)
                        {
                            int anotherIndex = objColl.IndexOf(sildeColl[0]);
                            if (Changed != null)
                            {
                                imgIndex--;
                                Changed(imgIndex, objColl[imgIndex] as ApiItem);
                            }
                            if (anotherIndex > 0)
                            {
                                sildeColl.Remove(sildeColl[4]);
                                sildeColl.Insert(0, objColl[anotherIndex - 1]);
                                objColl.IndexOf(sildeColl[2]);
                                scrollViewer.ScrollToHorizontalOffset(targetOffset + 480);
                                Index += 1;
                            }
                        }
                        else
                        {
                            // Near the list end the window holds the last five items and stays
                            // put; only the reported position changes.
                            if (Changed != null)
                            {
                                imgIndex--;
                                Changed(imgIndex, objColl[imgIndex] as ApiItem);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // A failure here, such as imgIndex dropping below 0, reopens the gesture
                        // gate.
                        MyStatic.isComelt = true;
                    }
                }));
                if (Index < 1)
                    return;
                Index -= 1;
            }
        }

        private void MoveToRight()
        {
            // Mirror of MoveToLeft, stepping 20 pixels toward a higher offset.
            if (scrollViewer.HorizontalOffset + 20 < this.targetOffset)
            {
                scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset + 20);
                if (scrollViewer.HorizontalOffset == this.targetOffset)
                {
                    timer.Stop();
                    if (moveType == MoveType.None)
                        return;
                    if (scroll.VerticalOffset != 0)
                        scroll.ScrollToVerticalOffset(0);
                    Deployment.Current.Dispatcher.BeginInvoke(new Action(delegate
                    {
                        try
                        {
                            if (Index >= 2)
                            {
                                // When the window already ends at the last item, the read past it
                                // throws and the try absorbs it, leaving the window unchanged.
                                int anotherIndex = objColl.IndexOf(sildeColl[4]);
                                sildeColl.Add(objColl[anotherIndex + 1]);
                                sildeColl.Remove(sildeColl[0]);
                                scrollViewer.ScrollToHorizontalOffset(targetOffset - 480);
                                Index -= 1;
                            }
                        }
                        catch (Exception) { }
                        return;
                    }));
                    // Runs before the queued delegate, which therefore sees the advanced window
                    // position.
                    Index += 1;
                }
            }
            else
            {
                scrollViewer.ScrollToHorizontalOffset(this.targetOffset);
                timer.Stop();
                if (moveType == MoveType.None)
                    return;
                if (scroll.VerticalOffset != 0)
                    scroll.ScrollToVerticalOffset(0);
                // With 10 items, window 3..7 and Index 2 at 960, the target is 1440 and Index
                // becomes 3 first; the delegate raises imgIndex from 5 to 6 and reports it,
                // appends item 8, removes item 3, scrolls back to 960 and sets Index to 2, so item
                // 6 stays in the middle.
                Deployment.Current.Dispatcher.BeginInvoke(new Action(delegate
                {
                    try
                    {
                        if (Index >= 2)
                        {
                            int anotherIndex = objColl.IndexOf(sildeColl[4]);
                            if (Changed != null)
                            {
                                imgIndex++;
                                Changed(imgIndex, objColl[imgIndex] as ApiItem);
                            }
                            // The window shifts only while objColl has items after its last entry;
                            // otherwise it stays as the final five and Index keeps rising.
                            if (anotherIndex < objColl.Count - 1)
                            {
                                sildeColl.Add(objColl[anotherIndex + 1]);
                                sildeColl.Remove(sildeColl[0]);
                                scrollViewer.ScrollToHorizontalOffset(targetOffset - 480);
                                Index -= 1;
                            }
                        }
                        else if (Index == 1)
                        {
                            // Index 1 means the move left window position 0 near the list start,
                            // where the window does not shift; only the reported position
                            // advances.
                            if (Changed != null)
                            {
                                imgIndex++;
                                Changed(imgIndex, objColl[imgIndex] as ApiItem);
                            }
                        }
                    }
                    catch (Exception) { }
                }));
                Index += 1;
            }
        }
        /// <summary>
        /// 在大控件滑动时调用
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            // Gestures are ignored while the shared flag is false; picList_ManipulationCompleted
            // clears it for moves made away from either end of the list.
            if (!MyStatic.isComelt)
                return;
            // Dragging past the first or last page, or continuing once the content is already
            // displaced, moves the transform instead of scrolling; ExtentWidth - 480 is the offset
            // of the last page, and && binds tighter than ||.
            if (scrollViewer.HorizontalOffset == 0 && e.DeltaManipulation.Translation.X > 0 ||
                (scrollViewer.HorizontalOffset >= scrollViewer.ExtentWidth - 480
                && e.DeltaManipulation.Translation.X < 0)
                || this.transform.TranslateX != 0)
            {
                this.transform.TranslateX += e.DeltaManipulation.Translation.X;
            }
            else
            {
                // Subtracts the translation so the content follows the finger: a +30 drag lowers
                // the offset by 30, toward the previous page.
                scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset - e.DeltaManipulation.Translation.X);
            }
        }
        /// <summary>
        /// 在大控件滑动完成时调用
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void picList_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            if (!MyStatic.isComelt)
                return;

            // The gate stays open only when the shown item is first, last, or imgIndex is -1;
            // otherwise it stays closed until something sets it true again, as the short-drag
            // branches below do.
            if (imgIndex == 0 || imgIndex == objColl.Count - 1 || imgIndex == -1)
            {
                MyStatic.isComelt = true;
            }
            else
            {
                MyStatic.isComelt = false;
            }
            // An overscroll is released by the storyboard, started from the gesture's total
            // translation, instead of by the page timer.
            if (this.transform.TranslateX != 0)
            {
                this.time1.Value = e.TotalManipulation.Translation.X;
                this.platomixStoryboard1.Begin();
            }
            else
            {
                // With MinSlide 100, a +150 drag pages left and a -150 drag pages right; at the
                // first or last offset the gesture ends without moving.
                if (e.TotalManipulation.Translation.X >= MinSlide)
                {
                    if (scrollViewer.HorizontalOffset <= 0)
                        return;
                    moveType = MoveType.Left;
                    GetMove(0);
                }
                else if (e.TotalManipulation.Translation.X <= -MinSlide)
                {
                    if (scrollViewer.HorizontalOffset >= scrollViewer.ScrollableWidth)
                        return;
                    moveType = MoveType.Right;
                    GetMove(0);
                }
                else
                {
                    // Shorter drags snap back to the starting page: a positive one rounds the
                    // offset up and a negative one rounds it down.
                    if (e.TotalManipulation.Translation.X < MinSlide && e.TotalManipulation.Translation.X > 0)
                    {
                        MyStatic.isComelt = true;
                        direction = false;
                        moveType = MoveType.None;
                        GetMove(0);
                    }
                    else if (e.TotalManipulation.Translation.X > -MinSlide)
                    {
                        if (e.TotalManipulation.Translation.X < 0)
                        {
                            MyStatic.isComelt = true;
                            direction = true;
                            moveType = MoveType.None;
                            GetMove(0);
                        }
                        else
                        {
                            MyStatic.isComelt = true;
                        }
                    }
                }
            }

        }

        ///根据父控件找到对应的子控件
        public T FindFirstElementInVisualTree<T>(DependencyObject parentElement) where T : DependencyObject
        {
            // Depth-first in child order: each child is tested before its own subtree is searched,
            // so a match in an earlier branch wins over one in a later branch, and null comes back
            // when the subtree holds no T.
            int count = VisualTreeHelper.GetChildrenCount(parentElement);
            if (count == 0)
                return null;

            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parentElement, i);
                if (child != null && child is T)
                {
                    return (T)child;
                }
                else
                {
                    T childOfChild = FindFirstElementInVisualTree<T>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }

            return null;
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemSourceProperty); }
            set { SetValue(ItemSourceProperty, value); }
        }
        public DataTemplate DataTemplate
        {
            get { return (DataTemplate)GetValue(DataTemplateProperty); }
            set { SetValue(DataTemplateProperty, value); }
        }
        /// <summary>
        /// Setting Index raises OnIndexChanged, which passes the value through SetIndex unchanged.
        /// </summary>
        public int Index
        {
            get { return (int)GetValue(IndexProperty); }
            set { SetValue(IndexProperty, value); }
        }
        public int MinSlide
        {
            get { return (int)GetValue(MinSlideProperty); }
            set { SetValue(MinSlideProperty, value); }
        }

        public IEnumerable GetItemSource(DependencyObject obj)
        {
            return (IEnumerable)obj.GetValue(ItemSourceProperty);
        }
        /// <summary>
        /// Appends to the full list only; the new item reaches the window when a rightward shift
        /// reads past the window's last entry.
        /// </summary>
        public void Add(object item)
        {
            objColl.Add(item);
        }
        public void SetItemSource(DependencyObject obj, IEnumerable value)
        {
            // The change callback has already stored this value, and storing it again does not
            // re-raise the callback.
            obj.SetValue(ItemSourceProperty, value);
            // Copies the source into objColl so it can be indexed, then rebuilds the window using
            // Index as a full-list position.
            objColl.Clear();
            foreach (object o in value)
            {
                objColl.Add(o);
            }
            sildeColl.Clear();
            // Takes five consecutive items around Index: with 10 items, Index 0 or 1 takes items 0
            // to 4, Index 8 or 9 takes 5 to 9, and Index 5 takes 3 to 7 with the target in the
            // middle slot.
            if (Index < 2)
            {
                for (int i = 0; i < 5; i++)
                {
                    try
                    {
                        // With fewer than five items the failing reads are skipped and the window
                        // is shorter.
                        sildeColl.Add(objColl[i]);
                    }
                    catch (Exception) { }
                }
            }
            else if (Index > objColl.Count - 3)
            {
                // The start is below 0 when objColl has fewer than five items; those reads fail
                // and are skipped.
                for (int i = objColl.Count - 5; i < objColl.Count; i++)
                {
                    try
                    {
                        sildeColl.Add(objColl[i]);
                    }
                    catch (Exception) { }
                }
            }
            else
            {
                for (int i = Index - 2; i < Index + 3; i++)
                {
                    try
                    {
                        sildeColl.Add(objColl[i]);
                    }
                    catch (Exception) { }
                }
            }
        }
        public DataTemplate GetDataTemplate(DependencyObject obj)
        {
            return (DataTemplate)obj.GetValue(DataTemplateProperty);
        }
        public void SetDataTemplate(DependencyObject obj, DataTemplate value)
        {
            obj.SetValue(DataTemplateProperty, value);
            // Every page of the window is drawn with this template.
            this.listBox.ItemTemplate = value;
        }
        public void SetIndex(DependencyObject obj, int value)
        {
            obj.SetValue(IndexProperty, value);
            Index = value;
        }
        public int GetIndex(DependencyObject obj)
        {
            // Falls back to 0, the registered default, when the stored value is not an int.
            if (obj.GetValue(IndexProperty) is int)
            {
                return (int)obj.GetValue(IndexProperty);
            }
            return 0;
        }
        public void SetMinSlide(DependencyObject obj, int value)
        {
            obj.SetValue(MinSlideProperty, value);
            MinSlide = value;
        }
        public int GetMixSlide(DependencyObject obj)
        {
            if (obj.GetValue(MinSlideProperty) is int)
            {
                return (int)obj.GetValue(MinSlideProperty);
            }
            // 100 matches the registered MinSlide default.
            return 100;
        }
        public ScrollBarVisibility VerticalScrollBarVisibility
        {
            get
            {
                // Forwards to the outer viewer named scroll, the one reset to its top after each
                // page change.
                return this.scroll.VerticalScrollBarVisibility;
            }
            set
            {
                this.scroll.VerticalScrollBarVisibility = value;
            }
        }
        public object GetCurObj()
        {
            try
            {
                // Index is a window position here, so this returns the item on the current page,
                // or null when Index falls outside the window.
                return this.sildeColl[Index];
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
