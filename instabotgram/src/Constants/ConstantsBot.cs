using System.Collections.Generic;
using instabotgram.Model;
using instabotgram.View;

namespace instabotgram.Constants
{
    public static class ConstantsBot
    {
        private static List<BotView> robos;

        /// <summary>Um robô por pasta de navegador, lidas no primeiro uso; null faz ler de novo.</summary>
        public static List<BotView> botView
        {
            get => robos ?? (robos = BotView.Carregar());
            set => robos = value;
        }

        /// <summary>A mesma lista das configurações salvas.</summary>
        public static List<ModelBotControl> listaBotControls
        {
            get => ConstantsConfig.saveSettings.listaBotControls;
            set => ConstantsConfig.saveSettings.listaBotControls = value;
        }
    }
}
