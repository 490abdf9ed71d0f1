/*
 * Represents an account identity with account, password, profile and a cached token. At
 * construction it records the elapsed time since the Unix epoch, which the token getter compares
 * with the current time against a thirty-minute span.
 */
using GALMEZA.Service.Market.StockMarket.ClientImpl;
using System;

namespace GALMEZA.Service.Market.StockMarket.Model
{
    public class UserIdentity : GALMEZA.Service.Identity
    {
        private string _token;
        private readonly IAccountLoginSerivce loginSerivce;

        public string Account { get; }

        public string Passwd { get; }

        public string Token
        {
            get
            {
                if (this._token != null)
                {
                    if (GetCurrentTimeSpan() - this.timeSpan > new TimeSpan(0, 30, 0))
                    {
                        lock (this._token)
                        {
                            if (this._token != null)
                            {
                                return this._token;
                            }
                        }
                    }
                }
                return this._token;
            }
        }
        public IUserProfile Profile { get; }

        private static TimeSpan GetCurrentTimeSpan()
        {
            // Uses UtcNow, so the span does not depend on the local time zone.
            return DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
        }
        private TimeSpan timeSpan = GetCurrentTimeSpan();

        public UserIdentity(IAccountLoginSerivce loginSerivce)
        {
            this.loginSerivce = loginSerivce;
        }
    }
}
