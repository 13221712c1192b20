/*
 * Manages the certificates behind this server's HTTPS endpoint: the 2024 CA in the current user's
 * trusted root store, the SSL certificate in the machine's personal store, and live checks against
 * the server's own page. ValidateSSL registers ValidateCert on the process-wide
 * ServicePointManager callback for one request and removes it afterwards, so it can gather
 * certificate and chain details. ValidateCert, FindSSLThumbprint and ValidateSSL share the static
 * ValidationError text, and each appends to or overwrites it. ValidateCert also calls
 * RemoveExpiredDralanoCA when the expired CA shows up in a server chain.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using cyviRix.Framework.Util;
using log4net;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Security.Permissions;
using System.Net.Security;

namespace FrameworkBO.WebServices
{
    /// <summary>
    /// Holds only static state, so ValidationError and ExpirationDate are shared by every caller in
    /// the process.
    /// </summary>
    public static class Certificate
    {
        #region Constants			
        /// <summary>
        /// Each friendly name must equal a certificate's FriendlyName exactly, because
        /// FindSSLThumbprint compares them with ==.
        /// </summary>
        private static string DralanoSSLFriendlyName2016 { get { return ("Dralano SSL Certificate"); } }
        private static string DralanoSSLFriendlyName2024 { get { return "Dralano SSL Certificate 2024"; } }
        /// <summary>
        /// Thumbprints are compared with a case-sensitive == against X509Certificate.Thumbprint,
        /// which yields uppercase hex without spaces, so these values must keep that form.
        /// </summary>
        private static string ExpiredDralanoCAThumbprint { get { return "46F8BD8EB0ADD3C85E5DBC2CEB51BEF76A19190D"; } }
        private static string DralanoCAThumbprint2016 { get { return "C7FAAF43B323F736BD64AEF0CEC8FC3321D6D3DA"; } }
        private static string DralanoCAThumbprint2024 { get { return "4E9124CB2B312DDB6AD9DCB5D14F03813DEA774F"; } }
        /// <summary>
        /// PEM text that AddDralanoCA turns into bytes and loads as a certificate.
        /// </summary>
        private static string DralanoCACertificate2024 { get { return @"-----BEGIN CERTIFICATE-----MIIF7zCCA9egAwIBAgIURgGNnhFuwIs1uZNdBmIDNYzRNDowDQYJKoZIhvcNAQELBQAwfzELMAkGA1UEBhMCVVMxCzAJBgNVBAgMAlRYMS4wLAYDVQQDDCVBcHJpbWEgTWVkaWNhbCBTb2Z0d2FyZSwgSW5jLiBDQSAyMDI0MSYwJAYDVQQKDB1BcHJpbWEgTWVkaWNhbCBTb2Z0d2FyZSwgSW5jLjELMAkGA1UEBwwCTEMwHhcNMjQxMTIyMDcwNTU4WhcNMzQxMTIwMTcxMDUzWjB/MQswCQYDVQQGEwJVUzELMAkGA1UECAwCVFgxLjAsBgNVBAMMJUFwcmltYSBNZWRpY2FsIFNvZnR3YXJlLCBJbmMuIENBIDIwMjQxJjAkBgNVBAoMHUFwcmltYSBNZWRpY2FsIFNvZnR3YXJlLCBJbmMuMQswCQYDVQQHDAJMQzCCAiIwDQYJKoZIhvcNAQEBBQADggIPADCCAgoCggIBAIoOA9sxf6Z41YXg2/nLVizQYHQOPaTN4NHblyIzp2XU5quFF0ld4FbyrSuj6XLRmUTvBvXzHHz+cvXYahvfqIQ1uq+t1zhJLwPCs0f2/NjyPuiNQIjGIP9JoZEwOGkHYNHNdKdP5z10juRdpXI71mZ90MSDOtyMvdTT7Cd+oHd2GnMTwssfeP7uiWymlAJ67PtkHiSj4whu2JtrXPPR0s7ScGiOWV/F3O5LERk4k/l4lf636rVGrhVgZ7hP7N4XICQoZmxbkbAVFvNRsM4LIuYazezKCWJwEY3MVIKJhH1rBnTyVxJCvvAHBXDCq2hN22/RiUBKr/TnaDqeZ6oY91/6va5WnZ2UpqUHixIkvnem1BFryxmmBNBxiZycqJTZXD9HyZ3o1Lw2WUtg+DA8BOHrGWy7KmuB34lcaulL+LAJsgOx23kmHIxmaDcuQ+j/NN2wJ9Us9JPZe+DH2lZHHxfzV7/1pnaywr5OnkfJmKdSiqa+k891cQ5jnHuTpTufhbvGblatA17Vj8tAdlHnQPIRBA8HvWFlSpexDG9Yu89vAOX4OSxZHElpSo10eAdg+BLqk/ndXty4K7QCRoWC7Xbn3fQuDy6PuayzVIfwgo2qQ+uJ8OELp/bZbify1NZQCdZyO34iX1wVOP27IWn00OJZjVqI36OdzN/0uBdaq2IdAgMBAAGjYzBhMA8GA1UdEwEB/wQFMAMBAf8wHQYDVR0OBBYEFHpEIF6nHOXlk8697cNw3wbrBxRfMB8GA1UdIwQYMBaAFHpEIF6nHOXlk8697cNw3wbrBxRfMA4GA1UdDwEB/wQEAwIBhjANBgkqhkiG9w0BAQsFAAOCAgEAA9n41ykEk9/bYaKsMIS+H1iXjpZjjW5tBsZZ4y62cx3yaNFX2koaPs5lvVolyBJlvLsykQXv74XF5qkE7mof6GN002n+SiTiNSyc3qCZC+DV37Xh1cVCVUQPdiEyNRQ+ANPskJrolArZ1/YBZ8d+1hfYMHual3ZSNU7jFCPlXjfoBwZ8DsWkIviQIYLE51/Qr6Y1aDzpX3C20DAKcHV3PdfSA+HWTdgbqmg7pw0fxk88gIJECHBAEhJMdkjowVVnmJ1lg/RU5oV/wdGbs3rd+5OMugUaMxbi1t0aS6Tkiihu9qbCNw82L5EBNA0ZZtEmZQSCHW8bxSOFaLvT6DHeRNMQCH/TNzcLVYOGLa5n+JMSZR1X6yp0hWjsGjnifGPtCX7iShY5hk5y14tf+0gBBzZt3dIfgl7C8ez3cIhF7cAf9PTpmczzCDihYEQNblIsRcq/3q6eE/M9fAQT1q3/jN5770CB25aK/xR2WFl4+8jP1nCIB4XqyX3BMrBjMv5mPXHzpGjeAQQjA5G6oWuVobSUfGcNXQzYMXkx7KFZbjiCFk+PSX1jXya5VQoRRp+Nyifxy/Fl4FPFFmqnFC1wC0yIq4k3SDgVJBWGC1cIzH+bHDJU8qk7hZlu2lkGZGPMSNJ0gxkv/pDrt6f5ISK+hk4vfcI8JtZELpY6shJi7+U=-----END CERTIFICATE-----"; } }
        #endregion
        #region Static Variables 

        /// <summary>
        /// Reset to empty only at the start of ValidateSSL and overwritten by the success branch of
        /// ValidateCert; every other writer appends, so text from FindSSLThumbprint builds up
        /// across calls.
        /// </summary>
        public static string ValidationError { get; private set; }
        /// <summary>
        /// Written only by FindSSLThumbprint, either from the matched certificate or from a chain
        /// element whose time check failed.
        /// </summary>
        public static string ExpirationDate { get; private set; }
        /// <summary>
        /// True while ValidateCert is attached to ServicePointManager, so repeated ValidateSSL
        /// calls attach it only once.
        /// </summary>
        private static bool serverCertificateValidationCallback = false;
        #endregion

        public static bool IsElevated
        {
            get
            {
                // Tests the current token's role membership, so the result reflects whether the
                // process runs with administrator rights in its token.
                WindowsPrincipal principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
                return principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
        }

        /// <summary>
        /// Determines if the userName is a member of the local Admin group 
        /// </summary>
        public static bool IsAdministrator
        {
            // Tests whether the current identity's owner SID is the built-in Administrators group,
            // rather than checking role membership.
            get { return WindowsIdentity.GetCurrent().Owner.IsWellKnown(WellKnownSidType.BuiltinAdministratorsSid); }
        }

        public static bool FindDralanoCA()
        {
            // Searches the current user's trusted root store, the same store that AddDralanoCA
            // writes to.
            X509Store st = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
            st.Open(OpenFlags.IncludeArchived);
            // With validOnly set to true, only a certificate that passes validation is counted, so
            // a copy whose chain fails does not count as found.
            X509Certificate2Collection rets = st.Certificates.Find(X509FindType.FindByThumbprint, Certificate.DralanoCAThumbprint2024, true);
            st.Close();
            // Returns true when at least one valid certificate with the 2024 thumbprint is
            // present.
            if (rets != null && rets.Count > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Adds the new Dralano CA certificate to fix the certificate trust edge issue.  
        /// </summary>
        public static void AddDralanoCA()
        {
            // Writes to the current user's root store, so it affects only this user's trust, not
            // the machine's.
            X509Store st = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
            st.Open(OpenFlags.ReadWrite);
            // The PEM text is passed as UTF-8 bytes, and X509Certificate2 reads the base64 body
            // between the markers.
            var rawData = System.Text.Encoding.UTF8.GetBytes(Certificate.DralanoCACertificate2024);
            X509Certificate2 cert = new System.Security.Cryptography.X509Certificates.X509Certificate2(rawData);
            try
            {
                // Adding a certificate that is already present raises CryptographicException,
                // which is swallowed so the call can be repeated.
                st.Add(cert);
            }
            catch (System.Security.Cryptography.CryptographicException)
            { /* ignore the exception if the certificate already exists */ }
            st.Close();
        }
        
        /// <summary>
        /// Removes the expired Dralano CA certificate that was incorrectly installed.  
        /// </summary>
        public static void RemoveExpiredDralanoCA()
        {
            X509Store st = null;
            try
            {
                st = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
                // MaxAllowed opens the store with the highest access the user has, which Remove
                // needs.
                st.Open(OpenFlags.MaxAllowed);
                // Here validOnly is false, because the target certificate has expired and a
                // valid-only search would not find it.
                X509Certificate2Collection rets = st.Certificates.Find(X509FindType.FindByThumbprint, Certificate.ExpiredDralanoCAThumbprint, false);
                if (rets != null)
                {
                    foreach (var cert in rets)
                    {
                        // Removes every match, so duplicates of the expired CA are cleared in one
                        // call.
                        st.Remove(cert);
                    }
                }
            }
            finally
            {
                // The null check covers a failure in the constructor, before the store is
                // assigned.
                st?.Close();
            }                   
        }

        /// <summary>
        /// Perform basic HTTP and HTTPS requests while first checking certificate validity
        /// similar to what the .net http client does when its GetAsync() method is called
        /// but we want to provide a little better error hints if something goes wrong.              
        /// </summary>
        /// <param name="log">Log that determines where validation errors are written to</param>
        /// <param name="ssl">  http if false, https if true</param>
        /// <param name="server">      url or server name</param>
        /// <param name="port">        port number</param>
        /// <returns>      True if success; otherwise false</returns>
        public static bool ValidateSSL(ILog log, bool ssl, string server, int port, cyviRix.Framework.Interfaces.IDBContext dbContext)
        {
            // Cleared first so that ValidateCert can append details about this request only.
            Certificate.ValidationError = "";
            Uri uri = new Uri(string.Format("http{0}://{1}:{2}/Html/PrmWeb/index.html", ssl ? "s" : "", server, port));
            System.Net.WebRequest request = WebRequest.Create(uri);
            try
            {                
                // The session and database headers tell the server which session and database
                // context the request belongs to.
                request.Headers.Add("CustomSessionId", Framework.WCFExtensions.ExceptionMarshallingMessageInspector.CustomSessionId.ToString());
                request.Headers.Add("Server", dbContext.Server);
                request.Headers.Add("Database", dbContext.Database);

                // ServicePointManager's callback applies to the whole process, so the flag keeps
                // the handler from being attached twice.
                if (!Certificate.serverCertificateValidationCallback)
                {
                    ServicePointManager.ServerCertificateValidationCallback += ValidateCert;
                    Certificate.serverCertificateValidationCallback = true;
                }

                // Any response counts as success, because a WebException is thrown for failed TLS,
                // connection errors and error status codes.
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    return true;
                }
            }
            catch (System.Net.WebException e)
            {                
                // Appends after anything ValidateCert wrote during the handshake, so the logged
                // text holds both the certificate detail and the request error.
                Certificate.ValidationError += string.Format("Dralano HTTPS port validation failed for URL {0}{1}  Error: {2}{1}", uri, System.Environment.NewLine, e.Message);
                Logging.LogError(log, Certificate.ValidationError, e);
                return false;
            }
            finally
            {
                // Runs on success, on failure and on other exceptions, so the global callback
                // never stays attached after this method returns.
                ServicePointManager.ServerCertificateValidationCallback -= ValidateCert;
                Certificate.serverCertificateValidationCallback = false;
            }
        }

        /// <summary>
        /// Runs during the TLS handshake of the ValidateSSL request, and its return value decides
        /// whether the connection may go on.
        /// </summary>
        private static bool ValidateCert(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) 
        {            
            try
            {
                bool isValid = true;
                // Any policy error, such as a name mismatch, an untrusted root or an expired
                // certificate, fails validation and adds the status of each chain element.
                if (sslPolicyErrors != SslPolicyErrors.None)
                {
                    isValid = false;
                    // The cast assumes the sender is an HttpWebRequest, which holds for the
                    // WebRequest created in ValidateSSL over http or https.
                    Certificate.ValidationError += string.Format("Dralano SSL certificate validation failed for URL {0}{1}" +
                        "Error: {2}{1}"
                        , ((HttpWebRequest)sender).Address, System.Environment.NewLine, sslPolicyErrors.ToString());

                    foreach (X509ChainElement el in chain.ChainElements)
                    {
                        foreach (X509ChainStatus budStatus in el.ChainElementStatus)
                        {   
                            Certificate.ValidationError += string.Format("Status: {0}{1}", budStatus.StatusInformation, System.Environment.NewLine);                            
                        }
                    }
                }
                else
                {
                    DateTime pbexpdate;

                    // Warns when the expiry is within 30 days: a certificate that expires 20 days
                    // from now meets pbexpdate < now + 30 and gets the WARNING prefix. If the date
                    // string cannot be parsed, the plain message is used.
                    if (DateTime.TryParse(certificate.GetExpirationDateString(), out pbexpdate) == true &&
                        pbexpdate < DateTime.Now.AddDays(30))
                        Certificate.ValidationError = string.Format("WARNING! -- The SSL certificate will expire on " + certificate.GetExpirationDateString() + System.Environment.NewLine);
                    else
                        Certificate.ValidationError = string.Format("The SSL certificate will expire on " + certificate.GetExpirationDateString() + System.Environment.NewLine);

                    // Reports the simple name (CN) of the issuer, whatever its length.
                    Certificate.ValidationError += "SSL issued by: " + new X509Certificate2(certificate).GetNameInfo(X509NameType.SimpleName, true) + System.Environment.NewLine;
                }

                // remove the expired CA certificate if it is part of the chain
                if (chain != null)
                {
                    // Checks every chain element whatever the validation result, so the expired CA
                    // is removed from the user's root store even when the handshake succeeds.
                    foreach (X509ChainElement el in chain.ChainElements)
                    {
                        if (el.Certificate.Thumbprint == Certificate.ExpiredDralanoCAThumbprint)
                        {
                            Certificate.RemoveExpiredDralanoCA();
                        }
                    }
                }
                return isValid;
            }
            catch (Exception ex)
            {
                Certificate.ValidationError += string.Format("ValidateCert exception: {0}", ex.Message);

            }
            // Reached only when an exception was caught, so any failure inside the check rejects
            // the certificate.
            return false;
        }

        /// <summary>
        /// Certificate validation callback that logs certificate and chain policy errors,
        /// such as Name Mismatch or Expired, of the server HTTPS certificate.
        /// </summary>
        public static bool ValidateSSLConnection(object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            // Starts as true and is set to false only when there are policy errors, so the result
            // reflects sslPolicyErrors alone.
            bool isValid = true;
            try
            {
                string errors = "";
                if (Logging.MyAppLogger.IsDebugEnabled)
                    Logging.MyAppLogger.Debug(string.Format("ValidateSSLConnection to {0}", ((HttpWebRequest)sender).Address));

                // Unlike ValidateCert, this writes errors only to the application log and never
                // touches ValidationError.
                if (sslPolicyErrors != SslPolicyErrors.None)
                {
                    isValid = false;
                    errors = string.Format(string.Format("ValidateSSLConnection failed for URL {0}{1}", ((HttpWebRequest)sender).Address, System.Environment.NewLine) +
                        "Error: " + sslPolicyErrors.ToString() + System.Environment.NewLine);                    
                    foreach (X509ChainElement el in chain.ChainElements)
                    {
                        foreach (X509ChainStatus budStatus in el.ChainElementStatus)
                        {                            
                            errors += string.Format("Status: " + budStatus.StatusInformation + System.Environment.NewLine);
                        }
                    }
                    Logging.LogError(Logging.MyAppLogger, "ValidateSSLConnection Error " + errors);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, and the method returns whatever isValid
                // held when the exception occurred.
                Logging.LogException(Logging.MyAppLogger, "ValidateSSLConnection Exception ", ex);
            }
            return isValid;
        }

        /// <summary>
        /// Find the SSL certificate thumbprint in the local machine personal certificate store My
        /// where subject name is equal to machine name and friendly name is the expected SSL certificate name
        /// and the certificate validates successfully against the expected Certificate Authority.
        /// Return the thumbprint so http.sys can be programmed to use it for port 443.
        /// </summary>
        public static string FindSSLThumbprint()
        {
            // Prefers the 2024 certificate and falls back to the 2016 pair only when no 2024 match
            // yields a thumbprint.
            string ret = FindSSLThumbprint(Certificate.DralanoSSLFriendlyName2024, Certificate.DralanoCAThumbprint2024);
            if (string.IsNullOrEmpty(ret))
            {
                ret = FindSSLThumbprint(Certificate.DralanoSSLFriendlyName2016, Certificate.DralanoCAThumbprint2016);
            }
            return ret;
        }

        private static string FindSSLThumbprint(string FriendlyName, string CAThumbprint)
        {
            string ret = "";
            X509Store st = null;
            try
            {
                // The DNS host name of the local machine is the subject text that candidate
                // certificates must contain.
                string MachineName = Dns.GetHostEntry("LocalHost").HostName;
                st = new X509Store(StoreName.My, StoreLocation.LocalMachine);
                // Opened with IncludeArchived so that archived certificates are also considered.
                st.Open(OpenFlags.ReadWrite | OpenFlags.IncludeArchived);
                // FindBySubjectName matches certificates whose subject contains the name, so the
                // friendly-name and chain checks narrow the set further.
                X509Certificate2Collection rets = st.Certificates.Find(X509FindType.FindBySubjectName, MachineName, false);

                foreach (X509Certificate2 cert in rets)
                {
                    if (cert.FriendlyName == FriendlyName)
                    {
                        X509Chain ch = new X509Chain();
                        // Revocation is not checked, so the chain can be built without reaching
                        // revocation servers.
                        ch.ChainPolicy = new X509ChainPolicy()
                        {
                            RevocationMode = X509RevocationMode.NoCheck
                        };

                        if (ch.Build(cert))
                        {
                            foreach (X509ChainElement el in ch.ChainElements)
                            {
                                // A certificate qualifies only if its built chain contains the
                                // expected CA, which ties the friendly name to the right issuer.
                                if (el.Certificate.Thumbprint == CAThumbprint)
                                {
                                    // found valid Dralano SSL certificate
                                    Certificate.ExpirationDate = cert.GetExpirationDateString();
                                    ret = cert.Thumbprint;
                                    // The break leaves only the chain loop, so if several
                                    // certificates qualify, the last one in the collection wins.
                                    break;
                                }
                            }
                        }
                        else
                        {
                            foreach (X509ChainElement el in ch.ChainElements)
                            {
                                foreach (X509ChainStatus budStatus in el.ChainElementStatus)
                                {   
                                    // For an expired element, the method records that element's
                                    // expiry date in ExpirationDate and adds a readable message.
                                    // Other statuses are appended as their text.
                                    if(budStatus.Status == X509ChainStatusFlags.NotTimeValid)
                                    {
                                        Certificate.ExpirationDate = el.Certificate.GetExpirationDateString();
                                        ValidationError += string.Format("Certificate has expired. Expiration Date: " + Certificate.ExpirationDate);
                                    }
                                    else
                                        ValidationError += string.Format(budStatus.StatusInformation + System.Environment.NewLine);                                    
                                }
                            }
                        }
                    }
                }   
            }
            finally
            {
                st?.Close();
            }
            // Returns an empty string when nothing qualifies, which the public overload treats as
            // a reason to try the 2016 pair.
            return ret;
        }
    }
}
