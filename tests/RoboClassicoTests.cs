/*
 * Tests the classic bot manager through the static ConstantsBot, ConstantsFrames and
 * ConstantsConfig state, each test starting from Cenario.Novo. Several tests set
 * ConstantsBot.botView or ConstantsConfig.saveSettings to null and read it again; the property is
 * then rebuilt on the next read, so the asserts check what was saved, not the copy in memory.
 * Together they cover bot numbering, browser tab login, saving settings, null values in
 * settings.json, removing a bot, and writing to the log.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using instabotgram.Constants;
using instabotgram.Control.menu;
using instabotgram.Model;
using Xunit;

namespace FenneRex.Tests
{
    public class RoboClassicoTests
    {
        [Fact]
        public void NovoRobo_ProximoNumero_VoltaAoRecarregar() => Ui.Rodar(() =>
        {
            Cenario.Novo();
            ConstantsFrames.bots.addNewBotFunction();
            ConstantsFrames.bots.addNewBotFunction();

            // Clearing botView makes the next read rebuild it; the two new bots must come back
            // with ids 1 and 2.
            ConstantsBot.botView = null;
            Assert.Equal(new[] { 1, 2 }, ConstantsBot.botView.Select(r => r.Id));
        });

        [Fact]
        public void Navegador_AbaDoRobo_LoginPelaPagina() => Ui.Rodar(() =>
        {
            Cenario.Novo(s => s.perfis.Add(Cenario.Perfil("ana")));
            ConstantsFrames.bots.addNewBotFunction();
            var robo = ConstantsBot.botView.Single();

            ConstantsFrames.browsers.addNewBrowserFunction("Robô 1", 1);
            // The tab opened for bot 1 must be selected and named by the bot id as text.
            Assert.Equal("1", ConstantsFrames.browsers.tabsBrowsers.SelectedTab.Name);

            // Entrar returns the error text, or an empty string on success. The empty and wrong
            // passwords give different messages, and neither connects the bot.
            Assert.Equal("Preencha o usuário e a senha.", Cenario.Entrar(1, "ana", ""));
            Assert.Equal("Usuário ou senha incorretos.", Cenario.Entrar(1, "ana", "errada"));
            Assert.False(robo.Conectado);

            // "s-ana" is the password accepted for the scenario profile "ana"; logging in connects
            // the bot and sets its user.
            Assert.Equal("", Cenario.Entrar(1, "ana", "s-ana"));
            Assert.True(robo.Conectado);
            Assert.Equal("ana", robo.Usuario);
            // The connection must still show after botView is rebuilt.
            ConstantsBot.botView = null;
            Assert.True(ConstantsBot.botView.Single().Conectado);
        });

        [Fact]
        public void Configuracoes_SalvasVoltamAoCarregar() => Ui.Rodar(() =>
        {
            Cenario.Novo();
            var salvo = ConstantsConfig.saveSettings;
            salvo.Settings.DelayAction = new ModelDelay { Like = 7, Storie = 9 };
            var entrada = new ModelBotControl { BotId = 3, QuantActions = 40 };
            entrada.ControleActive.storyCheck = true;
            entrada.Actions.LikeAction.SetHashtags.Add("praia");
            entrada.Actions.StoriesAction.LimitStorie = 2;
            entrada.Fluxo.list.Add("bia");
            salvo.listaBotControls.Add(entrada);
            salvo.Save();

            // Nulling saveSettings after Save means the next reads must load it again. The delays,
            // story check, action count, hashtag, story limit and flow list must all survive the
            // round trip.
            ConstantsConfig.saveSettings = null;
            var lida = ConstantsBot.listaBotControls.Single();
            Assert.Equal(7, ConstantsConfig.saveSettings.Settings.DelayAction.Like);
            Assert.Equal(9, ConstantsConfig.saveSettings.Settings.DelayAction.Storie);
            Assert.True(lida.ControleActive.storyCheck);
            Assert.Equal(40, lida.QuantActions);
            Assert.Equal(new[] { "praia" }, lida.Actions.LikeAction.SetHashtags);
            Assert.Equal(2, lida.Actions.StoriesAction.LimitStorie);
            Assert.Equal(new[] { "bia" }, lida.Fluxo.list);
        });

        [Fact]
        public void Configuracoes_NulosDoArquivoNaoApagamAcoes() => Ui.Rodar(() =>
        {
            Cenario.Novo();
            // The file sets LikeAction and DirectMessages to null; loading must still give empty
            // collections, since Assert.Empty fails on null.
            File.WriteAllText(Path.Combine(ConstantsConfig.appData, "settings.json"),
                "{\"listaBotControls\":[{\"BotId\":1,\"Actions\":{\"LikeAction\":null,\"DirectAction\":{\"DirectMessages\":null}}}]}");

            var acoes = ConstantsBot.listaBotControls.Single().Actions;
            Assert.Empty(acoes.LikeAction.SetHashtags);
            Assert.Empty(acoes.DirectAction.DirectMessages);
        });

        [Fact]
        public void Remover_TiraRoboEntradasAbaESessao() => Ui.Rodar(() =>
        {
            Cenario.Novo(s => s.perfis.Add(Cenario.Perfil("ana")));
            var robo = Cenario.Robo("ana");
            var outro = Cenario.Robo("ana");
            Cenario.Entrada(robo, a => a.likeCheck = true, m => { });
            Cenario.Entrada(outro, a => a.likeCheck = true, m => { });
            // By this point the robot has a browser folder under appData named by its id.
            var pasta = Path.Combine(ConstantsConfig.appData, "navegadores", robo.Id.ToString());
            Assert.True(Directory.Exists(pasta));

            // Removing one robot must take away its entry, tab and folder, while the second robot
            // on the same profile stays. After both properties are rebuilt, only that second
            // robot's id is left.
            robo.Remover();

            Assert.DoesNotContain(robo, ConstantsBot.botView);
            Assert.Null(ConstantsFrames.browsers.tabsBrowsers.TabPages[robo.Id.ToString()]);
            Assert.False(Directory.Exists(pasta));
            ConstantsConfig.saveSettings = null;
            ConstantsBot.botView = null;
            Assert.Equal(new[] { outro.Id }, ConstantsBot.listaBotControls.Select(c => c.BotId));
            Assert.Equal(new[] { outro.Id }, ConstantsBot.botView.Select(r => r.Id));
        });

        [Fact]
        public void Registro_LinhaChegaComTipo_LimparEsvazia() => Ui.Rodar(() =>
        {
            Cenario.Novo();
            var recebidas = new List<(string, string)>();
            Action<string, string> ouvir = (texto, tipo) => recebidas.Add((texto, tipo));
            // The Guid keeps the line unique, so finding it in FenneRex.log cannot match an
            // earlier run.
            var linha = "[ Robô - 1 ] = Curtiu o post de @bia " + Guid.NewGuid();
            Logs.Registrado += ouvir;
            try { Logs.Escrever(linha, "Success"); }
            finally { Logs.Registrado -= ouvir; }

            // Escrever must raise Registrado once with the text and type, append the line to the
            // log file, and add a list entry ending in "[Success] " and the text.
            Assert.Equal(new[] { (linha, "Success") }, recebidas);
            Assert.Contains(linha, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FenneRex.log")));
            var lista = (ListBox)ConstantsFrames.logs.Controls[0];
            Assert.Contains(lista.Items.Cast<string>(), l => l.EndsWith("[Success] " + linha));

            // LimparTudo must leave the log list empty.
            ConstantsFrames.logs.LimparTudo();
            Assert.Empty(lista.Items);
        });
    }
}
