using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DorreTor.lang;

namespace DorreTor
{
    /// <summary>
    /// PlayerPage's move counter, clock text and the border that marks the piece picked first.
    /// </summary>
    public class DataItems
    {
        private int allMoves;

        /// <summary>
        /// Setting it adds that many moves; setting -1 starts the count again from 0.
        /// </summary>
        public int AllMoves
        {
            get { return allMoves; }
            set { allMoves = value == -1 ? 0 : allMoves + value; }
        }

        /// <summary>
        /// The clock text for a number of seconds, e.g. 125 as "2 min 5 sec".
        /// </summary>
        public string GetTimers(int timers)
        {
            if (timers < 60)
            {
                return timers + AppResource.Second;
            }
            return (timers / 60) + AppResource.Minute + (timers % 60) + AppResource.Second;
        }

        /// <summary>
        /// Outlines a piece; width and height are the page's, four pieces to a row and a column.
        /// </summary>
        public void AddBorder(Canvas canvas, int width, int height)
        {
            canvas.Children.Add(new Border
            {
                Width = width / 4,
                Height = height / 4,
                BorderBrush = new SolidColorBrush(Colors.White),
                BorderThickness = new Thickness(3)
            });
        }

        public void RemoveBorder(Canvas canvas)
        {
            for (int i = canvas.Children.Count - 1; i >= 0; i--)
            {
                if (canvas.Children[i] is Border)
                {
                    canvas.Children.RemoveAt(i);
                }
            }
        }
    }

    /// <summary>
    /// What PlayerPage shows: the clock, moves, pieces in place and the scores.
    /// </summary>
    public class ShowMessage : DorreTor.data.NotifyBaseClass
    {
        private int moves;
        private string process, timer, counts, step_Ranking, time_Ranking, bestTime, bestStupe;

        public int Moves
        {
            get { return moves; }
            set { moves = value; NotifyPropertyChanged("Moves"); }
        }

        public string Process
        {
            get { return process; }
            set { process = value; NotifyPropertyChanged("Process"); }
        }

        public string Timer
        {
            get { return timer; }
            set { timer = value; NotifyPropertyChanged("Timer"); }
        }

        public string Counts
        {
            get { return counts; }
            set { counts = value; NotifyPropertyChanged("Counts"); }
        }

        public string Step_Ranking
        {
            get { return step_Ranking; }
            set { step_Ranking = value; NotifyPropertyChanged("Step_Ranking"); }
        }

        public string Time_Ranking
        {
            get { return time_Ranking; }
            set { time_Ranking = value; NotifyPropertyChanged("Time_Ranking"); }
        }

        public string BestTime
        {
            get { return bestTime; }
            set { bestTime = value; NotifyPropertyChanged("BestTime"); }
        }

        public string BestStupe
        {
            get { return bestStupe; }
            set { bestStupe = value; NotifyPropertyChanged("BestStupe"); }
        }
    }

    /// <summary>
    /// The answer to game.puzzle.set_score: players, and this result's place by steps and by time.
    /// </summary>
    public class BackData : DorreTor.api.Api
    {
        public string headcount { get; set; }
        public string step_ranking { get; set; }
        public string time_ranking { get; set; }
    }

    /// <summary>
    /// The answer to game.puzzle.get_score: players, best time (seconds) and best steps.
    /// </summary>
    public class GetSource
    {
        public string headcount { get; set; }
        public string best_time { get; set; }
        public string best_step { get; set; }
    }
}
