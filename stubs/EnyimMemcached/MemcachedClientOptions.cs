// Stand-in for EnyimMemcachedCore that speaks memcached's text protocol: the options bound from configuration.
using System.Collections.Generic;

namespace Enyim.Caching.Configuration
{
    public class MemcachedClientOptions
    {
        public List<Server> Servers { get; set; } = new List<Server>();
    }

    public class Server
    {
        public string Address { get; set; }

        public int Port { get; set; }
    }
}
