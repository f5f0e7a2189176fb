/*
 * These xUnit tests drive the context through a WebSocket client on port 2012, and the file named
 * by LEITOR_DIGITAL serves as the finger on the reader. Each test gets a fresh context and a fresh
 * temporary file. Dispose clicks the first tray menu item, which SairFechaAPorta expects to close
 * the port, and then deletes the file. A message is a reader number, optionally followed by '|'
 * and a template format.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Dravilor.Biometria.FingerPrint;
using Xunit;

namespace Dravilor.Biometria.Tests
{
    public class ContextoTests : IDisposable
    {
        private DravilorBiometriaContext contexto = new DravilorBiometriaContext();
        private string dedo = Path.GetTempFileName();

        public ContextoTests()
        {
            Environment.SetEnvironmentVariable("LEITOR_DIGITAL", dedo);
            File.WriteAllText(dedo, "dedo1");
        }

        public void Dispose()
        {
            ((NotifyIcon)Campo("notifyIcon")).ContextMenu.MenuItems[0].PerformClick();
            File.Delete(dedo);
        }

        private object Campo(string nome)
        {
            // Reads a private instance field by reflection; if the field is renamed, GetField
            // returns null and the call throws.
            return typeof(DravilorBiometriaContext).GetField(nome, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(contexto);
        }

        private static string Enviar(string mensagem, string maquina = "localhost")
        {
            using (var cliente = new ClientWebSocket())
            {
                cliente.ConnectAsync(new Uri("ws://" + maquina + ":2012/"), CancellationToken.None).GetAwaiter().GetResult();
                cliente.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(mensagem)), WebSocketMessageType.Text, true, CancellationToken.None).GetAwaiter().GetResult();
                var resposta = new byte[1024];
                // The client waits at most 10 seconds, and only one receive of up to 1024 bytes is
                // read. A Close frame yields null instead of text.
                var recebido = cliente.ReceiveAsync(new ArraySegment<byte>(resposta), new CancellationTokenSource(10000).Token).GetAwaiter().GetResult();
                if (recebido.MessageType == WebSocketMessageType.Close)
                    return null;
                return Encoding.UTF8.GetString(resposta, 0, recebido.Count);
            }
        }

        private static string Template(string tipoFMD, string dedo)
        {
            // Mirrors what the reader returns. For example, ISO with finger dedo1 gives the Base64
            // of the ASCII bytes of ISOdedo1.
            return Convert.ToBase64String(Encoding.ASCII.GetBytes(tipoFMD + dedo));
        }

        [Fact]
        public void SairFechaAPorta()
        {
            // Runs the exit menu item inside the test, so any later connection attempt must be
            // refused.
            Dispose();
            Assert.ThrowsAny<WebSocketException>(() => Enviar("1|ANSI"));
        }

        [Fact]
        public void OutraMaquinaNaoConecta()
        {
            // Picks the first non-loopback IPv4 address of this machine, and a connection there
            // must fail. If the machine has no such address, First throws and the test fails.
            var endereco = NetworkInterface.GetAllNetworkInterfaces().SelectMany(i => i.GetIPProperties().UnicastAddresses).First(u => u.Address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(u.Address)).Address;
            Assert.ThrowsAny<WebSocketException>(() => Enviar("9", endereco.ToString()));
        }

        [Fact]
        public void MensagemSemLeitorFechaASessao()
        {
            // Number 9 names no reader, so the server is expected to close the session instead of
            // replying.
            Assert.Null(Enviar("9"));
        }

        [Theory]
        [InlineData("1", "ANSI")]
        [InlineData("2", "ISO")]
        public void LeitorRespondeOTemplate(string leitor, string tipoFMD)
        {
            Assert.Equal(Template(tipoFMD, "dedo1"), Enviar(leitor + "|" + tipoFMD));
        }

        [Fact]
        public void BioFlexCapturaDeNovoComOMesmoTipo()
        {
            Assert.Equal(Template("ISO", "dedo1"), Enviar("3|ISO"));
            File.WriteAllText(dedo, "dedo2");
            // The second message carries no format, yet the reply still starts with ISO, so
            // BioFlex must reuse the last format. The changed file shows that a fresh capture was
            // made.
            Assert.Equal(Template("ISO", "dedo2"), Enviar("3"));
        }

        [Fact]
        public void BalaoTrazOBioFlexDepoisDeOutroLeitor()
        {
            Enviar("3|ISO");
            Enviar("1|ANSI");
            Enviar("3");
            // Even after another reader has been used, asking for reader 3 again must leave a
            // FormBioFlex in the instancia field.
            Assert.IsType<FormBioFlex>(Campo("instancia"));
        }
    }
}
