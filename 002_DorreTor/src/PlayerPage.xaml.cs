/*
 * Runs a 4×4 sliding-picture puzzle page with three modes chosen by the "index" query value:
 * swapping two tapped pieces (Swap), rotating a whole row or column by flicking (MoFang), or
 * dragging pieces into a single gap (HuaRongDao). Every piece move goes through the game's
 * PieceUpdated event, whose handler animates the piece, rewrites its Tag and tagsArr entry, and
 * counts pieces back in their solved spots. The first updates after the board is built record the
 * solved layout in pointArr. About 600 ms later the page switches to the Exchange state, starts
 * the one-second timer and shuffles. Reaching the target count stops the timer, plays a sound,
 * posts the score and shows the success panel; HelperNum1Player fetches the best scores when the
 * game starts and again for each replay.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using System.Windows.Threading;
using DorreTor.lang;
using DorreTor.oauth;

namespace DorreTor
{
    public partial class PlayerPage : PhoneApplicationPage
    {
        /// <summary>
        /// Game model for this page; the same instance is also held in puzzleGame, through which
        /// the tap and flick handlers raise PieceUpdated.
        /// </summary>
        private PuzzleGame game;
        private BitmapSource bitImage;
        /// <summary>
        /// Tick count of the last HuaRongDao release; a release within 500 ms of it moves the piece
        /// without checking the drag distance.
        /// </summary>
        private long lastTapTicks = 0;
        /// <summary>
        /// Direction code from game.CanMovePiece: odd values (1, 3) move along Top and even values
        /// (2, 4) along Left; 1 and 4 are clamped to negative offsets and 2 and 3 to positive ones.
        /// </summary>
        private int movingPieceDirection = 0;
        /// <summary>
        /// Index into puzzlePieces of the piece being dragged in HuaRongDao mode, or -1 when no
        /// drag is active.
        /// </summary>
        private int movingPieceId = -1;
        private double movingPieceStartingPosition = 0;
        private Canvas[] puzzlePieces;
        private DataItems di = new DataItems();
        private PlazzerEnum plEnum;
        private PlayerWay pwEnum;
        /// <summary>
        /// For each piece id, its current cell as "x,y"; the flick handler searches it to find
        /// which piece sits in each cell of a row or column.
        /// </summary>
        private string[] tagsArr = new string[16];
        public int timers = 0;
        private HttpPost post = new HttpPost();
        private ShowMessage _ShowMessage;
        /// <summary>
        /// Solved cell of each piece id, recorded while plEnum is BeginGame; an updated position
        /// counts as correct when its first index in this array equals the piece id.
        /// </summary>
        private System.Windows.Point[] pointArr = new System.Windows.Point[16];
        /// <summary>
        /// Per-piece flag for being on its solved cell; the number of true entries is shown as
        /// progress and compared with process.
        /// </summary>
        private bool[] bs = new bool[16];
        /// <summary>
        /// Not read or written anywhere in this page.
        /// </summary>
        private List<PointsCheck> list = new List<PointsCheck>();
        /// <summary>
        /// The three handler fields cache the game event lambdas so the ?? in OnNavigatedTo builds
        /// each one only once; OnRemovedFromJournal clears them.
        /// </summary>
        private EventHandler eventHandler;
        private EventHandler<GameOverEventArgs> eventHandler1;
        private EventHandler<PieceUpdatedEventArgs> eventHandler2;

        /// <summary>
        /// When the page leaves the back stack, drops its references to the game, image, pieces,
        /// handlers and HTTP helper; any exception from this is swallowed.
        /// </summary>
        protected override void OnRemovedFromJournal(System.Windows.Navigation.JournalEntryRemovedEventArgs e)
        {
            base.OnRemovedFromJournal(e);
            try
            {
                game = null;
                bitImage = null;
                puzzlePieces = null;
                di = null;
                _ShowMessage = null;
                eventHandler = null;
                eventHandler1 = null;
                eventHandler2 = null;
                puzzleGame = null;
                post = null;
                list = null;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Setting the picture shows it in the preview image and in the Image inside every piece
        /// canvas, including the HuaRongDao piece that is never added to GameContainer; each
        /// piece's clip then shows only its own slice. Requires game and puzzlePieces, so it is
        /// only valid after InitBoard has created the pieces.
        /// </summary>
        public BitmapSource BitImage
        {
            get
            {
                return bitImage;
            }
            set
            {
                bitImage = value;
                PreviewImage.Source = bitImage;
                int index = 0;
                for (int row = 0; row < game.ColsAndRows; row++)
                {
                    for (int col = 0; col < game.ColsAndRows; col++)
                    {
                        Image image = ((Image)((Canvas)puzzlePieces[index]).Children[0]);
                        image.Source = bitImage;
                        index++;
                    }
                }
            }
        }

        /// <summary>
        /// Scratch buffers shared by the swap and flick handlers: cell positions and piece ids read
        /// from piece Tags. Swap mode uses slots 0 and 1; a row or column flick fills all four
        /// slots.
        /// </summary>
        private System.Windows.Point[] point2 = new System.Windows.Point[4];
        private int[] int2 = new int[4];

        /// <summary>
        /// Board size is taken from the host content's actual size in pixels, and these are the
        /// only values later used to lay out and move pieces.
        /// </summary>
        public PlayerPage()
        {
            InitializeComponent();
            width = (int)App.Current.Host.Content.ActualWidth;
            height = (int)App.Current.Host.Content.ActualHeight;
            movingPieceId = -1;
            _ShowMessage = new ShowMessage()
            {
                Timer = "0" + AppResource.Second,
                Moves = 0
            };
            // The HUD canvas binds to _ShowMessage, so updating its Timer, Moves and Process
            // properties updates the display.
            casBind.DataContext = _ShowMessage;
        }

        /// <summary>
        /// Only a New navigation builds the game. A Back navigation returns here with the timer
        /// stopped by OnNavigatingFrom and shows backGrid, which restarts the timer when tapped.
        /// </summary>
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            switch (e.NavigationMode)
            {
                case System.Windows.Navigation.NavigationMode.New:
                    plEnum = PlazzerEnum.BeginGame;
                    // The "index" query value picks the mode: 0 Swap, 1 MoFang, 2 HuaRongDao; -1
                    // returns before any game is created.
                    playerTypeIndex = Convert.ToInt32(NavigationContext.QueryString["index"]);
                    if (playerTypeIndex == -1)
                    {
                        return;
                    }
                    switch (playerTypeIndex)
                    {
                        case 0:
                            UmengSDK.UmengAnalytics.onEvent("115", "交换式玩法");
                            pwEnum = PlayerWay.Swap;
                            process = 16;
                            break;
                        case 1:
                            UmengSDK.UmengAnalytics.onEvent("115", "魔方式玩法");
                            pwEnum = PlayerWay.MoFang;
                            process = 16;
                            break;
                        case 2:
                            UmengSDK.UmengAnalytics.onEvent("115", "华容道式玩法");
                            pwEnum = PlayerWay.HuaRongDao;
                            // HuaRongDao needs 15 correct pieces because the last piece is left
                            // off the board to form the gap.
                            process = 15;
                            break;
                    }
                    _ShowMessage.Process = "0/" + process;
                    // The 4 passed here is the rows-and-columns count; the flick code's fixed
                    // loops of 4 depend on it.
                    game = new PuzzleGame(4, pwEnum);
                    puzzleGame = game;
                    puzzleGame.GameStarted += eventHandler ?? (eventHandler = (s1, e1) =>
                    {

                    });
                    puzzleGame.GameOver += eventHandler1 ?? (eventHandler1 = (s1, e1) =>
                    {

                    });
                    // Central move handler. Positions are scaled by width/4 and height/4; on a
                    // 480×800 host, cell (2,3) animates to Left 240, Top 600. The Tag keeps
                    // "x,y,id" and tagsArr keeps "x,y", both read by later taps and flicks.
                    puzzleGame.PieceUpdated += eventHandler2 ?? (eventHandler2 = (sender, args) =>
                        {
                            int numWide = this.width / game.ColsAndRows;
                            int numHigh = this.height / game.ColsAndRows;

                            AnimatePiece(puzzlePieces[args.PieceId], Canvas.LeftProperty, (int)args.NewPosition.X * numWide);
                            AnimatePiece(puzzlePieces[args.PieceId], Canvas.TopProperty, (int)args.NewPosition.Y * numHigh);
                            puzzlePieces[args.PieceId].Tag = string.Format("{0},{1},{2}", args.NewPosition.X, args.NewPosition.Y, args.PieceId);
                            tagsArr[args.PieceId] = string.Format("{0},{1}", args.NewPosition.X, args.NewPosition.Y);
                            switch (plEnum)
                            {
                                case PlazzerEnum.BeginGame:
                                    pointArr[args.PieceId] = args.NewPosition;
                                    bs[args.PieceId] = false;
                                    break;
                                case PlazzerEnum.Exchange:
                                    // IndexOf returns the first piece whose solved cell equals the
                                    // new cell, so the piece is correct only if that piece is
                                    // itself.
                                    if (pointArr.ToList().IndexOf(args.NewPosition) == args.PieceId)
                                    {
                                        bs[args.PieceId] = true;
                                    }
                                    else
                                    {
                                        bs[args.PieceId] = false;
                                    }
                                    int count = bs.ToList().Where(b => b).Count();
                                    _ShowMessage.Process = count + "/" + process;
                                    // The win check compares against process, so in HuaRongDao 15
                                    // placed pieces complete the board.
                                    if (count == process)
                                    {
                                        dt.Stop();
                                        // Reaching the solved count while the move counter is
                                        // still 0 shows nothing and does not post a score: the
                                        // counters are reset, the board reshuffled and the timer
                                        // restarted.
                                        if (_ShowMessage.Moves == 0)
                                        {
                                            di.AllMoves = -1;
                                            _ShowMessage.Moves = 0;
                                            _ShowMessage.Process = "0/" + process;
                                            _ShowMessage.Timer = "0" + AppResource.Second;
                                            plEnum = PlazzerEnum.Exchange;
                                            game.NewGame(pwEnum);
                                            timers = 0;
                                            dt.Start();
                                            return;
                                        }
                                        SongPlayer("songs\\win.wav");
                                        UploadPlayerData();
                                    }
                                    break;
                                case PlazzerEnum.Repeat:
                                    break;
                            }
                        });
                    // InitBoard can trigger PieceUpdated through game.Reset while plEnum is still
                    // BeginGame, which is when pointArr captures the solved layout.
                    InitBoard();
                    // One-shot delay: after 600 ms, if the game is not already playing, it
                    // switches updates to Exchange scoring, adds the one-second tick that advances
                    // timers, starts dt and shuffles. The Tick handler is added to dt only here,
                    // so later restarts of dt reuse it.
                    DispatcherTimer dt2 = new DispatcherTimer();
                    dt2.Interval = TimeSpan.FromMilliseconds(600);
                    dt2.Tick += (s1, e1) =>
                    {
                        if (!game.IsPlaying)
                        {
                            plEnum = PlazzerEnum.Exchange;
                            dt.Interval = TimeSpan.FromMilliseconds(1000);
                            dt.Tick += (s2, e2) =>
                           {
                               timers++;
                               _ShowMessage.Timer = di.GetTimers(timers);
                           };
                            dt.Start();
                            game.NewGame(pwEnum);
                        }
                        dt2.Stop();
                    };
                    dt2.Start();
                    // Fetches the best-score stats for this image and mode; failures are ignored
                    // so the game still starts.
                    try
                    {
                        HelperNum1Player();
                    }
                    catch
                    {

                    }
                    break;
                case System.Windows.Navigation.NavigationMode.Back:
                    backGrid.Visibility = Visibility.Visible;
                    break;
            }
        }



        #region　上传服务器数据
        /// <summary>
        /// 上传数据
        /// </summary>
        public void UploadPlayerData()
        {
            // Sends the finished game's image key, mode (1-based), move count and seconds to the
            // set_score endpoint. The success panel is shown at once with "--" placeholders, which
            // post_BackJson replaces with the server's rankings.
            IDictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("client_id", "YOUR_CLIENT_ID");
            dic.Add("image_id", App.Current.Get<api.ApiItem>("item").key);
            dic.Add("play_type", (playerTypeIndex + 1).ToString());
            dic.Add("step_score", _ShowMessage.Moves.ToString());
            dic.Add("time_score", timers.ToString());
            post.BackJson += new PostBackJson(post_BackJson);
            post.PostUrl(App.Current.ApiRoot.game.puzzle.set_score, dic);
            _ShowMessage.Counts = "--";
            _ShowMessage.Step_Ranking = "--";
            _ShowMessage.Time_Ranking = "--";
            successGrid.DataContext = _ShowMessage;
            successGrid.Visibility = Visibility.Visible;
            sb1.Begin();
        }

        /// <summary>
        /// Handles the set_score reply. It refreshes the token, removes itself from BackJson so it
        /// runs once per upload, and parses the JSON. It then applies head count and rankings on
        /// the page Dispatcher; a type-2 echo_message is shown as a message. Any exception is
        /// swallowed.
        /// </summary>
        void post_BackJson(string json)
        {
            try
            {
                App.Current.oAuth.Refl(true);//刷新令牌
                post.BackJson -= new PostBackJson(post_BackJson);
                BackData bd = module.JsonTryParse.Parse<BackData>(json);
                this.Dispatcher.BeginInvoke(() =>
                {
                    if (bd != null)
                    {
                        _ShowMessage.Counts = bd.headcount;
                        _ShowMessage.Step_Ranking = bd.step_ranking;
                        _ShowMessage.Time_Ranking = bd.time_ranking;
                        #region 广告模块
                        if (bd.echo_message != null && bd.echo_message.type == 2)
                        {
                            module.Common.ShowMsg(bd.echo_message.data);
                        }
                        #endregion
                    }
                });
            }
            catch
            {

            }
        }

        /// <summary>
        /// Handles the get_score reply by removing itself from BackJson and, when headcount is not
        /// "0", showing the best time, best steps and head count. A best_time of 135 seconds is
        /// shown as 2 minutes 15 seconds, and one under 60 as seconds only; a best_time that is not
        /// a number leaves BestTime unchanged.
        /// </summary>
        void post_BackJson2(string json)
        {
            try
            {
                post.BackJson -= new PostBackJson(post_BackJson2);
                GetSource gs = module.JsonTryParse.Parse<GetSource>(json);
                if (gs.headcount!="0")
                {   
                    this.Dispatcher.BeginInvoke(() =>
                    {
                        int time = 0;
                        if (int.TryParse(gs.best_time, out time))
                        {
                            if (time < 60)
                            {
                                _ShowMessage.BestTime = time + AppResource.Second;
                            }
                            else
                            {
                                _ShowMessage.BestTime = (time / 60) + AppResource.Minute + (time % 60) + AppResource.Second;
                            }
                        }
                        _ShowMessage.Counts = gs.headcount;
                        _ShowMessage.BestStupe = gs.best_step + AppResource.RightStep;
                        spDown.Visibility = Visibility.Visible;
                        spDown1.Visibility = Visibility.Visible;
                    });
                }
            }
            catch
            { }
        }

        /// <summary>
        /// 单机玩家人数
        /// </summary>
        public void HelperNum1Player()
        {
            // Posts the image key and mode to get_score; post_BackJson2 is subscribed first so it
            // receives the reply.
            IDictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("client_id", "YOUR_CLIENT_ID");
            dic.Add("image_id", App.Current.Get<api.ApiItem>("item").key);
            dic.Add("play_type", (playerTypeIndex + 1).ToString());
            post.BackJson += new PostBackJson(post_BackJson2);
            post.PostUrl(App.Current.ApiRoot.game.puzzle.get_score, dic);
        }

        #endregion

        /// <summary>
        /// Animates one Canvas property over 400 ms with a sine ease. The start value is the
        /// property's current value rounded by Convert.ToInt32, so a fractional start position
        /// begins at the nearest whole pixel.
        /// </summary>
        private void AnimatePiece(DependencyObject piece, DependencyProperty dp, double newValue)
        {
            Storyboard sb = new Storyboard();
            Storyboard.SetTarget(sb, piece);
            Storyboard.SetTargetProperty(sb, new PropertyPath(dp));
            DoubleAnimation da = new DoubleAnimation();
            da.Duration = new Duration(TimeSpan.FromMilliseconds(400));
            da.From = Convert.ToInt32(piece.GetValue(dp));
            da.To = Convert.ToDouble(newValue);
            da.EasingFunction = new SineEase();
            sb.Children.Add(da);
            sb.Begin();
        }

        /// <summary>
        /// Builds the numSquares piece canvases. Each holds a full-size copy of the picture,
        /// shifted so its clip shows one slice. With width 480 and height 800, numWide is 119 and
        /// numHigh is 199. Piece 6 (i=1, j=2) clips the picture at (119,398) and shifts it by
        /// (-119,-398), showing that slice at the canvas origin. pieceId = i*4 + j, with i as the
        /// horizontal index.
        /// </summary>
        private void InitBoard()
        {
            int numSquares = game.ColsAndRows * game.ColsAndRows;
            int numWide = (width - 2) / game.ColsAndRows;
            int numHigh = (height - 2) / game.ColsAndRows;
            puzzlePieces = new Canvas[numSquares];

            for (int i = 0; i < game.ColsAndRows; i++)
            {
                for (int j = 0; j < game.ColsAndRows; j++)
                {
                    int pieceId = i * game.ColsAndRows + j;
                    Image puzzleImage = new Image();
                    puzzleImage.SetValue(Canvas.NameProperty, "PuzzleImage_" + pieceId);
                    puzzleImage.Width = width - 1;
                    puzzleImage.Height = height - 1;
                    puzzleImage.Stretch = Stretch.UniformToFill;

                    RectangleGeometry rectangle = new RectangleGeometry();
                    rectangle.Rect = new Rect(i * numWide, j * numHigh, numWide, numHigh);
                    puzzleImage.Clip = rectangle;
                    puzzleImage.SetValue(Canvas.TopProperty, Convert.ToDouble((j * numHigh) * -1));
                    puzzleImage.SetValue(Canvas.LeftProperty, Convert.ToDouble((i * numWide) * -1));
                    Canvas puzzlePiece = new Canvas();
                    puzzlePiece = new Canvas();
                    puzzlePiece.SetValue(Canvas.NameProperty, "PuzzlePiece_" + pieceId);
                    puzzlePiece.Width = numWide;
                    puzzlePiece.Height = numHigh;
                    puzzlePiece.Children.Add(puzzleImage);
                    puzzlePiece.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(PuzzlePiece_MouseLeftButtonDown);

                    puzzlePieces[pieceId] = puzzlePiece;
                    // HuaRongDao leaves the last piece out of GameContainer, so that cell stays
                    // empty to give pieces room to slide.
                    if (pieceId < (pwEnum == PlayerWay.HuaRongDao ? numSquares - 1 : numSquares))
                    {
                        GameContainer.Children.Add(puzzlePiece);
                    }
                }
            }
            // The picture comes from the app's "img" entry; without it the pieces stay blank and
            // Reset is not called.
            if (App.Current.Get<BitmapImage>("img") != null)
            {
                BitImage = App.Current.Get<BitmapImage>("img");
                game.Reset(pwEnum);
            }
        }

        /// <summary>
        /// Stops the game timer whenever the page is left; coming back through Back shows backGrid
        /// until the player resumes.
        /// </summary>
        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            base.OnNavigatingFrom(e);
            dt.Stop();
        }

        /// <summary>
        /// Ends a hold or a drag. After a LayoutRoot hold it hides the preview again, clears any
        /// half-made swap selection and removes its border. In HuaRongDao it decides whether the
        /// dragged piece moves to the gap or slides back.
        /// </summary>
        private void PhoneApplicationPage_ManipulationCompleted(object sender, System.Windows.Input.ManipulationCompletedEventArgs e)
        {
            if (isHold)
            {
                index = 0;
                try
                {
                    di.RemoveBorder(cas1);
                }
                catch
                {

                }
                PreviewImage.Opacity = 0;
                GameContainer.Opacity = 1;
                isHold = false;
            }
            switch (pwEnum)
            {
                case PlayerWay.Swap:
                case PlayerWay.MoFang:
                    break;
                case PlayerWay.HuaRongDao:
                    // A touch with no ManipulationDelta is treated as a tap: the piece is first
                    // set 50 pixels past its start on the drag axis. On a 480-wide host the
                    // threshold below is 30, so 50 exceeds it and the piece moves.
                    if (!isdelta && movingPieceId != -1)
                    {
                        Canvas piece = puzzlePieces[movingPieceId];
                        piece.SetValue(dp, 50 + movingPieceStartingPosition);
                    }

                    if (movingPieceId > -1)
                    {

                        int numWide = width / game.ColsAndRows;
                        Canvas movingPiece = puzzlePieces[movingPieceId];
                        DateTime time2 = DateTime.Now;
                        TimeSpan time =
                            TimeSpan.FromTicks(time2.Ticks - lastTapTicks);
                        // A release 500 ms or more after the previous one is judged by distance; a
                        // sooner release moves the piece without checking how far it was dragged.
                        if (time.TotalMilliseconds >= 500)
                        {
                            DependencyProperty dp2 =
                                (movingPieceDirection % 2) == 0 ?
                                (DependencyProperty)Canvas.LeftProperty :
                                (DependencyProperty)Canvas.TopProperty;
                            // Drag threshold is a quarter of a column: 480/4 = 120, 120/4 = 30
                            // pixels. Dragging 30 or less animates the piece back; more calls
                            // MovePiece, which raises PieceUpdated to animate the piece into the
                            // gap.
                            double size = numWide / 4;
                            double value = Math.Abs(Convert.ToDouble(movingPiece.GetValue(dp2)) -
                                movingPieceStartingPosition);
                            if (value <= size)
                            {
                                AnimatePiece(movingPiece, dp2, movingPieceStartingPosition);
                            }
                            else
                            {
                                SongPlayer("songs\\musicbegin.wav");
                                game.MovePiece(movingPieceId, di);
                                _ShowMessage.Moves = di.AllMoves;
                            }
                        }
                        else
                        {
                            SongPlayer("songs\\musicbegin.wav");
                            game.MovePiece(movingPieceId, di);
                            _ShowMessage.Moves = di.AllMoves;
                            lastTapTicks = int.MinValue;
                        }

                        // Clears the drag state so the next ManipulationDelta ignores movement
                        // until ManipulationStarted picks a new piece.
                        movingPieceId = -1;
                        movingPieceStartingPosition = 0;
                        movingPieceDirection = 0;

                        DateTime time3 = DateTime.Now;
                        lastTapTicks = time3.Ticks;
                        isdelta = false;
                    }
                    break;
            }
        }

        private bool isdelta = false;
        /// <summary>
        /// While a HuaRongDao drag is active, moves the piece along its single allowed axis with
        /// the finger. The offset is clamped between zero and one cell height in the allowed
        /// direction; the row height bounds both axes.
        /// </summary>
        private void PhoneApplicationPage_ManipulationDelta(object sender, System.Windows.Input.ManipulationDeltaEventArgs e)
        {
            switch (pwEnum)
            {
                case PlayerWay.Swap:
                case PlayerWay.MoFang:
                    break;
                case PlayerWay.HuaRongDao:
                    if (movingPieceId > -1)
                    {
                        int numHigh = height / game.ColsAndRows;
                        Canvas movingPiece = puzzlePieces[movingPieceId];
                        DependencyProperty dp =
                            (movingPieceDirection % 2) != 0 ?
                            (DependencyProperty)Canvas.TopProperty :
                            (DependencyProperty)Canvas.LeftProperty;
                        double newValue =
                            (movingPieceDirection % 2) != 0 ?
                            e.CumulativeManipulation.Translation.Y :
                            e.CumulativeManipulation.Translation.X;

                        // Directions 1 and 4 allow only negative offsets: with numHigh 200, -250
                        // becomes -200 and +30 becomes 0. Directions 2 and 3 mirror this for
                        // positive offsets.
                        if (movingPieceDirection == 1 || movingPieceDirection == 4)
                        {
                            if (newValue >= -numHigh)
                            {
                                if (newValue > 0)
                                    newValue = 0;
                            }
                            else
                            {
                                newValue = -numHigh;
                            }
                        }
                        else if (movingPieceDirection == 3 || movingPieceDirection == 2)
                        {
                            if (newValue <= numHigh)
                            {
                                if (newValue < 0)
                                    newValue = 0;
                            }
                            else
                            {
                                newValue = numHigh;
                            }
                        }
                        isdelta = true;

                        movingPiece.SetValue(dp, newValue + movingPieceStartingPosition);
                    }
                    break;
            }
        }

        /// <summary>
        /// Any manipulation hides the preview. In HuaRongDao, while the game is playing, it finds
        /// the touched piece and, if the game allows it to move, records its id, direction code,
        /// drag axis and starting coordinate.
        /// </summary>
        private void PhoneApplicationPage_ManipulationStarted(object sender, System.Windows.Input.ManipulationStartedEventArgs e)
        {
            switch (pwEnum)
            {
                case PlayerWay.Swap:
                    PreviewImage.Opacity = 0;
                    break;
                case PlayerWay.MoFang:
                    PreviewImage.Opacity = 0;
                    break;
                case PlayerWay.HuaRongDao:
                    PreviewImage.Opacity = 0;
                    if (game.IsPlaying &&
                        e.ManipulationContainer is Image &&
                        ((Image)e.ManipulationContainer).
                        GetValue(Canvas.NameProperty).ToString().StartsWith("PuzzleImage_"))
                    {
                        // Substring(12) skips the 12 characters of "PuzzleImage_", leaving the
                        // piece id.
                        int piecePos = Convert.ToInt32(((Image)e.ManipulationContainer).
                            GetValue(Canvas.NameProperty).ToString().Substring(12));
                        Canvas movedObject = this.FindName("PuzzlePiece_" + piecePos) as Canvas;

                        if (movedObject != null)
                        {
                            // Scans all pieces for the one whose reference matches; CanMovePiece
                            // returns 0 for a piece that cannot move, so no drag starts then.
                            int col = game.ColsAndRows * game.ColsAndRows;
                            for (int row = 0; row < col; row++)
                            {
                                if (movedObject == puzzlePieces[row] && game.CanMovePiece(row) > 0)
                                {
                                    int numMoves = game.CanMovePiece(row);
                                    dp = (numMoves % 2) == 0 ? (DependencyProperty)Canvas.LeftProperty : (DependencyProperty)Canvas.TopProperty;
                                    movingPieceDirection = numMoves;
                                    movingPieceStartingPosition = Convert.ToDouble(movedObject.GetValue(dp));
                                    movingPieceId = row;
                                    break;
                                }
                            }
                        }
                    }
                    break;
            }
        }

        private bool isHold = false;
        /// <summary>
        /// Any tap on a piece switches PieceUpdated to Exchange scoring. In Swap mode the first tap
        /// stores the piece's cell and id in slot 0 and outlines it. The second tap fills slot 1
        /// and, when the two ids differ, raises two updates that exchange their cells. MoFang mode
        /// only remembers the tapped canvas for the next flick.
        /// </summary>
        private void PuzzlePiece_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            plEnum = PlazzerEnum.Exchange;
            switch (pwEnum)
            {
                case PlayerWay.Swap:
                    Canvas cas = sender as Canvas;
                    // Tag format is "x,y,id", written by the PieceUpdated handler.
                    string[] c = cas.Tag.ToString().Split(',');
                    point2[index].X = Convert.ToInt32(c[0]);
                    point2[index].Y = Convert.ToInt32(c[1]);
                    this.int2[index] = Convert.ToInt32(c[2]);//存int
                    index++;
                    if (index < 2)
                    {
                        SongPlayer("songs\\musicbegin.wav");
                    }
                    // Tapping the same piece twice still clears the selection but makes no move
                    // and leaves the move counter alone.
                    if (index == 2)
                    {
                        SongPlayer("songs\\musichua.wav");
                        //移位
                        if (int2[0] != int2[1])
                        {
                            di.AllMoves=1;
                            _ShowMessage.Moves = di.AllMoves;
                            puzzleGame.InvokePieceUpdated(int2[0], point2[1]);
                            puzzleGame.InvokePieceUpdated(int2[1], point2[0]);
                        }
                        index = 0;
                        di.RemoveBorder(cas1);
                    }
                    else
                    {
                        cas1 = cas;
                        di.AddBorder(cas1, width, height);
                    }
                    break;
                case PlayerWay.MoFang:
                    cas2 = sender as Canvas;
                    break;
                case PlayerWay.HuaRongDao:
                    break;
            }
        }

        private PuzzleGame puzzleGame;
        private int width;
        private int height;
        private int playerTypeIndex;
        private int process;
        /// <summary>
        /// cas1 is the outlined first pick in Swap mode; cas2 is the last tapped piece that MoFang
        /// flicks act on.
        /// </summary>
        Canvas cas1;
        Canvas cas2;
        /// <summary>
        /// Drag axis (Canvas.LeftProperty or Canvas.TopProperty) chosen in ManipulationStarted.
        /// </summary>
        private DependencyProperty dp;
        /// <summary>
        /// Swap-mode tap count: 0 means no piece is picked, 1 means one piece is waiting for its
        /// partner.
        /// </summary>
        int index = 0;//计数

        private SilderDirection silEnum;
        /// <summary>
        /// In MoFang mode a flick rotates the row (horizontal flick) or column (vertical flick)
        /// that holds the last tapped piece. The cells are read from tagsArr before any piece
        /// moves. Exceptions, such as a flick before any piece was tapped, are swallowed.
        /// </summary>
        private void GestureListener_Flick(object sender, FlickGestureEventArgs e)
        {
            try
            {
                if (pwEnum == PlayerWay.MoFang)
                {
                    SongPlayer("songs\\musicshake.wav");
                    di.AllMoves = 1;
                    _ShowMessage.Moves = di.AllMoves;
                    if (e.Direction == System.Windows.Controls.Orientation.Horizontal)//横向滑动
                    {
                        // The row number is the y part of cas2's Tag. For x = 0..3, the piece
                        // whose tagsArr entry is "x,row" is found, and its cell and id go into
                        // slot x.
                        string m = (cas2.Tag.ToString().Split(','))[1];
                        for (int i = 0; i < 4; i++)
                        {
                            int index = tagsArr.ToList().IndexOf(i + "," + m);
                            string str = (puzzlePieces[index].Tag.ToString());
                            string[] pint = str.Split(',');
                            this.point2[i].X = Convert.ToInt32(pint[0]);
                            this.point2[i].Y = Convert.ToInt32(pint[1]);
                            this.int2[i] = Convert.ToInt32(pint[2]);
                        }
                        if (e.HorizontalVelocity > 0)
                        {
                            silEnum = SilderDirection.Right;
                        }
                        else
                        {
                            silEnum = SilderDirection.Left;
                        }
                    }
                    else//纵向滑动
                    {
                        string p = (cas2.Tag.ToString().Split(','))[0];
                        for (int i = 0; i < 4; i++)
                        {
                            int index = tagsArr.ToList().IndexOf(p + "," + i);
                            string str = (puzzlePieces[index].Tag.ToString());
                            string[] pint = str.Split(',');
                            this.point2[i].X = Convert.ToInt32(pint[0]);
                            this.point2[i].Y = Convert.ToInt32(pint[1]);
                            this.int2[i] = Convert.ToInt32(pint[2]);
                        }
                        // Positive vertical velocity means a downward flick, matching screen Y
                        // growing downward.
                        if (e.VerticalVelocity > 0)
                        {
                            silEnum = SilderDirection.Down;
                        }
                        else
                        {
                            silEnum = SilderDirection.Up;
                        }
                    }
                    SilderMethod();
                }
            }
            catch
            {
            }
        }

        //发送消息
        public void SilderMethod()
        {
            switch (silEnum)
            {
                case SilderDirection.Down:
                case SilderDirection.Right:
                    for (int i = 0; i < 3; i++)
                    {
                        puzzleGame.InvokePieceUpdated(int2[i], point2[i + 1]);
                    }
                    puzzleGame.InvokePieceUpdated(int2[3], point2[0]);
                    break;
                case SilderDirection.Up:
                case SilderDirection.Left:
                    for (int i = 3; i >= 1; i--)
                    {
                        puzzleGame.InvokePieceUpdated(int2[i], point2[i - 1]);
                    }
                    puzzleGame.InvokePieceUpdated(int2[0], point2[3]);
                    break;
            }
        }



        /// <summary>
        /// Plays a sound effect from the app package. FrameworkDispatcher.Update is called first
        /// because XNA audio in a Silverlight page needs the framework dispatcher pumped before
        /// SoundEffect playback.
        /// </summary>
        private void SongPlayer(string path)
        {
            FrameworkDispatcher.Update();
            Stream fileio = TitleContainer.OpenStream(path);
            SoundEffect effect = SoundEffect.FromStream(fileio);
            effect.Play();
        }

        /// <summary>
        /// Holding the board shows the whole picture and hides the pieces until the next
        /// ManipulationCompleted restores them.
        /// </summary>
        private void LayoutRoot_Hold(object sender, System.Windows.Input.GestureEventArgs e)
        {
            isHold = true;
            PreviewImage.Opacity = 1;
            GameContainer.Opacity = 0;
        }

        private void backGrid_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            BeginBack();
        }

        /// <summary>
        /// 第三个页面进行返回操作
        /// </summary>
        private void BeginBack()
        {
            dt.Start();
            backGrid.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 监听返回键
        /// </summary>
        /// <param name="e"></param>
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            base.OnBackKeyPress(e);
            if (backGrid.Visibility == Visibility.Visible)
            {
                BeginBack();
                e.Cancel = true;
                return;
            }
            e.Cancel = false;
        }

        #region 再来一局，OK
        /// <summary>
        /// One-second game timer. Its Tick handler is attached once in the delayed start in
        /// OnNavigatedTo, and it is stopped on win, on leaving the page and during the zero-move
        /// reshuffle.
        /// </summary>
        private DispatcherTimer dt = new DispatcherTimer();

        /// <summary>
        /// Play-again button: hides the success panel, requests fresh best-score stats, and resets
        /// moves, progress and time. It then reshuffles in Exchange scoring and restarts the timer,
        /// matching the zero-move reset in the PieceUpdated handler.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            successGrid.Visibility = Visibility.Collapsed;
            HelperNum1Player();
            di.AllMoves = -1;
            _ShowMessage.Moves = 0;
            _ShowMessage.Process = "0/" + process;
            _ShowMessage.Timer = "0" + AppResource.Second;
            plEnum = PlazzerEnum.Exchange;
            game.NewGame(pwEnum);
            timers = 0;
            dt.Start();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            NavigationService.GoBack();
        }
        #endregion
    }
}
