namespace instabotgram.Constants
{
    public static class Repouso
    {
        /// <summary>Com o PC em repouso o robô espera antes da próxima ação.</summary>
        public static volatile bool Dormindo;
    }
}
