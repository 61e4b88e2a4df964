using System;
using System.Windows;

namespace DorreTor
{
    /// <summary>
    /// The puzzle board that PlayerPage drives. A piece id runs down each column first, so piece p
    /// belongs in cell (p / ColsAndRows, p % ColsAndRows); a cell has the same index as the piece
    /// that belongs there. HuaRongDao leaves the last cell empty (its piece is never placed) and
    /// moves a piece into the gap through MovePiece; Swap and MoFang let the page move pieces
    /// itself through InvokePieceUpdated.
    /// </summary>
    public class PuzzleGame
    {
        private int colsAndRows;
        // The piece in each cell; -1 is the gap.
        private int[] board;
        private bool isPlaying;
        private Random random = new Random();

        public event EventHandler GameStarted;
        public event EventHandler<GameOverEventArgs> GameOver;
        public event EventHandler<PieceUpdatedEventArgs> PieceUpdated;

        public PuzzleGame(int colsAndRows, PlayerWay way)
        {
            this.colsAndRows = colsAndRows;
            board = new int[colsAndRows * colsAndRows];
            Place(way);
        }

        public int ColsAndRows
        {
            get { return colsAndRows; }
        }

        public bool IsPlaying
        {
            get { return isPlaying; }
        }

        /// <summary>
        /// Puts every piece in its own cell and reports each one there; the game stops.
        /// </summary>
        public void Reset(PlayerWay way)
        {
            isPlaying = false;
            Place(way);
            for (int cell = 0; cell < board.Length; cell++)
            {
                if (board[cell] >= 0)
                {
                    InvokePieceUpdated(board[cell], Position(cell));
                }
            }
        }

        /// <summary>
        /// Shuffles the board with the mode's own moves, so it can always be solved, reports where
        /// each piece went (the pieces out of place first) and starts the game.
        /// </summary>
        public void NewGame(PlayerWay way)
        {
            isPlaying = false;
            Place(way);
            while (IsSolved())
            {
                Shuffle(way);
            }
            for (int pass = 0; pass < 2; pass++)
            {
                for (int cell = 0; cell < board.Length; cell++)
                {
                    if (board[cell] >= 0 && (board[cell] != cell) == (pass == 0))
                    {
                        InvokePieceUpdated(board[cell], Position(cell));
                    }
                }
            }
            isPlaying = true;
            if (GameStarted != null)
            {
                GameStarted(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Slides the piece into the gap beside it and counts the move; a piece with no gap beside
        /// it stays where it is. The piece is reported on the UI thread after the caller has shown
        /// the count.
        /// </summary>
        public bool MovePiece(int pieceId, DataItems di)
        {
            int direction = CanMovePiece(pieceId);
            if (direction == 0)
            {
                return false;
            }
            int cell = Array.IndexOf(board, pieceId);
            board[cell] = -1;
            di.AllMoves = 1;
            Deployment.Current.Dispatcher.BeginInvoke(() => InvokePieceUpdated(pieceId, Position(Neighbour(cell, direction))));
            return true;
        }

        /// <summary>
        /// Where the gap is beside the piece: 1 above, 2 right, 3 below, 4 left, 0 not beside it.
        /// </summary>
        public int CanMovePiece(int pieceId)
        {
            int cell = Array.IndexOf(board, pieceId);
            if (cell < 0)
            {
                return 0;
            }
            for (int direction = 1; direction <= 4; direction++)
            {
                int next = Neighbour(cell, direction);
                if (next >= 0 && board[next] == -1)
                {
                    return direction;
                }
            }
            return 0;
        }

        /// <summary>
        /// Puts the piece in the cell at newPosition and reports it; the game is over once every
        /// piece is back in its own cell.
        /// </summary>
        public void InvokePieceUpdated(int pieceId, Point newPosition)
        {
            board[(int)newPosition.X * colsAndRows + (int)newPosition.Y] = pieceId;
            if (PieceUpdated != null)
            {
                PieceUpdated(this, new PieceUpdatedEventArgs { PieceId = pieceId, NewPosition = newPosition });
            }
            if (isPlaying && IsSolved())
            {
                isPlaying = false;
                if (GameOver != null)
                {
                    GameOver(this, new GameOverEventArgs());
                }
            }
        }

        private void Place(PlayerWay way)
        {
            for (int cell = 0; cell < board.Length; cell++)
            {
                board[cell] = cell;
            }
            if (way == PlayerWay.HuaRongDao)
            {
                board[board.Length - 1] = -1;
            }
        }

        private bool IsSolved()
        {
            for (int cell = 0; cell < board.Length; cell++)
            {
                if (board[cell] != cell && board[cell] != -1)
                {
                    return false;
                }
            }
            return true;
        }

        private void Shuffle(PlayerWay way)
        {
            int n = board.Length;
            switch (way)
            {
                case PlayerWay.Swap:
                    for (int cell = n - 1; cell > 0; cell--)
                    {
                        int other = random.Next(cell + 1);
                        int piece = board[cell];
                        board[cell] = board[other];
                        board[other] = piece;
                    }
                    break;
                case PlayerWay.MoFang:
                    // Rotates a random row or column by one cell, as a flick does.
                    for (int i = 0; i < n * 2; i++)
                    {
                        int line = random.Next(colsAndRows);
                        bool row = random.Next(2) == 0;
                        int last = board[Cell(line, colsAndRows - 1, row)];
                        for (int k = colsAndRows - 1; k > 0; k--)
                        {
                            board[Cell(line, k, row)] = board[Cell(line, k - 1, row)];
                        }
                        board[Cell(line, 0, row)] = last;
                    }
                    break;
                case PlayerWay.HuaRongDao:
                    // Slides random pieces into the gap.
                    for (int i = 0; i < n * 20; i++)
                    {
                        int gap = Array.IndexOf(board, -1);
                        int next = Neighbour(gap, random.Next(4) + 1);
                        if (next >= 0)
                        {
                            board[gap] = board[next];
                            board[next] = -1;
                        }
                    }
                    break;
            }
        }

        // The cell at slot k of a row (y = line) or a column (x = line).
        private int Cell(int line, int k, bool row)
        {
            return row ? k * colsAndRows + line : line * colsAndRows + k;
        }

        // The cell beside this one in a direction of CanMovePiece, or -1 off the board.
        private int Neighbour(int cell, int direction)
        {
            int x = cell / colsAndRows, y = cell % colsAndRows;
            switch (direction)
            {
                case 1: y--; break;
                case 2: x++; break;
                case 3: y++; break;
                case 4: x--; break;
            }
            if (x < 0 || y < 0 || x >= colsAndRows || y >= colsAndRows)
            {
                return -1;
            }
            return x * colsAndRows + y;
        }

        private Point Position(int cell)
        {
            return new Point(cell / colsAndRows, cell % colsAndRows);
        }
    }

    public class PieceUpdatedEventArgs : EventArgs
    {
        public int PieceId { get; set; }
        public Point NewPosition { get; set; }
    }

    public class GameOverEventArgs : EventArgs
    {
    }
}
