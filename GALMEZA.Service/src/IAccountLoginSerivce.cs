/*
 * Declares a single asynchronous login that takes an account and a password and yields a string.
 */
using System;
using System.Threading.Tasks;

namespace GALMEZA.Service
{
    public interface IAccountLoginSerivce
    {

         Task<String> LoginAsync(String account, string passwd);
    }

}
