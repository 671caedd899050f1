namespace instabotgram.Model
{
    /// <summary>Uma entrada do robô: uma ação, com os seus modos, o limite e o que já fez.</summary>
    public class ModelBotControl
    {
        public int BotId { get; set; }
        public ModelControleActive ControleActive { get; set; } = new ModelControleActive();
        public ModelActions Actions { get; set; } = new ModelActions();
        /// <summary>No máximo quantas ações a entrada faz por execução.</summary>
        public decimal QuantActions { get; set; }
        public ModelProgramAction ProgramAction { get; set; } = new ModelProgramAction();
        public ModelFluxo Fluxo { get; set; } = new ModelFluxo();
    }
}
