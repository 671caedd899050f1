using System;
using System.IO;
using instabotgram.Control;

namespace instabotgram.Constants
{
    public static class ConstantsConfig
    {
        /// <summary>A pasta do programa nos dados do usuário; os testes apontam outra.</summary>
        public static string appData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "FenneRex");

        private static SaveSettings salvo;

        /// <summary>As configurações, lidas do arquivo no primeiro uso; null faz ler de novo.</summary>
        public static SaveSettings saveSettings
        {
            get => salvo ?? (salvo = SaveSettings.Carregar());
            set => salvo = value;
        }
    }
}
