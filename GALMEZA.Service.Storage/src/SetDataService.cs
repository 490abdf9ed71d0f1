/*
 * Declares an ISetDataService implementation that adds no members or state of its own.
 */
namespace GALMEZA.Service.Storage
{
    public class SetDataService : ISetDataService
    {

    }
}
