using System;
using System.Threading.Tasks;
using System.Windows;
using LicenseValidate;
using LicenseValidate.Model;

namespace FenneRex.WPF
{
    /// <summary>O início: registro de erros, os passos do robô, o retema, a licença e só então a janela.</summary>
    public partial class App : Application
    {
        internal const string Produto = "fennerex";

        protected override async void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            DispatcherUnhandledException += (s, a) =>
            {
                Registrar(a.Exception);
                a.Handled = true;
            };
            AppDomain.CurrentDomain.UnhandledException += (s, a) => Registrar(a.ExceptionObject as Exception);
            TaskScheduler.UnobservedTaskException += (s, a) =>
            {
                Registrar(a.Exception);
                a.SetObserved();
            };
            Passos.Ligar();
            Retema.Ligar();

            // A licença guardada; recusada ou ausente, a pessoa digita a chave ou o programa fecha
            var guardada = new ModelLicenseCheck { product_code = Produto };
            guardada.autentication = LicenseValidator.getValueLic(guardada);
            var checagem = await LicenseValidator.CheckAsync(guardada);
            if (!checagem.ContainsKey(true) && new JanelaLicenca(checagem[false]).ShowDialog() != true)
            {
                Shutdown();
                return;
            }

            MainWindow = new MainWindow();
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            MainWindow.Show();
        }

        /// <summary>Um erro não tratado vai para o FenneRex.log, ao lado do programa.</summary>
        public static void Registrar(Exception erro)
        {
            if (erro != null)
                instabotgram.Control.menu.Logs.Escrever(erro.ToString(), "Error");
        }
    }
}
