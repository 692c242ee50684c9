// Stand-in for UnitySocketIO's SocketIO.SocketIOComponent: named events over a plain WebSocket to `url`, handlers called from Update.
// Wire: each event is one text message both ways, {"event":"<name>","data":<json, null if none>}; a sender that wants an ack adds "ack":<int id>,
// and the other side answers {"ack":<id>,"data":<json>}. "connect", "disconnect" and "error" are raised on this side only, never sent.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using UnityEngine;

namespace SocketIO
{
    public class SocketIOComponent : MonoBehaviour
    {
        public string url = "ws://127.0.0.1:4567/socket.io/";
        public bool autoConnect = false;

        public bool IsConnected { get; private set; }

        enum Kind { Connected, Failed, Closed, Event, Ack, BadMessage }

        class Incoming
        {
            public Kind kind;
            public Connection connection;
            public string name;
            public int ack;
            public JSONObject data;
        }

        class Connection
        {
            public readonly ClientWebSocket socket = new ClientWebSocket();
            public readonly CancellationTokenSource cancel = new CancellationTokenSource();
            public readonly Channel<string> outgoing = Channel.CreateUnbounded<string>(new UnboundedChannelOptions { SingleReader = true });
        }

        readonly Dictionary<string, List<Action<SocketIOEvent>>> handlers = new Dictionary<string, List<Action<SocketIOEvent>>>();
        readonly Dictionary<int, Action<JSONObject>> ackCallbacks = new Dictionary<int, Action<JSONObject>>();
        readonly ConcurrentQueue<Incoming> incoming = new ConcurrentQueue<Incoming>();
        readonly List<string> unsent = new List<string>();
        Connection current;
        Connection connected;
        int lastAckId;

        public virtual void Awake() { }

        public virtual void Start()
        {
            if (autoConnect) Connect();
        }

        public virtual void Update()
        {
            Incoming item;
            while (incoming.TryDequeue(out item)) Dispatch(item);
        }

        public virtual void OnDestroy() { Close(); }

        public virtual void OnApplicationQuit() { Close(); }

        public void Connect()
        {
            if (current != null) return;
            Connection c = new Connection();
            foreach (string text in unsent) c.outgoing.Writer.TryWrite(text);
            unsent.Clear();
            current = c;
            string target = url;
            Task.Run(() => Run(c, target));
        }

        public void Close()
        {
            Connection c = current;
            if (c == null) return;
            current = null;
            IsConnected = false;
            c.outgoing.Writer.TryComplete();
            c.cancel.CancelAfter(3000);
        }

        public void On(string ev, Action<SocketIOEvent> callback)
        {
            List<Action<SocketIOEvent>> list;
            if (!handlers.TryGetValue(ev, out list))
                handlers[ev] = list = new List<Action<SocketIOEvent>>();
            list.Add(callback);
        }

        public void Off(string ev, Action<SocketIOEvent> callback)
        {
            List<Action<SocketIOEvent>> list;
            if (handlers.TryGetValue(ev, out list)) list.Remove(callback);
        }

        public void Emit(string ev) { Post(ev, null, null); }
        public void Emit(string ev, JSONObject data) { Post(ev, data, null); }
        public void Emit(string ev, JSONObject data, Action<JSONObject> action) { Post(ev, data, action); }

        void Post(string ev, JSONObject data, Action<JSONObject> ack)
        {
            JSONObject envelope = new JSONObject(JSONObject.Type.OBJECT);
            envelope.AddField("event", ev);
            envelope.AddField("data", data);
            if (ack != null)
            {
                int id = ++lastAckId;
                // Callbacks stay in this map until their ack arrives: nothing here expires them,
                // unlike UnitySocketIO, which drops unanswered acks after its ack expiration time.
                ackCallbacks[id] = ack;
                envelope.AddField("ack", id);
            }
            string text = envelope.ToString();
            if (current == null || !current.outgoing.Writer.TryWrite(text)) unsent.Add(text);
        }

        void Dispatch(Incoming item)
        {
            switch (item.kind)
            {
                case Kind.Connected:
                    if (item.connection != current) return;
                    connected = item.connection;
                    IsConnected = true;
                    Raise("connect", null);
                    break;
                case Kind.Failed:
                case Kind.Closed:
                    if (item.connection == current)
                    {
                        // Nothing here reconnects: after a failure or close, another Connect call
                        // is needed, whereas UnitySocketIO retries on its own after its reconnect
                        // delay.
                        current = null;
                        string left;
                        while (item.connection.outgoing.Reader.TryRead(out left)) unsent.Add(left);
                    }
                    if (item.data != null) Raise("error", item.data);
                    if (item.connection == connected)
                    {
                        connected = null;
                        IsConnected = false;
                        Raise("disconnect", null);
                    }
                    break;
                case Kind.Event:
                    Raise(item.name, item.data);
                    break;
                case Kind.Ack:
                    Action<JSONObject> callback;
                    if (ackCallbacks.TryGetValue(item.ack, out callback))
                    {
                        ackCallbacks.Remove(item.ack);
                        callback(item.data);
                    }
                    break;
                case Kind.BadMessage:
                    Raise("error", item.data);
                    break;
            }
        }

        void Raise(string name, JSONObject data)
        {
            List<Action<SocketIOEvent>> list;
            if (!handlers.TryGetValue(name, out list) || list.Count == 0) return;
            SocketIOEvent e = new SocketIOEvent(name, data);
            foreach (Action<SocketIOEvent> handler in list.ToArray())
            {
                try { handler(e); }
                catch (Exception ex) { Debug.LogError("SocketIO handler for '" + name + "' failed: " + ex); }
            }
        }

        static JSONObject ErrorData(string message)
        {
            JSONObject data = new JSONObject(JSONObject.Type.OBJECT);
            data.AddField("message", message);
            return data;
        }

        async Task Run(Connection c, string target)
        {
            try
            {
                await c.socket.ConnectAsync(new Uri(target), c.cancel.Token);
            }
            catch (Exception e)
            {
                c.socket.Dispose();
                JSONObject failure = c.cancel.IsCancellationRequested ? null : ErrorData(e.Message);
                incoming.Enqueue(new Incoming { kind = Kind.Failed, connection = c, data = failure });
                return;
            }
            incoming.Enqueue(new Incoming { kind = Kind.Connected, connection = c });

            Task sending = SendLoop(c);
            JSONObject error = null;
            try
            {
                await ReceiveLoop(c);
            }
            catch (Exception e)
            {
                if (!c.cancel.IsCancellationRequested) error = ErrorData(e.Message);
            }
            c.cancel.Cancel();
            try { await sending; } catch (Exception) { }
            c.socket.Dispose();
            incoming.Enqueue(new Incoming { kind = Kind.Closed, connection = c, data = error });
        }

        async Task SendLoop(Connection c)
        {
            ChannelReader<string> reader = c.outgoing.Reader;
            try
            {
                while (await reader.WaitToReadAsync(c.cancel.Token))
                {
                    string text;
                    while (reader.TryPeek(out text))
                    {
                        await c.socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(text)), WebSocketMessageType.Text, true, c.cancel.Token);
                        reader.TryRead(out text);
                    }
                }
                await c.socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", c.cancel.Token);
            }
            catch (OperationCanceledException) { }
            catch (WebSocketException) { }
        }

        async Task ReceiveLoop(Connection c)
        {
            byte[] buffer = new byte[8192];
            MemoryStream message = new MemoryStream();
            while (true)
            {
                WebSocketReceiveResult result = await c.socket.ReceiveAsync(new ArraySegment<byte>(buffer), c.cancel.Token);
                if (result.MessageType == WebSocketMessageType.Close)
                {
                    if (c.socket.State == WebSocketState.CloseReceived)
                    {
                        try { await c.socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", c.cancel.Token); }
                        catch (Exception) { }
                    }
                    return;
                }
                message.Write(buffer, 0, result.Count);
                if (!result.EndOfMessage) continue;
                if (result.MessageType == WebSocketMessageType.Text)
                    Read(c, Encoding.UTF8.GetString(message.GetBuffer(), 0, (int)message.Length));
                message.SetLength(0);
            }
        }

        void Read(Connection c, string text)
        {
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(text))
                {
                    JsonElement root = doc.RootElement;
                    JsonElement field;
                    JSONObject data = null;
                    if (root.TryGetProperty("data", out field) && field.ValueKind != JsonValueKind.Null)
                        data = JSONObject.FromElement(field);
                    int ack;
                    if (root.TryGetProperty("event", out field) && field.ValueKind == JsonValueKind.String)
                        incoming.Enqueue(new Incoming { kind = Kind.Event, connection = c, name = field.GetString(), data = data });
                    else if (root.TryGetProperty("ack", out field) && field.ValueKind == JsonValueKind.Number && field.TryGetInt32(out ack))
                        incoming.Enqueue(new Incoming { kind = Kind.Ack, connection = c, ack = ack, data = data });
                    else
                        incoming.Enqueue(new Incoming { kind = Kind.BadMessage, connection = c, data = ErrorData("message with neither event nor ack: " + text) });
                }
            }
            catch (Exception e)
            {
                incoming.Enqueue(new Incoming { kind = Kind.BadMessage, connection = c, data = ErrorData("bad message: " + e.Message) });
            }
        }
    }
}
