namespace Jalrivia.GameSystem
{
    /// <summary>
    /// Keys of the Constants table.
    /// </summary>
    public static class BalanceConstants
    {
        public const string MAX_NUM_CHEST_SLOT = "MAX_NUM_CHEST_SLOT";
    }
}
