// Stand-in for SuperWebSocket, which no registry serves: the members the context calls, handed on to websocket-sharp.
using System;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace SuperSocket.SocketBase
{
    public delegate void SessionHandler<TAppSession, TParam>(TAppSession session, TParam value);
}

namespace SuperWebSocket
{
    public class WebSocketServer
    {
        private WebSocketSharp.Server.WebSocketServer servidor;

        public event SuperSocket.SocketBase.SessionHandler<WebSocketSession, string> NewMessageReceived;

        public bool Setup(string ip, int porta)
        {
            try
            {
                servidor = new WebSocketSharp.Server.WebSocketServer(System.Net.IPAddress.Parse(ip), porta);
            }
            catch (ArgumentOutOfRangeException)
            {
                return false;
            }
            servidor.AddWebSocketService<WebSocketSession>("/", sessao => sessao.servidor = this);
            return true;
        }

        /// <summary>
        /// Returns nothing here, unlike SuperWebSocket, whose Start returns a bool for success.
        /// </summary>
        public void Start()
        {
            servidor.Start();
        }

        public void Stop()
        {
            if (servidor != null)
                servidor.Stop();
        }

        internal void Receber(WebSocketSession sessao, string mensagem)
        {
            NewMessageReceived(sessao, mensagem);
        }
    }

    public class WebSocketSession : WebSocketBehavior
    {
        internal WebSocketServer servidor;

        protected override void OnMessage(MessageEventArgs e)
        {
            servidor.Receber(this, e.Data);
        }

        public new void Send(string mensagem)
        {
            base.Send(mensagem);
        }

        public void CloseWithHandshake(string motivo)
        {
            Sessions.CloseSession(ID, CloseStatusCode.Normal, motivo);
        }
    }
}
