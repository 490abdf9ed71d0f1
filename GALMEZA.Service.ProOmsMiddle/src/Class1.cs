/*
 * Empty placeholder class; the namespace holds no other code here.
 */
namespace GALMEZA.Service.ProOmsMiddle
{
    public class Class1
    {
    }
}
