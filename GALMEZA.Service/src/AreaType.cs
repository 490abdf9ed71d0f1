/*
 * Gives three regions fixed integer values; any int cast to AreaType must match one of them.
 */
namespace GALMEZA.Service
{
    public enum AreaType
    {
        HK = 852,
        CH = 86,
        NZL = 64,
    }
}
