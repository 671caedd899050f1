/*
 * Fetches a version number as plain text over HTTP, compares it with the version of the running
 * assembly and, when the remote one is higher, offers to open the download page in the default
 * browser. Otherwise it reports the result, unless it was called in silent mode.
 */
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;

namespace FenneRex.WPF
{
    /// <summary>Procura no site do fornecedor o número da versão mais nova.</summary>
    internal static class Atualizador
    {
        private const string Versao = "https://fornecedor.example/fennerex/versao.txt";
        private const string Pagina = "https://fornecedor.example/fennerex/";

        public static Version Atual => Assembly.GetExecutingAssembly().GetName().Version;

        /// <summary>Nova, oferece abrir a página de download; silencioso, não diz nada quando está em dia ou sem resposta.</summary>
        public static async Task Procurar(Window dono, bool silencioso)
        {
            Version nova = null;
            try
            {
                // nova stays null if the request fails, passes the 15-second timeout or returns
                // text that does not parse as a Version, because every exception is swallowed and
                // TryParse leaves it null.
                using (var cliente = new HttpClient { Timeout = TimeSpan.FromSeconds(15) })
                    Version.TryParse((await cliente.GetStringAsync(Versao)).Trim(), out nova);
            }
            catch (Exception) { }

            // A remote 1.4.0 against a running 1.3.2 offers the download, while equal versions
            // fall through to the else branch.
            if (nova != null && nova > Atual)
            {
                if (Aviso.Show(dono, $"Há uma versão nova do FenneRex ({nova}). Abrir a página para baixar?", dono.Title,
                        MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    Process.Start(new ProcessStartInfo(Pagina) { UseShellExecute = true });
            }
            else if (!silencioso)
            {
                // In silent mode, neither the failure message nor the up-to-date message is shown.
                Aviso.Show(dono, nova == null ? "Não foi possível procurar atualizações agora. Tente mais tarde."
                    : $"Você já tem a versão mais nova ({Atual}).", dono.Title);
            }
        }
    }
}
