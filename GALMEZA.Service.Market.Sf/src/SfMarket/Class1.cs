/*
 * Declares Class1, an empty public class with no members.
 */
namespace GALMEZA.Service.SfMarket
{
    public class Class1
    {
    }
}
