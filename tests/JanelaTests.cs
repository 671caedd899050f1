/*
 * Checks two window-side helpers, each run through Ui.Rodar. The first runs a bot with Passos
 * listening and expects only the run's own step lines to become Passo events, not other lines
 * written to the console. The second applies Retema to a dark form and checks the light colours
 * given to the form, a button and a text box.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using FenneRex.WPF;
using instabotgram.Constants;
using Stubs;
using Xunit;

namespace FenneRex.Tests
{
    public class JanelaTests
    {
        [Fact]
        public void Passos_LinhaDoRoboViraPasso_ForaDaListaOuSensivelNao() => Ui.Rodar(() =>
        {
            Cenario.Novo(s =>
            {
                s.perfis.AddRange(new[] { Cenario.Perfil("robo"), Cenario.Perfil("ana") });
                s.posts.Add(new Post { id = "a1", autor = "ana", tags = { "praia" } });
            });
            var robo = Cenario.Robo("robo");
            // The like entry's hashtag "praia" matches the tag of post a1, so the run has a post
            // to like.
            Cenario.Entrada(robo, a => a.likeCheck = true, m =>
            {
                m.LikeAction.Hashtags = true;
                m.LikeAction.SetHashtags.Add("praia");
            });
            var passos = new List<string>();
            Action<string> ouvir = passos.Add;
            // Console.Out is saved because the test restores it afterwards, so later tests keep
            // writing to the original console even if Passos.Ligar replaced it.
            var console = Console.Out;
            Passos.Passo += ouvir;
            try
            {
                Passos.Ligar();
                Cenario.Rodar(robo);
                Console.WriteLine("Abrindo a página interna");
                Console.WriteLine("✅ token guardado");
                Console.WriteLine("❌ senha recusada");
            }
            finally
            {
                Passos.Passo -= ouvir;
                Console.SetOut(console);
            }

            // Exactly two steps are expected, in order; the three hand-written lines, one plain
            // and two marked with ✅ and ❌, must add nothing.
            Assert.Equal(new[] { "Trabalhando em curtir", "Terminou todas as tarefas" }, passos);
        });

        [Fact]
        public void Retema_FormEscuro_FundoClaroBotaoNaMarcaCampoClaro() => Ui.Rodar(() =>
        {
            using (var form = new Form { BackColor = Color.FromArgb(30, 30, 30) })
            {
                var botao = new Button { BackColor = Color.FromArgb(255, 128, 0) };
                var campo = new TextBox { BackColor = Color.FromArgb(45, 45, 45) };
                form.Controls.AddRange(new Control[] { botao, campo });

                // The form starts dark grey (30,30,30), the button orange and the text box dark
                // (45,45,45); each should come out recoloured.
                Retema.Aplicar(form);

                Assert.Equal(Color.FromArgb(242, 245, 244).ToArgb(), form.BackColor.ToArgb());
                Assert.Equal(Retema.Marca.ToArgb(), botao.BackColor.ToArgb());
                Assert.Equal(Color.White.ToArgb(), botao.ForeColor.ToArgb());
                Assert.Equal(Color.FromArgb(243, 247, 246).ToArgb(), campo.BackColor.ToArgb());
            }
        });
    }
}
