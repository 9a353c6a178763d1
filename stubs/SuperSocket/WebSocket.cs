// 代用: SuperSocket 1.6 の WebSocket（src/ が使うメンバーのみ）。プロトコルは WebSocketSharp-netstandard が処理する。
using System.Net;
using SuperSocket.SocketBase;
using SuperSocket.SocketBase.Config;
using SuperSocket.WebSocket.Protocol;

namespace SuperSocket.WebSocket
{
    public class WebSocketSession : AppSession<WebSocketSession, IWebSocketFragment>
    {
        internal Behavior behavior;

        // 接続してきたページのオリジン（Origin ヘッダー。ない場合は null）
        public string Origin { get; internal set; }

        public override void Send(string message)
        {
            behavior.send(message);
        }

        public void Close()
        {
            behavior.close();
        }
    }

    internal class Behavior : WebSocketSharp.Server.WebSocketBehavior
    {
        internal WebSocketServer server;
        private readonly WebSocketSession session = new WebSocketSession();

        internal void send(string message)
        {
            Send(message);
        }

        internal void close()
        {
            Sessions.CloseSession(ID);
        }

        protected override void OnOpen()
        {
            session.SessionID = ID;
            session.Origin = Context.Origin;
            session.behavior = this;
            server.NewSessionConnected?.Invoke(session);
        }

        protected override void OnMessage(WebSocketSharp.MessageEventArgs e)
        {
            server.NewMessageReceived?.Invoke(session, e.Data);
        }

        protected override void OnClose(WebSocketSharp.CloseEventArgs e)
        {
            // Always reports ClientClosing, whereas SuperSocket passes the actual close reason.
            server.SessionClosed?.Invoke(session, CloseReason.ClientClosing);
        }
    }

    public class WebSocketServer
    {
        private WebSocketSharp.Server.WebSocketServer server;

        public ServerState State { get; private set; }

        public SessionHandler<WebSocketSession> NewSessionConnected;
        public SessionHandler<WebSocketSession, string> NewMessageReceived;
        public SessionHandler<WebSocketSession, CloseReason> SessionClosed;

        /// <summary>
        /// Uses only Ip and Port; rootConfig and the other ServerConfig fields are ignored, while
        /// SuperSocket applies them.
        /// </summary>
        public bool Setup(RootConfig rootConfig, ServerConfig config)
        {
            server = new WebSocketSharp.Server.WebSocketServer(IPAddress.Parse(config.Ip), config.Port, false);
            server.AddWebSocketService<Behavior>("/", (b) => b.server = this);
            return true;
        }

        // SuperSocket と同じく、開始できない（ポート使用中など）ときは false を返す
        public bool Start()
        {
            try
            {
                server.Start();
            }
            catch (System.InvalidOperationException)
            {
                return false;
            }
            State = ServerState.Running;
            return true;
        }

        public void Stop()
        {
            server.Stop();
            State = ServerState.NotStarted;
        }
    }
}

namespace SuperSocket.WebSocket.Protocol
{
    public interface IWebSocketFragment : SuperSocket.SocketBase.Protocol.IRequestInfo
    {
    }
}
