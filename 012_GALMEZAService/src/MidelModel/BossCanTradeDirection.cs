namespace GALMEZA.Service.MidelModel
{
    /// <summary>
    /// Numbering starts at 1, so a default of zero matches no member.
    /// </summary>
    public enum BossCanTradeDirection
    {
        all = 1,
        call = 2,
        put = 3,
    }
}
