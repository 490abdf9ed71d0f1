/*
 * Record of one client login session: account ids, client and connection identity, tokens,
 * timestamps and an integer online status. IProOmsMiddleClient exposes one through loginMonit.
 * Role, platform and status are plain integers with no enum given here.
 */
using System;

namespace GALMEZA.Service.ProOmsMiddle.Model
{
    public class LoginMonit
    {
        public int id { get; set; }
        public int dealer_account_id { get; set; }
        public int boss_account_id { get; set; }
        public string account { get; set; }
        public int platform { get; set; }
        public string clientname { get; set; }
        public string environment { get; set; }
        public int role { get; set; }
        public string client_token { get; set; }
        public string login_token { get; set; }
        public int tcp_conenct_id { get; set; }
        public string client_ip { get; set; }
        public DateTime loginTime { get; set; } 
        public DateTime updateTime { get; set; }
        public int online_status { get; set; }
    }
}
