using instabotgram.Constants;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace FenneRex.WPF
{
    /// <summary>
    /// O robô e a interface são o mesmo programa: a tela clássica roda dentro da janela nova.
    /// </summary>
    public partial class MainWindow : Window
    {
        // Modelos prontos: escolher um ajusta ações + ritmo seguro de uma vez
        private static readonly Dictionary<string, (string[] acoes, int ritmo, int limite, string dica)> ModelosGram =
            new Dictionary<string, (string[] acoes, int ritmo, int limite, string dica)>
        {
            ["seguidores"] = (new[] { "curtir", "seguir" }, 120, 60, "Agora diga quem é o seu público: #hashtag do nicho ou @perfil parecido com o seu."),
            ["engajar"] = (new[] { "curtir", "stories" }, 90, 120, "Agora diga quem é o seu público: #hashtag do nicho ou @perfil parecido com o seu."),
            ["aparecer"] = (new[] { "stories" }, 60, 150, "Pronto: o robô vê os stories de quem você segue, e o seu nome aparece para eles nas visualizações."),
            ["faxina"] = (new[] { "deixar" }, 120, 60, "Pronto: deixa de seguir quem não segue você de volta, devagar."),
        };
        private const string SistemaIaGram = "Você configura um robô de Instagram para um pequeno negócio crescer de forma segura.\nResponda SOMENTE com um JSON, sem texto fora dele, no formato:\n{\"acoes\": [\"curtir\", \"seguir\"], \"alvos\": [\"#hashtag\", \"@perfil\"], \"segundos_entre_acoes\": 90, \"limite_por_tipo\": 80, \"dica\": \"uma frase curta\"}\nAções possíveis: curtir, seguir, deixar (deixar de seguir quem não segue de volta), stories (ver stories). Não use comentar nem direct.\nAlvos: 2 a 5 hashtags em português do nicho descrito e/ou @perfis que a pessoa citar (não invente @perfis). segundos_entre_acoes entre 60 e 180; limite_por_tipo entre 30 e 150 (mais calmo = mais seguro). Seja conservador.";
        private bool carregando;
        private System.Windows.Forms.Panel quadroAbas;
        private bool? ampliadoEscolhido;
        private int passoGuia;
        private readonly ObservableCollection<string> alvos = new ObservableCollection<string>();
        private readonly System.Windows.Threading.DispatcherTimer relogio = new System.Windows.Threading.DispatcherTimer { Interval = TimeSpan.FromSeconds(1.5) };

        public MainWindow()
        {
            InitializeComponent();

            ListaHistorico.ItemsSource = historico;
            System.Windows.Data.CollectionViewSource.GetDefaultView(historico).Filter = o => PassaNoFiltro((ItemHistorico)o);

            // O que o robô faz nos bastidores (logs) vira histórico; passo 1→2→3 aparece na barra "Agora"
            instabotgram.Control.menu.Logs.Registrado += (texto, tipo) => Dispatcher.BeginInvoke(new Action(() => RegistrarHistorico(texto, tipo)));
            FenneRex.WPF.Passos.Passo += texto => Dispatcher.BeginInvoke(new Action(() => RegistrarHistorico(texto, "Passo")));
            instabotgram.Control.BrowserControl.Etapa += (id, texto) =>
            {
                var linha = $"[ Robô - {id} ] = {texto}";
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // A barra "Agora" só mostra a etapa do robô que está na tela
                    RegistrarHistorico(linha, "Passo");
                    if (RoboAtual?.Id == id && (RoboAtual?.Rodando ?? false))
                        TrocarAgora(ultimaEtapa = System.Text.RegularExpressions.Regex.Replace(texto, @"^[^\p{L}\p{N}#@]+", ""));
                }));
            };

            ListaAlvos.ItemsSource = alvos;

            HospedarTelaClassica();
            CarregarRobos();
            Ritmo_ValueChanged(null, null);

            // Estado reativo: inicia / conecta / passo 3 refletem o robô em tempo real.
            // A lista de robos anda no mesmo relogio, para o botao e o cartao da tela seguirem o robo.
            relogio.Tick += (s, e) =>
            {
                AtualizarEstado();
                if (TelaConexao.Visibility == Visibility.Visible) AtualizarConexoes();
                if (TelaRobos.Visibility == Visibility.Visible) AtualizarRobos(tudo: false);
            };

            // A janela nunca passa do espaco util da tela
            MaxHeight = SystemParameters.WorkArea.Height + 12;

            AtualizarEstado();
            relogio.Start();

            // Primeira vez: abre a explicacao na tela (uma vez so). Depois, procura versao nova
            ContentRendered += (s, e) => Dispatcher.BeginInvoke(new Action(AbrirGuiaNaPrimeiraVez),
                System.Windows.Threading.DispatcherPriority.ApplicationIdle);
            ContentRendered += async (s, e) =>
            {
                await System.Threading.Tasks.Task.Delay(8000);
                while (Guia.Visibility == Visibility.Visible)
                    await System.Threading.Tasks.Task.Delay(3000);
                await Atualizador.Procurar(this, true);
            };

            // O guia se re-posiciona quando a janela muda de tamanho
            SizeChanged += (s, e) => { if (Guia.Visibility == Visibility.Visible) MostrarPassoGuia(); };

            // Vigia de repouso: avisa quando o PC dorme ou acorda
            SourceInitialized += (s, e) => VigiaRepouso.Ligar(this);

            MostrarLicenca();

            VigiaRepouso.Mudou += dormindo => Dispatcher.BeginInvoke(new Action(() =>
            {
                RegistrarHistorico(dormindo
                    ? "PC em repouso (tela apagada, bloqueada ou suspensa): o robô está aguardando"
                    : "PC voltou: continuando de onde parou", "Passo");
                if (RoboAtual?.Rodando ?? false)
                    TrocarAgora(ultimaEtapa = dormindo ? "PC em repouso: aguardando você voltar…" : "PC voltou: continuando");
            }));

            // Ao fechar: para o relógio e encerra a parte clássica
            Closed += (s, e) =>
            {
                relogio.Stop();
                ConstantsFrames.Encerrar();
            };
        }

        private void MostrarLicenca()
        {
            var lic = LicenseValidate.LicenseValidator.UltimaLicenca;
            if (lic == null) { TextoLicenca.Text = "Licença ativa"; return; }

            var tipo = (lic.type ?? "").ToLowerInvariant();
            var nome = tipo.Contains("free") || tipo.Contains("grat") ? "Licença grátis"
                     : tipo.Contains("trial") || tipo.Contains("teste") ? "Licença de teste"
                     : "Licença";

            if (lic.expires_at.HasValue)
            {
                var dias = (int)Math.Ceiling((lic.expires_at.Value.ToLocalTime() - DateTime.Now).TotalDays);
                TextoLicenca.Text = dias <= 0 ? nome + " vence hoje"
                                    : dias <= 7 ? $"{nome} · faltam {dias} dia{(dias == 1 ? "" : "s")}"
                                    : $"{nome} · até {lic.expires_at.Value.ToLocalTime():dd/MM/yyyy}";
            }
            else
            {
                TextoLicenca.Text = nome == "Licença" ? "Licença vitalícia" : nome;
            }
        }

        // Janela sem borda: os 3 botões do cabeçalho são o que dá o minimizar/maximizar/fechar do Windows
        private void Minimizar_Click(object sender, RoutedEventArgs e) => WindowState = WindowState.Minimized;
        private void Maximizar_Click(object sender, RoutedEventArgs e)
            => WindowState = WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
        private void Fechar_Click(object sender, RoutedEventArgs e) => Close();

        // O robô e a interface são o mesmo programa: a tela clássica roda dentro da janela nova
        private void HospedarTelaClassica()
        {
            var main = ConstantsFrames.main;
            main.TopLevel = false;
            main.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;

            var painelNavegacao = main.panelController;
            painelNavegacao.Parent?.Controls.Remove(painelNavegacao);
            painelNavegacao.Dock = System.Windows.Forms.DockStyle.Fill;

            var quadro = new System.Windows.Forms.Panel { Dock = System.Windows.Forms.DockStyle.Fill, BackColor = Retema.Fundo };
            quadro.Controls.Add(painelNavegacao);
            quadro.Controls.Add(main);
            Host.Child = quadro;
            Retema.Aplicar(quadro);
            main.Show();
            main.Hide(); // o robô começa parado: nada de navegador abrindo sozinho
        }

        // ─── Navegação ──────────────────────────────────────────────

        private void Menu_Checked(object sender, RoutedEventArgs e)
        {
            if (TelaAcoes == null) return;
            if (sender != MenuAcoes && Guia.Visibility == Visibility.Visible)
                Guia.Visibility = Visibility.Collapsed;

            bool acoes = sender == MenuAcoes;
            bool contas = sender == MenuContas;
            bool historico = sender == MenuHistorico;
            bool config = sender == MenuConfig;

            TelaConfig.Visibility = config ? Visibility.Visible : Visibility.Collapsed;

            bool robos = sender == MenuRobos;
            TelaRobos.Visibility = robos ? Visibility.Visible : Visibility.Collapsed;
            TelaAcoes.Visibility = acoes ? Visibility.Visible : Visibility.Collapsed;
            TelaConexao.Visibility = contas ? Visibility.Visible : Visibility.Collapsed;
            TelaHistorico.Visibility = historico ? Visibility.Visible : Visibility.Collapsed;
            TelaClassica.Visibility = (acoes || contas || historico || robos || config) ? Visibility.Collapsed : Visibility.Visible;

            if (acoes) CarregarRobos();
            else if (contas) MostrarConexao();
            else if (historico) FiltrarHistorico();
            else if (config) MostrarConfig();
            else if (robos) MostrarRobos();
            else { var _ = ConstantsFrames.main; }
        }

        // ─── Robôs ──────────────────────────────────────────────────

        /// <summary>O robô que está na lista aberta (mesmo enquanto roda).</summary>
        private instabotgram.View.BotView RoboAtual => (ListaRobos.SelectedItem as ComboBoxItem)?.Tag as instabotgram.View.BotView;

        private void CarregarRobos()
        {
            var atual = RoboAtual?.Id;
            var lista = ConstantsBot.botView ?? new List<instabotgram.View.BotView>();
            carregando = true;
            ListaRobos.Items.Clear();
            foreach (var robo in lista)
                ListaRobos.Items.Add(new ComboBoxItem { Content = NomeRobo(robo), Tag = robo });
            carregando = false;

            var indice = lista.FindIndex(r => r.Id == atual);
            ListaRobos.SelectedIndex = lista.Count == 0 ? -1 : Math.Max(0, indice);
            if (lista.Count == 0) LerEscolhas(null);
        }

        private void NovoRobo_Click(object sender, RoutedEventArgs e)
        {
            ConstantsFrames.bots.addNewBotFunction();
            CarregarRobos();
            ListaRobos.SelectedIndex = ListaRobos.Items.Count - 1;
        }

        private void ListaRobos_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!carregando) LerEscolhas(RoboAtual);
            dicaParado = null; // outro robô, ou a lista refeita ao voltar à aba Ações
        }

        private List<instabotgram.Model.ModelBotControl> Controles =>
            ConstantsConfig.saveSettings.listaBotControls
                ?? (ConstantsConfig.saveSettings.listaBotControls = new List<instabotgram.Model.ModelBotControl>());

        private void LerEscolhas(instabotgram.View.BotView robo)
        {
            carregando = true;

            var meus = robo == null
                ? new List<instabotgram.Model.ModelBotControl>()
                : Controles.FindAll(c => c.BotId == robo.Id);

            AcaoCurtir.IsChecked = meus.Any(c => c.ControleActive?.likeCheck == true);
            AcaoComentar.IsChecked = meus.Any(c => c.ControleActive?.comentCheck == true);
            AcaoSeguir.IsChecked = meus.Any(c => c.ControleActive?.followCheck == true);
            AcaoDeixar.IsChecked = meus.Any(c => c.ControleActive?.unfollowCheck == true);
            AcaoDirect.IsChecked = meus.Any(c => c.ControleActive?.directCheck == true);
            AcaoStories.IsChecked = meus.Any(c => c.ControleActive?.storyCheck == true);

            var acoes = meus.FirstOrDefault(c => c.Actions != null)?.Actions;

            alvos.Clear();
            if (acoes != null)
            {
                // Onde: cada parada guardada vira um chip "📍 Local"
                foreach (var chave in acoes.LikeAction.SetLocation.Concat(acoes.FollowAction.SetLocation).Distinct())
                    alvos.Add(ChipDoLocal(chave));
                foreach (var a in acoes.LikeAction.SetHashtags.Concat(acoes.FollowAction.SetHashtags).Distinct())
                    alvos.Add("#" + a.TrimStart('#'));
                foreach (var a in acoes.LikeAction.SetFollowsUsers.Concat(acoes.FollowAction.SetFollowsUsers)
                                       .Concat(acoes.LikeAction.SetProfileUsers).Concat(acoes.FollowAction.SetProfileUsers).Distinct())
                    alvos.Add("@" + a.TrimStart('@'));

                ModoPerfil.SelectedIndex = (acoes.LikeAction.ProfileUsers || acoes.FollowAction.ProfileUsers) ? 1 : 0;
                ModoSeguir.SelectedIndex = acoes.FollowAction.AllFollows == true ? 1 : 0;
                ModoDeixar.SelectedIndex = acoes.UnFollowAction.All == true ? 1 : 0;
                ModoDirect.SelectedIndex = acoes.DirectAction.Allfollows ? 1 : (acoes.DirectAction.AllFollowers ? 2 : 0);
                ModoStories.SelectedIndex = acoes.StoriesAction.LikeFollowed ? 1
                    : acoes.StoriesAction.EmogiFollowed ? 2
                    : acoes.StoriesAction.CommentFollowed ? 3 : 0;
                if (!string.IsNullOrWhiteSpace(acoes.StoriesAction.Emogi))
                    EmojiStories.Text = acoes.StoriesAction.Emogi;
                LimiteStories.Text = System.Math.Max(1, acoes.StoriesAction.LimitStorie).ToString();
                TextoComentarios.Text = string.Join(Environment.NewLine, acoes.CommentAction.Comments);
                TextoDirect.Text = string.Join(Environment.NewLine, acoes.DirectAction.DirectMessages);
            }
            else
            {
                TextoComentarios.Text = "";
                TextoDirect.Text = "";
            }

            var existente = meus.FirstOrDefault()?.QuantActions;
            Limite.Text = existente > 0 ? ((int)existente.Value).ToString() : "100";

            var delays = ConstantsConfig.saveSettings.Settings?.DelayAction;
            int like = delays?.Like ?? 0;
            Ritmo.Value = like >= Ritmo.Minimum && like <= Ritmo.Maximum ? like : 90;

            carregando = false;
            AtualizarResumo();
        }

        private void Gravar()
        {
            var robo = RoboAtual;
            if (robo == null) return;

            var hashtags = alvos.Where(a => a.StartsWith("#")).Select(a => a.Substring(1)).ToList();
            var arrobas = alvos.Where(a => a.StartsWith("@")).Select(a => a.Substring(1)).ToList();
            // Chips de local viram paradas: "Nome do lugar" ou "São Paulo|Pinheiros" (cidade + lugar)
            var locais = alvos.Where(a => a.StartsWith("📍")).Select(LocalDoChip).ToList();

            // Onde escolhido = o robô para na lista/grade daquele(s) lugar(es) e usa as fotos de lá
            bool onde = locais.Count > 0;
            // Público quente = dono do @ escolhido (pessoas que engajam com ele), não "seguidores do perfil"
            bool publicoQuente = ModoPerfil.SelectedIndex == 1;

            var comentarios = Linhas(TextoComentarios.Text);
            var mensagens = Linhas(TextoDirect.Text);

            var acoes = new instabotgram.Model.ModelActions();

            acoes.LikeAction.Location = onde;
            acoes.LikeAction.SetLocation = locais;
            acoes.LikeAction.Hashtags = hashtags.Count > 0;
            acoes.LikeAction.SetHashtags = hashtags;
            acoes.LikeAction.ProfileUsers = arrobas.Count > 0 && publicoQuente;
            acoes.LikeAction.SetProfileUsers = publicoQuente ? arrobas : new List<string>();
            acoes.LikeAction.FollowsUsers = arrobas.Count > 0 && !publicoQuente;
            acoes.LikeAction.SetFollowsUsers = publicoQuente ? new List<string>() : arrobas;

            acoes.CommentAction.Location = onde;
            acoes.CommentAction.SetLocation = locais;
            acoes.CommentAction.Hashtags = hashtags.Count > 0;
            acoes.CommentAction.SetHashtags = hashtags;
            acoes.CommentAction.ProfileUsers = arrobas.Count > 0 && publicoQuente;
            acoes.CommentAction.SetProfileUsers = publicoQuente ? arrobas : new List<string>();
            acoes.CommentAction.FollowsUsers = arrobas.Count > 0 && !publicoQuente;
            acoes.CommentAction.SetFollowsUsers = publicoQuente ? new List<string>() : arrobas;
            acoes.CommentAction.Comments = comentarios;

            bool todosQueSegue = ModoSeguir.SelectedIndex == 1;
            acoes.FollowAction.AllFollows = todosQueSegue;
            acoes.FollowAction.Location = !todosQueSegue && onde;
            acoes.FollowAction.SetLocation = locais;
            acoes.FollowAction.Hashtags = !todosQueSegue && hashtags.Count > 0;
            acoes.FollowAction.SetHashtags = hashtags;
            acoes.FollowAction.ProfileUsers = !todosQueSegue && arrobas.Count > 0 && publicoQuente;
            acoes.FollowAction.SetProfileUsers = publicoQuente ? arrobas : new List<string>();
            acoes.FollowAction.UserFollowers = !todosQueSegue && arrobas.Count > 0 && !publicoQuente;
            acoes.FollowAction.SetFollowsUsers = publicoQuente ? new List<string>() : arrobas;

            acoes.UnFollowAction.All = ModoDeixar.SelectedIndex == 1;
            acoes.UnFollowAction.NotFollow = ModoDeixar.SelectedIndex != 1;

            acoes.DirectAction.NotifyInbox = ModoDirect.SelectedIndex == 0;
            acoes.DirectAction.Allfollows = ModoDirect.SelectedIndex == 1;
            acoes.DirectAction.AllFollowers = ModoDirect.SelectedIndex == 2;
            acoes.DirectAction.DirectMessages = mensagens;

            acoes.StoriesAction.ViewFollowers = ModoStories.SelectedIndex == 0;
            acoes.StoriesAction.LikeFollowed = ModoStories.SelectedIndex == 1;
            acoes.StoriesAction.EmogiFollowed = ModoStories.SelectedIndex == 2;
            acoes.StoriesAction.CommentFollowed = ModoStories.SelectedIndex == 3;
            acoes.StoriesAction.Emogi = (EmojiStories.Text ?? "").Trim();
            acoes.StoriesAction.Comments = comentarios;
            acoes.StoriesAction.LimitStorie = int.TryParse(LimiteStories.Text, out var ls) && ls > 0 ? Math.Min(ls, 20) : 1;
            int.TryParse(Limite.Text, out var limite);

            // Reescreve todas as ações de ESTE robô
            Controles.RemoveAll(c => c.BotId == robo.Id);
            int indice = 0;
            void Add(bool ligado, System.Action<instabotgram.Model.ModelControleActive> marcar)
            {
                if (!ligado) return;
                var ativo = new instabotgram.Model.ModelControleActive();
                marcar(ativo);
                Controles.Add(new instabotgram.Model.ModelBotControl
                {
                    BotId = robo.Id,
                    ControleActive = ativo,
                    Actions = acoes,
                    QuantActions = limite > 0 ? limite : 100,
                    ProgramAction = new instabotgram.Model.ModelProgramAction(),
                    Fluxo = new instabotgram.Model.ModelFluxo { indice = indice++, list = new List<string>() }
                });
            }

            Add(AcaoCurtir.IsChecked == true, a => a.likeCheck = true);
            Add(AcaoComentar.IsChecked == true, a => a.comentCheck = true);
            Add(AcaoSeguir.IsChecked == true, a => a.followCheck = true);
            Add(AcaoDeixar.IsChecked == true, a => a.unfollowCheck = true);
            Add(AcaoDirect.IsChecked == true, a => a.directCheck = true);
            Add(AcaoStories.IsChecked == true, a => a.storyCheck = true);

            ConstantsBot.listaBotControls = Controles;
            var geral = ConstantsConfig.saveSettings.Settings ?? (ConstantsConfig.saveSettings.Settings = new instabotgram.Model.ModelSettings());

            // As demais configurações continuam guardadas: só o ritmo principal do robô passa a vir desta tela.
            int ritmo = (int)Ritmo.Value;
            geral.DelayAction = new instabotgram.Model.ModelDelay
            {
                Like = ritmo,
                Comment = ritmo,
                Follow = ritmo,
                UnFollow = ritmo,
                Direct = ritmo,
                Storie = ritmo
            };

            ConstantsConfig.saveSettings.Save();
        }

        private static List<string> Linhas(string texto)
        {
            return (texto ?? "").Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(l => l.Trim()).Where(l => l.Length > 0).ToList();
        }

        private void Mudou(object sender, RoutedEventArgs e)
        {
            if (PainelComentarios == null || AvisoFontes == null ||
                LinhaModoStories == null || EmojiStories == null || LimiteStories == null) return;
            bool comenta = AcaoStories.IsChecked == true && ModoStories.SelectedIndex == 3;
            PainelComentarios.Visibility = (AcaoComentar.IsChecked == true || comenta) ? Visibility.Visible : Visibility.Collapsed;
            LinhaModoSeguir.Visibility = AcaoSeguir.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
            LinhaModoDeixar.Visibility = AcaoDeixar.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
            LinhaModoDirect.Visibility = AcaoDirect.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
            LinhaModoStories.Visibility = AcaoStories.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
            EmojiStories.Visibility = ModoStories.SelectedIndex == 2 ? Visibility.Visible : Visibility.Collapsed;

            // Curtir, Comentar e Seguir precisam de público (hashtag, @ ou local)
            bool precisaPublico = AcaoCurtir.IsChecked == true || AcaoComentar.IsChecked == true ||
                                  (AcaoSeguir.IsChecked == true && ModoSeguir.SelectedIndex != 1);
            LinhaModoPerfil.Visibility = precisaPublico && alvos.Any(x => x.StartsWith("@")) ? Visibility.Visible : Visibility.Collapsed;

            // Está marcada mais de uma fonte de público?
            int fontes = new[] { "📍", "#", "@" }.Count(t => alvos.Any(x => x.StartsWith(t)));
            AvisoFontes.Visibility = precisaPublico && fontes > 1 ? Visibility.Visible : Visibility.Collapsed;
            PainelDirect.Visibility = AcaoDirect.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
            AtualizarResumo();
            AtualizarSaude();
            if (!carregando) Gravar();
        }

        private void AdicionarAlvo_Click(object sender, RoutedEventArgs e)
        {
            var valor = (NovoAlvo.Text ?? "").Trim().Replace(" ", "");
            if (valor.Length < 2) return;

            // Escreveu o nome de um lugar? Vira um chip 📍 (o robô acha o local certo quando rodar)
            var bruto = (NovoAlvo.Text ?? "").Trim();
            var lugar = System.Text.RegularExpressions.Regex.Match(valor, @"locations/(\d+)(?:/([^/?#]+))?");
            if (lugar.Success)
                valor = ChipDoLocal(lugar.Groups[1].Value + "|" + (lugar.Groups[2].Success ? lugar.Groups[2].Value : ""));
            else if (bruto.StartsWith("local:", StringComparison.OrdinalIgnoreCase) && bruto.Length > 6)
                valor = ChipDoLocal("|" + bruto.Substring(6).Trim()); // só o nome do lugar = pesquisa
            else if (valor.Contains("instagram.com/"))
            {
                var m = System.Text.RegularExpressions.Regex.Match(valor, @"instagram\.com/([A-Za-z0-9._]+)");
                if (!m.Success || m.Groups[1].Value == "explore" || m.Groups[1].Value == "p")
                {
                    Aviso.Show(this, "Cole o link de um perfil ou de um local (instagram.com/explore/locations/…).", Title);
                    return;
                }
                valor = "@" + m.Groups[1].Value;
            }
            else if (!valor.StartsWith("#") && !valor.StartsWith("@") && !valor.StartsWith("📍")) valor = "#" + valor;

            if (!alvos.Contains(valor)) alvos.Add(valor);
            NovoAlvo.Clear();
            Mudou(sender, e);
        }

        /// <summary>Texto guardado do local ("cidade|nome") vira um chip legível: 📍 Nome · Cidade</summary>
        private static string ChipDoLocal(string valor)
        {
            var partes = (valor ?? "").Split('|');
            var cidade = partes[0].Trim();
            var nome = partes.Length > 1 ? partes[1].Trim() : "";
            return "📍" + (nome.Length > 0 ? nome : cidade) + (nome.Length > 0 && cidade.Length > 0 ? " · " + cidade : "");
        }

        /// <summary>O chip volta ao formato guardado: "cidade|lugar", "ID|" ou "|nome do lugar"</summary>
        private static string LocalDoChip(string chip)
        {
            var r = chip.Substring(2).Replace("'", " ").Replace("\\", " ");
            int s = r.LastIndexOf(" · ", StringComparison.Ordinal);
            if (s >= 0) return r.Substring(s + 3) + "|" + r.Substring(0, s); // "cidade|lugar"
            return (r.All(char.IsDigit) ? r + "|" : "|" + r); // ID puro (fixo) ou só nome (pesquisa)
        }

        private void NovoAlvo_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return) AdicionarAlvo_Click(sender, e);
        }

        private void RemoverAlvo_Click(object sender, RoutedEventArgs e)
        {
            alvos.Remove((string)((Button)sender).Tag);
            Mudou(sender, e);
        }

        private void Ritmo_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (Segundos == null) return;
            int s = (int)Ritmo.Value;
            Segundos.Text = $"{s} s";
            PorHora.Text = $"≈ {3600 / s} ações por hora";

            bool seguro = s >= 60;
            TextoSelo.Text = seguro ? "Seguro" : s >= 30 ? "Equilibrado" : "Rápido";
            TextoSelo.Foreground = new SolidColorBrush(seguro
                ? System.Windows.Media.Color.FromRgb(0x15, 0x80, 0x3D) : System.Windows.Media.Color.FromRgb(0xB4, 0x53, 0x09));
            SeloRitmo.Background = new SolidColorBrush(seguro
                ? System.Windows.Media.Color.FromRgb(0xE7, 0xF8, 0xEE) : System.Windows.Media.Color.FromRgb(0xFE, 0xF3, 0xC7));

            AtualizarResumo();
            AtualizarSaude();
            if (!carregando && sender != null) Gravar();
        }

        // ─── Conectar ───────────────────────────────────────────────

        private void Conectar_Click(object sender, RoutedEventArgs e)
        {
            // O jeito novo: abre a conta na janela de cada robô
            var robo = RoboAtual;
            MenuContas.IsChecked = true;
            if (robo != null) SelecionarConexao(robo.Id);
        }

        // ─── Contas: uma janela de navegador por robô ──────────────

        /// <summary>Mostra, na página Contas, os navegadores abertos (um por robô).</summary>
        private void MostrarConexao()
        {
            var abas = ConstantsFrames.browsers.tabsBrowsers;
            if (quadroAbas == null)
            {
                quadroAbas = new System.Windows.Forms.Panel { Dock = System.Windows.Forms.DockStyle.Fill, BackColor = System.Drawing.Color.White };
                abas.Parent?.Controls.Remove(abas);
                abas.Dock = System.Windows.Forms.DockStyle.None;
                quadroAbas.Controls.Add(abas);
                quadroAbas.Resize += (s, e) => EncaixarAbas();
                HostConexao.Child = quadroAbas;
                Retema.Aplicar(quadroAbas);
            }
            EncaixarAbas();

            AtualizarConexoes();
            var robo = RoboAtual ?? ConstantsBot.botView?.FirstOrDefault();
            if (robo != null) SelecionarConexao(robo.Id);
        }

        /// <summary>Encaixa as abas dos navegadores no quadro, escondendo o cabeçalho das abas e a borda.</summary>
        private void EncaixarAbas()
        {
            var abas = ConstantsFrames.browsers.tabsBrowsers;
            int cabecalho = abas.ItemSize.Height + 6;
            abas.SetBounds(-4, -cabecalho, quadroAbas.ClientSize.Width + 8, quadroAbas.ClientSize.Height + cabecalho + 4);
        }

        /// <summary>Sem escolha da pessoa, o navegador abre amplo quando há uma única conta.</summary>
        private bool Ampliado => ampliadoEscolhido ?? ListaConexoes.Items.Count <= 1;

        private void Recarregar_Click(object sender, RoutedEventArgs e)
        {
            RoboAtual?.RecarregarNavegador();
        }

        private void Ampliar_Click(object sender, RoutedEventArgs e)
        {
            ampliadoEscolhido = !Ampliado;
            AplicarAmpliar();
        }

        private void AplicarAmpliar()
        {
            bool on = Ampliado;
            ColunaLista.Width = new GridLength(on ? 0 : 220);
            ColunaVao.Width = new GridLength(0);
            PainelLista.Visibility = on ? Visibility.Collapsed : Visibility.Visible;
            TelaConexao.Margin = new Thickness(0);
            IconeAmpliar.Text = on ? "\uE73F" : "\uE740";
            BotaoAmpliar.ToolTip = on ? "Mostrar a lista" : "Ampliar o navegador";
        }

        private static string NomeRobo(instabotgram.View.BotView r) =>
            string.IsNullOrWhiteSpace(r?.Usuario) ? $"Robô {r?.Id}" : "@" + r.Usuario.TrimStart('@');

        private void AtualizarConexoes()
        {
            if (ListaConexoes == null) return;

            var todos = ConstantsBot.botView ?? new List<instabotgram.View.BotView>();
            var selecionado = (ListaConexoes.SelectedItem as ItemConexao)?.Id;

            var itens = todos.Select(r =>
            {
                bool on = r.Conectado;
                return new ItemConexao
                {
                    Id = r.Id,
                    Titulo = NomeRobo(r),
                    Situacao = on ? "Conectado" : "Desconectado",
                    Cor = new SolidColorBrush(on ? System.Windows.Media.Color.FromRgb(0x22, 0xC5, 0x5E)
                                                 : System.Windows.Media.Color.FromRgb(0xB9, 0xC7, 0xC4))
                };
            }).ToList();

            // A lista não é substituída a cada volta do relógio: assim o clique da pessoa não é desfeito sozinho
            var atual = ListaConexoes.ItemsSource as List<ItemConexao>;
            bool mudou = atual == null || atual.Count != itens.Count ||
                         atual.Zip(itens, (a, b) => a.Id != b.Id || a.Situacao != b.Situacao).Any(v => v);
            if (mudou)
            {
                carregando = true;
                ListaConexoes.ItemsSource = itens;
                ListaConexoes.SelectedItem = itens.FirstOrDefault(i => i.Id == selecionado) ?? itens.FirstOrDefault();
                carregando = false;
            }

            SemNumero.Visibility = itens.Count == 0 ? Visibility.Visible : Visibility.Collapsed;

            var escolhido = ListaConexoes.SelectedItem as ItemConexao;
            bool conectado = escolhido?.Situacao == "Conectado";
            TituloConexao.Text = escolhido == null ? "Entrar no Instagram" : escolhido.Titulo;
            FaixaPassos.Visibility = conectado ? Visibility.Collapsed : Visibility.Visible;
            AplicarAmpliar();

            TextoSeloConexao.Text = escolhido == null ? "Nenhuma conta criada"
                : conectado ? "Conectado · sessão ativa" : "Desconectado · siga os passos abaixo";
            TextoSeloConexao.Foreground = conectado ? (System.Windows.Media.Brush)FindResource("Apagado")
                : new SolidColorBrush(System.Windows.Media.Color.FromRgb(0xB9, 0x1C, 0x1C));
            SeloConexao.Background = new SolidColorBrush(conectado ? System.Windows.Media.Color.FromRgb(0x22, 0xC5, 0x5E)
                                                                    : System.Windows.Media.Color.FromRgb(0xEF, 0x44, 0x44));
        }

        private void SelecionarConexao(int id)
        {
            AtualizarConexoes();
            var item = (ListaConexoes.ItemsSource as List<ItemConexao>)?.FirstOrDefault(i => i.Id == id);
            if (item != null) ListaConexoes.SelectedItem = item;
            MostrarAba(id);
        }

        /// <summary>Traz a aba do robô clicado; se ainda não existir, cria o navegador agora.</summary>
        private void MostrarAba(int id)
        {
            var abas = ConstantsFrames.browsers.tabsBrowsers;
            var aba = abas.TabPages.Cast<System.Windows.Forms.TabPage>().FirstOrDefault(a => a.Name == id.ToString());
            if (aba == null)
            {
                try { ConstantsFrames.browsers.addNewBrowserFunction("Robô " + id.ToString(), id); }
                catch (Exception ex) { App.Registrar(ex); }
                aba = abas.TabPages.Cast<System.Windows.Forms.TabPage>().FirstOrDefault(a => a.Name == id.ToString());
            }
            if (aba != null) abas.SelectedTab = aba;
        }

        private void ListaConexoes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (carregando || !(ListaConexoes.SelectedItem is ItemConexao item)) return;
            MostrarAba(item.Id);

            // Alinha a seleção da tela com a conta clicada
            foreach (ComboBoxItem c in ListaRobos.Items)
                if ((c.Tag as instabotgram.View.BotView)?.Id == item.Id)
                { ListaRobos.SelectedItem = c; break; }
            AtualizarConexoes();
        }

        // ─── O que você quer com o seu Instagram + estado reativo ───

        private void Iniciar_Click(object sender, RoutedEventArgs e)
        {
            var robo = RoboAtual;
            if (robo == null) { Aviso.Show(this, "Crie um robô primeiro (+ Novo robô).", "FenneRex"); return; }

            // O "Iniciar" passa por criar a janela, abrir o Chrome e fazer o login; na primeira vez isso leva
            // uns minutos, então a tela avisa logo que o robô está sendo preparado.
            bool iniciando = robo.Rodando == false;

            if (iniciando)
            {
                if (robo.Conectado == false)
                {
                    Aviso.Show(this, "Conecte o Instagram deste robô primeiro. Vou abrir a tela de contas.", "FenneRex");
                    Conectar_Click(sender, e);
                    return;
                }
                if (!new[] { AcaoCurtir, AcaoComentar, AcaoSeguir, AcaoDeixar, AcaoDirect, AcaoStories }.Any(a => a.IsChecked == true))
                {
                    Aviso.Show(this, "Escolha pelo menos uma ação no passo 1.", "FenneRex");
                    return;
                }

                // As ações que caçam perfis precisam do público na mão (#, @ ou LOCAL)
                bool precisaPublico = AcaoCurtir.IsChecked == true || AcaoComentar.IsChecked == true ||
                                      (AcaoSeguir.IsChecked == true && ModoSeguir.SelectedIndex != 1);
                if (precisaPublico && alvos.Count == 0)
                {
                    Aviso.Show(this, "Curtir, comentar e seguir precisam de um público: adicione uma #hashtag, um @perfil ou um local no passo 2.", "FenneRex");
                    NovoAlvo.Focus();
                    CartaoQuem.BringIntoView();
                    return;
                }

                // Comentar sem texto: o robô não teria o que escrever
                if (AcaoComentar.IsChecked == true && Linhas(TextoComentarios.Text).Count == 0)
                {
                    Aviso.Show(this, "Escreva pelo menos um comentário (um por linha) para o robô usar.", "FenneRex");
                    TextoComentarios.Focus();
                    return;
                }
                if (AcaoDirect.IsChecked == true && Linhas(TextoDirect.Text).Count == 0)
                {
                    Aviso.Show(this, "Escreva a mensagem do Direct.", "FenneRex");
                    TextoDirect.Focus();
                    return;
                }

                Gravar();
            }

            robo.AlternarRobo();

            if (iniciando && robo.Rodando)
            {
                RegistrarHistorico($"[ Robô - {robo.Id} ] = Preparando o robô… (a primeira vez pode levar alguns minutos)", "Passo");
                TextoAgora.Text = ultimaEtapa = "Preparando o robô… (a primeira vez pode levar alguns minutos)";
            }
            AtualizarEstado();
        }

        private void Objetivo_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as FrameworkElement)?.Tag is string chave && ModelosGram.TryGetValue(chave, out var m))
            {
                AplicarConfig(m.acoes, m.ritmo, m.limite, null);
                TextoAgora.Text = dicaParado = m.dica; // mostra o próximo passo (público alvo)
                if (alvos.Count == 0 && chave != "faxina")
                {
                    NovoAlvo.Focus();
                    CartaoQuem.BringIntoView();
                }
            }
        }

        /// <summary>Aplica ações + ritmo + alvos (modelo pronto ou resposta da IA) e grava já.</summary>
        private void AplicarConfig(IEnumerable<string> acoes, int ritmo, int limite, IEnumerable<string> novosAlvos)
        {
            bool contaNova = ContaNova;
            var lista = acoes.Select(a => (a ?? "").ToLowerInvariant()).ToList();
            carregando = true;
            AcaoCurtir.IsChecked = lista.Contains("curtir");
            AcaoComentar.IsChecked = lista.Contains("comentar");
            AcaoSeguir.IsChecked = lista.Contains("seguir");
            AcaoDeixar.IsChecked = lista.Contains("deixar");
            AcaoDirect.IsChecked = lista.Contains("direct");
            AcaoStories.IsChecked = lista.Contains("stories");
            if (novosAlvos != null)
                foreach (var v in novosAlvos.Select(v => (v ?? "").Trim().Replace(" ", "")).Where(v => v.Length > 1))
                {
                    var tag = v.StartsWith("#") || v.StartsWith("@") ? v : "#" + v;
                    if (!alvos.Contains(tag)) alvos.Add(tag);
                }
            int ritmoFinal = contaNova ? System.Math.Max(ritmo, 120) : ritmo;
            Ritmo.Value = System.Math.Max(Ritmo.Minimum, System.Math.Min(Ritmo.Maximum, ritmoFinal));
            Limite.Text = (contaNova ? System.Math.Min(limite, 60) : limite).ToString();
            carregando = false;
            Mudou(this, new RoutedEventArgs()); // mostra/esconde campos conforme as ações marcadas
            Ritmo_ValueChanged(null, null);
            Gravar();
        }

        private void MontarIa_Click(object sender, RoutedEventArgs e)
        {
            var janela = new JanelaIa(SistemaIaGram,
                "Diga seu nicho e o que você quer. A IA escolhe ações, público e ritmo seguro, e você confere antes de iniciar.",
                new[] { "Loja de roupas femininas, quero seguidores", "Personal trainer, engajar com quem treina", "Confeitaria em Campinas" })
            { Owner = this };
            if (janela.ShowDialog() != true || janela.Resultado == null) return;

            var res = janela.Resultado;
            var acoes = (res["acoes"] as Newtonsoft.Json.Linq.JArray)?.Select(v => (string)v)
                        .Where(v => v == "curtir" || v == "seguir" || v == "deixar" || v == "stories").ToList();
            if (acoes == null || acoes.Count == 0)
            { Aviso.Show(this, "A IA não devolveu ações. Tente descrever de outro jeito.", Title); return; }

            var alvosIa = (res["alvos"] as Newtonsoft.Json.Linq.JArray)?.Select(v => (string)v).Take(6).ToList() ?? new List<string>();
            int seg = Math.Max(60, Math.Min(180, (int?)res["segundos_entre_acoes"] ?? 90));
            int lim = Math.Max(30, Math.Min(150, (int?)res["limite_por_tipo"] ?? 80));
            AplicarConfig(acoes, seg, lim, alvosIa);
            var dica = (string)res["dica"];
            TextoAgora.Text = dicaParado = string.IsNullOrWhiteSpace(dica) ? "Configurado pela IA. Confira e clique em Iniciar." : "Dica da IA: " + dica.Trim();
        }

        // ─── Três cuidados: conta nova (local) + estado grande + segurança pelo ritmo ───

        private static string ArquivoIdade => System.IO.Path.Combine(ConstantsConfig.appData, "idade-contas.txt");

        private Dictionary<int, bool> LerIdades()
        {
            var lista = new Dictionary<int, bool>();
            try
            {
                foreach (var linha in System.IO.File.ReadAllLines(ArquivoIdade))
                {
                    var p = linha.Split('|');
                    if (p.Length == 2 && int.TryParse(p[0], out var id)) lista[id] = p[1] == "1";
                }
            }
            catch { }
            return lista;
        }

        private bool ContaNova
        {
            get
            {
                var robo = RoboAtual;
                if (robo == null) return true;
                return !LerIdades().TryGetValue(robo.Id, out var nova) || nova;
            }
        }

        private bool carregandoSaude;

        private void IdadeConta_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var robo = RoboAtual;
            if (carregandoSaude || robo == null || IdadeConta.SelectedIndex < 0) return;
            var idades = LerIdades();
            idades[robo.Id] = IdadeConta.SelectedIndex == 0;
            try
            {
                System.IO.Directory.CreateDirectory(ConstantsConfig.appData);
                System.IO.File.WriteAllLines(ArquivoIdade, idades.Select(kv => $"{kv.Key}|{(kv.Value ? 1 : 0)}"));
            }
            catch { }
            AtualizarSaude();
        }

        /// <summary>Traduz ritmo + limite em ações por hora e coloca um selo Tranquilo/Atenção/Arriscado</summary>
        private void AtualizarSaude()
        {
            if (TextoSaude == null) return;
            carregandoSaude = true;
            IdadeConta.SelectedIndex = ContaNova ? 0 : 1;
            carregandoSaude = false;

            bool nova = ContaNova;
            int seg = System.Math.Max(1, (int)Ritmo.Value);
            int.TryParse(Limite.Text, out int limite);
            int porHora = 3600 / seg;

            int recSeg = nova ? 120 : 60;      // segundos mínimos recomendados
            int recLimite = nova ? 60 : 150;   // máx. por tipo recomendado

            string selo, cor, fundo;
            if (seg >= recSeg && limite <= recLimite) { selo = "Tranquilo"; cor = "#15803D"; fundo = "#E7F8EE"; }
            else if (seg >= recSeg / 2 && limite <= recLimite * 2) { selo = "Atenção"; cor = "#B45309"; fundo = "#FEF3C7"; }
            else { selo = "Arriscado"; cor = "#B91C1C"; fundo = "#FEE2E2"; }

            TextoSeloSaude.Text = selo;
            TextoSeloSaude.Foreground = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFromString(cor);
            SeloSaude.Background = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFromString(fundo);
            TextoSaude.Text = $"≈ {porHora} ações por hora de cada tipo · sugerido: 1 a cada {recSeg} s ou mais e até {recLimite} por tipo.";
            DicaSaude.Text = selo != "Tranquilo"
                ? "Mais devagar protege a conta: suba o ritmo no passo 3 ou diminua o \"Parar após\". Se aparecer \"ação bloqueada\", pare 24–72 h."
                : (nova ? "Conta nova: poste e use o Instagram normalmente nos primeiros dias. Comece com curtir e ver stories antes de seguir."
                        : "Tenha foto, bio e posts recentes: quem chega no seu perfil precisa ver um motivo para seguir. Isso traz o retorno.");
        }

        // ─── Explicação na tela (guia posicionável) ─────────────────

        private static string ArquivoGuia => System.IO.Path.Combine(ConstantsConfig.appData, "guia-acoes-visto");

        private (FrameworkElement el, string passo, string texto)[] PassosGuia => new (FrameworkElement el, string passo, string texto)[]
        {
            (CartaoObjetivo, "Comece pelo seu objetivo", "Escolha o que você quer (ganhar seguidores, engajar…) e o robô já vem configurado com um ritmo seguro. Ou clique em \"Montar com IA\" e diga com suas palavras."),
            (CartaoAcoes, "O que o robô faz", "As ações ligadas aparecem marcadas. Pode ligar ou desligar à vontade."),
            (CartaoQuem, "Seu público", "Coloque #hashtags do seu nicho ou @perfis parecidos com o seu (o robô usa os seguidores deles). Público certo = seguidores que ficam."),
            (CartaoRitmo, "Ritmo", "Mais tempo entre as ações = conta mais protegida. Conta nova: 2 minutos ou mais."),
            (CartaoSaude, "Saúde da conta", "Diga se a conta é nova e acompanhe o selo. Fique no verde: devagar e sempre dá mais retorno do que correr e ser bloqueado."),
            (BotaoIniciar, "Pronto!", "Clique em Iniciar. Acompanhe no Histórico e pare quando quiser."),
        };

        private void ComoUsar_Click(object sender, RoutedEventArgs e)
        {
            passoGuia = 0;
            MenuAcoes.IsChecked = true;
            Dispatcher.BeginInvoke(new Action(MostrarPassoGuia), System.Windows.Threading.DispatcherPriority.Loaded);
        }

        private void GuiaPular_Click(object sender, RoutedEventArgs e) => FecharGuia();

        private void GuiaProximo_Click(object sender, RoutedEventArgs e)
        {
            passoGuia++;
            if (passoGuia >= PassosGuia.Length) { FecharGuia(); return; }
            MostrarPassoGuia();
        }

        private void FecharGuia()
        {
            Guia.Visibility = Visibility.Collapsed;
            try { System.IO.Directory.CreateDirectory(ConstantsConfig.appData); System.IO.File.WriteAllText(ArquivoGuia, System.DateTime.Now.ToString("s")); }
            catch { }
        }

        private void AbrirGuiaNaPrimeiraVez()
        {
            if (System.IO.File.Exists(ArquivoGuia) || TelaAcoes.Visibility != Visibility.Visible) return;
            passoGuia = 0;
            MostrarPassoGuia();
        }

        private void MostrarPassoGuia() => MostrarPassoGuia(true);

        private void RolouTela(object sender, System.Windows.Controls.ScrollChangedEventArgs e)
        {
            // O guia segue o cartão ao rolar
            if (Guia != null && Guia.Visibility == Visibility.Visible
                && (e.VerticalChange != 0 || e.ViewportHeightChange != 0))
                MostrarPassoGuia(trazer: false);
        }

        private void MostrarPassoGuia(bool trazer)
        {
            var (el, passo, texto) = PassosGuia[passoGuia];
            if (trazer) el.BringIntoView(); // traz o cartão à vista (a página rola no XAML)
            UpdateLayout();

            // Posição do cartão de destaque, em relação ao painel do guia (que cobre toda a área útil)
            var painel = (FrameworkElement)Guia.Parent;
            var alvo = el.TransformToAncestor(painel).TransformBounds(new Rect(0, 0, el.ActualWidth, el.ActualHeight));
            alvo.Inflate(6, 6);

            // Clarão: tudo escurecido menos o recorte destacado
            GuiaSombra.Data = new CombinedGeometry(System.Windows.Media.GeometryCombineMode.Exclude,
                new RectangleGeometry(new Rect(0, 0, painel.ActualWidth, painel.ActualHeight)),
                new RectangleGeometry(alvo, 18, 18));

            GuiaPasso.Text = $"PASSO {passoGuia + 1} DE {PassosGuia.Length}";
            GuiaTitulo.Text = passo;
            GuiaTexto.Text = texto;
            GuiaProximo.Content = passoGuia == PassosGuia.Length - 1 ? "Começar" : "Próximo";

            Guia.Visibility = Visibility.Visible;

            // Balão ao lado do destaque (direita, esquerda ou embaixo)
            GuiaBalao.UpdateLayout();
            double x, y;
            if (alvo.Right + 16 + GuiaBalao.ActualWidth < painel.ActualWidth)
            { x = alvo.Right + 16; y = alvo.Top; }
            else if (alvo.Left - 16 - GuiaBalao.ActualWidth > 0)
            { x = alvo.Left - 16 - GuiaBalao.ActualWidth; y = alvo.Top; }
            else
            { x = Math.Max(12, alvo.Left); y = alvo.Bottom + 12; }
            y = Math.Max(12, Math.Min(y, painel.ActualHeight - GuiaBalao.ActualHeight - 12));
            System.Windows.Controls.Canvas.SetLeft(GuiaBalao, x);
            System.Windows.Controls.Canvas.SetTop(GuiaBalao, y);
        }

        private void AtualizarResumo()
        {
            if (TextoResumo == null) return;

            var nomes = new List<string>();
            if (AcaoCurtir.IsChecked == true) nomes.Add("curtir");
            if (AcaoComentar.IsChecked == true) nomes.Add("comentar");
            bool recipr = AcaoSeguir.IsChecked == true && ModoSeguir.SelectedIndex == 1;
            if (AcaoSeguir.IsChecked == true && !recipr) nomes.Add("seguir");
            bool segue = nomes.Count > 0;
            if (recipr) nomes.Add("seguir de volta quem te segue");
            if (AcaoDeixar.IsChecked == true) nomes.Add(ModoDeixar.SelectedIndex == 1 ? "deixar de seguir todos que você segue" : "deixar de seguir quem não te segue de volta");
            if (AcaoDirect.IsChecked == true)
                nomes.Add(ModoDirect.SelectedIndex == 1 ? "mandar Direct para quem você segue"
                        : ModoDirect.SelectedIndex == 2 ? "mandar Direct para seus seguidores"
                        : "responder no Direct quem te mandou mensagem");
            if (AcaoStories.IsChecked == true)
                nomes.Add(new[] { "ver stories", "ver e curtir stories", "reagir aos stories", "comentar stories" }[System.Math.Max(0, ModoStories.SelectedIndex)] + " de quem você segue");

            if (nomes.Count == 0) { TextoResumo.Text = "Escolha o que o robô vai fazer no passo 1."; return; }

            string lista = nomes.Count == 1 ? nomes[0] : string.Join(", ", nomes.Take(nomes.Count - 1)) + " e " + nomes.Last();
            string publico = !segue ? "" : (alvos.Count == 0
                ? " (curtir, comentar e seguir usam o público do passo 2)"
                : " (público: " + string.Join(", ", alvos) + ")");
            TextoResumo.Text = $"O robô vai {lista}{publico}, uma ação a cada {(int)Ritmo.Value} s.";
        }

        // ─── Estado reativo (inicia / conecta / passo 3) ────────────

        private static void Marcar(Icone icone, bool ok)
        {
            icone.Text = ok ? "\uE73E" : "\uE711";
            icone.Foreground = new SolidColorBrush(ok
                ? System.Windows.Media.Color.FromRgb(0x16, 0xA3, 0x4A) : System.Windows.Media.Color.FromRgb(0xC2, 0xBC, 0xD3));
        }

        private void MostrarTrabalhando(bool ligado)
        {
            // Robô trabalhando: logotipo girando + faixa colorida andando
            if (Girando == null || ligado == trabalhando) return;
            trabalhando = ligado;
            Girando.Visibility = BarraTrabalho.Visibility = ligado ? Visibility.Visible : Visibility.Collapsed;
            PainelAgora.Background = ligado ? (Brush)new System.Windows.Media.BrushConverter().ConvertFromString("#F6F1FE") : Brushes.Transparent;
            PainelAgora.Padding = ligado ? new Thickness(10, 8, 10, 9) : new Thickness(0);
            TextoAgora.Foreground = ligado ? (Brush)FindResource("Tinta") : (Brush)FindResource("Apagado");
            TextoAgora.FontWeight = ligado ? FontWeights.SemiBold : FontWeights.Normal;
        }

        private void TrocarAgora(string texto)
        {
            if (TextoAgora.Text == texto) return;
            TextoAgora.Text = texto;
            TextoAgora.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(0.25, 1, TimeSpan.FromMilliseconds(260)));
        }

        private bool trabalhando;

        // Dica do modelo ou da IA: fica na barra "Agora" até o robô iniciar ou a lista de robôs mudar
        private string dicaParado;

        /// <summary>Mostra o estado do robô que está na frente: conexão, botão Iniciar, checklist e a barra "Agora".</summary>
        private void AtualizarEstado()
        {
            var robo = RoboAtual;

            MostrarTrabalhando(robo?.Rodando ?? false);

            if (AoVivo != null)
                AoVivo.Visibility = (ConstantsBot.botView ?? new List<instabotgram.View.BotView>()).Any(r => r.Rodando) ? Visibility.Visible : Visibility.Collapsed;

            bool conectado = robo?.Conectado ?? false;
            PontoConexao.Fill = new SolidColorBrush(conectado
                ? System.Windows.Media.Color.FromRgb(0x4A, 0xDE, 0x80) : System.Windows.Media.Color.FromRgb(0xFF, 0x8F, 0xA3));
            TextoConexao.Text = conectado ? "Instagram conectado" : "Instagram desconectado";
            BotaoConectar.Content = conectado ? "Trocar conta" : "Conectar";

            bool rodando = robo?.Rodando ?? false;
            TextoIniciar.Text = rodando ? "Parar robô" : "Iniciar robô";
            IconeIniciar.Text = rodando ? "\uE71A" : "\uE768";

            Marcar(Check1, conectado);
            Marcar(Check2, new[] { AcaoCurtir, AcaoComentar, AcaoSeguir, AcaoDeixar, AcaoDirect, AcaoStories }
                .Any(a => a.IsChecked == true));
            bool precisaPublico = (AcaoCurtir.IsChecked == true || AcaoComentar.IsChecked == true ||
                                   (AcaoSeguir.IsChecked == true && ModoSeguir.SelectedIndex != 1));
            Marcar(Check3, alvos.Count > 0 || !precisaPublico);

            // Barra "Agora": o que o robô está fazendo
            if (!rodando) ultimaEtapa = null; else dicaParado = null;
            TextoAgora.Text = robo == null ? "Nenhum robô ainda"
                : !rodando ? (dicaParado ?? (conectado ? "Parado · pronto para iniciar" : "Parado · conecte o Instagram"))
                : (ultimaEtapa ?? "Rodando agora · veja o Histórico");
        }
    }
}
