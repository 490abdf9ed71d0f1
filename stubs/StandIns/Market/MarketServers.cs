// Starts the market-data stand-ins (ports as in 027 App.config): H1 node directory 46101, H3 quote request 46103,
// H4 quote push 46104, H5 quote platform 46105, H6 value-added 46106, H7 symbol dictionary 46107, H8 delay upload
// 46108, H17 SF level 2 46117, H18 futures gRPC 46118. All quote from MarketData (Data/market/market.json), which
// the trade stand-ins price from too.
namespace StandIns.Market
{
    public static class MarketServers
    {
        public const int NodeDirectoryPort = 46101;
        public const int RequestPort = 46103;
        public const int PushPort = 46104;
        public const int PlatformPort = 46105;
        public const int ValueAddedPort = 46106;
        public const int SymbolDictionaryPort = 46107;
        public const int DelayUploadPort = 46108;
        public const int SfL2Port = 46117;
        public const int FuturesPort = 46118;

        public static void Start(string dataDir)
        {
            MarketData.Load(dataDir);
            NodeDirectory.Start(NodeDirectoryPort, PlatformPort, RequestPort, PushPort);
            new RequestServer(RequestPort).Start();
            new PushServer(PushPort).Start();
            new PlatformServer(PlatformPort).Start();
            new ValueAddedServer(ValueAddedPort).Start();
            SymbolDictionary.Start(SymbolDictionaryPort);
            DelayUpload.Start(DelayUploadPort);
            SfL2Server.Start(SfL2Port);
            FuturesServer.Start(FuturesPort);
        }
    }
}
