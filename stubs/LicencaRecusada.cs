// Stand-in do serviço de licenças, que não se alcança daqui: um proxy HTTP no loopback que
// recusa tudo, CONNECT inclusive, com 403 e {"success": false, "message": "…"}. A configuração
// de proxy (https_proxy no Mono, ou WebRequest.DefaultWebProxy) aponta as chamadas para ele.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Stubs
{
    public sealed class LicencaRecusada : IDisposable
    {
        public const string Mensagem = "Licença recusada: serviço de licenças de teste.";
        private readonly TcpListener escuta = new TcpListener(IPAddress.Loopback, 0);

        public int Porta { get; }

        public LicencaRecusada()
        {
            escuta.Start();
            Porta = ((IPEndPoint)escuta.LocalEndpoint).Port;
            new Thread(Ouvir) { IsBackground = true }.Start();
        }

        private void Ouvir()
        {
            try
            {
                while (true)
                {
                    var cliente = escuta.AcceptTcpClient();
                    ThreadPool.QueueUserWorkItem(_ => Responder(cliente));
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        private static void Responder(TcpClient cliente)
        {
            try
            {
                using (cliente)
                using (var fluxo = cliente.GetStream())
                {
                    // Lê o cabeçalho e o corpo inteiros, para a resposta não cortar o envio
                    var cabecalho = new StringBuilder();
                    int b;
                    while (!cabecalho.ToString().EndsWith("\r\n\r\n") && (b = fluxo.ReadByte()) >= 0)
                        cabecalho.Append((char)b);
                    var tamanho = System.Text.RegularExpressions.Regex.Match(cabecalho.ToString(), @"(?im)^content-length:\s*(\d+)");
                    for (int falta = tamanho.Success ? int.Parse(tamanho.Groups[1].Value) : 0; falta > 0 && fluxo.ReadByte() >= 0; falta--) { }

                    var corpo = Encoding.UTF8.GetBytes("{\"success\": false, \"message\": \"" + Mensagem + "\"}");
                    var inicio = Encoding.ASCII.GetBytes("HTTP/1.1 403 Forbidden\r\nContent-Type: application/json; charset=utf-8\r\n"
                        + "Content-Length: " + corpo.Length + "\r\nConnection: close\r\n\r\n");
                    fluxo.Write(inicio, 0, inicio.Length);
                    fluxo.Write(corpo, 0, corpo.Length);
                }
            }
            catch (Exception) { }
        }

        public void Dispose() => escuta.Stop();
    }
}
