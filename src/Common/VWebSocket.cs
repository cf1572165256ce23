/*
 * Keeps one WebSocketSharp connection, queues outgoing text until it opens, and routes each
 * incoming text message to a handler by its JSON type field. Connect replaces any previous socket,
 * and that socket's open event flushes the queue, but only while it is still the current socket.
 * The sync lock guards the socket and the queue; a separate lock guards the handler table.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using WebSocketSharp;

namespace pelriLin.Common
{
    /// <summary>
    /// 推送长连接（单例，见 VWindow.WebSocket），按消息 JSON 的 type 分发到注册的处理方法。
    /// 处理方法在连接线程上调用，界面更新由处理方法自行 Dispatcher.Invoke。
    /// </summary>
    public class VWebSocket
    {
        private readonly object sync = new object();
        private readonly Dictionary<string, Action<string>> handlers = new Dictionary<string, Action<string>>();
        private readonly Queue<string> pending = new Queue<string>();
        private WebSocket socket;

        /// <summary>
        /// 最近一次连接的地址
        /// </summary>
        public string WSServer { get; private set; }

        public bool IsOpen
        {
            get
            {
                // Copied to a local so that a concurrent CloseSocket nulling the field cannot
                // break the read between the check and ReadyState.
                var s = socket;
                return s != null && s.ReadyState == WebSocketState.Open;
            }
        }

        /// <summary>
        /// 连接；同一地址正在连接或已连接时不重复连接
        /// </summary>
        public void Connect(string url)
        {
            if (string.IsNullOrWhiteSpace(url)) return;
            lock (sync)
            {
                if (socket != null && url == WSServer &&
                    (socket.ReadyState == WebSocketState.Connecting || socket.ReadyState == WebSocketState.Open))
                {
                    return;
                }
                // A different address, or a closing or closed socket at the same address, gets a
                // new socket.
                CloseSocket();
                WSServer = url;
                var ws = new WebSocket(url);
                if (url.StartsWith("wss", StringComparison.OrdinalIgnoreCase))
                {
                    // For wss addresses, the handshake may use TLS 1.0, 1.1 or 1.2.
                    ws.SslConfiguration.EnabledSslProtocols = System.Security.Authentication.SslProtocols.Tls12 |
                        System.Security.Authentication.SslProtocols.Tls11 | System.Security.Authentication.SslProtocols.Tls;
                }
                // The handlers capture ws, so Flush can ignore an open event from a socket that
                // has since been replaced.
                ws.OnOpen += (s, e) => Flush(ws);
                ws.OnMessage += (s, e) =>
                {
                    if (e.IsText) Dispatch(e.Data);
                };
                ws.OnError += (s, e) => VLoggin.Log(e.Exception ?? new Exception(e.Message));
                socket = ws;
                ws.ConnectAsync();
            }
        }

        public void Close()
        {
            lock (sync)
            {
                pending.Clear();
                CloseSocket();
            }
        }

        private void CloseSocket()
        {
            var ws = socket;
            // The field is cleared before closing, so IsOpen turns false at once.
            socket = null;
            if (ws != null && ws.ReadyState != WebSocketState.Closed)
            {
                ws.CloseAsync();
            }
        }

        /// <summary>
        /// 发送；连接尚未打开时排队（相同内容只排一次），打开后按顺序发出
        /// </summary>
        public void Send(string json)
        {
            lock (sync)
            {
                // Sending directly only when the queue is empty keeps queued messages ahead of new
                // ones; otherwise the message waits for Flush. Example: the same JSON text sent
                // twice before the socket opens is queued once.
                if (IsOpen && pending.Count == 0)
                {
                    socket.Send(json);
                }
                else if (!pending.Contains(json))
                {
                    pending.Enqueue(json);
                }
            }
        }

        private void Flush(WebSocket ws)
        {
            lock (sync)
            {
                // Stops if the socket is replaced or stops being open; anything left waits for the
                // next open event.
                while (pending.Count > 0 && ws == socket && ws.ReadyState == WebSocketState.Open)
                {
                    ws.Send(pending.Dequeue());
                }
            }
        }

        /// <summary>
        /// 注册某类消息的处理方法；同一类型只保留最后注册的一个
        /// </summary>
        public void RegisterMessageEvent(string type, Action<string> action)
        {
            lock (handlers)
            {
                handlers[type] = action;
            }
        }

        public void RemoveMessageEvent(string type)
        {
            lock (handlers)
            {
                handlers.Remove(type);
            }
        }

        /// <summary>
        /// 把一条消息交给其 type 对应的处理方法；无法解析或无人处理的消息忽略
        /// </summary>
        private void Dispatch(string message)
        {
            string type;
            try
            {
                // The property name "type" is matched ignoring case, but its value must match a
                // registered key exactly. Non-JSON text and JSON that is not an object are
                // ignored.
                type = (JToken.Parse(message) as JObject)?.GetValue("type", StringComparison.OrdinalIgnoreCase)?.ToString();
            }
            catch (Exception)
            {
                return;
            }
            if (type == null) return;
            Action<string> action;
            lock (handlers)
            {
                handlers.TryGetValue(type, out action);
            }
            try
            {
                // Handler exceptions are logged here so they do not reach the socket's event.
                action?.Invoke(message);
            }
            catch (Exception ex)
            {
                VLoggin.Log(ex);
            }
        }
    }
}
