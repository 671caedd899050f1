/*
 * Activation details carried in a hub response: id, activation time and device name.
 */
using System;

namespace LicenseValidate.Model
{
    public class ActivationData
    {
        public string id { get; set; }
        public DateTime activated_at { get; set; }
        public string device_name { get; set; }
    }
}
