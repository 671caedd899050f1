/*
 * Access state for a user id: whether access is held, the seconds left and the end time as text.
 */
namespace LicenseValidate.Model
{
    public class AdAccessStatus
    {
        public string userId { get; set; }
        public bool hasAccess { get; set; }
        public int secondsLeft { get; set; }
        public string accessUntil { get; set; }
    }
}
