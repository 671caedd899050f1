namespace instabotgram.Model
{
    public class ModelUnFollowAction
    {
        /// <summary>Todos que a conta segue.</summary>
        public bool All { get; set; }
        /// <summary>Quem a conta segue e não a segue de volta.</summary>
        public bool NotFollow { get; set; }
    }
}
