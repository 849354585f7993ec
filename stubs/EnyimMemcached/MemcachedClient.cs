// Stand-in for EnyimMemcachedCore that speaks memcached's text protocol over TCP to one server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Enyim.Caching
{
    public interface IMemcachedClient
    {
        Task<T> GetValueAsync<T>(string key);

        Task<bool> SetAsync(string key, object value, int cacheSeconds);

        Task FlushAllAsync();
    }

    public class MemcachedClient : IMemcachedClient
    {
        // Bounds each whole call: connecting, sending and reading the reply.
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(5);

        private readonly string address;
        private readonly int port;

        public MemcachedClient(string address, int port)
        {
            this.address = address;
            this.port = port;
        }

        public async Task<T> GetValueAsync<T>(string key)
        {
            try
            {
                using var cancel = new CancellationTokenSource(Timeout);
                // A new TCP connection is opened and closed for every call, unlike
                // EnyimMemcachedCore, which keeps pooled sockets to each server.
                using var client = await ConnectAsync(cancel.Token);
                using var stream = new BufferedStream(client.GetStream());
                await WriteAsync(stream, Encoding.UTF8.GetBytes("get " + key + "\r\n"), cancel.Token);
                var header = await ReadLineAsync(stream, cancel.Token);
                // VALUE <key> <flags> <bytes>; anything else (END, an error) counts as a miss.
                var parts = header.Split(' ');
                if (parts.Length < 4 || parts[0] != "VALUE")
                {
                    return default;
                }
                var data = new byte[int.Parse(parts[3])];
                await stream.ReadExactlyAsync(data, cancel.Token);
                await ReadLineAsync(stream, cancel.Token);
                await ReadLineAsync(stream, cancel.Token);
                return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(data));
            }
            catch (Exception e) when (e is SocketException || e is IOException || e is OperationCanceledException)
            {
                return default;
            }
        }

        public async Task<bool> SetAsync(string key, object value, int cacheSeconds)
        {
            var data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value));
            var command = new List<byte>(Encoding.UTF8.GetBytes($"set {key} 0 {cacheSeconds} {data.Length}\r\n"));
            command.AddRange(data);
            command.AddRange(Encoding.UTF8.GetBytes("\r\n"));
            try
            {
                using var cancel = new CancellationTokenSource(Timeout);
                using var client = await ConnectAsync(cancel.Token);
                using var stream = new BufferedStream(client.GetStream());
                await WriteAsync(stream, command.ToArray(), cancel.Token);
                return await ReadLineAsync(stream, cancel.Token) == "STORED";
            }
            catch (Exception e) when (e is SocketException || e is IOException || e is OperationCanceledException)
            {
                return false;
            }
        }

        public async Task FlushAllAsync()
        {
            using var cancel = new CancellationTokenSource(Timeout);
            using var client = await ConnectAsync(cancel.Token);
            using var stream = new BufferedStream(client.GetStream());
            await WriteAsync(stream, Encoding.UTF8.GetBytes("flush_all\r\n"), cancel.Token);
            var reply = await ReadLineAsync(stream, cancel.Token);
            if (reply != "OK")
            {
                throw new IOException("memcached answered flush_all with: " + reply);
            }
        }

        private async Task<TcpClient> ConnectAsync(CancellationToken cancel)
        {
            var client = new TcpClient();
            try
            {
                await client.ConnectAsync(address, port, cancel);
                return client;
            }
            catch
            {
                client.Dispose();
                throw;
            }
        }

        private static async Task WriteAsync(Stream stream, byte[] bytes, CancellationToken cancel)
        {
            await stream.WriteAsync(bytes, cancel);
            await stream.FlushAsync(cancel);
        }

        private static async Task<string> ReadLineAsync(Stream stream, CancellationToken cancel)
        {
            var line = new List<byte>();
            var one = new byte[1];
            while (true)
            {
                if (await stream.ReadAsync(one, cancel) == 0)
                {
                    throw new IOException("memcached closed the connection");
                }
                if (one[0] == '\n' && line.Count > 0 && line[line.Count - 1] == '\r')
                {
                    line.RemoveAt(line.Count - 1);
                    return Encoding.UTF8.GetString(line.ToArray());
                }
                line.Add(one[0]);
            }
        }
    }
}
