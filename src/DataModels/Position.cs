using System;

namespace GALTETOR.DataModels
{
    /// <summary>
    /// A tile on a floor map. x grows to the right and y grows upward. It is a class, so copies
    /// are made with new Position(p) and Apply moves the position itself.
    /// </summary>
    public class Position
    {
        public int x;
        public int y;

        public Position()
        { }

        public Position(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public Position(Position source)
        {
            x = source.x;
            y = source.y;
        }

        public bool Equal(Position other)
        {
            return other != null && x == other.x && y == other.y;
        }

        /// <summary>
        /// Steps needed to go from one tile to the other when diagonal steps are allowed, e.g. (0,0)
        /// to (3,5) is 5.
        /// </summary>
        public int Distance(Position other)
        {
            return Math.Max(Math.Abs(x - other.x), Math.Abs(y - other.y));
        }

        /// <summary>
        /// Moves this position one tile in d.
        /// </summary>
        public void Apply(Direction d)
        {
            switch (d)
            {
                case Direction.Up:
                    y++;
                    break;
                case Direction.Down:
                    y--;
                    break;
                case Direction.Left:
                    x--;
                    break;
                case Direction.Right:
                    x++;
                    break;
                case Direction.UpLeft:
                    x--;
                    y++;
                    break;
                case Direction.UpRight:
                    x++;
                    y++;
                    break;
                case Direction.DownLeft:
                    x--;
                    y--;
                    break;
                case Direction.DownRight:
                    x++;
                    y--;
                    break;
            }
        }
    }
}
