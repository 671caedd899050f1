/*
 * Request fields for a license call: key, hardware id, action name, device name and product code.
 */
namespace LicenseValidate.Model
{
    public class LicenseRequest
    {
        public string license_key { get; set; }
        public string hardware_id { get; set; }
        public string action { get; set; }
        public string device_name { get; set; }
        public string product_code { get; set; }  
    }
}
