using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace FenneRex.WPF
{
    public partial class MainWindow : Window
    {
        // ─── Histórico (registro da automação) ─────────────────────
        // O robô escreve cada ação no mesmo registro que a ferramenta sempre usou; daqui a gente
        // escuta esse registro em vez de criar um segundo lugar para guardar o que foi feito.

        private readonly ObservableCollection<ItemHistorico> historico = new ObservableCollection<ItemHistorico>();
        private string ultimaEtapa;

        private void RegistrarHistorico(string texto, string tipoClassico)
        {
            texto = (texto ?? "").Trim();
            if (texto.Length == 0) return;

            // "[ Robô - 3 ] = texto" vira o robô à parte + o texto
            var robo = "";
            var prefixo = Regex.Match(texto, @"^\[[^\]]*?(\d+)\s*\]\s*=?\s*(.*)$", RegexOptions.Singleline);
            if (prefixo.Success)
            {
                robo = "Robô " + prefixo.Groups[1].Value;
                texto = prefixo.Groups[2].Value;
            }

            var minusculo = texto.ToLowerInvariant();
            var tipo = tipoClassico == "Passo" ? "passo"
                : tipoClassico == "Error" || texto.Contains("❌") || minusculo.Contains("erro") || minusculo.Contains("falh") || minusculo.Contains("fail") ? "erro"
                : tipoClassico == "Warning" || texto.Contains("⚠") || minusculo.Contains("aviso") || minusculo.Contains("aguard") ? "aviso"
                : tipoClassico == "Success" || texto.Contains("✅") || texto.Contains("✔") || minusculo.Contains("sucesso") || minusculo.Contains("enviad")
                  || minusculo.Contains("realiz") || minusculo.Contains("curti") || minusculo.Contains("seguiu") || minusculo.Contains("comentou")
                  || minusculo.Contains("ativou") ? "ok"
                : "info";

            texto = Regex.Replace(texto, "^[^\\p{L}\\p{N}'\"(]+", "").Trim();
            historico.Insert(0, new ItemHistorico { Hora = DateTime.Now, Robo = robo, Texto = texto, Tipo = tipo });
            while (historico.Count > 5000) historico.RemoveAt(historico.Count - 1);
            AtualizarContadores();
        }

        private bool PassaNoFiltro(ItemHistorico i)
        {
            if ((FiltroOk?.IsChecked ?? false) && i.Tipo != "ok") return false;
            if ((FiltroPassos?.IsChecked ?? false) && i.Tipo != "passo") return false;
            if ((FiltroErro?.IsChecked ?? false) && i.Tipo != "erro" && i.Tipo != "aviso") return false;

            var busca = (BuscaHistorico?.Text ?? "").Trim();
            return busca.Length == 0 || (i.Texto + " " + i.Robo).IndexOf(busca, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private void FiltrarHistorico()
        {
            if (ListaHistorico == null) return;
            CollectionViewSource.GetDefaultView(historico).Refresh();
            AtualizarContadores();
        }

        private void AtualizarContadores()
        {
            HistTotal.Text = historico.Count.ToString();
            HistPassos.Text = historico.Count(i => i.Tipo == "passo").ToString();
            HistOk.Text = historico.Count(i => i.Tipo == "ok").ToString();
            HistErro.Text = historico.Count(i => i.Tipo == "erro" || i.Tipo == "aviso").ToString();

            bool algum = CollectionViewSource.GetDefaultView(historico).Cast<object>().Any();
            HistoricoVazio.Visibility = algum ? Visibility.Collapsed : Visibility.Visible;
            TextoVazio.Text = historico.Count == 0 ? "Nada por aqui ainda" : "Nada encontrado";
            DicaVazio.Text = historico.Count == 0 ? "Quando o robô começar, cada ação aparece aqui na hora." : "Tente outra busca ou outro filtro.";
        }

        private void FiltroHistorico_Changed(object sender, RoutedEventArgs e) => FiltrarHistorico();
        private void BuscaHistorico_TextChanged(object sender, TextChangedEventArgs e) => FiltrarHistorico();

        private void ExportarHistorico_Click(object sender, RoutedEventArgs e)
        {
            if (historico.Count == 0) { Aviso.Show(this, "O histórico está vazio.", Title); return; }
            var arquivo = new Microsoft.Win32.SaveFileDialog
            {
                Filter = "Planilha (*.csv)|*.csv|Texto (*.txt)|*.txt",
                FileName = "historico-" + DateTime.Now.ToString("yyyy-MM-dd-HHmm")
            };
            if (arquivo.ShowDialog(this) != true) return;
            var linhas = new List<string> { "Data;Robô;Resultado;Texto" };
            linhas.AddRange(historico.Reverse().Select(i => string.Join(";",
                i.Hora.ToString("dd/MM/yyyy HH:mm:ss"), i.Robo,
                i.Tipo == "ok" ? "Deu certo" : i.Tipo == "erro" ? "Erro" : i.Tipo == "aviso" ? "Aviso" : "Info",
                "\"" + i.Texto.Replace("\"", "\"\"") + "\"")));
            try { File.WriteAllLines(arquivo.FileName, linhas, new UTF8Encoding(true)); }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            { Aviso.Show(this, "Não deu para salvar o histórico: " + ex.Message, Title); }
        }

        private void LimparHistorico_Click(object sender, RoutedEventArgs e)
        {
            if (historico.Count == 0) return;
            if (Aviso.Show(this, "Apagar todo o histórico desta sessão?", Title, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes) return;
            historico.Clear();
            instabotgram.Constants.ConstantsFrames.logs.LimparTudo();
            FiltrarHistorico();
        }

        // ─── Aba Robôs ──────────────────────────────────────────────

        private int? roboDaTela;

        /// <summary>O robô que a aba Robôs está mostrando; se sumiu, o primeiro da lista.</summary>
        private instabotgram.View.BotView RoboTela
        {
            get
            {
                var lista = instabotgram.Constants.ConstantsBot.botView ?? new List<instabotgram.View.BotView>();
                return lista.FirstOrDefault(r => r.Id == roboDaTela) ?? lista.FirstOrDefault();
            }
        }

        private void MostrarRobos()
        {
            if (roboDaTela == null) roboDaTela = RoboAtual?.Id;
            AtualizarRobos(tudo: true);
        }

        /// <summary>Desenha a barra da esquerda e o cartão do robô escolhido; "tudo" também refaz foto e ações.</summary>
        private void AtualizarRobos(bool tudo)
        {
            var todos = instabotgram.Constants.ConstantsBot.botView ?? new List<instabotgram.View.BotView>();
            var itens = todos.Select(r =>
            {
                bool rodando = r.Rodando;
                return new ItemConexao
                {
                    Id = r.Id,
                    Titulo = NomeRobo(r),
                    Situacao = rodando ? "Rodando" : (r.Conectado ? "Parado" : "Desconectado"),
                    Cor = new SolidColorBrush(rodando ? Color.FromRgb(0x22, 0xC5, 0x5E)
                                               : r.Conectado ? Color.FromRgb(0xF5, 0x9E, 0x0B) : Color.FromRgb(0xC4, 0xBC, 0xD6))
                };
            }).ToList();
            var atual = ListaTelaRobos.ItemsSource as List<ItemConexao>;
            bool mudou = atual == null || atual.Count != itens.Count ||
                         atual.Zip(itens, (a, b) => a.Id != b.Id || a.Situacao != b.Situacao).Any(v => v);
            if (mudou)
            {
                carregando = true;
                ListaTelaRobos.ItemsSource = itens;
                ListaTelaRobos.SelectedItem = itens.FirstOrDefault(i => i.Id == roboDaTela) ?? itens.FirstOrDefault();
                carregando = false;
            }

            var robo = RoboTela;
            PainelRobos.Visibility = robo == null ? Visibility.Collapsed : Visibility.Visible;
            SemRobos.Visibility = robo == null ? Visibility.Visible : Visibility.Collapsed;
            if (robo == null) return;
            roboDaTela = robo.Id;

            bool conectado = robo.Conectado;
            TituloRobos.Text = NomeRobo(robo);
            var usuario = robo.NomeInsta;
            SubRobos.Text = conectado
                ? (string.IsNullOrWhiteSpace(usuario) ? "Instagram conectado" : "@" + usuario.TrimStart('@'))
                : "Instagram não conectado — entre na aba Contas";
            TextoSeloRobos.Text = conectado ? "Conectado" : "Desconectado";
            TextoSeloRobos.Foreground = new SolidColorBrush(conectado ? Color.FromRgb(0x13, 0x8A, 0x43) : Color.FromRgb(0xB9, 0x1C, 0x1C));
            SeloRobos.Background = new SolidColorBrush(conectado ? Color.FromRgb(0xE6, 0xF8, 0xEC) : Color.FromRgb(0xFE, 0xE2, 0xE2));

            bool rodandoAgora = robo.Rodando;
            EstadoRobos.Text = rodandoAgora ? "Rodando agora" : "Parado";
            DicaRobos.Text = rodandoAgora ? "O robô está fazendo as ações. Acompanhe no Histórico."
                           : (conectado ? "Pronto para iniciar com as ações abaixo." : "Conecte o Instagram deste robô para poder iniciar.");
            BotaoRobos.Content = rodandoAgora ? "Parar robô" : "Iniciar robô";

            if (!tudo) return;

            FotoRobos.ImageSource = conectado ? ParaWpf(robo.Foto) : null;

            var meus = Controles.FindAll(k => k.BotId == robo.Id);
            var nomes = new List<string>();
            if (meus.Any(k => k.ControleActive?.likeCheck == true)) nomes.Add("Curtir");
            if (meus.Any(k => k.ControleActive?.comentCheck == true)) nomes.Add("Comentar");
            if (meus.Any(k => k.ControleActive?.followCheck == true)) nomes.Add("Seguir");
            if (meus.Any(k => k.ControleActive?.unfollowCheck == true)) nomes.Add("Deixar de seguir");
            if (meus.Any(k => k.ControleActive?.directCheck == true)) nomes.Add("Direct");
            if (meus.Any(k => k.ControleActive?.storyCheck == true)) nomes.Add("Ver stories");
            AcoesRobos.ItemsSource = nomes;
            SemAcoesRobos.Visibility = nomes.Count == 0 ? Visibility.Visible : Visibility.Collapsed;

            var acoes = meus.FirstOrDefault(k => k.Actions != null)?.Actions;
            int pubs = acoes == null ? 0 :
                (acoes.LikeAction.SetHashtags.Concat(acoes.FollowAction.SetHashtags).Distinct().Count()
               + acoes.LikeAction.SetFollowsUsers.Concat(acoes.FollowAction.SetFollowsUsers).Distinct().Count());
            int limite = (int)(meus.FirstOrDefault()?.QuantActions ?? 0);
            int segundos = instabotgram.Constants.ConstantsConfig.saveSettings.Settings?.DelayAction?.Like ?? 0;
            ResumoRobos.Text = nomes.Count == 0 ? "Ainda não escolhido."
                : $"{pubs} alvo(s) · uma ação a cada {segundos} s" + (limite > 0 ? $" · para após {limite} por tipo" : "");
        }

        private static ImageSource ParaWpf(System.Drawing.Image img)
        {
            if (img == null) return null;
            try
            {
                using (var ms = new MemoryStream())
                {
                    img.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                    ms.Position = 0;
                    var bmp = new BitmapImage();
                    bmp.BeginInit();
                    bmp.CacheOption = BitmapCacheOption.OnLoad;
                    bmp.StreamSource = ms;
                    bmp.EndInit();
                    bmp.Freeze();
                    return bmp;
                }
            }
            catch { return null; }
        }

        /// <summary>Espelha a escolha da aba Robôs na combo da aba Ação</summary>
        private void EscolherNaLista(int id)
        {
            foreach (ComboBoxItem c in ListaRobos.Items)
                if ((c.Tag as instabotgram.View.BotView)?.Id == id) { ListaRobos.SelectedItem = c; break; }
        }

        private void ListaTelaRobos_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (carregando || !(ListaTelaRobos.SelectedItem is ItemConexao item)) return;
            roboDaTela = item.Id;
            EscolherNaLista(item.Id);
            AtualizarRobos(true);
        }

        private void IniciarRobos_Click(object sender, RoutedEventArgs e)
        {
            var robo = RoboTela;
            if (robo == null) return;
            EscolherNaLista(robo.Id);
            Iniciar_Click(sender, e);            // mesmo cuidado de Iniciar (conta conectada + ação marcada)
            if (TelaRobos.Visibility == Visibility.Visible) AtualizarRobos(true);
        }

        private void MudarAcoes_Click(object sender, RoutedEventArgs e)
        {
            var robo = RoboTela;
            if (robo != null) EscolherNaLista(robo.Id);
            MenuAcoes.IsChecked = true;
        }

        private void ContaRobos_Click(object sender, RoutedEventArgs e)
        {
            var robo = RoboTela;
            if (robo != null) EscolherNaLista(robo.Id);
            MenuContas.IsChecked = true;
            if (robo != null) SelecionarConexao(robo.Id);
        }

        private void AvancadoRobos_Click(object sender, RoutedEventArgs e)
        {
            // Edição avançada do robô: usa o formulário que já existia
            RoboTela?.EditarAvancado();
            AtualizarRobos(tudo: true);
        }

        private void NovoRoboTela_Click(object sender, RoutedEventArgs e)
        {
            NovoRobo_Click(sender, e);            // usa o cadastro que já existia
            roboDaTela = RoboAtual?.Id;
            ListaTelaRobos.ItemsSource = null;    // força reconstruir a barra da esquerda
            AtualizarRobos(true);
        }

        private void RemoverRobos_Click(object sender, RoutedEventArgs e)
        {
            var robo = RoboTela;
            if (robo == null) return;
            if (robo.Rodando)
            {
                Aviso.Show(this, "Pare o robô antes de remover.", Title);
                return;
            }
            if (Aviso.Show(this, $"Remover o Robô {robo.Id}? A conta do Instagram dele sai deste programa e as ações dele são apagadas.",
                    Title, MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
                return;

            robo.Remover();
            roboDaTela = null;
            ListaTelaRobos.ItemsSource = null;
            CarregarRobos();
            AtualizarRobos(true);
        }

        // ─── Página Configurações ───────────────────────────────────

        private bool lendoCfg;

        private void MostrarConfig()
        {
            lendoCfg = true;
            var delay = Ajustes().DelayAction;
            CfgCurtir.Value = delay.Like;
            CfgComentar.Value = delay.Comment;
            CfgSeguir.Value = delay.Follow;
            CfgDeixar.Value = delay.UnFollow;
            CfgDirect.Value = delay.Direct;
            CfgStories.Value = delay.Storie;
            CfgVersao.Text = "Versão " + Atualizador.Atual?.ToString();
            lendoCfg = false;
        }

        private void Cfg_Mudou(object sender, RoutedPropertyChangedEventArgs<double> e) => Cfg_Mudou(sender, (RoutedEventArgs)e);

        private void Cfg_Mudou(object sender, SelectionChangedEventArgs e) => Cfg_Mudou(sender, (RoutedEventArgs)e);

        private void Cfg_Mudou(object sender, RoutedEventArgs e)
        {
            if (lendoCfg || TelaConfig == null || TelaConfig.Visibility != Visibility.Visible) return;
            Ajustes().DelayAction = new instabotgram.Model.ModelDelay
            {
                Like = (int)CfgCurtir.Value,
                Comment = (int)CfgComentar.Value,
                Follow = (int)CfgSeguir.Value,
                UnFollow = (int)CfgDeixar.Value,
                Direct = (int)CfgDirect.Value,
                Storie = (int)CfgStories.Value
            };
            instabotgram.Constants.ConstantsConfig.saveSettings.Save();
        }

        /// <summary>Configurações gerais, com tempos padrão quando ainda não existem.</summary>
        private instabotgram.Model.ModelSettings Ajustes()
        {
            var geral = instabotgram.Constants.ConstantsConfig.saveSettings.Settings
                ?? (instabotgram.Constants.ConstantsConfig.saveSettings.Settings = new instabotgram.Model.ModelSettings());
            if (geral.DelayAction == null)
                geral.DelayAction = new instabotgram.Model.ModelDelay { Like = 20, Comment = 20, Follow = 20, UnFollow = 20, Direct = 20, Storie = 20 };
            return geral;
        }

        private async void CfgAtualizar_Click(object sender, RoutedEventArgs e)
        {
            await Atualizador.Procurar(this, false);
        }

        private void CfgSite_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(new ProcessStartInfo("https://fornecedor.example/fennerex/") { UseShellExecute = true });
        }

        private void CfgOpiniao_Click(object sender, RoutedEventArgs e)
        {
            var versao = Assembly.GetExecutingAssembly().GetName().Version;
            var endereco = "https://fornecedor.example/feedback/?ferramenta=fennerex&origem=app&versao="
                + Uri.EscapeDataString(versao == null ? "" : versao.ToString(3));
            try { Process.Start(new ProcessStartInfo(endereco) { UseShellExecute = true }); }
            catch { }
        }

        // ─── Itens das listas ───────────────────────────────────────

        private class ItemConexao
        {
            public int Id { get; set; }
            public string Titulo { get; set; }
            public string Situacao { get; set; }
            public Brush Cor { get; set; }
        }

        private class ItemHistorico
        {
            public DateTime Hora { get; set; }
            public string HoraTexto => Hora.Date == DateTime.Today ? Hora.ToString("HH:mm:ss") : Hora.ToString("dd/MM HH:mm");
            public string Robo { get; set; }
            public Visibility VerRobo => string.IsNullOrEmpty(Robo) ? Visibility.Collapsed : Visibility.Visible;
            public string RoboCurto => string.IsNullOrEmpty(Robo) ? "" : Robo + "  ·  ";
            public string Texto { get; set; }
            public string Tipo { get; set; }

            private bool Passo => Tipo == "passo";

            public string Icone => Tipo == "ok" ? "\uE73E" : Tipo == "erro" ? "\uE711" : Tipo == "aviso" ? "\uE7BA" : "\uE946";
            public Visibility VerIcone => Passo ? Visibility.Collapsed : Visibility.Visible;
            public double TamanhoPonto => Passo ? 10 : 22;
            public Thickness BordaPonto => Passo ? new Thickness(2) : new Thickness(0);

            public Brush Cor => Pincel(Tipo == "ok" ? "#15803D" : Tipo == "erro" ? "#B91C1C" : Tipo == "aviso" ? "#B45309" : Passo ? "#8638E7" : "#475569");
            public Brush Fundo => Pincel(Tipo == "ok" ? "#DCFCE7" : Tipo == "erro" ? "#FEE2E2" : Tipo == "aviso" ? "#FEF3C7" : Passo ? "#FFFFFF" : "#EEF2F6");
            public double TamanhoTexto => Passo ? 12.5 : 14;
            public FontWeight Peso => Tipo == "ok" || Tipo == "erro" ? FontWeights.SemiBold : FontWeights.Normal;
            public Brush CorTexto => Pincel(Passo ? "#5A6274" : "#1B2235");

            private static Brush Pincel(string hex)
            {
                var pincel = (Brush)new BrushConverter().ConvertFromString(hex);
                pincel.Freeze();
                return pincel;
            }
        }
    }
}
