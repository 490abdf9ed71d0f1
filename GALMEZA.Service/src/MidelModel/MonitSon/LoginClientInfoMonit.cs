/*
 * Payload describing a client login: when, which account, which client version.
 */
using System;

namespace GALMEZA.Service.MidelModel.MonitSon
{
    public class LoginClientInfoMonit
    {
        public DateTime loginTime { get; set; }

        public string loginAccount { get; set; }

        public string version { get; set; }
    }
}
