/*
 * Groups the settings of the six actions an entry can take. Each property starts with a new
 * instance, and because loading ignores nulls in the file, none of them is replaced by null.
 */
namespace instabotgram.Model
{
    /// <summary>Os modos de cada ação; nenhum é nulo, nem depois de carregado.</summary>
    public class ModelActions
    {
        public ModelLikeAction LikeAction { get; set; } = new ModelLikeAction();
        public ModelCommentAction CommentAction { get; set; } = new ModelCommentAction();
        public ModelFollowAction FollowAction { get; set; } = new ModelFollowAction();
        public ModelUnFollowAction UnFollowAction { get; set; } = new ModelUnFollowAction();
        public ModelDirectAction DirectAction { get; set; } = new ModelDirectAction();
        public ModelStoriesAction StoriesAction { get; set; } = new ModelStoriesAction();
    }
}
