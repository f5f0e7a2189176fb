/*
 * Runs as a tray-icon application that listens for WebSocket text messages on the loopback
 * interface and answers each by opening one of three fingerprint capture forms. The message
 * handler parses the request, stores the requested type in tipoFMD and calls a Show method, which
 * hands tipoFMD to the form and blocks on ShowDialog. Each form receives this context. The reply
 * is whatever HashDigital holds once the dialog returns, or a closed session if it is empty.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;
using Dravilor.Biometria.FingerPrint;
using System.Configuration;
using Dravilor.Biometria.Properties;
using SuperWebSocket;

namespace Dravilor.Biometria
{
    public class DravilorBiometriaContext : ApplicationContext
    {
        private FormDigitalPersona FingerDigitalPersona;
        private FormGriaule FingerGriaule;
        private FormBioFlex FingerBioFlex;
        public string HashDigital { get; set; }
        private static Socket serverSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.IP);
        private static string guid = "258EAFA5-E914-47DA-95CA-C5AB0DC85B11";
        private WebSocketServer appServer;
        private System.Windows.Forms.NotifyIcon notifyIcon = new System.Windows.Forms.NotifyIcon();
        private Form instancia;

        private string tipoFMD = string.Empty;

        public DravilorBiometriaContext()
        {
            MenuItem exitMenuItem = new MenuItem("Sair", new EventHandler(Exit));

            notifyIcon = new NotifyIcon()
            {
                Icon = Resources.AppIcon,
                BalloonTipTitle = "Dravilor Biometria",
                ContextMenu = new ContextMenu(new MenuItem[] { exitMenuItem }),
                Visible = true,
            };

            notifyIcon.BalloonTipClicked += new EventHandler(ShowForm);
            notifyIcon.BalloonTipText = "Caso a tela não seja exibida, clique aqui!";

            appServer = new WebSocketServer();

            // A missing or non-numeric "porta" setting makes TryParse fail and set porta to 0, so
            // it is reset to 2012; "3000" gives port 3000.
            int porta = 2012;
            if (!int.TryParse(ConfigurationManager.AppSettings["porta"], out porta))
                porta = 2012;
            if (!appServer.Setup("127.0.0.1", porta))
            {
                // On setup failure the balloon is shown and a 10-second timer calls Exit; the
                // return skips attaching the handler and starting the server.
                notifyIcon.BalloonTipText = "Não foi possível iniciar a aplicação.";
                notifyIcon.ShowBalloonTip(20);
                var espera = new System.Windows.Forms.Timer() { Interval = 10000, Enabled = true };
                espera.Tick += new EventHandler(Exit);
                return;
            }

            appServer.NewMessageReceived += new SuperSocket.SocketBase.SessionHandler<SuperWebSocket.WebSocketSession, string>(appServer_NewMessageReceived);
            appServer.Start();
        }

        /// <summary>
        /// Brings the current capture form forward when the balloon is clicked; it does nothing
        /// until a message has opened a form. Any type other than the first two is cast to
        /// FormBioFlex.
        /// </summary>
        void ShowForm(object sender, EventArgs e)
        {
            if (instancia == null)
                return;
            if (typeof(Dravilor.Biometria.FingerPrint.FormGriaule) == instancia.GetType())
            {
                ((Dravilor.Biometria.FingerPrint.FormGriaule)instancia).SetActivate();
                return;
            }
            if (typeof(Dravilor.Biometria.FingerPrint.FormDigitalPersona) == instancia.GetType())
            {
                ((Dravilor.Biometria.FingerPrint.FormDigitalPersona)instancia).SetActivate();
                return;
            }

            ((Dravilor.Biometria.FingerPrint.FormBioFlex)instancia).SetActivate();
        }

        void ShowGriaule(object sender, EventArgs e)
        {
            // A new Griaule form is built per request and disposed once its modal dialog closes.
            FingerGriaule = new FormGriaule(this);
            instancia = FingerGriaule;
            notifyIcon.ShowBalloonTip(20);

            if (FingerGriaule.Visible)
                FingerGriaule.Activate();
            else
            {
                FingerGriaule.BringToFront();
                FingerGriaule.TopLevel = true;
                FingerGriaule.Activate();
                FingerGriaule.SetTipoFMD(this.tipoFMD);
                // ShowDialog blocks until the form closes, so the message handler waits here
                // before replying.
                FingerGriaule.ShowDialog();
                FingerGriaule.Dispose();
            }
        }

        void ShowDigitalPersona(object sender, EventArgs e)
        {
            FingerDigitalPersona = new FormDigitalPersona(this);
            instancia = FingerDigitalPersona;
            notifyIcon.ShowBalloonTip(20);

            if (FingerDigitalPersona.Visible)
                FingerDigitalPersona.Activate();
            else
            {
                FingerDigitalPersona.BringToFront();
                FingerDigitalPersona.TopLevel = true;
                FingerDigitalPersona.Activate();
                FingerDigitalPersona.SetTipoFMD(this.tipoFMD);
                FingerDigitalPersona.ShowDialog();
                FingerDigitalPersona.Dispose();
            }
        }

        void ShowBioFlex(object sender, EventArgs e)
        {
            // Unlike the other two forms, the BioFlex form is created once, reused by later
            // requests and never disposed here.
            if (FingerBioFlex == null)
            {
                FingerBioFlex = new FormBioFlex(this);
            }
            instancia = FingerBioFlex;
            notifyIcon.ShowBalloonTip(20);

            if (FingerBioFlex.Visible)
                FingerBioFlex.Activate();
            else
            {
                FingerBioFlex.BringToFront();
                FingerBioFlex.TopLevel = true;
                FingerBioFlex.Activate();
                FingerBioFlex.SetTipoFMD(this.tipoFMD);
                FingerBioFlex.ShowDialog();
            }
        }

        void Exit(object sender, EventArgs e)
        {
            // The icon is hidden before exiting so it does not linger in the tray.
            notifyIcon.Visible = false;
            appServer.Stop();
            Application.Exit();
        }

        /// <summary>
        /// Synchronized locks on this instance, so with the blocking dialog a second message waits
        /// until the first request has replied.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        void appServer_NewMessageReceived(SuperWebSocket.WebSocketSession session, string message)
        {
            // Cleared first so a hash from an earlier request is never resent.
            this.HashDigital = string.Empty;

            // Format is "code|type", e.g. "2|ISO" gives code "2" and tipoFMD "ISO"; without a '|'
            // tipoFMD keeps its previous value.
            var tmp = message.Split(new char[] { '|' });
            if (tmp.Length > 1)
            {
                this.tipoFMD = tmp[1];
            }

            switch (tmp[0])
            {
                case "1":
                    ShowGriaule(this, null);
                    break;
                case "2":
                    ShowDigitalPersona(this, null);
                    break;
                case "3":
                    ShowBioFlex(this, null);
                    break;
                // An unknown code opens no form, leaving HashDigital empty, so the session is
                // closed.
                default:
                    break;
            }

            // An empty hash closes the session with a handshake; otherwise the hash text is sent
            // back.
            if (string.IsNullOrEmpty(HashDigital))
                session.CloseWithHandshake("");
            else
                session.Send(HashDigital);
        }
    }
}
