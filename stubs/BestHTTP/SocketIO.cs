// Stand-in for the BestHTTP library's Socket.IO part (not served by NuGet): hands on to the NuGet
// package SocketIOClient. Every callback reaches the scripts on the host's frame loop in arrival
// order, and none after the manager is closed.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using BestHTTP.SocketIO.Events;
using BestHTTP.SocketIO.Transports;
using PlatformSupport.Collections.ObjectModel;
using SocketIOClient;
using SocketIOClient.Common;
using UnityEngine;

namespace BestHTTP.SocketIO.Transports
{
    public enum TransportTypes { Polling, WebSocket }
}

namespace BestHTTP.SocketIO.Events
{
    public enum SocketIOEventTypes { Connect, Disconnect, Error }

    public delegate void SocketIOCallback(Socket socket, Packet packet, params object[] args);
}

namespace BestHTTP.SocketIO
{
    public enum SocketIOErrors { Internal, User, Custom }

    public class SocketOptions
    {
        public bool AutoConnect { get; set; } = true;
        public bool Reconnection { get; set; } = true;
        public TransportTypes ConnectWith { get; set; } = TransportTypes.Polling;
        public ObservableDictionary<string, string> AdditionalQueryParams { get; set; }
    }

    /// <summary>A received message; Payload is its raw text, e.g. ["serverEvent",{...}].</summary>
    public class Packet
    {
        internal Packet(string payload) => Payload = payload;
        public string Payload { get; }
    }

    public class Error
    {
        internal Error(SocketIOErrors code, string message) { Code = code; Message = message; }
        public SocketIOErrors Code { get; }
        public string Message { get; }
        public override string ToString() => Code + ": " + Message;
    }

    public class SocketManager
    {
        readonly SocketIOClient.SocketIO client;
        readonly CancellationTokenSource connecting = new CancellationTokenSource();
        Task chain = Task.CompletedTask;
        int ended;
        internal volatile bool closed;

        public Socket Socket { get; }

        /// <summary>The uri's path is the socket.io path; the options' query parameters go with the handshake.</summary>
        public SocketManager(Uri uri, SocketOptions options)
        {
            var query = new NameValueCollection();
            foreach (var p in options.AdditionalQueryParams ?? new ObservableDictionary<string, string>()) query[p.Key] = p.Value;
            client = new SocketIOClient.SocketIO(new Uri(uri.GetLeftPart(UriPartial.Authority)), new SocketIOOptions
            {
                Path = uri.AbsolutePath.TrimEnd('/'),
                Query = query,
                Reconnection = options.Reconnection,
                ConnectionTimeout = TimeSpan.FromSeconds(5),
                Transport = options.ConnectWith == TransportTypes.WebSocket ? TransportProtocol.WebSocket : TransportProtocol.Polling,
            });
            Socket = new Socket(this);
            client.OnConnected += (s, e) => Socket.Raise("connect", null, null);
            client.OnDisconnected += (s, reason) =>
            {
                Socket.Raise("disconnect", null, null);
                if (!options.Reconnection) End();
            };
            client.OnError += (s, message) => Socket.Raise("error", null, new Error(SocketIOErrors.Custom, message));
            client.OnAny((name, ctx) => { Socket.Raise(name, ctx.RawText, null); return Task.CompletedTask; });
            if (options.AutoConnect) Open();
        }

        /// <summary>Connects in the background; a failure gives an Error callback within a few seconds.</summary>
        public void Open() => Queue(async () =>
        {
            try { await client.ConnectAsync(connecting.Token); }
            catch (Exception e) { Socket.Raise("error", null, new Error(SocketIOErrors.Internal, Describe(e))); }
        });

        /// <summary>Ends the connection after what was emitted before (waiting up to a second for it).</summary>
        public void Close()
        {
            if (closed) return;
            closed = true;
            bool flush = client.Connected;
            if (!flush) connecting.Cancel();
            End();
            if (flush) chain.ContinueWith(_ => { }).Wait(1000);
        }

        // A dropped link without reconnection stays down, as after Close.
        void End()
        {
            if (Interlocked.Exchange(ref ended, 1) == 0)
                Queue(async () => { try { await client.DisconnectAsync(); } finally { client.Dispose(); } });
        }

        internal void Emit(string eventName, object[] args)
        {
            if (closed) return;
            var data = args.Select(a => a is JSONObject j ? JsonDocument.Parse(j.ToString()).RootElement : a).ToList();
            Queue(() => client.EmitAsync(eventName, data));
        }

        // One step at a time, so emits keep their order and follow the connect.
        void Queue(Func<Task> step)
        {
            lock (connecting) chain = chain.ContinueWith(_ => step(), TaskScheduler.Default).Unwrap();
        }

        // The texts the scripts look for: a server that is down, a host that is unknown.
        static string Describe(Exception e)
        {
            for (var x = e; x != null; x = x.InnerException)
                if (x is SocketException s)
                    return (s.SocketErrorCode == SocketError.HostNotFound || s.SocketErrorCode == SocketError.TryAgain || s.SocketErrorCode == SocketError.NoData
                        ? "No such host is known: " : "TCP Stream closed unexpectedly by the remote server: ") + s.Message;
            return e is OperationCanceledException ? "Connection timed out" : e.GetBaseException().Message;
        }
    }

    public class Socket
    {
        readonly SocketManager manager;
        readonly Dictionary<string, List<SocketIOCallback>> handlers = new Dictionary<string, List<SocketIOCallback>>();

        internal Socket(SocketManager manager) => this.manager = manager;

        /// <summary>Callbacks get the raw packet either way; args hold only an Error for "error".</summary>
        public bool AutoDecodePayload { get; set; } = true;

        public void On(string eventName, SocketIOCallback callback, bool autoDecodePayload)
        {
            if (!handlers.TryGetValue(eventName, out var list)) handlers[eventName] = list = new List<SocketIOCallback>();
            list.Add(callback);
        }

        public void On(SocketIOEventTypes type, SocketIOCallback callback, bool autoDecodePayload) => On(type.ToString().ToLowerInvariant(), callback, autoDecodePayload);

        public void Off() => handlers.Clear();

        /// <summary>A JSONObject argument goes as its JSON value.</summary>
        public Socket Emit(string eventName, params object[] args)
        {
            manager.Emit(eventName, args);
            return this;
        }

        // Called from any thread: the handlers run on the frame loop, unless closed by then.
        internal void Raise(string eventName, string payload, Error error) => PlayerLoop.Post(() =>
        {
            if (manager.closed || !handlers.TryGetValue(eventName, out var list)) return;
            var packet = new Packet(payload);
            foreach (var callback in list.ToList()) callback(this, packet, error == null ? new object[0] : new object[] { error });
        });
    }
}
