namespace instabotgram.Model
{
    /// <summary>Segundos de espera entre duas ações de cada tipo.</summary>
    public class ModelDelay
    {
        public int Like { get; set; }
        public int Comment { get; set; }
        public int Follow { get; set; }
        public int UnFollow { get; set; }
        public int Direct { get; set; }
        public int Storie { get; set; }
    }
}
