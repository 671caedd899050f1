/*
 * License details cached in UltimaLicenca after a successful activation or check: identity,
 * status, type, product, optional expiry, activation limit and count, and feature list.
 */
using System;
using System.Collections.Generic;

namespace LicenseValidate.Model
{
    public class LicenseData
    {
        public string id { get; set; }
        public string status { get; set; }
        public string type { get; set; }
        public string product_name { get; set; }
        public string product_version { get; set; }
        public DateTime? expires_at { get; set; } // Nullable para casos de vitalício
        public int max_activations { get; set; }
        public int current_activations { get; set; }
        public List<string> features { get; set; }
    }
}
