#define DO_PING
#define DO_RELEASE
using System;
using System.Text;
using System.Security.Cryptography;
using System.Net;
using System.IO;
using System.Diagnostics;
using System.Threading;
using Newtonsoft.Json;

namespace DravaVan {
    public class LicenseServer {
        public LicenseServer(LicenseServerConfiguration licenseServerConfig) {
            _licenseServerConfig = licenseServerConfig;
            extractProxyStuff();
            _hasLicenseServerConfig = true;

            if (_licenseServerConfig._licenseServerType == LicenseServerConfiguration.LicenseServerType.OldLicenseServer) {
                RSACryptoServiceProvider rsaProvider = new RSACryptoServiceProvider(1024);
                RSAParameters rsaParameters = rsaProvider.ExportParameters(false);
                RSAParameters rsaPrivateAndPublicParameters = rsaProvider.ExportParameters(true);

                //XML string for both keys
                myPrivateAndPublicKeyAsXml = rsaProvider.ToXmlString(true);
                //XML string for only public key
                myPublicKeyAsXml = rsaProvider.ToXmlString(false);

                //Get public key as base64 formatted strings
                myPubKeyExponent = Convert.ToBase64String(rsaParameters.Exponent);
                myPubKeyModulus = Convert.ToBase64String(rsaParameters.Modulus);
                rsaProvider.Dispose();
            }
        }

        public void setLicenseServerConfig(LicenseServerConfiguration licenseServerConfig) {
            _licenseServerConfig = licenseServerConfig;
            extractProxyStuff();
            _hasLicenseServerConfig = true;
        }

        private void extractProxyStuff() {
            if (_licenseServerConfig == null) {
                return;
            }
            if (_licenseServerConfig._proxyURL == null) {
                _useProxy = false;
            } else {
                if (_licenseServerConfig._proxyURL == "") {
                    _useProxy = false;
                } else {
                    if (_licenseServerConfig._proxyURL == string.Empty) {
                        _useProxy = false;
                    } else {
                        _useProxy = true;
                    }
                }
            }

            if (_useProxy != true) {
                _useProxyPort = false;
                _useProxyUserName = false;
                return;
            } else {
                if (_licenseServerConfig._proxyPort == null) {
                    _useProxyPort = false;
                } else {
                    if (_licenseServerConfig._proxyPort == "") {
                        _useProxyPort = false;
                    } else {
                        if (_licenseServerConfig._proxyPort == string.Empty) {
                            _useProxyPort = false;
                        } else {
                            _useProxyPort = true;
                        }
                    }
                }

                if (_licenseServerConfig._proxyUser == null) {
                    _useProxyUserName = false;
                    return;
                } else {
                    if (_licenseServerConfig._proxyUser == "") {
                        _useProxyUserName = false;
                        return;
                    } else {
                        if (_licenseServerConfig._proxyUser == string.Empty) {
                            _useProxyUserName = false;
                            return;
                        } else {
                            _useProxyUserName = true;
                        }
                    }
                }
            }
        }

        public static bool IsValidUrl(string url) {
            try {
                var request = System.Net.WebRequest.Create(url);
                request.Timeout = 5000;
                request.Method = "HEAD";
                using (var response = (HttpWebResponse)request.GetResponse()) {
                    bool isOk = response.StatusCode == HttpStatusCode.OK;
                    response.Close();
                    return isOk;
                }
            } catch (Exception) {
                return false;
            }
        }

        public string GetFinalToken() {
            return _finalToken;
        }

        public enum LicenseServerResponse {
            WrongUserOrPassword,
            NoConnection,
            LicenseAvailable,
            LicenseAvailableOnFallbackServer,
            NoLicenseAvailable,
            InvalidProxySettings,  
            ServerError,
            Timeout
        };

        public LicenseServerResponse GetLicense() {
            Console.WriteLine("GetLicense() - BEGIN");
            if (_hasLicenseServerConfig == false) {
                return LicenseServerResponse.WrongUserOrPassword;
            }
            if (_licenseServerConfig._user.Length > MAX_USERNAME_LENGTH) {
                return LicenseServerResponse.WrongUserOrPassword;
            }
            if (_licenseServerConfig._password.Length > MAX_PASSWORD_LENGTH) {
                return LicenseServerResponse.WrongUserOrPassword;
            }

            if (_licenseServerConfig._licenseServerType == LicenseServerConfiguration.LicenseServerType.NewLicenseServer) {
                Console.WriteLine("Using New License Server...");
            } else if (_licenseServerConfig._licenseServerType == LicenseServerConfiguration.LicenseServerType.OldLicenseServer) {
                Console.WriteLine("Using Old License Server...");
            }

            if (_licenseServerConfig._licenseServerType == LicenseServerConfiguration.LicenseServerType.NewLicenseServer) {
                bool usePrimary = true;
                LicenseServerResponse licenseResponse = GetLicenseFromNewServer(usePrimary);
                if (usePrimary && licenseResponse == LicenseServerResponse.Timeout) {
                    usePrimary = false;
                } else if (licenseResponse != LicenseServerResponse.NoConnection) {
                    return licenseResponse;
                }

                licenseResponse = GetLicenseFromNewServer(usePrimary);
                if (licenseResponse != LicenseServerResponse.NoConnection) {
                    return licenseResponse;
                }
            } else {
                LicenseServerResponse licenseResponse = GetLicenseFromPrimaryServer();
                if (licenseResponse != LicenseServerResponse.NoConnection) {
                    return licenseResponse;
                }
                licenseResponse = GetLicenseFromPrimaryServer();
                if (licenseResponse != LicenseServerResponse.NoConnection) {
                    return licenseResponse;
                }
                licenseResponse = GetLicenseFromFallbackServer();
                if (licenseResponse != LicenseServerResponse.NoConnection) {
                    return licenseResponse;
                }
            }
            return LicenseServerResponse.NoConnection;
        }

        private LicenseServerResponse GetLicenseFromNewServer(bool usePrimary = true) {
            if (usePrimary)
                Console.WriteLine("usePrimary == true");
            else
                Console.WriteLine("usePrimary == false");
            string json_user = "{\"username\":";
            json_user = json_user + JsonConvert.ToString(_licenseServerConfig._user) + ",\"password\":" + JsonConvert.ToString(_licenseServerConfig._password) + "}";

            string _endpoint_and_url = _licenseServerConfig._serverURL_V2;
            if (!usePrimary) {
                _endpoint_and_url = _licenseServerConfig._serverURL_V2_fallback;
                _licenseServerConfig._serverURL_V2_final = _licenseServerConfig._serverURL_V2_fallback;
            }
            _endpoint_and_url = _endpoint_and_url + _licenseServerConfig._endpointConnect;
            System.Net.WebRequest req_send_login = null;
            try {
                req_send_login = System.Net.WebRequest.Create(_endpoint_and_url);
            } catch (System.Net.WebException excpt) {
                Console.WriteLine("WebException thrown when creating WebRequest for sending login information (1):");
                Console.WriteLine(excpt.Message);
                return LicenseServerResponse.NoConnection;
            }
            req_send_login.Timeout = 6000;
            req_send_login.Method = "POST";
            req_send_login.ContentType = "application/json";

            if (_useProxy) {
                Console.WriteLine("_useProxy = [true]");
                var proxy = new WebProxy();
                string proxyFullString = _licenseServerConfig._proxyURL;
                if (_useProxyPort) {
                    proxyFullString = proxyFullString + ":";
                    proxyFullString = proxyFullString + _licenseServerConfig._proxyPort;
                }
                Uri newUri = null;
                try {
                    newUri = new Uri(proxyFullString); // "http://localhost:8902"
                } catch (UriFormatException excpt) {
                    return LicenseServerResponse.InvalidProxySettings;
                }
                proxy.Address = newUri;
                if (_useProxyUserName) {
                    proxy.Credentials = new NetworkCredential(_licenseServerConfig._proxyUser, _licenseServerConfig._proxyPass);
                }
                req_send_login.Proxy = proxy;
            }

            try {
                using (var streamWriter = new StreamWriter(req_send_login.GetRequestStream())) {
                    streamWriter.Write(json_user);
                    streamWriter.Flush();
                    streamWriter.Close();
                }
            } catch (System.Net.WebException excpt) {
                Console.WriteLine("WebException thrown when writing login information to stream:");
                Console.WriteLine(excpt.Message);
                Console.WriteLine(excpt.Status);
                if (usePrimary) {
                    if (excpt.Status == WebExceptionStatus.Timeout) {
                        return LicenseServerResponse.Timeout;
                    }
                }
                return LicenseServerResponse.NoConnection;
            }

            string json_receive = null;
            try {
                using (var response_send_login = (HttpWebResponse)req_send_login.GetResponse()) {
                    Console.WriteLine("response_send_login.StatusCode:");
                    Console.WriteLine(response_send_login.StatusCode.ToString());
                    if (response_send_login.StatusCode != HttpStatusCode.OK) {
                        if (response_send_login.StatusCode == HttpStatusCode.Unauthorized) {
                            return LicenseServerResponse.WrongUserOrPassword;
                        } else if (response_send_login.StatusCode == HttpStatusCode.Conflict) {
                            return LicenseServerResponse.NoLicenseAvailable;
                        } else if (response_send_login.StatusCode == HttpStatusCode.InternalServerError) {
                            return LicenseServerResponse.ServerError;
                        }
                        // if we receive other status codes, we move on.
                    }

                    using (var stream_send_login = response_send_login.GetResponseStream())
                    using (var reader_send_login = new StreamReader(stream_send_login)) {
                        json_receive = reader_send_login.ReadToEnd();
                    }
                }
            } catch (System.Net.WebException excpt) {
                if (excpt.Status == WebExceptionStatus.ProtocolError) {
                    HttpWebResponse response = excpt.Response as System.Net.HttpWebResponse;
                    if (response != null) {
                        Console.WriteLine("HTTP Status Code: " + (int)response.StatusCode);
                        if (response.StatusCode == HttpStatusCode.Conflict) {
                            return LicenseServerResponse.NoLicenseAvailable;     // based on https://stackoverflow.com/a/13679171
                        } else if (response.StatusCode == HttpStatusCode.Unauthorized) {
                            return LicenseServerResponse.WrongUserOrPassword;
                        } else if (response.StatusCode == HttpStatusCode.InternalServerError) {
                            return LicenseServerResponse.ServerError;
                        }
                    }
                }
                Console.WriteLine("WebException thrown when trying to get response for sending login (X):");
                Console.WriteLine(excpt.Message);
                return LicenseServerResponse.NoConnection;
            }
            ReceiveToken recTokenStruct = null;
            try {
                recTokenStruct = JsonConvert.DeserializeObject<ReceiveToken>(json_receive);
            } catch (Exception) {
                Console.WriteLine("JSON exception - Could not create ReceiveMessage struct");
                return LicenseServerResponse.ServerError;
            }
            _finalToken = "Successfully logged in";
            _currentToken = recTokenStruct.token;
            return LicenseServerResponse.LicenseAvailable;
        }

        /**
         * @brief Obtain a license from the primary server.
         *
         * More specifically.
         *   - Retrieve the server's public key
         *   - Encrypt user credentials with the server's public key
         *   - Create POST request (with JSON string) holding the credentials and own public key
         *   - Send POST request
         *   - Receive JSON string and decrypt it with own private key
         *   - Return LicenseAvailable or the appropriate reason for not getting a license.
        */
        private LicenseServerResponse GetLicenseFromPrimaryServer() {
            Console.WriteLine("GetLicenseFromPrimaryServer() - BEGIN");
            // Create JSON string to send my (client) public key (myPubKeyModulus, myPubKeyExponent)
            string json_send_public = "{\"modulus\":\"" +
                                   myPubKeyModulus +
                                   "\",\"exponent\":\"" +
                                   myPubKeyExponent +
                                   "\"}";

            // For requesting servers public key:
            string url_send_public = _licenseServerConfig._serverURL;
            url_send_public = url_send_public + "/publickey";

            System.Net.WebRequest req_send_public = null;
            try {
                req_send_public = System.Net.WebRequest.Create(url_send_public);
            } catch (System.Net.WebException) {
                return LicenseServerResponse.NoConnection;
            }
            req_send_public.Timeout = 6000; // Set timeout to 6 sec since BIMXplorer is blocking and we don't want the user to wait too long.
            req_send_public.Method = "GET";
            req_send_public.ContentType = "application/json";

            if (_useProxy) {
                var proxy = new WebProxy();
                string proxyFullString = _licenseServerConfig._proxyURL;
                if (_useProxyPort) {
                    proxyFullString = proxyFullString + ":";
                    proxyFullString = proxyFullString + _licenseServerConfig._proxyPort;
                }
                Uri newUri = null;
                try {
                    newUri = new Uri(proxyFullString); // "http://localhost:8902"
                } catch (UriFormatException excpt) {
                    return LicenseServerResponse.InvalidProxySettings;
                }
                proxy.Address = newUri;
                if (_useProxyUserName) {
                    proxy.Credentials = new NetworkCredential(_licenseServerConfig._proxyUser, _licenseServerConfig._proxyPass);
                }
                try {
                    req_send_public.Proxy = proxy;
                } catch (Exception excpt) {
                    return LicenseServerResponse.InvalidProxySettings;
                }
            }

            string json_receive_public = null;
            try {
                using (var response_for_public = req_send_public.GetResponse())
                using (var stream_receive_public = response_for_public.GetResponseStream())
                using (var reader_receive_public = new StreamReader(stream_receive_public)) {
                    json_receive_public = reader_receive_public.ReadToEnd();
                }
            } catch (System.Net.WebException) {
                return LicenseServerResponse.NoConnection;
            }

            ReceiveServerPublic serverPublicKeyStruct = null;
            try {
                serverPublicKeyStruct = JsonConvert.DeserializeObject<ReceiveServerPublic>(json_receive_public);
            } catch (Exception) {
                // this exception is ok to just pass on since it is produced by the server/communciation problems
                return LicenseServerResponse.NoConnection;
            }

            // The server's public key arrives as (modulus, exponent); convert it to the XML format used by RSACryptoServiceProvider.
            serverPublicKeyAsXml = "<RSAKeyValue><Modulus>";
            serverPublicKeyAsXml = serverPublicKeyAsXml + serverPublicKeyStruct.modulus;
            serverPublicKeyAsXml = serverPublicKeyAsXml + "</Modulus><Exponent>";
            serverPublicKeyAsXml = serverPublicKeyAsXml + serverPublicKeyStruct.exponent;
            serverPublicKeyAsXml = serverPublicKeyAsXml + "</Exponent></RSAKeyValue>";

            // Encrypt email and password with public key
            string cryptoEmail = null;
            try {
                string tmp = _licenseServerConfig._user;
                byte[] byte_email = Encoding.UTF8.GetBytes(tmp);
                cryptoEmail = Convert.ToBase64String(RSAEncrypt(byte_email, serverPublicKeyAsXml, true));
            } catch (Exception) {
                return LicenseServerResponse.NoConnection;
            }
            string cryptoPassword = null;
            try {
                string tmp = _licenseServerConfig._password;
                byte[] byte_password = Encoding.UTF8.GetBytes(tmp);
                cryptoPassword = Convert.ToBase64String(RSAEncrypt(byte_password, serverPublicKeyAsXml, true));
            } catch (Exception) {
                return LicenseServerResponse.NoConnection;
            }

            // Create JSON string to send my (client) public key (myPubKeyModulus, myPubKeyExponent)
            string json_send_login = "{\"email\":\"" +
                                   cryptoEmail +
                                   "\",\"password\":\"" +
                                   cryptoPassword +
                                   "\",\"modulus\":\"" +
                                   myPubKeyModulus +
                                   "\",\"exponent\":\"" +
                                   myPubKeyExponent +
                                   "\"}";
            // Create the webrequest that we will complete with our login information
            string url_send_login = _licenseServerConfig._serverURL;
            url_send_login = url_send_login + "/login";

            System.Net.WebRequest req_send_login = null;
            try {
                req_send_login = System.Net.WebRequest.Create(url_send_login);
            } catch (System.Net.WebException) {
                return LicenseServerResponse.NoConnection;
            }
            req_send_login.Timeout = 6000; // Set timeout to 6 sec since BIMXplorer is blocking and we don't want the user to wait too long.
            req_send_login.Method = "POST";
            req_send_login.ContentType = "application/json";

            if (_useProxy) {
                var proxy = new WebProxy();
                string proxyFullString = _licenseServerConfig._proxyURL;
                if (_useProxyPort) {
                    proxyFullString = proxyFullString + ":";
                    proxyFullString = proxyFullString + _licenseServerConfig._proxyPort;
                }
                Uri newUri = null;
                try {
                    newUri = new Uri(proxyFullString); // "http://localhost:8902"
                } catch (UriFormatException excpt) {
                    return LicenseServerResponse.InvalidProxySettings;
                }
                proxy.Address = newUri;
                if (_useProxyUserName) {
                    proxy.Credentials = new NetworkCredential(_licenseServerConfig._proxyUser, _licenseServerConfig._proxyPass);
                }
                req_send_login.Proxy = proxy;
            }

            try {
                using (var streamWriter = new StreamWriter(req_send_login.GetRequestStream())) {
                    streamWriter.Write(json_send_login);
                    streamWriter.Flush();
                    streamWriter.Close();
                }
            } catch (System.Net.WebException) {
                return LicenseServerResponse.NoConnection;
            }

            string json_receive_encr = null;
            try {
                using (var response_send_login = (HttpWebResponse)req_send_login.GetResponse())
                using (var stream_receive_encr = response_send_login.GetResponseStream())
                using (var reader_receive_encr = new StreamReader(stream_receive_encr)) {
                    json_receive_encr = reader_receive_encr.ReadToEnd();
                }
            } catch (System.Net.WebException) {
                return LicenseServerResponse.NoConnection;
            }

            ReceiveMessage encrAnswerStruct = null;
            try {
                encrAnswerStruct = JsonConvert.DeserializeObject<ReceiveMessage>(json_receive_encr);
            } catch (Exception) {
                return LicenseServerResponse.NoConnection;
            }
            // convert base64 string to utf8 string - JSON message
            byte[] byte_sendmessage = null;
            try {
                byte_sendmessage = Convert.FromBase64String(encrAnswerStruct.message);
            } catch (FormatException) {
                return LicenseServerResponse.NoConnection;
            }

            // decrypt utf8 string (with my own private key) to string
            // https://stackoverflow.com/a/11029641
            string json_message = null;
            try {
                byte[] byte_decrypted = RSADecrypt(byte_sendmessage, myPrivateAndPublicKeyAsXml, true);
                json_message = Encoding.UTF8.GetString(byte_decrypted);
            } catch (Exception) {
                return LicenseServerResponse.NoConnection;
            }

            // convert string to struct fields status (bool), message(string), id(int32)
            ReceiveMessageFull messageAsStruct = null;
            try {
                messageAsStruct = JsonConvert.DeserializeObject<ReceiveMessageFull>(json_message);
            } catch (Exception) {
                return LicenseServerResponse.NoConnection;
            }
            if (messageAsStruct == null) {
                return LicenseServerResponse.NoConnection;
            }

            if (messageAsStruct.status == true && messageAsStruct.id > 0) {
                _bimId = messageAsStruct.id;
                _finalToken = messageAsStruct.message;
                return LicenseServerResponse.LicenseAvailable;
            }

            if (messageAsStruct.status == false && messageAsStruct.message == "All licenses are allready in use") {
                return LicenseServerResponse.NoLicenseAvailable;
            }

            if (messageAsStruct.message == "Username or password is wrong") {
                return LicenseServerResponse.WrongUserOrPassword;
            }

            return LicenseServerResponse.NoConnection;
        }

        /**
         * @brief Find out if fallback license server is available.
         *
         * More specifically.
         *   - Request the fallback server's public key
         *   - Return LicenseAvailableOnFallbackServer if it answers, otherwise the appropriate reason.
        */

        private LicenseServerResponse GetLicenseFromFallbackServer() {
            // Create JSON string to send my (client) public key (myPubKeyModulus, myPubKeyExponent)
            string json_send_public = "{\"modulus\":\"" +
                                   myPubKeyModulus +
                                   "\",\"exponent\":\"" +
                                   myPubKeyExponent +
                                   "\"}";

            // For requesting servers public key:
            string url_send_public = _licenseServerConfig._fallbackServerURL;
            url_send_public = url_send_public + "/publickey";

            System.Net.WebRequest req_send_public = null;
            try {
                req_send_public = System.Net.WebRequest.Create(url_send_public);
            } catch (System.Net.WebException) {
                return LicenseServerResponse.NoConnection;
            }
            req_send_public.Timeout = 9000; // Set timeout to 9 sec since BIMXplorer is blocking and we don't want the user to wait too long but it needs to be longer than connecting to main license server.
            req_send_public.Method = "GET";
            req_send_public.ContentType = "application/json";

            if (_useProxy) {
                var proxy = new WebProxy();
                string proxyFullString = _licenseServerConfig._proxyURL;
                if (_useProxyPort) {
                    proxyFullString = proxyFullString + ":";
                    proxyFullString = proxyFullString + _licenseServerConfig._proxyPort;
                }
                Uri newUri = null;
                try {
                    newUri = new Uri(proxyFullString); // "http://localhost:8902"
                } catch (UriFormatException excpt) {
                    return LicenseServerResponse.InvalidProxySettings;
                }
                proxy.Address = newUri;
                if (_useProxyUserName) {
                    proxy.Credentials = new NetworkCredential(_licenseServerConfig._proxyUser, _licenseServerConfig._proxyPass);
                }
                req_send_public.Proxy = proxy;
            }

            string json_receive_public = null;
            try {
                using (var response_for_public = req_send_public.GetResponse())
                using (var stream_receive_public = response_for_public.GetResponseStream())
                using (var reader_receive_public = new StreamReader(stream_receive_public)) {
                    json_receive_public = reader_receive_public.ReadToEnd();
                }
            } catch (System.Net.WebException) {
                return LicenseServerResponse.NoConnection;
            }

            return LicenseServerResponse.LicenseAvailableOnFallbackServer;
        }

        private byte[] RSAEncrypt(byte[] plaintext, string destKey, bool useOAEP) {
            // Create a new instance of RSACryptoServiceProvider.
            RSACryptoServiceProvider RSA = new RSACryptoServiceProvider(1024);

            // Import the RSA Key information.
            RSA.FromXmlString(destKey);

            // Encrypt the passed byte array and specify OAEP padding.
            byte[] plaintextEncrypted = RSA.Encrypt(plaintext, useOAEP);
            RSA.Dispose();
            return (plaintextEncrypted);
        }

        private byte[] RSADecrypt(byte[] ciphertext, string srcKey, bool useOAEP) {
            // Create a new instance of RSACryptoServiceProvider.
            RSACryptoServiceProvider RSA = new RSACryptoServiceProvider(1024);

            // Import the RSA Key information.
            RSA.FromXmlString(srcKey);

            // Decrypt the passed byte array and specify OAEP padding.
            byte[] ciphertextDecrypted = RSA.Decrypt(ciphertext, useOAEP);
            RSA.Dispose();
            return (ciphertextDecrypted);
        }

        public void SendPing() {
            if (_hasLicenseServerConfig == false) {
                return;
            }
#if (DO_PING)
            if (_licenseServerConfig._licenseServerType == LicenseServerConfiguration.LicenseServerType.OldLicenseServer) {
                TimeSpan loopDelay = new TimeSpan(0, 0, 3);
                TimeSpan periodOfTime = new TimeSpan(0, 0, 30);
                Stopwatch stopWatch = Stopwatch.StartNew();
                while (true) {
                    TimeSpan timeElapsed = stopWatch.Elapsed;

                    if (timeElapsed.Seconds > 30) {
                        SendPingNow();
                        stopWatch.Restart();
                    }
                    Thread.Sleep(loopDelay);
                }
            } else {
                TimeSpan loopDelay = new TimeSpan(0, 0, 5);
                Console.WriteLine("SendPing() thread up and running!");
                Stopwatch stopWatch = Stopwatch.StartNew();
                while (true) {
                    if (stopWatch.Elapsed.Minutes > 4) {
                        Console.WriteLine("SendPing(): 4 minutes has passed!");
                        SendRefreshPingNow();
                        stopWatch.Restart();
                    }
                    Thread.Sleep(loopDelay);
                }
            }
#endif
        }

        private void SendRefreshPingNow() {
            string _endpoint_and_url = _licenseServerConfig._serverURL_V2_final;
            _endpoint_and_url = _endpoint_and_url + _licenseServerConfig._endpointRefresh;
            System.Net.WebRequest req_send_refresh_ping = null;
            try {
                req_send_refresh_ping = System.Net.WebRequest.Create(_endpoint_and_url);
            } catch (System.Net.WebException excpt) {
                Console.WriteLine("Exception when creating WebRequest:");
                Console.WriteLine(excpt.Message);
                return;
            }
            req_send_refresh_ping.Timeout = 6000;
            req_send_refresh_ping.Method = "POST";
            req_send_refresh_ping.ContentType = "application/json";
            req_send_refresh_ping.Headers.Add("Authorization", _currentToken);

            if (_useProxy) {
                var proxy = new WebProxy();
                string proxyFullString = _licenseServerConfig._proxyURL;
                if (_useProxyPort) {
                    proxyFullString = proxyFullString + ":";
                    proxyFullString = proxyFullString + _licenseServerConfig._proxyPort;
                }
                Uri newUri = null;
                try {
                    newUri = new Uri(proxyFullString); // "http://localhost:8902"
                } catch (UriFormatException) {
                    return;
                }
                proxy.Address = newUri;
                if (_useProxyUserName) {
                    proxy.Credentials = new NetworkCredential(_licenseServerConfig._proxyUser, _licenseServerConfig._proxyPass);
                }
                req_send_refresh_ping.Proxy = proxy;
            }

            string json_receive = null;
            try {
                using (var response_refresh_ping = (HttpWebResponse)req_send_refresh_ping.GetResponse()) {
                    Console.WriteLine(response_refresh_ping.StatusCode);
                    Console.WriteLine(response_refresh_ping.StatusCode.ToString());
                    if (response_refresh_ping.StatusCode != HttpStatusCode.OK) {
                        if (response_refresh_ping.StatusCode == HttpStatusCode.Unauthorized) {
                            return;
                        } else if (response_refresh_ping.StatusCode == HttpStatusCode.NotFound) {
                            return;
                        } else if (response_refresh_ping.StatusCode == HttpStatusCode.InternalServerError) {
                            return;
                        }
                    }

                    using (var stream_response_send_login = response_refresh_ping.GetResponseStream())
                    using (var reader_response_send_login = new StreamReader(stream_response_send_login)) {
                        json_receive = reader_response_send_login.ReadToEnd();
                    }
                }
            } catch (System.Net.WebException excpt) {
                Console.WriteLine("WebException:");
                Console.WriteLine(excpt.Message);
                return;
            }
            ReceiveToken recTokenStruct = null;
            try {
                recTokenStruct = JsonConvert.DeserializeObject<ReceiveToken>(json_receive);
            } catch (Exception) {
                Console.WriteLine("JSON exception - Could not create ReceiveMessage struct");
                return;
            }
            _currentToken = recTokenStruct.token;
        }
        private void SendPingNow() {
            if (_bimId == 0) {
                return;
            }
#if (DO_PING)
            // Encrypt email and id with public key
            string tmp = _licenseServerConfig._user;
            byte[] byte_email = Encoding.UTF8.GetBytes(tmp);
            string cryptoEmail = Convert.ToBase64String(RSAEncrypt(byte_email, serverPublicKeyAsXml, true));

            string tmp2 = _bimId.ToString();
            byte[] byte_bimIdAsString = Encoding.UTF8.GetBytes(tmp2);
            string cryptoBimId = Convert.ToBase64String(RSAEncrypt(byte_bimIdAsString, serverPublicKeyAsXml, true));

            // Create JSON string to send my (client) public key (myPubKeyModulus, myPubKeyExponent)
            string json_send_ping = "{\"email\":\"" +
                                   cryptoEmail +
                                   "\",\"bimId\":\"" +
                                   cryptoBimId +
                                   "\",\"modulus\":\"" +
                                   myPubKeyModulus +
                                   "\",\"exponent\":\"" +
                                   myPubKeyExponent +
                                   "\"}";

            string url_send_ping = _licenseServerConfig._serverURL;
            url_send_ping = url_send_ping + "/ping";

            System.Net.WebRequest req_send_ping = null;
            try {
                req_send_ping = System.Net.WebRequest.Create(url_send_ping);
            } catch (System.Net.WebException) {
                return;
            }
            req_send_ping.Timeout = 6000;
            req_send_ping.Method = "POST";
            req_send_ping.ContentType = "application/json";

            if (_useProxy) {
                var proxy = new WebProxy();
                string proxyFullString = _licenseServerConfig._proxyURL;
                if (_useProxyPort) {
                    proxyFullString = proxyFullString + ":";
                    proxyFullString = proxyFullString + _licenseServerConfig._proxyPort;
                }
                Uri newUri = null;
                try {
                    newUri = new Uri(proxyFullString); // "http://localhost:8902"
                } catch (UriFormatException) {
                    return;
                }
                proxy.Address = newUri;
                if (_useProxyUserName) {
                    proxy.Credentials = new NetworkCredential(_licenseServerConfig._proxyUser, _licenseServerConfig._proxyPass);
                }
                req_send_ping.Proxy = proxy;
            }

            try {
                using (var streamWriter = new StreamWriter(req_send_ping.GetRequestStream())) {
                    streamWriter.Write(json_send_ping);
                    streamWriter.Flush();
                    streamWriter.Close();
                }
            } catch (System.Net.WebException) {
                return;
            }

            string json_receive_encr = null;
            try {
                using (var response_send_ping = req_send_ping.GetResponse())
                using (var stream_receive_encr = response_send_ping.GetResponseStream())
                using (var reader_receive_encr = new StreamReader(stream_receive_encr)) {
                    json_receive_encr = reader_receive_encr.ReadToEnd();
                }
            } catch (System.Net.WebException) {
                return;
            }

            ReceiveMessage encrAnswerStruct = null;
            try {
                encrAnswerStruct = JsonConvert.DeserializeObject<ReceiveMessage>(json_receive_encr);
            } catch (Exception) {
                return;
            }
            // convert base64 string to utf8 string - JSON message
            byte[] byte_sendmessage = null;
            try {
                byte_sendmessage = Convert.FromBase64String(encrAnswerStruct.message);
            } catch (FormatException) {
                return;
            }

            // decrypt utf8 string (with my own private key) to string
            // https://stackoverflow.com/a/11029641
            try {
                byte[] byte_decrypted = RSADecrypt(byte_sendmessage, myPrivateAndPublicKeyAsXml, true);
                string json_message = Encoding.UTF8.GetString(byte_decrypted);
            } catch (Exception) {
            }
#endif
        }

        public void SendReleaseNew() {
            Console.WriteLine("SendReleaseNew() - BEGIN");
            if (_currentToken.Length < 2) {
                Console.WriteLine("We do't have a token, so no need to send release!");
                return;
            }
            string _endpoint_and_url = _licenseServerConfig._serverURL_V2_final;
            _endpoint_and_url = _endpoint_and_url + _licenseServerConfig._endpointDisconnect;
            System.Net.WebRequest req_send_release = null;
            try {
                req_send_release = System.Net.WebRequest.Create(_endpoint_and_url);
            } catch (System.Net.WebException excpt) {
                Console.WriteLine("WebException 1");
                Console.WriteLine(excpt.Message);
                return;
            }
            req_send_release.Timeout = 6000;
            req_send_release.Method = "DELETE";
            req_send_release.ContentType = "application/json";
            req_send_release.Headers.Add("Authorization", _currentToken);

            if (_useProxy) {
                var proxy = new WebProxy();
                string proxyFullString = _licenseServerConfig._proxyURL;
                if (_useProxyPort) {
                    proxyFullString = proxyFullString + ":";
                    proxyFullString = proxyFullString + _licenseServerConfig._proxyPort;
                }
                Uri newUri = null;
                try {
                    newUri = new Uri(proxyFullString); // "http://localhost:8902"
                } catch (UriFormatException) {
                    return;
                }
                proxy.Address = newUri;
                if (_useProxyUserName) {
                    proxy.Credentials = new NetworkCredential(_licenseServerConfig._proxyUser, _licenseServerConfig._proxyPass);
                }
                req_send_release.Proxy = proxy;
            }

            try {
                using (var response_send_release = (HttpWebResponse)req_send_release.GetResponse()) {
                    Console.WriteLine(response_send_release.StatusCode);
                    Console.WriteLine(response_send_release.StatusCode.ToString());
                    if (response_send_release.StatusCode != HttpStatusCode.NoContent) {
                        if (response_send_release.StatusCode == HttpStatusCode.Unauthorized) {
                            return;
                        } else if (response_send_release.StatusCode == HttpStatusCode.InternalServerError) {
                            return;
                        }
                    }
                }
            } catch (System.Net.WebException excpt) {
                if (excpt.Status == WebExceptionStatus.ProtocolError) {
                    HttpWebResponse response = excpt.Response as System.Net.HttpWebResponse;
                }
                Console.WriteLine("WebException 2");
                Console.WriteLine(excpt.Message);
                return;
            }
        }
        public void SendRelease() {
            if (_licenseServerConfig._licenseServerType == LicenseServerConfiguration.LicenseServerType.NewLicenseServer) {
                SendReleaseNew();
                return;
            }
            if (_bimId == 0) {
                return;
            }
#if (DO_RELEASE)
            // Encrypt email and id with public key
            string tmp = _licenseServerConfig._user;
            byte[] byte_email = Encoding.UTF8.GetBytes(tmp);
            string cryptoEmail = Convert.ToBase64String(RSAEncrypt(byte_email, serverPublicKeyAsXml, true));

            string tmp2 = _bimId.ToString();
            byte[] byte_bimIdAsString = Encoding.UTF8.GetBytes(tmp2);
            string cryptoBimId = Convert.ToBase64String(RSAEncrypt(byte_bimIdAsString, serverPublicKeyAsXml, true));

            // Create JSON string to send my (client) public key (myPubKeyModulus, myPubKeyExponent)
            string json_send_login = "{\"email\":\"" +
                                   cryptoEmail +
                                   "\",\"bimId\":\"" +
                                   cryptoBimId +
                                   "\",\"modulus\":\"" +
                                   myPubKeyModulus +
                                   "\",\"exponent\":\"" +
                                   myPubKeyExponent +
                                   "\"}";

            string urlStr = _licenseServerConfig._serverURL;
            urlStr = urlStr + "/release";

            System.Net.WebRequest req_for_ping = null;
            try {
                req_for_ping = System.Net.WebRequest.Create(urlStr);
            } catch (System.Net.WebException) {
                return;
            }
            req_for_ping.Timeout = 6000;
            req_for_ping.Method = "POST";
            req_for_ping.ContentType = "application/json";

            if (_useProxy) {
                var proxy = new WebProxy();
                string proxyFullString = _licenseServerConfig._proxyURL;
                if (_useProxyPort) {
                    proxyFullString = proxyFullString + ":";
                    proxyFullString = proxyFullString + _licenseServerConfig._proxyPort;
                }
                Uri newUri = null;
                try {
                    newUri = new Uri(proxyFullString); // "http://localhost:8902"
                } catch (UriFormatException) {
                    return;
                }
                proxy.Address = newUri;
                if (_useProxyUserName) {
                    proxy.Credentials = new NetworkCredential(_licenseServerConfig._proxyUser, _licenseServerConfig._proxyPass);
                }
                req_for_ping.Proxy = proxy;
            }

            try {
                using (var streamWriter = new StreamWriter(req_for_ping.GetRequestStream())) {
                    streamWriter.Write(json_send_login);
                    streamWriter.Flush();
                    streamWriter.Close();
                }
            } catch (System.Net.WebException) {
                return;
            }

            string json_receive_encr = null;
            try {
                using (var response_for_ping = req_for_ping.GetResponse())
                using (var stream_receive_encr = response_for_ping.GetResponseStream())
                using (var reader_receive_encr = new StreamReader(stream_receive_encr)) {
                    json_receive_encr = reader_receive_encr.ReadToEnd();
                }
            } catch (System.Net.WebException) {
                return;
            }

            ReceiveMessage encrAnswerStruct = null;
            try {
                encrAnswerStruct = JsonConvert.DeserializeObject<ReceiveMessage>(json_receive_encr);
            } catch (Exception) {
                return;
            }
            // convert base64 string to utf8 string - JSON message
            try {
                byte[] byte_sendmessage = Convert.FromBase64String(encrAnswerStruct.message);

                // decrypt utf8 string (with my own private key) to string
                // https://stackoverflow.com/a/11029641
                byte[] byte_decrypted = RSADecrypt(byte_sendmessage, myPrivateAndPublicKeyAsXml, true);
                string json_message = Encoding.UTF8.GetString(byte_decrypted);
            } catch (Exception) {
            }
#endif
        }

        private LicenseServerConfiguration _licenseServerConfig;
        private bool _hasLicenseServerConfig;

        private int _bimId;

        const int MAX_USERNAME_LENGTH = 60;
        const int MAX_PASSWORD_LENGTH = 60;

        private bool _useProxy;
        private bool _useProxyPort;
        private bool _useProxyUserName;

        private string myPrivateAndPublicKeyAsXml = "";
        private string myPublicKeyAsXml = "";
        private string myPubKeyExponent = "";
        private string myPubKeyModulus = "";
        private string serverPublicKeyAsXml = "";

        private string _finalToken = "";
        private string _currentToken = "";
    }
}
