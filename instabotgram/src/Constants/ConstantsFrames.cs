using instabotgram.Control.menu;
using instabotgram.View;

namespace instabotgram.Constants
{
    public static class ConstantsFrames
    {
        private static TelaPrincipal tela;

        /// <summary>A tela clássica; criada de novo se foi fechada.</summary>
        public static TelaPrincipal main => tela == null || tela.IsDisposed ? (tela = new TelaPrincipal()) : tela;
        public static Bots bots => main.bots;
        public static Browsers browsers => main.browsers;
        public static Logs logs => main.logs;

        /// <summary>Ao fechar o programa: para todos os robôs, salva e fecha a tela clássica.</summary>
        public static void Encerrar()
        {
            foreach (var robo in ConstantsBot.botView)
                if (robo.Rodando) robo.AlternarRobo();
            ConstantsConfig.saveSettings.Save();
            tela?.Close();
        }
    }
}
