/*
 * Flags that mark an entry's action. When several are set, BrowserControl.Acao uses only the first
 * in this declaration order.
 */
namespace instabotgram.Model
{
    /// <summary>Qual ação a entrada faz.</summary>
    public class ModelControleActive
    {
        public bool likeCheck { get; set; }
        public bool comentCheck { get; set; }
        public bool followCheck { get; set; }
        public bool unfollowCheck { get; set; }
        public bool directCheck { get; set; }
        public bool storyCheck { get; set; }
    }
}
