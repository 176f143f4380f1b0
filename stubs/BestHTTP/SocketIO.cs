// Stands in for BestHTTP's Socket.IO client (BestHTTP.SocketIO, a paid Unity plug-in, not served): only the members
// the game calls, handed on to the SocketIOClient package. Callbacks run on the main thread (UnityEngine.Runner.Post);
// arguments arrive as BestHTTP gives them: Dictionary<string, object>, List<object>, double, string, bool, null.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace BestHTTP.SocketIO
{
    public delegate void SocketIOCallback(Socket socket, Packet packet, params object[] args);

    /// <summary>Opens one socket.io connection to the URI's scheme://host:port (a /socket.io/ path is the default).</summary>
    public class SocketManager
    {
        public Socket Socket { get; }

        public SocketManager(Uri uri)
        {
            Socket = new Socket(new SocketIOClient.SocketIO(new Uri(uri.GetLeftPart(UriPartial.Authority))));
        }

        public void Close()
        {
            Socket.Close();
        }
    }

    public class Socket
    {
        readonly SocketIOClient.SocketIO client;
        readonly Dictionary<string, List<SocketIOCallback>> callbacks = new Dictionary<string, List<SocketIOCallback>>();
        Task sending;   // the connection, then every emit in call order: emits made before it opens wait for it
        bool closed;

        internal Socket(SocketIOClient.SocketIO client)
        {
            this.client = client;
            client.OnAny((name, ctx) =>
            {
                var reader = new JsonTextReader(new System.IO.StringReader(ctx.RawText)) { DateParseHandling = DateParseHandling.None };
                var payload = new JArray(JArray.Load(reader).Skip(1));   // RawText is [event, args...]
                var args = payload.Select(ToObject).ToArray();
                Runner.Post(() => Dispatch(name, new Packet(name, payload.ToString(Formatting.None)), args));
                return Task.CompletedTask;
            });
            sending = Logged(Task.Run(() => client.ConnectAsync()), "connect");
        }

        public void On(string eventName, SocketIOCallback callback)
        {
            if (!callbacks.TryGetValue(eventName, out var list))
                callbacks[eventName] = list = new List<SocketIOCallback>();
            list.Add(callback);
        }

        /// <summary>Each element of args is one socket.io argument, sent as plain JSON.</summary>
        public void Emit(string eventName, params object[] args)
        {
            sending = sending.ContinueWith(_ => Logged(client.EmitAsync(eventName, args), eventName)).Unwrap();
        }

        internal void Close()
        {
            closed = true;
            sending = sending.ContinueWith(_ => Logged(client.DisconnectAsync(), "close")).Unwrap()
                .ContinueWith(_ => client.Dispose());
        }

        void Dispatch(string name, Packet packet, object[] args)
        {
            if (closed || !callbacks.TryGetValue(name, out var list))
                return;
            foreach (var callback in list.ToList())
                callback(this, packet, args);
        }

        static Task Logged(Task task, string what)
        {
            return task.ContinueWith(t =>
            {
                if (t.IsFaulted)
                    Debug.LogError($"Socket {what} failed: {t.Exception.GetBaseException().Message}");
            });
        }

        static object ToObject(JToken t)
        {
            switch (t.Type)
            {
                case JTokenType.Object: return ((JObject)t).Properties().ToDictionary(p => p.Name, p => ToObject(p.Value));
                case JTokenType.Array: return t.Select(ToObject).ToList();
                case JTokenType.Integer:
                case JTokenType.Float: return t.Value<double>();
                default: return ((JValue)t).Value;   // string, bool, null
            }
        }
    }

    /// <summary>A received event, for logs: its name and the JSON of its arguments.</summary>
    public class Packet
    {
        readonly string eventName, json;

        internal Packet(string eventName, string json)
        {
            this.eventName = eventName;
            this.json = json;
        }

        public override string ToString()
        {
            return eventName + " " + json;
        }
    }
}

namespace BestHTTP.PlatformSupport.Threading
{
    /// <summary>Exists only so that `using BestHTTP.PlatformSupport.Threading;` (src/ReturnIcon.cs) compiles.</summary>
    public static class NamespaceAnchor { }
}
