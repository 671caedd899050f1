/*
 * Holds the saved settings, which here are only the action delays.
 */
namespace instabotgram.Model
{
    public class ModelSettings
    {
        public ModelDelay DelayAction { get; set; }
    }
}
