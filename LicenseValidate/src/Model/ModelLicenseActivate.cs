/*
 * chave is the key sent for activation and saved on success.
 */
namespace LicenseValidate.Model
{
    public class ModelLicenseActivate
    {
        public string chave { get; set; }
        public string product_code { get; set; }
    }
}
