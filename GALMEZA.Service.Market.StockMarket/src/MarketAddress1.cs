/*
 * Plain data classes that mirror a nested JSON reply. Ro carries the response status: code,
 * message, sid, time, an ok flag and a free-form result map. Data.hqConfig describes a site. The
 * site holds a list of client endpoints, each endpoint holds servers, and each server holds its
 * urls.
 */
using System.Collections.Generic;

public class MarketAddress1
{
    public Data data { get; set; }
    public Ro ro { get; set; }
}
public class Data
{
    public HqConfig hqConfig { get; set; }
}
public class HqConfig
{
    public string areaCode { get; set; }
    public string siteCode { get; set; }
    public string siteName { get; set; }
    public List<ClientEndpoint> clientEndpointList { get; set; }
}

public class ClientEndpoint
{
    public int endpointId { get; set; }
    public int siteId { get; set; }
    public string endpointName { get; set; }
    public string endpointCode { get; set; }

    public int priority { get; set; }
    public string remark { get; set; }
    public long delayTime { get; set; }
    public List<Server> serverList { get; set; }
}

public class Server
{
    public string serverCode { get; set; }
    public List<Url> urls { get; set; }
}

public class Url
{
    public string host { get; set; }

    public string port { get; set; }
    public string url { get; set; }

    public string ip { get; set; }

    public string domain { get; set; }
}
/// <summary>
/// This has the same shape as the "ro" object whose respMsg HsLogin reads as LastError after a
/// failed login.
/// </summary>
public class Ro
{
    public string respCode { get; set; }

    public string respMsg { get; set; }

    public string sid { get; set; }
    public long respTime { get; set; }
    /// <summary>
    /// Values are untyped objects, so callers must cast or convert each entry.
    /// </summary>
    public Dictionary<string, object> result { get; set; }
    public bool ok { get; set; }
}
