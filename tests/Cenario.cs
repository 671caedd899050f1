/*
 * Test helpers that run every test body on one background STA thread and build a fresh scenario
 * for each test. Ui.Rodar queues a body on that thread, blocks until it ends and rethrows its
 * exception, while Ui.Esperar polls a condition and keeps pumping messages. Cenario.Novo points
 * the program's data folder and the site file at a new temporary folder, clears the static
 * settings, seeds the site and reopens the main screen. Robo, Entrada and Rodar then add a
 * logged-in robot and its entries and run it to the end, so Novo has to come first in each test.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using instabotgram.Constants;
using instabotgram.Model;
using instabotgram.View;
using Stubs;
using Xunit;

namespace FenneRex.Tests
{
    /// <summary>Uma thread de tela só, como a do programa: os formulários estáticos vivem nela.</summary>
    public static class Ui
    {
        private static readonly BlockingCollection<Action> fila = new BlockingCollection<Action>();

        static Ui()
        {
            // The thread drains the queue for the life of the process, and because it is a
            // background thread it does not keep the test run alive.
            var tela = new Thread(() => { foreach (var a in fila.GetConsumingEnumerable()) a(); }) { IsBackground = true };
            // WinForms forms and controls expect an STA thread.
            tela.SetApartmentState(ApartmentState.STA);
            tela.Start();
        }

        public static void Rodar(Action corpo)
        {
            ExceptionDispatchInfo erro = null;
            using (var feito = new ManualResetEventSlim())
            {
                fila.Add(() =>
                {
                    try { corpo(); }
                    catch (Exception e) { erro = ExceptionDispatchInfo.Capture(e); }
                    finally { feito.Set(); }
                });
                // Blocking here, then rethrowing through ExceptionDispatchInfo, makes a failed
                // assert on the UI thread fail the calling test with its original stack trace.
                feito.Wait();
            }
            erro?.Throw();
        }

        /// <summary>Espera a condição sem travar a tela, por no máximo 20 s.</summary>
        public static void Esperar(Func<bool> condicao)
        {
            var fim = DateTime.Now.AddSeconds(20);
            while (!condicao())
            {
                Assert.True(DateTime.Now < fim, "tempo esgotado");
                // This loop itself occupies the UI thread, so DoEvents is what lets control events
                // and queued messages run while waiting.
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }
    }

    /// <summary>Uma pasta do programa e um site do Instagram novos para cada teste.</summary>
    public static class Cenario
    {
        public static void Novo(Action<Instagram> site = null)
        {
            // The GUID in the name gives each test its own folder, so it does not see sessions or
            // settings from earlier tests.
            var pasta = Path.Combine(Path.GetTempPath(), "fennerex-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(pasta);
            ConstantsConfig.appData = pasta;
            Instagram.Arquivo = Path.Combine(pasta, "instagram.json");
            // These statics still hold the previous test's settings and robots, and setting them
            // to null drops them.
            ConstantsConfig.saveSettings = null;
            ConstantsBot.botView = null;
            Repouso.Dormindo = false;
            // Mudar writes the site file even when no seed is given, so every test starts with a
            // file on disk.
            Instagram.Mudar(site ?? (s => { }));
            // Uma tela clássica nova, sem as abas dos testes anteriores
            ConstantsFrames.main.Close();
            ConstantsFrames.main.Show();
        }

        /// <summary>
        /// Each test password is "s-" plus the user name, and Robo relies on that when it logs in.
        /// For example, Perfil("robo", "ana") is user robo with password s-robo, following ana.
        /// </summary>
        public static Perfil Perfil(string usuario, params string[] segue) =>
            new Perfil { usuario = usuario, senha = "s-" + usuario, seguindo = segue.ToList() };

        /// <summary>Digita na página de login do robô e clica Entrar; devolve a mensagem da página.</summary>
        public static string Entrar(int id, string usuario, string senha)
        {
            // Tab pages are looked up by the robot id used as their key name.
            var aba = ConstantsFrames.browsers.tabsBrowsers.TabPages[id.ToString()];
            ConstantsFrames.browsers.tabsBrowsers.SelectedTab = aba;
            aba.Controls.Find("usuario", true)[0].Text = usuario;
            aba.Controls.Find("senha", true)[0].Text = senha;
            ((Button)aba.Controls.Find("entrar", true)[0]).PerformClick();
            // The message is empty after a successful login and holds the page's error text
            // otherwise.
            return aba.Controls.Find("mensagem", true)[0].Text;
        }

        /// <summary>Um robô novo, logado na conta pela página do navegador dele.</summary>
        public static BotView Robo(string usuario)
        {
            ConstantsFrames.bots.addNewBotFunction();
            // Relies on the robot just added being the last item of the list.
            var robo = ConstantsBot.botView.Last();
            ConstantsFrames.browsers.addNewBrowserFunction("Robô " + robo.Id, robo.Id);
            Entrar(robo.Id, usuario, "s-" + usuario);
            return robo;
        }

        public static ModelBotControl Entrada(BotView robo, Action<ModelControleActive> marca, Action<ModelActions> modos, int limite = 100)
        {
            // The flow index is the current number of listed entries, so entries added in a test
            // get consecutive indexes.
            var entrada = new ModelBotControl { BotId = robo.Id, QuantActions = limite, Fluxo = new ModelFluxo { indice = ConstantsBot.listaBotControls.Count } };
            marca(entrada.ControleActive);
            modos(entrada.Actions);
            ConstantsBot.listaBotControls.Add(entrada);
            return entrada;
        }

        public static void Rodar(BotView robo)
        {
            robo.AlternarRobo();
            // Rodando turns false in the run's finally block, so this returns once the run has
            // ended, whether it finished or threw, or fails after Esperar's 20 seconds.
            Ui.Esperar(() => !robo.Rodando);
        }
    }
}
