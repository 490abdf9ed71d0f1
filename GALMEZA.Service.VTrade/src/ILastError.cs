/*
 * Declares one method that returns an error description as a string.
 */
namespace GALMEZA.Service.VTrade
{
    public interface ILastError
    {
        string GetLastError();
    }
}
