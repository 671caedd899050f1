namespace instabotgram.Model
{
    /// <summary>Curtir o post mais novo de quem o público encontra.</summary>
    public class ModelLikeAction : ModelPublico
    {
        /// <summary>Os seguidores dos perfis de SetFollowsUsers.</summary>
        public bool FollowsUsers { get; set; }
    }
}
