// Stand-in for H8, the market-delay telemetry upload (Renvavan_MarketDelayTimeUpload_URL; 017 PushMarketDelayServer):
// POST /event/log/add with base=..&buzz=..&format=json&sign=.. is accepted and its buzz kept (the newest 1000).
using System.Collections.Concurrent;

namespace StandIns.Market
{
    internal static class DelayUpload
    {
        public static readonly ConcurrentQueue<string> Events = new ConcurrentQueue<string>();

        public static void Start(int port)
        {
            HttpHost.Start("H8 delay upload", port, (request, body) =>
            {
                if (request.HttpMethod != "POST" || !request.Url.AbsolutePath.EndsWith("/event/log/add"))
                {
                    return HttpReply.NotFound();
                }
                var form = HttpHost.Form(body);
                if (!form.TryGetValue("buzz", out string buzz))
                {
                    return HttpReply.Json(new { ro = new { respCode = "1", respMsg = "缺少buzz", ok = false } });
                }
                Events.Enqueue(buzz);
                while (Events.Count > 1000 && Events.TryDequeue(out _))
                {
                }
                Log.Info("H8 delay upload", $"kept event ({Events.Count} kept)");
                return HttpReply.Json(new { ro = new { respCode = "0", respMsg = "成功", ok = true } });
            });
        }
    }
}
