using System.Collections.Generic;

namespace instabotgram.Model
{
    public class ModelFluxo
    {
        /// <summary>Ordem da entrada na execução do robô.</summary>
        public int indice { get; set; }
        /// <summary>Quem a entrada já atendeu: fica de fora das próximas execuções.</summary>
        public List<string> list { get; set; } = new List<string>();
    }
}
