/*
 * Activates and validates a license key against a remote hub and keeps the last good result in
 * static state. ActivateAsync and CheckAsync send the key and a machine fingerprint through
 * LicenseHubClient. On success they cache the returned license and script URL, and write the key
 * under the current user's registry. DownloadLicenseFileAsync reuses the cached URL and runs a
 * check first when none is cached. Results are a dictionary whose key tells success and whose
 * value carries the message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using LicenseValidate.Model;
using Microsoft.Win32;
namespace LicenseValidate
{
    public class LicenseValidator
    {
        /// <summary>
        /// Last license from a successful activation or check. It stays null until the first
        /// success, and a later failed call leaves it unchanged.
        /// </summary>
        public static LicenseData UltimaLicenca { get; private set; }
        /// <summary>
        /// Cached together with UltimaLicenca; while it is null or empty, DownloadLicenseFileAsync
        /// runs a check before downloading.
        /// </summary>
        private static string LastScriptUrl = "";

        /// <summary>
        /// setActivate catches its own exceptions, so callers see failures as a false entry, not as
        /// a thrown error.
        /// </summary>
        public static async Task<Dictionary<Boolean, String>> ActivateAsync(ModelLicenseActivate licensemodel)
        {
            return await setActivate(licensemodel);
        }
        

        /// <summary>
        /// Appends one line with a local timestamp to error.log in the application base directory.
        /// It is used for progress messages as well as errors, and any failure to write is dropped
        /// so logging cannot break a license call.
        /// </summary>
        private static void LogErro(string erro)
        {
            try
            {
                string logPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "error.log");
                string logMessage = string.Format("[{0:yyyy-MM-dd HH:mm:ss}] Erro: {1}{2}", DateTime.Now, erro, Environment.NewLine);
                File.AppendAllText(logPath, logMessage);
            }
            catch { /* Ignora erros ao gravar log */ }
        }
        

        public static async Task<Dictionary<Boolean, String>> CheckAsync(ModelLicenseCheck licensemodel)
        {
            LogErro("CheckAsync iniciado");

            try
            {
                var result = await getLicenseCheck(licensemodel);
                LogErro("CheckAsync concluído com sucesso");
                return result;
            }
            catch (Exception e)
            {
                LogErro("Erro em CheckAsync: " + e.ToString());
                throw;
            }
        }
        
        protected internal static async Task<Dictionary<Boolean, String>> setActivate(ModelLicenseActivate licensemodel)
        {
            LogErro("setActivate iniciado");
            
            // Gets exactly one entry: true with a confirmation, or false with the hub message or
            // the exception text.
            Dictionary<Boolean, String> dict = new Dictionary<Boolean, String>();
            
            try
            {
                // Obtém o fingerprint único do dispositivo
                string deviceFingerprint = LicenseUtils.GetUniqueMachineIdentifier();
                LogErro("Fingerprint gerado: " + deviceFingerprint);

                // Faz a chamada para a API SydaRex Licenses
                LicenseHubResponse result = await LicenseHubClient.ActivateAsync(
                    licensemodel.chave,
                    deviceFingerprint,
                    Environment.MachineName
                );
                
                // If the client returned null, this line throws and the catch below reports it as
                // a failed activation.
                LogErro("Resultado do ActivateAsync: " + result.success + ", Msg: " + result.message);

                if (result.success)
                {
                    // Sucesso! Guarda a licença nas propriedades estáticas
                    UltimaLicenca = result.license;
                    LastScriptUrl = result.script_url;
                    
                    dict.Add(true, "Ativação bem-sucedida");

                    // Salva a chave bem-sucedida
                    var modelCheck = new ModelLicenseCheck
                    {
                        product_code = licensemodel.product_code,
                        autentication = licensemodel.chave
                    };
                    // Saves the key so getValueLic can find it later under the subkey chosen by
                    // product_code; a failed save does not turn the result into a failure.
                    setValueLic(licensemodel.chave, modelCheck);
                }
                else
                {
                    // Falha (ex: chave inválida)
                    dict.Add(false, result.message ?? "Falha desconhecida");
                }
            }
            catch (Exception e)
            {
                LogErro("Exceção em setActivate: " + e.Message);
                dict.Add(false, "Erro na ativação: " + e.Message);
            }
            
            return dict;
        }
        
        protected internal static async Task<Dictionary<Boolean, String>> getLicenseCheck(ModelLicenseCheck licenseModel)
        {
            LogErro("getLicenseCheck iniciado");

            Dictionary<Boolean, String> dict = new Dictionary<Boolean, String>();
            
            try
            {
                // 1. Obtém o fingerprint único do dispositivo
                string deviceFingerprint = LicenseUtils.GetUniqueMachineIdentifier();
                LogErro("Fingerprint gerado: " + deviceFingerprint);

                // A blank or null key returns false before any network call, although the
                // fingerprint has already been computed.
                if (string.IsNullOrWhiteSpace(licenseModel.autentication))
                {
                    LogErro("Chave de licença vazia");
                    dict.Add(false, "Chave de ativação não encontrada.");
                    return dict;
                }

                LogErro("Validando licença com chave...");
                
                // 2. Executa a Validação Online
                LicenseHubResponse result = await LicenseHubClient.ValidateAsync(
                    licenseModel.autentication, 
                    deviceFingerprint
                );

                LogErro($"Resultado da API: success={result.success}");

                if (result.success)
                {
                    // Guarda dados na memória
                    UltimaLicenca = result.license;
                    LastScriptUrl = result.script_url; 
                    
                    dict.Add(true, "Licença válida.");
                    
                    // Atualiza o registro (caso tenha mudado algo)
                    setValueLic(licenseModel.autentication, licenseModel);
                }
                else
                {
                    dict.Add(false, result.message ?? "Falha na validação.");
                }
            }
            catch (Exception e)
            {
                LogErro("Erro em getLicenseCheck: " + e.ToString());
                // Any failure here, including a network error or a null reply, becomes a false
                // entry prefixed as a connection error.
                dict.Add(false, "Erro de conexão: " + e.Message);
            }

            return dict;
        }

        /// <summary>
        /// Returns the script text, or an empty string when the check fails, no URL is known or the
        /// download throws; callers cannot tell these cases apart.
        /// </summary>
        public static async Task<String> DownloadLicenseFileAsync(ModelLicenseCheck licensemodel)
        {
            try
            {
                // 1. Garante que temos a URL do script
                if(string.IsNullOrEmpty(LastScriptUrl))
                {
                    var check = await CheckAsync(licensemodel);
                    // Only a true entry means the check succeeded and LastScriptUrl was refreshed.
                    if(!check.ContainsKey(true)) return "";
                }
                
                // 2. Baixa o conteúdo do script
                if (!string.IsNullOrEmpty(LastScriptUrl))
                {
                    // Reached only with a cached URL; the test above skips a successful check
                    // whose response had no script URL.
                    using(WebClient wc = new WebClient())
                    {
                        // Decodes the downloaded bytes as UTF-8 instead of the WebClient default.
                        wc.Encoding = Encoding.UTF8;
                        return await wc.DownloadStringTaskAsync(LastScriptUrl);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors go to the console rather than error.log, then fall through to the empty
                // return.
                Console.WriteLine("Falha ao baixar script: " + ex.Message);
            }
            // Se der erro, retorna string vazia
            return "";
        }

        // ==================================================================
        // SALVAR E LER NO REGISTRO
        // ==================================================================

        public static void setValueLic(string lic, ModelLicenseCheck license)
        {
            try
            {
                // The key path is SOFTWARE\ plus a fixed prefix and the product code. A null
                // product_code throws here, and the empty catch means nothing is saved.
                string licproduto = "SOFTWARE\\SydaRex_Licenses_" + license.product_code.ToString();
                
                // Opens the subkey writable and creates it on the first save.
                using (RegistryKey regProduct = Registry.CurrentUser.OpenSubKey(licproduto, true)
                           ?? Registry.CurrentUser.CreateSubKey(licproduto, true))
                {
                    if (regProduct != null)
                    {
                        regProduct.SetValue("ModeloLicense", lic, RegistryValueKind.String);
                    }
                }
            }
            catch { }
        }

        public static string getValueLic(ModelLicenseCheck license)
        {
            try
            {
                // Reads the path that setValueLic writes. A missing subkey, a non-string value or
                // any exception yields an empty string.
                using (RegistryKey regSoft = Registry.CurrentUser.OpenSubKey("SOFTWARE", true))
                {
                    using (RegistryKey regaAppLicensa = regSoft.OpenSubKey("SydaRex_Licenses_" + license.product_code.ToString(), true))
                    {
                        if(regaAppLicensa != null) 
                            return (string)regaAppLicensa.GetValue("ModeloLicense", String.Empty);
                    }
                }
            }
            catch { }
            
            return String.Empty;
        }
    }

    
}
