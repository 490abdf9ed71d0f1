/*
 * Declares an empty public class with no members in this namespace.
 */
namespace GALMEZA.Service.ProLoginManage
{
    public class ProLoginManageStub
    {
    }
}
