/*
 * End-to-end tests that seed the JSON site, log a robot in through its browser page, add entries
 * and run the robot. Each test then reads the site file to check what was liked, commented,
 * followed, unfollowed, messaged or viewed. Every test body runs on the shared UI thread through
 * Ui.Rodar and starts with a new scenario, so each one works on its own folder and site file. The
 * last three tests cover control of a run: the sleep mode, stopping one robot and closing all of
 * them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using instabotgram.Constants;
using instabotgram.Model;
using Stubs;
using Xunit;

namespace FenneRex.Tests
{
    public class ExecucaoTests
    {
        /// <summary>
        /// A null tag gives a post with no tags, which matches no hashtag search; cidade and lugar
        /// stay null unless they are given.
        /// </summary>
        private static Post PostDe(string id, string autor, string tag = null, string cidade = null, string lugar = null) =>
            new Post { id = id, autor = autor, tags = tag == null ? new List<string>() : new List<string> { tag }, cidade = cidade, lugar = lugar };

        private static List<Post> Posts() => Instagram.Ler(s => s.posts);

        /// <summary>
        /// Checks only likes by the account named robo, and Single throws if the id is missing or
        /// repeated.
        /// </summary>
        private static bool Curtiu(string post) => Posts().Single(p => p.id == post).curtidas.Contains("robo");

        private static List<string> Segue(string perfil) => Instagram.Ler(s => s.Perfil(perfil).seguindo);

        [Fact]
        public void Curtir_HashtagELocal_UmaVezPorAutor_AteOLimite_SegundaRodadaPulaFeitos() => Ui.Rodar(() =>
        {
            Cenario.Novo(s =>
            {
                s.perfis.AddRange(new[] { "robo", "ana", "bia", "caio" }.Select(u => Cenario.Perfil(u)));
                // Hashtag praia finds a1, b1 (its "#Praia" matches once the # is trimmed and case
                // is ignored) and r1, and location Santos|Orla finds c1. The asserts below expect
                // ana's newest post a2 to be liked rather than the match a1, and the account's own
                // r1 to be skipped.
                s.posts.AddRange(new[] { PostDe("a1", "ana", "praia"), PostDe("a2", "ana"), PostDe("b1", "bia", "#Praia"),
                    PostDe("c1", "caio", cidade: "Santos", lugar: "Orla"), PostDe("r1", "robo", "praia") });
            });
            var robo = Cenario.Robo("robo");
            var entrada = Cenario.Entrada(robo, a => a.likeCheck = true, m =>
            {
                m.LikeAction.Hashtags = m.LikeAction.Location = true;
                m.LikeAction.SetHashtags.Add("praia");
                m.LikeAction.SetLocation.Add("Santos|Orla");
            }, limite: 2);

            Cenario.Rodar(robo);
            // Three authors qualify, ana, bia and caio, and the limit of 2 lets exactly two of
            // them get a like.
            Assert.Equal(2, new[] { "a2", "b1", "c1" }.Count(Curtiu));
            Assert.False(Curtiu("a1") || Curtiu("r1"));
            // Fluxo.list holds the authors already handled, two after this run.
            Assert.Equal(2, entrada.Fluxo.list.Count);

            // Desfaz as curtidas no site: a segunda rodada não volta a quem já está no fluxo
            var primeiros = entrada.Fluxo.list.ToList();
            Instagram.Mudar(s => s.posts.ForEach(p => p.curtidas.Clear()));
            Cenario.Rodar(robo);
            // Only the author left out of the first run should be liked now. For example, if the
            // first run took ana and bia, only caio's c1 gets robo's like.
            Assert.Equal(new[] { "ana", "bia", "caio" }.Except(primeiros), Posts().Where(p => p.curtidas.Contains("robo")).Select(p => p.autor));
        });

        [Fact]
        public void Comentar_UmaLinhaDosComentarios() => Ui.Rodar(() =>
        {
            Cenario.Novo(s =>
            {
                s.perfis.AddRange(new[] { Cenario.Perfil("robo"), Cenario.Perfil("ana") });
                s.posts.AddRange(new[] { PostDe("a1", "ana"), PostDe("a2", "ana", "praia") });
            });
            var robo = Cenario.Robo("robo");
            Cenario.Entrada(robo, a => a.comentCheck = true, m =>
            {
                m.CommentAction.Hashtags = true;
                m.CommentAction.SetHashtags.Add("praia");
                m.CommentAction.Comments.AddRange(new[] { "Lindo!", "Que foto!" });
            });

            Cenario.Rodar(robo);
            // Only a2 carries the tag, and Single asserts that it got exactly one comment even
            // though the limit is the default 100.
            var comentario = Posts().Single(p => p.id == "a2").comentarios.Single();
            Assert.Equal("robo", comentario.autor);
            // The text is drawn from the list, so either line is accepted.
            Assert.Contains(comentario.texto, new[] { "Lindo!", "Que foto!" });
        });

        [Fact]
        public void Seguir_DeVoltaSeguidores_EQuemEngajaNoPerfil() => Ui.Rodar(() =>
        {
            Cenario.Novo(s =>
            {
                // robo already follows ana, while ana and bia follow robo. On caio's post c1, duda
                // liked it and edu commented.
                s.perfis.AddRange(new[] { Cenario.Perfil("robo", "ana"), Cenario.Perfil("ana", "robo"), Cenario.Perfil("bia", "robo"),
                    Cenario.Perfil("caio"), Cenario.Perfil("duda"), Cenario.Perfil("edu") });
                var post = PostDe("c1", "caio");
                post.curtidas.Add("duda");
                post.comentarios.Add(new Comentario { autor = "edu", texto = "oi" });
                s.posts.Add(post);
            });
            var robo = Cenario.Robo("robo");
            Cenario.Entrada(robo, a => a.followCheck = true, m => m.FollowAction.AllFollows = true);
            Cenario.Entrada(robo, a => a.followCheck = true, m =>
            {
                m.FollowAction.ProfileUsers = true;
                m.FollowAction.SetProfileUsers.Add("caio");
            });

            Cenario.Rodar(robo);
            // The first entry follows back the followers ana (already followed) and bia, and the
            // second follows duda and edu, who engaged with caio's post. caio himself is not
            // expected in the list.
            Assert.Equal(new[] { "ana", "bia", "duda", "edu" }, Segue("robo").OrderBy(u => u));
        });

        [Fact]
        public void DeixarDeSeguir_QuemNaoSegueDeVolta_DepoisTodos() => Ui.Rodar(() =>
        {
            Cenario.Novo(s => s.perfis.AddRange(new[] { Cenario.Perfil("robo", "ana", "bia"), Cenario.Perfil("ana", "robo"), Cenario.Perfil("bia") }));
            var robo = Cenario.Robo("robo");
            var entrada = Cenario.Entrada(robo, a => a.unfollowCheck = true, m => m.UnFollowAction.NotFollow = true);

            // robo follows ana and bia, but only ana follows back, so NotFollow drops bia alone.
            Cenario.Rodar(robo);
            Assert.Equal(new[] { "ana" }, Segue("robo"));

            // Replacing the UnFollowAction object on the same entry switches its mode for the
            // second run.
            entrada.Actions.UnFollowAction = new ModelUnFollowAction { All = true };
            Cenario.Rodar(robo);
            Assert.Empty(Segue("robo"));
        });

        [Fact]
        public void Direct_SoQuemFicouSemResposta() => Ui.Rodar(() =>
        {
            Cenario.Novo(s =>
            {
                s.perfis.AddRange(new[] { "robo", "ana", "bia", "caio" }.Select(u => Cenario.Perfil(u)));
                // In send order, ana's message has no reply, bia's last exchange ends with robo's
                // reply, and caio wrote again after robo answered, so ana and caio are left
                // unanswered.
                s.directs.AddRange(new[] { ("ana", "robo"), ("bia", "robo"), ("robo", "bia"), ("caio", "robo"), ("robo", "caio"), ("caio", "robo") }
                    .Select(m => new Mensagem { de = m.Item1, para = m.Item2, texto = "oi" }));
            });
            var robo = Cenario.Robo("robo");
            Cenario.Entrada(robo, a => a.directCheck = true, m =>
            {
                m.DirectAction.NotifyInbox = true;
                m.DirectAction.DirectMessages.Add("Obrigado pela mensagem!");
            });

            Cenario.Rodar(robo);
            // Skipping the six seeded messages leaves only those the run sent, since directs keep
            // send order.
            var novas = Instagram.Ler(s => s.directs.Skip(6).ToList());
            // bia is expected to get nothing because robo's reply is the last message with her.
            Assert.Equal(new[] { "ana", "caio" }, novas.Select(m => m.para).OrderBy(u => u));
            Assert.All(novas, m => Assert.Equal("Obrigado pela mensagem!", m.texto));
        });

        [Fact]
        public void Stories_CurteAteOLimiteDeQuemSegue() => Ui.Rodar(() =>
        {
            Cenario.Novo(s =>
            {
                s.perfis.AddRange(new[] { Cenario.Perfil("robo", "ana", "bia"), Cenario.Perfil("ana"), Cenario.Perfil("bia"), Cenario.Perfil("caio") });
                s.stories.AddRange(new[] { ("a1", "ana"), ("a2", "ana"), ("a3", "ana"), ("b1", "bia"), ("c1", "caio") }
                    .Select(x => new Story { id = x.Item1, autor = x.Item2 }));
            });
            var robo = Cenario.Robo("robo");
            Cenario.Entrada(robo, a => a.storyCheck = true, m =>
            {
                m.StoriesAction.LikeFollowed = true;
                m.StoriesAction.LimitStorie = 2;
            });

            Cenario.Rodar(robo);
            var curtidos = Instagram.Ler(s => s.stories.Where(x => x.curtidas.Contains("robo") && x.vistos.Contains("robo")).Select(x => x.id).ToList());
            // robo follows ana and bia but not caio. With LimitStorie 2, ana's first two stories
            // a1 and a2 are viewed and liked but a3 is not, along with bia's b1.
            Assert.Equal(new[] { "a1", "a2", "b1" }, curtidos);
        });

        /// <summary>Um robô que curte os posts de #praia, cinco autores, com a espera dada.</summary>
        private static instabotgram.View.BotView RoboDeCurtir(string usuario, int espera)
        {
            // The delay lives in the shared settings rather than on the robot, so the last value
            // set holds for every robot in the test.
            ConstantsConfig.saveSettings.Settings.DelayAction = new ModelDelay { Like = espera };
            var robo = Cenario.Robo(usuario);
            Cenario.Entrada(robo, a => a.likeCheck = true, m =>
            {
                m.LikeAction.Hashtags = true;
                m.LikeAction.SetHashtags.Add("praia");
            });
            return robo;
        }

        private static void SiteDeCurtir() => Cenario.Novo(s =>
        {
            s.perfis.AddRange(new[] { "robo", "robo2", "p1", "p2", "p3", "p4", "p5" }.Select(u => Cenario.Perfil(u)));
            // Five posts x1 to x5, one per author p1 to p5, all tagged praia, so a run under the
            // default limit of 100 likes all five.
            s.posts.AddRange(Enumerable.Range(1, 5).Select(i => PostDe("x" + i, "p" + i, "praia")));
        });

        private static int Curtidas(string quem) => Posts().Count(p => p.curtidas.Contains(quem));

        [Fact]
        public void Repouso_NadaAteAcordar() => Ui.Rodar(() =>
        {
            SiteDeCurtir();
            Repouso.Dormindo = true;
            var robo = RoboDeCurtir("robo", 0);

            robo.AlternarRobo();
            // The run is on a pool task, so this pause on the UI thread gives it time to act if it
            // were awake.
            Thread.Sleep(600);
            Assert.True(robo.Rodando);
            // While Repouso.Dormindo is true the robot stays running but does nothing.
            Assert.Equal(0, Curtidas("robo"));

            Repouso.Dormindo = false;
            Ui.Esperar(() => !robo.Rodando);
            // Once awake with a delay of 0, the robot likes every author's post and finishes.
            Assert.Equal(5, Curtidas("robo"));
        });

        [Fact]
        public void Parar_AntesDaProximaAcao() => Ui.Rodar(() =>
        {
            SiteDeCurtir();
            var robo = RoboDeCurtir("robo", 30);
            var console = Console.Out;
            var saida = new StringWriter();
            // Console output is captured so that the cancel message can be checked, and the
            // finally block restores the real writer for later tests.
            Console.SetOut(saida);
            try
            {
                robo.AlternarRobo();
                Ui.Esperar(() => Curtidas("robo") == 1);
                // With a delay of 30 between likes, the second toggle arrives before the next
                // like; on a running robot AlternarRobo only cancels its token.
                robo.AlternarRobo();
                Ui.Esperar(() => !robo.Rodando);
            }
            finally { Console.SetOut(console); }

            Assert.Equal(1, Curtidas("robo"));
            // The run reports the cancel on the console instead of failing the test.
            Assert.Contains("Task cancelled by user", saida.ToString());
        });

        [Fact]
        public void Encerrar_ParaTodos() => Ui.Rodar(() =>
        {
            SiteDeCurtir();
            var robos = new[] { RoboDeCurtir("robo", 30), RoboDeCurtir("robo2", 30) };
            foreach (var robo in robos)
                robo.AlternarRobo();
            Ui.Esperar(() => Curtidas("robo") == 1 && Curtidas("robo2") == 1);

            ConstantsFrames.Encerrar();

            Ui.Esperar(() => robos.All(r => !r.Rodando));
            // Summing likes over all posts counts both robots, so 2 means neither one liked again
            // after Encerrar.
            Assert.Equal(2, Posts().Sum(p => p.curtidas.Count));
        });
    }
}
