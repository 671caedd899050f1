namespace instabotgram.Model
{
    public class ModelFollowAction : ModelPublico
    {
        /// <summary>Seguir de volta os seguidores da conta; fora isso, o público.</summary>
        public bool AllFollows { get; set; }
        /// <summary>Os seguidores dos perfis de SetFollowsUsers.</summary>
        public bool UserFollowers { get; set; }
    }
}
