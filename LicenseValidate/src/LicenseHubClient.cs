/*
 * Talks to a remote licensing service over HTTP through one shared static client. Validate and
 * activate build a LicenseRequest that differs in its action value, with activate also adding a
 * device name, and hand it to Post. Post serializes the request to JSON, sends it with one extra
 * header and parses the reply as a LicenseHubResponse. The two ad-access calls build their own
 * requests with a different header pair. They report failure as a denied status or as null instead
 * of throwing.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using LicenseValidate.Model;
using System.Text;
using App.Strings;

namespace LicenseValidate
{
    public class LicenseHubClient
    {
        private const string VALIDATE_URL = "https://api-license.licensing.example/api/v1/validate-license";
        private const string SELLER_TOKEN = "YOUR_SELLER_TOKEN";
        private const string BASE_URL = "https://api-control.licensing.example";
        
        /// <summary>
        /// Every request in this class goes through this one client. Headers are added to each
        /// HttpRequestMessage rather than to DefaultRequestHeaders, so concurrent calls do not
        /// share header state.
        /// </summary>
        private static readonly HttpClient _httpClient = new HttpClient();

        public static async Task<LicenseHubResponse> ValidateAsync(string licenseKey, string hardwareId)
        {
            return await Post(new LicenseRequest
            {
                license_key = licenseKey,
                hardware_id = hardwareId,
                action = StringTable.GetString22()
            });
        }

        /// <summary>
        /// Uses the same payload shape as ValidateAsync, with a different action value and an added
        /// device_name.
        /// </summary>
        public static async Task<LicenseHubResponse> ActivateAsync(string licenseKey, string hardwareId, string deviceName)
        {
            return await Post(new LicenseRequest
            {
                license_key = licenseKey,
                hardware_id = hardwareId,
                action = StringTable.GetString12(),
                device_name = deviceName
            });
        }

        private static async Task<LicenseHubResponse> Post(LicenseRequest request)
        {
            try
            {
                var json = JsonConvert.SerializeObject(request);
                var content = new StringContent(json, Encoding.UTF8, StringTable.GetString16());
                
                using (var requestMessage = new HttpRequestMessage(HttpMethod.Post, StringTable.GetString17()))
                {
                    requestMessage.Headers.Add(StringTable.GetString18(), StringTable.GetString19());
                    requestMessage.Content = content;
                    
                    // The status code is not checked here. Whatever body comes back, success or
                    // error, is parsed as a LicenseHubResponse.
                    var response = await _httpClient.SendAsync(requestMessage);
                    var responseString = await response.Content.ReadAsStringAsync();
                    
                    return JsonConvert.DeserializeObject<LicenseHubResponse>(responseString);
                }
            }
            catch (Exception ex)
            {
                // Network, timeout and JSON errors from the steps above end here. They become a
                // response with success false and the exception message appended to a fixed
                // prefix.
                return new LicenseHubResponse 
                { 
                    success = false, 
                    message = StringTable.GetString20() + ex.Message 
                };
            }
        }

        // Check if user has remote ad access
        public static async Task<AdAccessStatus> CheckAdAccessAsync(string hardwareId)
        {
            try
            {
                using (var request = new HttpRequestMessage(HttpMethod.Get, StringTable.GetString13() + hardwareId))
                {
                    request.Headers.Add(StringTable.GetString14(), StringTable.GetString15());
                    var response = await _httpClient.SendAsync(request);
                    
                    // A non-success status gives the same hasAccess false result as the catch
                    // below. By this value alone, a caller cannot tell a refused request from a
                    // failed call.
                    if (!response.IsSuccessStatusCode)
                    {
                        return new AdAccessStatus { hasAccess = false };
                    }

                    var responseString = await response.Content.ReadAsStringAsync();
                    var result = JsonConvert.DeserializeObject<AdAccessStatus>(responseString);
                    return result;
                }
            }
            catch
            {
                return new AdAccessStatus { hasAccess = false };
            }
        }

        // Start a new remote ad access session
        public static async Task<AdAccessStartResponse> StartAdAccessAsync(string hardwareId)
        {
            try
            {
                var json = JsonConvert.SerializeObject(new { hardware_id = hardwareId });
                var content = new StringContent(json, Encoding.UTF8, StringTable.GetString16());
                
                using (var request = new HttpRequestMessage(HttpMethod.Post, StringTable.GetString21()))
                {
                    request.Headers.Add(StringTable.GetString14(), StringTable.GetString15());
                    request.Content = content;
                    
                    var response = await _httpClient.SendAsync(request);
                    
                    // Both a non-success status and any exception yield null, so callers must
                    // check for null before using the result.
                    if (!response.IsSuccessStatusCode)
                    {
                        return null;
                    }

                    var responseString = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<AdAccessStartResponse>(responseString);
                }
            }
            catch
            {
                return null;
            }
        }
    }
}
