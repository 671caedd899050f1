/*
 * autentication holds the key to validate; product_code selects the registry subkey.
 */
namespace LicenseValidate.Model
{
    public class ModelLicenseCheck
    {
        public string autentication { get; set; }
        public string product_code { get; set; }
    }
}
