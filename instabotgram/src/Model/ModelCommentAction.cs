using System.Collections.Generic;

namespace instabotgram.Model
{
    /// <summary>Comentar uma linha sorteada de Comments, com o mesmo público de curtir.</summary>
    public class ModelCommentAction : ModelLikeAction
    {
        public List<string> Comments { get; set; } = new List<string>();
    }
}
