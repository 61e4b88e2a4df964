using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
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
            return ((Canvas)phone.Find("GameContainer")).Children.Cast<Canvas>().ToDictionary(
                c => int.Parse(c.Name.Substring(12)), c => new Point(Canvas.GetLeft(c) / 120, Canvas.GetTop(c) / 200));
        }

        static int At(Dictionary<int, Point> cells, double x, double y) { return cells.First(c => c.Value.Equals(new Point(x, y))).Key; }

        [Fact]
        public void Swap_from_a_wallpapers_menu_is_played_to_the_end_scored_and_played_again()
        {
            var phone = ToPuzzle();
            var key = App.Current.Get<ApiItem>("item").key;
            phone.Run("item lbSeltion 0");
            Assert.IsType<PlayerPage>(phone.Page);
            Assert.Equal(Visibility.Collapsed, Shown(phone, "spDown"));
            phone.Run("tap PuzzleImage_0", "tap PuzzleImage_0");
            Assert.Equal("0", Text(phone, "tbMoves"));
            int moves = 0;
            for (int id = 0; id < 16; id++)
            {
                int other = At(Cells(phone), id / 4, id % 4);
                if (other == id) continue;
                phone.Run("tap PuzzleImage_" + id, "tap PuzzleImage_" + other);
                moves++;
            }
            Assert.Equal(Visibility.Visible, Shown(phone, "successGrid"));
            Phone.Until(() => Text(phone, "tbStepRanking") != "--");
            var score = Phone.Store.ScoresOf(key, 1).Single();
            Assert.Equal(moves, score.Step);
            Assert.True(score.Time > 0);
            Assert.Equal(moves.ToString(), Text(phone, "tbSteps"));
            Assert.Equal("1", Text(phone, "tbStepRanking"));
            phone.Run("tap btnAgain");
            Assert.Equal("0", Text(phone, "tbMoves"));
            Phone.Until(() => Shown(phone, "spDown") == Visibility.Visible);
            Assert.Equal(moves + AppResource.RightStep, Text(phone, "tbBestStep"));
            Assert.NotEqual(Enumerable.Range(0, 16).Select(i => new Point(i / 4, i % 4)), Cells(phone).OrderBy(c => c.Key).Select(c => c.Value));
            phone.Quit();
        }

        [Fact]
        public void MoFang_flicks_a_line_round_and_HuaRongDao_slides_only_into_the_gap()
        {
            var phone = ToPuzzle();
            phone.Run("item lbSeltion 1");
            var before = Cells(phone);
            phone.Run("flick PuzzleImage_" + At(before, 1, 2) + " 600 0");
            var after = Cells(phone);
            foreach (var c in before)
                Assert.Equal(c.Value.Y == 2 ? new Point((c.Value.X + 1) % 4, 2) : c.Value, after[c.Key]);
            Assert.Equal("1", Text(phone, "tbMoves"));

            phone.Run("back", "item lbSeltion 2");
            var cells = Cells(phone);
            Assert.Equal(15, cells.Count);
            var gap = Enumerable.Range(0, 16).Select(i => new Point(i / 4, i % 4)).Except(cells.Values).Single();
            int far = cells.First(c => Math.Abs(c.Value.X - gap.X) + Math.Abs(c.Value.Y - gap.Y) > 1).Key;
            phone.Run("drag PuzzleImage_" + far + " 0 0 0 120");
            Assert.Equal(cells[far], Cells(phone)[far]);
            Assert.Equal("0", Text(phone, "tbMoves"));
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
            public Point[] At = new Point[16];
            public int Reported, Over;
            public DataItems Di = new DataItems();

            public Game(PlayerWay way, params int[] random)
            {
                Puzzle = new PuzzleGame(4, way);
                Puzzle.PieceUpdated += (s, e) => { At[e.PieceId] = e.NewPosition; Reported++; };
                Puzzle.GameOver += (s, e) => Over++;
                if (random.Length > 0)
                    typeof(PuzzleGame).GetField("random", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Puzzle, new Script(random));
                Puzzle.Reset(way);
                Puzzle.NewGame(way);
            }

            /// <summary>PlayerPage's flick: the line's pieces in slot order, each sent one slot on (SilderMethod).</summary>
            public void Flick(bool row, int line, bool forward)
            {
                var ids = Enumerable.Range(0, 4).Select(i => Array.IndexOf(At, row ? new Point(i, line) : new Point(line, i))).ToArray();
                var cells = ids.Select(id => At[id]).ToArray();
                for (int i = 0; i < 4; i++)
                    if (forward) Puzzle.InvokePieceUpdated(ids[i], cells[(i + 1) % 4]);
                    else Puzzle.InvokePieceUpdated(ids[3 - i], cells[(6 - i) % 4]);
            }
        }

        /// <summary>The shuffle's choices, given in advance.</summary>
        class Script : Random
        {
            readonly Queue<int> values;
            public Script(int[] values) { this.values = new Queue<int>(values); }
            public override int Next(int maxValue) { return values.Dequeue(); }
        }

        [Fact]
        public void Swap_ends_when_every_piece_is_swapped_home_and_a_solved_deal_is_shuffled_again()
        {
            // The first shuffle leaves every piece in place; the second swaps the first and last.
            var script = Enumerable.Range(1, 15).Reverse().Concat(new[] { 0 }).Concat(Enumerable.Range(1, 14).Reverse()).ToArray();
            var game = new Game(PlayerWay.Swap, script);
            Assert.True(game.Puzzle.IsPlaying);
            Assert.Equal(new Point(3, 3), game.At[0]);
            Assert.Equal(new Point(0, 0), game.At[15]);
            Assert.Equal(16 + 16, game.Reported);
            game.Puzzle.InvokePieceUpdated(0, new Point(0, 0));
            Assert.Equal(0, game.Over);
            game.Puzzle.InvokePieceUpdated(15, new Point(3, 3));
            Assert.Equal(1, game.Over);
            Assert.False(game.Puzzle.IsPlaying);
        }

        [Fact]
        public void MoFang_ends_when_the_flicks_undo_the_shuffle()
        {
            // Row 0 turned 31 times, then column 1 once.
            var script = Enumerable.Repeat(0, 62).Concat(new[] { 1, 1 }).ToArray();
            var game = new Game(PlayerWay.MoFang, script);
            game.Flick(false, 1, false);
            Assert.Equal(0, game.Over);
            game.Flick(true, 0, true);
            Assert.Equal(1, game.Over);
            Assert.False(game.Puzzle.IsPlaying);
        }

        [Fact]
        public void HuaRongDao_moves_only_a_piece_beside_the_gap_counts_it_and_ends_when_solved()
        {
            // The gap goes left and up, then down and up again and again: pieces 11 and 10 are out.
            var script = new[] { 3, 0 }.Concat(Enumerable.Range(0, 318).Select(i => i % 2 == 0 ? 2 : 0)).ToArray();
            var game = new Game(PlayerWay.HuaRongDao, script);
            Assert.Equal(15 + 15, game.Reported);
            Assert.Equal(0, game.Puzzle.CanMovePiece(11));
            Assert.False(game.Puzzle.MovePiece(11, game.Di));
            Assert.Equal(0, game.Di.AllMoves);
            Assert.Equal(1, game.Puzzle.CanMovePiece(10));
            Assert.True(game.Puzzle.MovePiece(10, game.Di));
            Assert.Equal(4, game.Puzzle.CanMovePiece(11));
            Assert.True(game.Puzzle.MovePiece(11, game.Di));
            Assert.Equal(2, game.Di.AllMoves);
            Assert.Equal(new Point(2, 3), game.At[11]);
            Assert.Equal(1, game.Over);
            game.Puzzle.Reset(PlayerWay.HuaRongDao);
            Assert.False(game.Puzzle.IsPlaying);
            Assert.Equal(3, game.Puzzle.CanMovePiece(14));
            Assert.Equal(2, game.Puzzle.CanMovePiece(11));
        }
    }
}
