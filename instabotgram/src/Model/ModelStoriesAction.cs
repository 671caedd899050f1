using System.Collections.Generic;

namespace instabotgram.Model
{
    /// <summary>Ver os stories de quem a conta segue, até LimitStorie de cada um.</summary>
    public class ModelStoriesAction
    {
        public bool ViewFollowers { get; set; }
        public bool LikeFollowed { get; set; }
        /// <summary>Responder com Emogi.</summary>
        public bool EmogiFollowed { get; set; }
        /// <summary>Responder com uma linha sorteada de Comments.</summary>
        public bool CommentFollowed { get; set; }
        public string Emogi { get; set; }
        public List<string> Comments { get; set; } = new List<string>();
        public int LimitStorie { get; set; }
    }
}
