/*
 * Only member is AhSpeedUp, 1; the default zero matches no member.
 */
namespace GALMEZA.Service.QuantModel
{
    public enum QuantType
    {
        AhSpeedUp=1,
    }
}
