namespace instabotgram.Model
{
    /// <summary>Programação da entrada; nada a lê ainda.</summary>
    public class ModelProgramAction
    {
    }
}
