// 代用: SuperSocket 1.6 の SocketBase（src/ が使うメンバーのみ）。通信は WebSocket.cs が WebSocketSharp に渡す。
using SuperSocket.SocketBase.Protocol;

namespace SuperSocket.SocketBase
{
    /// <summary>
    /// Only two states here; SuperSocket's ServerState also has not-initialized, initializing,
    /// starting and stopping states.
    /// </summary>
    public enum ServerState
    {
        NotStarted,
        Running,
    }

    public enum SocketMode
    {
        Tcp,
        Udp,
    }

    public enum CloseReason
    {
        Unknown,
        ClientClosing,
    }

    public delegate void SessionHandler<TAppSession>(TAppSession session);
    public delegate void SessionHandler<TAppSession, TParam>(TAppSession session, TParam value);

    public abstract class AppSession<TAppSession, TRequestInfo>
        where TAppSession : AppSession<TAppSession, TRequestInfo>
        where TRequestInfo : IRequestInfo
    {
        public string SessionID { get; internal set; }

        // クライアントにテキストを送る
        public abstract void Send(string message);
    }
}

namespace SuperSocket.SocketBase.Protocol
{
    public interface IRequestInfo
    {
    }
}

namespace SuperSocket.SocketBase.Config
{
    public class RootConfig
    {
    }

    public class ServerConfig
    {
        public string Ip { get; set; }
        public int Port { get; set; }
        public int MaxConnectionNumber { get; set; }
        public SocketMode Mode { get; set; }
        public string Name { get; set; }
        public int MaxRequestLength { get; set; }
    }
}
