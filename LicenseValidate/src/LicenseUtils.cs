using System;
using System.Management;
using System.Security.Cryptography;
using System.Text;
using App.Strings;

namespace LicenseValidate
{
    public class LicenseUtils
    {
        /// <summary>
        /// Generates a unique hardware ID based on CPU Processor ID and the machine name.
        /// </summary>
        public static string GetUniqueMachineIdentifier()
        {
            StringBuilder sb = new StringBuilder();
            
            // If WMI fails partway, the hash is still computed from whatever was collected, so the
            // ID can differ from a normal run on the same machine.
            try
            {
                // 1. CPU Processor ID
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(StringTable.GetString1()))
                {
                    foreach (ManagementObject obj in searcher.Get())
                    {
                        // Values from every returned object are joined with no separator, in the
                        // order WMI returns them.
                        sb.Append(obj[StringTable.GetString2()].ToString());
                    }
                }
 
                // Renaming the machine changes the ID.
                sb.Append(Environment.MachineName);
            }
            catch (Exception ex)
            {
                Console.WriteLine(StringTable.GetString3() + ex.Message);
            }

            // Hash the concatenated string to get a shorter, consistent ID
            using (MD5 md5 = MD5.Create())
            {
                byte[] inputBytes = Encoding.UTF8.GetBytes(sb.ToString());
                // MD5 gives 16 bytes, which become 32 lowercase hex characters once the separators
                // from BitConverter are removed.
                byte[] hashBytes = md5.ComputeHash(inputBytes);
                
                // Convert to string (removing dashes)
                return BitConverter.ToString(hashBytes).Replace(StringTable.GetString4(), StringTable.GetString5()).ToLower();
            }
        }
    }
}
