/*
 * Declares login in two forms: a synchronous call that reports failure text through an out
 * parameter, and an async call. It also declares a settable token.
 */
using System.Threading.Tasks;

namespace GALMEZA.Service.VTrade
{
    public interface ILogin : ILastError
    {
        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        bool Login(string username, string password, out string failure);

        string Token { get; set; }

        Task<bool> LoginAsync(string username, string password);
    }
}
