namespace Jalrivia.GameSystem
{
    /// <summary>
    /// A granted item: its product id and the item it came out of (null for a root grant).
    /// </summary>
    public interface IExchangeable
    {
        string ProductID { get; }
        IExchangeable Origin { get; set; }
    }
}
