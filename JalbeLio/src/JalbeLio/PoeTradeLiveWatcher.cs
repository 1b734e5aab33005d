using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace JalbeLio
{
    /// <summary>
    /// One live search: a WebSocket to the trade site that announces new listing ids, each of
    /// which is fetched and raised as a listing. The browser session's cookies go with the socket
    /// and every fetch.
    /// </summary>
    public class PoeTradeLiveWatcher : IDisposable
    {
        private readonly CookieContainer cookies;
        private readonly string league;
        private readonly HttpClient http;
        private readonly CancellationTokenSource stop = new CancellationTokenSource();
        private ClientWebSocket socket;
        private Task receiveTask;

        public event Action<string> OnMessage;
        public event Action<Exception> OnError;
        public event Action<PoeTradeListing> OnListing;

        /// <summary>
        /// Called when the site closes the socket or it fails; not called after StopAsync.
        /// </summary>
        public Action OnDisconnected { get; set; }

        public string QueryId { get; }

        public PoeTradeLiveWatcher(CookieContainer cookies, string league, string queryId)
        {
            this.cookies = cookies;
            this.league = league;
            QueryId = queryId;
            http = new HttpClient(new HttpClientHandler { CookieContainer = cookies });
        }

        public async Task ConnectAsync()
        {
            socket = new ClientWebSocket();
            socket.Options.Cookies = cookies;
            await socket.ConnectAsync(new Uri(TradeStatsApi.liveUrlFor(league, QueryId)), stop.Token);
            receiveTask = Task.Run(ReceiveLoopAsync);
        }

        private async Task ReceiveLoopAsync()
        {
            var buffer = new byte[8192];
            try
            {
                while (socket.State == WebSocketState.Open)
                {
                    var text = new MemoryStream();
                    WebSocketReceiveResult received;
                    do
                    {
                        received = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), stop.Token);
                        text.Write(buffer, 0, received.Count);
                    }
                    while (!received.EndOfMessage);
                    if (received.MessageType == WebSocketMessageType.Close)
                    {
                        break;
                    }
                    string message = Encoding.UTF8.GetString(text.ToArray());
                    OnMessage?.Invoke(message);
                    JToken ids = JObject.Parse(message)["new"];
                    if (ids != null)
                    {
                        await FetchAsync(ids.Select(id => id.ToObject<string>()).ToList());
                    }
                }
            }
            catch (Exception ex) when (!stop.IsCancellationRequested)
            {
                OnError?.Invoke(ex);
            }
            catch (Exception)
            {
                // Stopped on purpose.
            }
            if (!stop.IsCancellationRequested)
            {
                OnDisconnected?.Invoke();
            }
        }

        /// <summary>
        /// The site hands out at most ten listings a fetch.
        /// </summary>
        private async Task FetchAsync(List<string> ids)
        {
            for (int i = 0; i < ids.Count; i += 10)
            {
                string reply = await http.GetStringAsync(TradeStatsApi.fetchUrlFor(string.Join(",", ids.Skip(i).Take(10)), QueryId));
                foreach (JToken result in JObject.Parse(reply)["result"] ?? new JArray())
                {
                    OnListing?.Invoke(PoeTradeListing.FromJson(result, league, QueryId));
                }
            }
        }

        public async Task StopAsync()
        {
            stop.Cancel();
            try
            {
                if (socket != null && socket.State == WebSocketState.Open)
                {
                    using (var timeout = new CancellationTokenSource(2000))
                        await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "stopped", timeout.Token);
                }
            }
            catch (Exception)
            {
                // The socket may already be gone.
            }
            if (receiveTask != null)
            {
                await Task.WhenAny(receiveTask, Task.Delay(2000));
            }
        }

        public void Dispose()
        {
            stop.Cancel();
            socket?.Dispose();
            http.Dispose();
        }
    }
}
