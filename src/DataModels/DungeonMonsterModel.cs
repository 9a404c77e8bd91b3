/*
 * Tracks a monster on a dungeon floor: its logical position, facing and hit points, and drives its
 * MonsterView to match. SetPosition jumps at once, while Move and MoveForward step one tile and
 * animate the view, reusing the up flag stored by the last SetPosition or Move.
 */
using GALTETOR.Views;

namespace GALTETOR.DataModels
{
    public class DungeonMonsterModel
    {
        public DungeonMonsterModel()
        {
        }

        public MonsterModel OriginalModel;
        public Direction Direction;
        public Position CurrentPosition;
        public int CurrentHp;

        public MonsterView View;

        /// <summary>
        /// Remembered between calls so that a bare MoveForward scrolls the view with the flag from
        /// the last SetPosition or Move.
        /// </summary>
        private bool _up;

        public void SetPosition(Position toPos, bool up = false)
        {
            _up = up;
            CurrentPosition = toPos;
            View.SetPositionImmediately(toPos, up);
        }

        public void Move(Direction dir, bool up)
        {
            _up = up;
            Direction = dir;

            // The step and its scroll start before the view turns to the new direction.
            MoveForward();

            View.ChangeDirection(dir);
        }

        public void Facing(Direction dir)
        {
            Direction = dir;

            View.ChangeDirection(dir);
        }

        public void MoveForward()
        {
            Position to = CurrentPosition;

            // Up adds 1 to y and Down subtracts 1; a direction outside these eight leaves the
            // position unchanged, but the view is still scrolled to it.
            switch (Direction)
            {
                case Direction.Up:
                    to = new Position(to.x, to.y + 1);
                    break;
                case Direction.Down:
                    to = new Position(to.x, to.y - 1);
                    break;
                case Direction.Left:
                    to = new Position(to.x - 1, to.y);
                    break;
                case Direction.Right:
                    to = new Position(to.x + 1, to.y);
                    break;
                case Direction.UpRight:
                    to = new Position(to.x + 1, to.y + 1);
                    break;
                case Direction.UpLeft:
                    to = new Position(to.x - 1, to.y + 1);
                    break;
                case Direction.DownRight:
                    to = new Position(to.x + 1, to.y - 1);
                    break;
                case Direction.DownLeft:
                    to = new Position(to.x - 1, to.y - 1);
                    break;
            }

            CurrentPosition = to;

            // Diagonal steps take 0.27 seconds instead of 0.19.
            float duration = 0.19f;

            if (Direction == Direction.DownLeft || Direction == Direction.DownRight || Direction == Direction.UpLeft || Direction == Direction.UpRight)
            {
                duration = 0.27f;
            }

            View.ScrollView(to, duration, _up);
        }

        public void Walk(float duration)
        {
            View.Walk(duration);
        }
    }
}
