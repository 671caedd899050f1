/*
 * Tests LicenseValidator, LicenseUtils and LicenseHubClient while the ServicoRecusa class fixture
 * points https_proxy at a local LicencaRecusada service. Checks and activations are expected to
 * return that service's message under the false key. Other tests cover storing and reading back a
 * key, the machine identifier's format, and being refused remote access. Each test takes a new
 * product code from Produto, so a key stored by one test cannot be read by another.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using LicenseValidate;
using LicenseValidate.Model;
using Stubs;
using Xunit;

namespace FenneRex.Tests
{
    public class LicencaTests : IClassFixture<ServicoRecusa>
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens; a new Guid per call keeps product
        /// codes apart across tests and runs.
        /// </summary>
        private static string Produto() => "teste-" + Guid.NewGuid().ToString("N");

        [Fact]
        public async Task ChecarChaveGuardada_RecusadaComMensagemDoServico()
        {
            var modelo = new ModelLicenseCheck { product_code = Produto(), autentication = "CHAVE-GUARDADA" };
            // The key is saved and read back before the check, so the check sends the stored
            // value.
            LicenseValidator.setValueLic(modelo.autentication, modelo);
            modelo.autentication = LicenseValidator.getValueLic(modelo);

            var resultado = await LicenseValidator.CheckAsync(modelo);

            // Results are keyed by bool: the refusal sits under false, and no true entry may exist
            // alongside it.
            Assert.Equal(LicencaRecusada.Mensagem, resultado[false]);
            Assert.False(resultado.ContainsKey(true));
        }

        [Fact]
        public async Task AtivarChave_RecusadaENadaGuardado()
        {
            var produto = Produto();
            var resultado = await LicenseValidator.ActivateAsync(new ModelLicenseActivate { chave = "CHAVE-DIGITADA", product_code = produto });

            Assert.Equal(LicencaRecusada.Mensagem, resultado[false]);
            // A refused activation must store nothing, so reading the key for that product gives
            // an empty string.
            Assert.Equal("", LicenseValidator.getValueLic(new ModelLicenseCheck { product_code = produto }));
        }

        [Fact]
        public async Task ChaveVazia_NaoEncontrada()
        {
            // A whitespace-only key is expected to give the not-found message, not the service's
            // refusal.
            var resultado = await LicenseValidator.CheckAsync(new ModelLicenseCheck { product_code = Produto(), autentication = " " });
            Assert.Equal("Chave de ativação não encontrada.", resultado[false]);
        }

        [Fact]
        public void ChaveSalva_VoltaNaLeitura()
        {
            var modelo = new ModelLicenseCheck { product_code = Produto() };
            LicenseValidator.setValueLic("ABC-123", modelo);
            Assert.Equal("ABC-123", LicenseValidator.getValueLic(modelo));
        }

        [Fact]
        public void IdentificadorDaMaquina_32HexMinusculosEstavel()
        {
            var id = LicenseUtils.GetUniqueMachineIdentifier();
            Assert.Matches("^[0-9a-f]{32}$", id);
            // A second call must return the same identifier.
            Assert.Equal(id, LicenseUtils.GetUniqueMachineIdentifier());
        }

        [Fact]
        public async Task BaixarArquivo_VazioQuandoRecusado()
        {
            var texto = await LicenseValidator.DownloadLicenseFileAsync(new ModelLicenseCheck { product_code = Produto(), autentication = "X" });
            Assert.Equal("", texto);
        }

        [Fact]
        public async Task AcessoRemoto_SemAcessoESemSessao()
        {
            var id = LicenseUtils.GetUniqueMachineIdentifier();
            // Without access the check reports false and starting a session returns null.
            Assert.False((await LicenseHubClient.CheckAdAccessAsync(id)).hasAccess);
            Assert.Null(await LicenseHubClient.StartAdAccessAsync(id));
        }
    }
}
