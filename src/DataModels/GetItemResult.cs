namespace GALTETOR.DataModels
{
    /// <summary>
    /// Outcome of picking up an item or gold; Message is shown either way.
    /// </summary>
    public class GetItemResult
    {
        public bool IsFail;
        public string Message;
    }
}
