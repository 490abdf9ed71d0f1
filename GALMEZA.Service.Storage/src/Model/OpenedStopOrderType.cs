/*
 * Assigns fixed integer codes 0 through 4 to five operation kinds.
 */
namespace GALMEZA.Service.Storage.Model
{
    public enum OpenedStopOrderType
    {
        QureyByEntrustId = 0,
        QureyBy = 1,
        EntrustIdUpdate = 2,
        CancelUpdate = 3,
        StopIdUpdate = 4
    }
}
