namespace GALTETOR.DataModels
{
    /// <summary>
    /// nextFloor is null when there is no floor left, that is when the dungeon is cleared.
    /// </summary>
    public class FloorResult
    {
        public FloorModel nextFloor;
    }
}
