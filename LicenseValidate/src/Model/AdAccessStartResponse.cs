/*
 * Holds a short URL, the granted seconds and an expiry kept as text.
 */
namespace LicenseValidate.Model
{
    public class AdAccessStartResponse
    {
        public string shortUrl { get; set; }
        public int grantSeconds { get; set; }
        public string expiresAt { get; set; }
    }
}
