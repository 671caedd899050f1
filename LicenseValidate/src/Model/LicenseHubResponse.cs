/*
 * Reply from the hub client. The validator reads success and message, and on success caches
 * license and script_url.
 */
namespace LicenseValidate.Model
{
    public class LicenseHubResponse
    {
        public bool success { get; set; }
        public string message { get; set; }
        public long timestamp { get; set; } // Usamos long para compatibilidade simples
        public LicenseData license { get; set; }
        public ActivationData activation { get; set; }
        public string script_url { get; set; }
    }
}
