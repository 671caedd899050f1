using System.Collections.Generic;

namespace instabotgram.Model
{
    /// <summary>Mandar uma linha sorteada de DirectMessages.</summary>
    public class ModelDirectAction
    {
        /// <summary>Quem escreveu para a conta e ficou sem resposta.</summary>
        public bool NotifyInbox { get; set; }
        public bool Allfollows { get; set; }
        public bool AllFollowers { get; set; }
        public List<string> DirectMessages { get; set; } = new List<string>();
    }
}
