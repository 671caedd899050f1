using System;
using Stubs;
using Xunit;

// Os testes mexem em estado estático (pastas, formulários, Console): um de cada vez.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FenneRex.Tests
{
    /// <summary>O stand-in que sempre recusa, com o proxy da licença apontado para ele.</summary>
    public sealed class ServicoRecusa : IDisposable
    {
        public readonly LicencaRecusada Servico = new LicencaRecusada();

        public ServicoRecusa()
        {
            // O HttpClient do Mono lê o proxy do ambiente no primeiro pedido
            Environment.SetEnvironmentVariable("https_proxy", "http://127.0.0.1:" + Servico.Porta);
        }

        public void Dispose() => Servico.Dispose();
    }
}
