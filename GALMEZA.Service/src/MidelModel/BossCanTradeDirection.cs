namespace GALMEZA.Service.MidelModel
{
    /// <summary>
    /// Numbering starts at 1; None (zero, the default) means no direction is known.
    /// </summary>
    public enum BossCanTradeDirection
    {
        None = 0,
        all = 1,
        call = 2,
        put = 3,
    }
}
