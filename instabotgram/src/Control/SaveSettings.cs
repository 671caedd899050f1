using System.Collections.Generic;
using System.IO;
using instabotgram.Constants;
using instabotgram.Model;
using Newtonsoft.Json;

namespace instabotgram.Control
{
    /// <summary>As configurações e as entradas dos robôs, num arquivo JSON em appData.</summary>
    public class SaveSettings
    {
        /// <summary>Quem muda uma lista durante uma execução segura esta trava, para o Save não ler pela metade.</summary>
        internal static readonly object trava = new object();

        private static string Arquivo => Path.Combine(ConstantsConfig.appData, "settings.json");

        public ModelSettings Settings { get; set; } = new ModelSettings();
        public List<ModelBotControl> listaBotControls { get; set; } = new List<ModelBotControl>();

        internal static SaveSettings Carregar()
        {
            if (!File.Exists(Arquivo))
                return new SaveSettings();
            // Nulos do arquivo não apagam as listas e ações que o modelo já cria
            return JsonConvert.DeserializeObject<SaveSettings>(File.ReadAllText(Arquivo),
                new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }) ?? new SaveSettings();
        }

        public void Save()
        {
            lock (trava)
            {
                Directory.CreateDirectory(ConstantsConfig.appData);
                File.WriteAllText(Arquivo, JsonConvert.SerializeObject(this, Formatting.Indented));
            }
        }
    }
}
