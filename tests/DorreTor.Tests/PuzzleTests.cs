/*
 * Drives the puzzle both through the app's pages and directly through the engine. The page tests
 * open a wallpaper's puzzle menu with ToPuzzle, pick a mode from lbSeltion and read the board back
 * from where each piece canvas stands, turned into grid cells by Cells. The engine tests wire up a
 * PuzzleGame the way the nested Game class shows and play by raising PieceUpdated themselves. Swap
 * is solved to the end and its score checked in the shared Store, MoFang's flick turns a row,
 * HuaRongDao moves only a piece next to the gap, and the engine's report of a move is checked to
 * come after the caller has counted it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DorreTor.api;
using DorreTor.lang;
using Xunit;

namespace DorreTor.Tests
{
    /// <summary>The puzzle: a wallpaper's menu to PlayerPage in its three modes, the engine's rules, the scores.</summary>
    public class PuzzleTests
    {
        /// <summary>
        /// A fresh install, then the first home-feed wallpaper and its Puzzle app-bar button; Until
        /// waits for the navigation to finish.
        /// </summary>
        static Stubs.PhoneHost.Phone ToPuzzle()
        {
            var phone = Phone.Start();
            phone.Run("item lbRecommend 0", "appbar Puzzle");
            Phone.Until(() => phone.Page is Puzzle);
            return phone;
        }

        static string Text(Stubs.PhoneHost.Phone phone, string name) { return ((TextBlock)phone.Find(name)).Text; }
        static Visibility Shown(Stubs.PhoneHost.Phone phone, string name) { return ((UIElement)phone.Find(name)).Visibility; }

        /// <summary>Each piece on the board and its cell, from where it stands on the page.</summary>
        static Dictionary<int, Point> Cells(Stubs.PhoneHost.Phone phone)
        {
            // "PuzzleImage_" is 12 characters, so PuzzleImage_5 gives id 5; cells are 120 by 200,
            // so Left 240 and Top 400 is cell (2, 2).
            return ((Canvas)phone.Find("GameContainer")).Children.Cast<Canvas>().ToDictionary(
                c => int.Parse(c.Name.Substring(12)), c => new Point(Canvas.GetLeft(c) / 120, Canvas.GetTop(c) / 200));
        }

        /// <summary>
        /// Throws if no piece stands at (x, y), as at HuaRongDao's gap.
        /// </summary>
        static int At(Dictionary<int, Point> cells, double x, double y) { return cells.First(c => c.Value.Equals(new Point(x, y))).Key; }

        [Fact]
        public void Swap_from_a_wallpapers_menu_is_played_to_the_end_scored_and_played_again()
        {
            var phone = ToPuzzle();
            // The wallpaper's key, used later to find the score saved for it.
            var key = App.Current.Get<ApiItem>("item").key;
            phone.Run("item lbSeltion 0");
            Assert.IsType<PlayerPage>(phone.Page);
            // No score exists yet, so the best-score panel is hidden.
            Assert.Equal(Visibility.Collapsed, Shown(phone, "spDown"));
            // Tapping one piece twice swaps nothing and counts no move.
            phone.Run("tap PuzzleImage_0", "tap PuzzleImage_0");
            Assert.Equal("0", Text(phone, "tbMoves"));
            int moves = 0;
            // Piece id's home is cell (id / 4, id % 4), e.g. 6 at (1, 2); each pass swaps id with
            // whatever piece stands there, so afterwards every piece is home and moves counts the
            // swaps.
            for (int id = 0; id < 16; id++)
            {
                int other = At(Cells(phone), id / 4, id % 4);
                if (other == id) continue;
                phone.Run("tap PuzzleImage_" + id, "tap PuzzleImage_" + other);
                moves++;
            }
            Assert.Equal(Visibility.Visible, Shown(phone, "successGrid"));
            // The ranking reads "--" until the server's answer arrives.
            Phone.Until(() => Text(phone, "tbStepRanking") != "--");
            // Exactly one score is stored for this wallpaper, with its steps equal to the swaps
            // made.
            var score = Phone.Store.ScoresOf(key, 1).Single();
            Assert.Equal(moves, score.Step);
            Assert.True(score.Time > 0);
            Assert.Equal(moves.ToString(), Text(phone, "tbSteps"));
            Assert.Equal("1", Text(phone, "tbStepRanking"));
            phone.Run("tap btnAgain");
            Assert.Equal("0", Text(phone, "tbMoves"));
            Phone.Until(() => Shown(phone, "spDown") == Visibility.Visible);
            // The best score is now shown as the step count followed by AppResource.RightStep.
            Assert.Equal(moves + AppResource.RightStep, Text(phone, "tbBestStep"));
            // Playing again deals a shuffled board, not the solved one.
            Assert.NotEqual(Enumerable.Range(0, 16).Select(i => new Point(i / 4, i % 4)), Cells(phone).OrderBy(c => c.Key).Select(c => c.Value));
            phone.Quit();
        }

        [Fact]
        public void MoFang_flicks_a_line_round_and_HuaRongDao_slides_only_into_the_gap()
        {
            var phone = ToPuzzle();
            phone.Run("item lbSeltion 1");
            var before = Cells(phone);
            // A 600 px rightward flick on a piece in row Y = 2 shifts that whole row one column
            // right with wrap, so column 3 goes to 0; other rows stay put.
            phone.Run("flick PuzzleImage_" + At(before, 1, 2) + " 600 0");
            var after = Cells(phone);
            foreach (var c in before)
                Assert.Equal(c.Value.Y == 2 ? new Point((c.Value.X + 1) % 4, 2) : c.Value, after[c.Key]);
            Assert.Equal("1", Text(phone, "tbMoves"));

            // Entry 2 is HuaRongDao: 15 pieces and one empty cell.
            phone.Run("back", "item lbSeltion 2");
            var cells = Cells(phone);
            Assert.Equal(15, cells.Count);
            var gap = Enumerable.Range(0, 16).Select(i => new Point(i / 4, i % 4)).Except(cells.Values).Single();
            // A piece whose row plus column distance from the gap is over 1, i.e. not beside it.
            int far = cells.First(c => Math.Abs(c.Value.X - gap.X) + Math.Abs(c.Value.Y - gap.Y) > 1).Key;
            // Dragging it 120 px down neither moves it nor counts a move.
            phone.Run("drag PuzzleImage_" + far + " 0 0 0 120");
            Assert.Equal(cells[far], Cells(phone)[far]);
            Assert.Equal("0", Text(phone, "tbMoves"));
            // The neighbour above the gap, or below it when the gap is in the top row; it is
            // dragged down (+120) or up (-120) into the gap.
            int above = gap.Y > 0 ? At(cells, gap.X, gap.Y - 1) : At(cells, gap.X, gap.Y + 1);
            phone.Run("drag PuzzleImage_" + above + " 0 0 0 " + (gap.Y > 0 ? 120 : -120));
            Assert.Equal(gap, Cells(phone)[above]);
            Assert.Equal("1", Text(phone, "tbMoves"));
            phone.Quit();
        }

        /// <summary>A game as PlayerPage drives it: Reset when the board is built, then NewGame.</summary>
        class Game
        {
            public PuzzleGame Puzzle;
            /// <summary>
            /// Last position reported for each of the 16 ids, filled by PieceUpdated.
            /// </summary>
            public Point[] At = new Point[16];
            public int Over;
            /// <summary>
            /// Passed to MovePiece, which adds each move to its AllMoves.
            /// </summary>
            public DataItems Di = new DataItems();

            public Game(PlayerWay way)
            {
                Puzzle = new PuzzleGame(4, way);
                Puzzle.PieceUpdated += (s, e) => At[e.PieceId] = e.NewPosition;
                Puzzle.GameOver += (s, e) => Over++;
                Puzzle.Reset(way);
                Puzzle.NewGame(way);
            }
        }

        [Fact]
        public void Swap_deals_a_shuffled_board_and_ends_once_every_piece_is_swapped_home()
        {
            var game = new Game(PlayerWay.Swap);
            var home = Enumerable.Range(0, 16).Select(i => new Point(i / 4, i % 4)).ToArray();
            Assert.True(game.Puzzle.IsPlaying);
            // NewGame leaves at least one piece away from its home.
            Assert.NotEqual(home, game.At);
            for (int id = 0; id < 16; id++)
            {
                if (game.At[id].Equals(home[id])) continue;
                Assert.Equal(0, game.Over);
                int other = Array.IndexOf(game.At, home[id]);
                var from = game.At[id];
                // The two reports of a swap are raised directly; Over must stay 0 until the last
                // piece lands home.
                game.Puzzle.InvokePieceUpdated(id, home[id]);
                game.Puzzle.InvokePieceUpdated(other, from);
            }
            // Solving raises GameOver exactly once and stops play.
            Assert.Equal(1, game.Over);
            Assert.False(game.Puzzle.IsPlaying);
        }

        [Fact]
        public void HuaRongDao_reports_a_moved_piece_after_its_caller_has_counted_the_move()
        {
            // PlayerPage shows the count when MovePiece returns and scores a won game by the count shown.
            var game = new Game(PlayerWay.HuaRongDao);
            // The first of the 15 pieces that CanMovePiece rates above 0, i.e. one that can move.
            int piece = Enumerable.Range(0, 15).First(p => game.Puzzle.CanMovePiece(p) > 0);
            int shown = 0, seen = -1;
            // Records the count the caller had shown when the report arrives.
            game.Puzzle.PieceUpdated += (s, e) => seen = shown;
            Assert.True(game.Puzzle.MovePiece(piece, game.Di));
            shown = game.Di.AllMoves;
            // Pumping runs the queued report; seen is 1 only if the report was queued past
            // MovePiece, since inside it shown was still 0.
            System.Windows.Threading.Dispatcher.Current.Pump(TimeSpan.Zero, true);
            Assert.Equal(1, seen);
        }
    }
}
