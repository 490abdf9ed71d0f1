/*
 * Exception type for signalling that an operation was attempted without a logged-in user.
 */
using System;

namespace GALMEZA.UI.Core.Exceptions
{
    [Serializable]
    class NotLoginException : Exception
    {
        public NotLoginException()
        {

        }

        public NotLoginException(string msg) : base(msg)
        {
        }

        public NotLoginException(string msg, Exception inner) : base(msg, inner)
        {
        }
    }
}
