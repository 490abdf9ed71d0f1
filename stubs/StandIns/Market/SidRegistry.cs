// Market sessions: the sid that the market passport login (H2) issues is registered here, with the member's level-2
// right. The quote servers H3-H6 accept only registered sids (else response code 10007, on which the client logs in
// again); the level-2 right decides the book depth (10 levels or 1) and the answer to the L2 switch (H6).
using System.Collections.Concurrent;

namespace StandIns.Market
{
    public static class SidRegistry
    {
        private static readonly ConcurrentDictionary<string, bool> sids = new ConcurrentDictionary<string, bool>();

        /// <summary>
        /// Called by H2 for every sid it issues; lv2 is the member's level-2 right (member.lv2 == 1).
        /// </summary>
        public static void Register(string sid, bool lv2)
        {
            sids[sid] = lv2;
        }

        public static bool IsValid(string sid) => !string.IsNullOrEmpty(sid) && sids.ContainsKey(sid);

        public static bool HasLv2(string sid) => !string.IsNullOrEmpty(sid) && sids.TryGetValue(sid, out bool lv2) && lv2;
    }
}
