using GALTETOR.Views;

namespace GALTETOR.DataModels
{
    /// <summary>
    /// A trap placed on a dungeon floor, together with its view.
    /// </summary>
    public class DungeonTrapModel
    {
        public TrapType Type;
        public Position CurrentPosition;

        public DungeonTrapView View;

        /// <summary>
        /// The model and its view are updated together, so View must be assigned first.
        /// </summary>
        public void SetPosition(Position pos)
        {
            CurrentPosition = pos;

            View.SetPosition(pos);
        }

        /// <summary>
        /// Tile 0 of the trap sheet is the hidden trap, so the trap types take tiles 1 onward in
        /// TrapType order.
        /// </summary>
        public void MakeTrap()
        {
            View.MakeTrap((int)Type + 1);
        }
    }
}
