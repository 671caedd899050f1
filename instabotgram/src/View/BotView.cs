using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using instabotgram.Constants;
using Stubs;

namespace instabotgram.View
{
    /// <summary>Um robô: a pasta do navegador dele em appData, com o número no nome e a sessão do Instagram dentro.</summary>
    public class BotView
    {
        private volatile bool rodando;
        private CancellationTokenSource parar;

        public BotView(int id)
        {
            Id = id;
        }

        public int Id { get; }

        private static string Raiz => Path.Combine(ConstantsConfig.appData, "navegadores");

        internal static string PastaDo(int id) => Path.Combine(Raiz, id.ToString());

        internal string Pasta => PastaDo(Id);

        /// <summary>Os robôs que existem: um por pasta de navegador.</summary>
        internal static List<BotView> Carregar()
        {
            if (!Directory.Exists(Raiz))
                return new List<BotView>();
            return Directory.GetDirectories(Raiz).Select(Path.GetFileName)
                .Where(n => int.TryParse(n, out _)).Select(int.Parse).OrderBy(i => i)
                .Select(i => new BotView(i)).ToList();
        }

        public bool Rodando => rodando;

        /// <summary>Lido da sessão guardada na pasta, sem abrir o navegador.</summary>
        public string Usuario => Navegador.UsuarioDaSessao(Pasta);

        public bool Conectado => Usuario != null;

        /// <summary>O @ da conta no Instagram (no stand-in, o login é o próprio @).</summary>
        public string NomeInsta => Usuario;

        public Image Foto
        {
            get
            {
                var usuario = Usuario;
                var foto = usuario == null ? null : Instagram.Ler(s => s.Perfil(usuario)?.foto);
                return string.IsNullOrEmpty(foto) ? null : Image.FromStream(new MemoryStream(Convert.FromBase64String(foto)));
            }
        }

        /// <summary>Inicia o robô parado, no navegador dele; de novo, para antes da próxima ação.</summary>
        public void AlternarRobo()
        {
            if (rodando)
            {
                parar.Cancel();
                return;
            }
            var navegador = ConstantsFrames.browsers.Navegador(Id);
            parar = new CancellationTokenSource();
            var token = parar.Token;
            rodando = true;
            Task.Run(async () =>
            {
                try
                {
                    await navegador.Executar(token);
                }
                finally
                {
                    rodando = false;
                    ConstantsConfig.saveSettings.Save();
                }
            });
        }

        public void EditarAvancado()
        {
            using (var tela = new EditarRobo(this))
                tela.ShowDialog();
        }

        /// <summary>Tira o robô, as entradas dele, a aba e a pasta com a sessão.</summary>
        public void Remover()
        {
            ConstantsBot.botView.Remove(this);
            ConstantsBot.listaBotControls.RemoveAll(c => c.BotId == Id);
            ConstantsFrames.browsers.Aba(Id)?.Dispose();
            if (Directory.Exists(Pasta))
                Directory.Delete(Pasta, true);
            ConstantsFrames.bots.Atualizar();
            ConstantsConfig.saveSettings.Save();
        }

        public void RecarregarNavegador()
        {
            (ConstantsFrames.browsers.Aba(Id)?.Controls[0] as Control.BrowserControl)?.Recarregar();
        }
    }
}
