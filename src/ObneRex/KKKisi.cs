namespace ObneRex
{
    /// <summary>
    /// A viewer of the stream; Id is what tells viewers apart. Plain record with no checks.
    /// </summary>
    public class KKKisi
    {
        public string Id;
        public string Ad;
        public string Avatar;
    }
}
