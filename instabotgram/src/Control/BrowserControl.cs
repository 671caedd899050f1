/*
 * Hosts one robot's browser in its tab and runs that robot's saved entries against Instagram
 * through it. Executar takes the entries carrying this robot's id in flow order and asks Acao
 * which action each one marks and whom it reaches. It then handles each person in turn with waits,
 * pause checks and cancellation, and logs every success or failure. People already handled go into
 * the entry's Fluxo.list under SaveSettings.trava, so later runs skip them and Save never reads a
 * list halfway through a change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using instabotgram.Constants;
using instabotgram.Control.menu;
using instabotgram.Model;
using instabotgram.View;
using Stubs;

namespace instabotgram.Control
{
    /// <summary>O navegador de um robô, na aba dele: é por ele que o robô age no Instagram.</summary>
    public class BrowserControl : UserControl
    {
        /// <summary>Cada passo de um robô: o número dele e o que está fazendo.</summary>
        public static event Action<int, string> Etapa;

        /// <summary>
        /// One Random serves all robots, so Sortear locks on it, because Random is not thread-safe
        /// and the runs happen off the UI thread.
        /// </summary>
        private static readonly Random sorteio = new Random();
        private readonly int id;
        private readonly Navegador navegador;

        public BrowserControl(int id)
        {
            this.id = id;
            navegador = new Navegador(BotView.PastaDo(id)) { Dock = DockStyle.Fill };
            Controls.Add(navegador);
        }

        internal void Recarregar() => navegador.Recarregar();

        /// <summary>As entradas do robô na ordem do fluxo; fora da thread da tela, e para quando pedido.</summary>
        internal async Task Executar(CancellationToken parar)
        {
            // primeira spans all entries, so only the very first action of a run skips the wait.
            // The first person of the second entry still waits that entry's delay.
            bool primeira = true;
            try
            {
                // Without a logged-in user, this throw lands in the general catch, is logged, and
                // the run ends with nothing done.
                var eu = navegador.Usuario ?? throw new InvalidOperationException("o Instagram deste robô não está conectado.");
                // The entries are copied with ToList, so changes to the shared list do not disturb
                // the loop. OrderBy is stable, so entries with the same indice keep their saved
                // order.
                var entradas = ConstantsBot.listaBotControls.Where(c => c.BotId == id).OrderBy(c => c.Fluxo.indice).ToList();
                foreach (var entrada in entradas)
                {
                    var acao = Acao(entrada, eu);
                    if (acao == null)
                        continue;
                    var (nome, passo, feito, segundos, alvos, fazer) = acao.Value;
                    Console.WriteLine("Começou: " + nome);
                    int feitos = 0;
                    foreach (var pessoa in alvos)
                    {
                        // feitos counts only successes, so failures do not use up the limit. A
                        // QuantActions of 0 breaks before the first person, but Acao has already
                        // gathered the targets by then.
                        if (feitos >= entrada.QuantActions)
                            break;
                        // People already served are skipped before any wait, so a repeated run
                        // carries on with those who remain.
                        if (entrada.Fluxo.list.Contains(pessoa))
                            continue;
                        // The wait is this entry's own delay in seconds: with Like set to 30, two
                        // likes are 30 s apart. Cancelling during the wait throws
                        // OperationCanceledException.
                        if (!primeira)
                            await Task.Delay(TimeSpan.FromSeconds(segundos), parar);
                        primeira = false;
                        // While the PC is resting, the loop polls every 200 ms and can still be
                        // cancelled.
                        while (Repouso.Dormindo)
                            await Task.Delay(200, parar);
                        parar.ThrowIfCancellationRequested();

                        Etapa?.Invoke(id, passo + " @" + pessoa);
                        try
                        {
                            // If the action throws for one person, for example because they have
                            // no posts or there is no text to send, only that person is logged as
                            // a failure and the loop moves on.
                            fazer(pessoa);
                            lock (SaveSettings.trava)
                                entrada.Fluxo.list.Add(pessoa);
                            feitos++;
                            Logs.Escrever($"[ Robô - {id} ] = {feito} @{pessoa}", "Success");
                        }
                        catch (Exception ex)
                        {
                            Logs.Escrever($"[ Robô - {id} ] = Falha ao {nome} @{pessoa}: {ex.Message}", "Error");
                        }
                    }
                }
                Console.WriteLine("Todas as tarefas foram concluídas!");
            }
            catch (OperationCanceledException)
            {
                // Cancellation from any delay or from the explicit check ends the run without
                // writing to the log.
                Console.WriteLine("Task cancelled by user");
            }
            catch (Exception ex)
            {
                Logs.Escrever($"[ Robô - {id} ] = Erro: {ex.Message}", "Error");
            }
        }

        /// <summary>A ação que a entrada marca: o nome, os textos, a espera, quem ela alcança e o que faz com cada um.</summary>
        private (string, string, string, int, IEnumerable<string>, Action<string>)? Acao(ModelBotControl entrada, string eu)
        {
            // Only the first flag that is set counts, in the order like, comment, follow,
            // unfollow, direct, stories. An entry with no flag returns null and is skipped.
            var a = entrada.Actions;
            var marca = entrada.ControleActive;
            var espera = ConstantsConfig.saveSettings.Settings?.DelayAction ?? new ModelDelay();
            if (marca.likeCheck)
                return ("curtir", "❤ Curtindo o post mais novo de", "Curtiu o post de", espera.Like,
                    Publico(a.LikeAction, a.LikeAction.FollowsUsers, eu), p => navegador.Curtir(MaisNovo(p)));
            if (marca.comentCheck)
                return ("comentar", "💬 Comentando o post mais novo de", "Comentou no post de", espera.Comment,
                    Publico(a.CommentAction, a.CommentAction.FollowsUsers, eu), p => navegador.Comentar(MaisNovo(p), Sortear(a.CommentAction.Comments)));
            if (marca.followCheck)
            {
                var seguir = a.FollowAction;
                // Except removes anyone the account already follows, and it also drops repeated
                // names.
                var jaSegue = navegador.Seguindo(eu);
                var quem = seguir.AllFollows ? navegador.Seguidores(eu) : Publico(seguir, seguir.UserFollowers, eu);
                return ("seguir", "👤 Seguindo", "Seguiu", espera.Follow, quem.Except(jaSegue), navegador.Seguir);
            }
            if (marca.unfollowCheck)
            {
                var segue = navegador.Seguindo(eu);
                // All reaches everyone the account follows, NotFollow reaches only those who do
                // not follow back, and with neither set the list is empty.
                var quem = a.UnFollowAction.All ? segue
                    : a.UnFollowAction.NotFollow ? segue.Except(navegador.Seguidores(eu)) : Enumerable.Empty<string>();
                return ("deixar de seguir", "👥 Deixando de seguir", "Deixou de seguir", espera.UnFollow, quem, navegador.DeixarDeSeguir);
            }
            if (marca.directCheck)
            {
                var direct = a.DirectAction;
                // The unanswered option groups messages by the other person in each conversation
                // and keeps the conversations whose Last message, in the order Directs returns
                // them, was not sent by the account.
                var quem = new List<string>();
                // Sem resposta: a última mensagem da conversa é da outra pessoa
                if (direct.NotifyInbox)
                    quem.AddRange(navegador.Directs().GroupBy(m => m.de == eu ? m.para : m.de).Where(c => c.Last().de != eu).Select(c => c.Key));
                if (direct.Allfollows)
                    quem.AddRange(navegador.Seguindo(eu));
                if (direct.AllFollowers)
                    quem.AddRange(navegador.Seguidores(eu));
                // Distinct removes people picked by more than one option.
                return ("mandar Direct", "📨 Mandando Direct para", "Mandou Direct para", espera.Direct, quem.Distinct(),
                    p => navegador.MandarDirect(p, Sortear(direct.DirectMessages)));
            }
            if (marca.storyCheck)
            {
                var st = a.StoriesAction;
                // Only followed accounts that have at least one story are reached, and StoriesDe
                // is called again inside the action.
                return ("ver stories", "👀 Vendo os stories de", "Viu os stories de", espera.Storie,
                    navegador.Seguindo(eu).Where(p => navegador.StoriesDe(p).Any()), p =>
                    {
                        // Up to LimitStorie stories are viewed, each with an optional like and one
                        // reply: the emoji if EmogiFollowed is set, otherwise a drawn comment if
                        // CommentFollowed is set, otherwise null.
                        foreach (var story in navegador.StoriesDe(p).Take(st.LimitStorie))
                            navegador.VerStory(story.id, st.LikeFollowed,
                                st.EmogiFollowed ? st.Emogi : st.CommentFollowed ? Sortear(st.Comments) : null);
                    });
            }
            return null;
        }

        /// <summary>Quem o público encontra: por local, hashtag, quem engaja nos perfis e os seguidores dos perfis.</summary>
        private IEnumerable<string> Publico(ModelPublico publico, bool seguidores, string eu)
        {
            var quem = new List<string>();
            if (publico.Location)
                quem.AddRange(publico.SetLocation.SelectMany(navegador.PostsDoLocal).Select(p => p.autor));
            if (publico.Hashtags)
                quem.AddRange(publico.SetHashtags.SelectMany(navegador.PostsDaHashtag).Select(p => p.autor));
            if (publico.ProfileUsers)
                quem.AddRange(publico.SetProfileUsers.SelectMany(navegador.PostsDe)
                    .SelectMany(p => p.curtidas.Concat(p.comentarios.Select(c => c.autor))));
            if (seguidores)
                quem.AddRange(publico.SetFollowsUsers.SelectMany(navegador.Seguidores));
            // The account itself and any repeats are removed, since one person can be found
            // through several sources.
            return quem.Where(p => p != eu).Distinct();
        }

        /// <summary>
        /// The first post returned is taken as the newest, and a person with no posts throws, which
        /// Executar logs as a failure for that person.
        /// </summary>
        private string MaisNovo(string pessoa) =>
            navegador.PostsDe(pessoa).FirstOrDefault()?.id ?? throw new InvalidOperationException("não tem posts.");

        private static string Sortear(List<string> linhas)
        {
            // An empty list throws, so the per-person catch logs a failure instead of the robot
            // sending nothing.
            if (linhas.Count == 0)
                throw new InvalidOperationException("não há texto para mandar.");
            lock (sorteio)
                return linhas[sorteio.Next(linhas.Count)];
        }
    }
}
