using System;
using System.IO;
using System.Windows.Forms;

namespace instabotgram.Control.menu
{
    /// <summary>O registro clássico: a lista do que o robô fez.</summary>
    public class Logs : UserControl
    {
        /// <summary>Cada linha escrita, com o tipo: "Error", "Warning", "Success" ou informação.</summary>
        public static event Action<string, string> Registrado;

        private static readonly object trava = new object();
        private readonly ListBox lista = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };

        public Logs()
        {
            Controls.Add(lista);
            Registrado += Adicionar;
            Disposed += (s, e) => Registrado -= Adicionar;
        }

        /// <summary>O jeito de o robô escrever: a linha vai para a lista, para o FenneRex.log e para Registrado.</summary>
        public static void Escrever(string texto, string tipo)
        {
            lock (trava)
            {
                try
                {
                    File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FenneRex.log"),
                        $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} [{tipo}] {texto}{Environment.NewLine}");
                }
                catch { }
            }
            Registrado?.Invoke(texto, tipo);
        }

        private void Adicionar(string texto, string tipo)
        {
            var linha = $"{DateTime.Now:HH:mm:ss} [{tipo}] {texto}";
            if (lista.InvokeRequired)
                lista.BeginInvoke(new Action(() => lista.Items.Add(linha)));
            else
                lista.Items.Add(linha);
        }

        public void LimparTudo() => lista.Items.Clear();
    }
}
