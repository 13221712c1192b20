/*
 * Collects a signer's domain password and token PIN, checks the password against the domain, and
 * signs, verifies, encrypts or decrypts data with an RSA certificate held on a PKCS#11 USB token.
 * The secrets are kept in SecureString fields set by EnterUserPassword and EnterPinCode.
 * AuthenticateUser and the OTP path pass them as plain strings to static Remote methods, which run
 * through SyncTaskManagerClient. PinType sends SignData, ExpirationDate and VerifySignatureData
 * either to the token path for "pin" or to the OTP path for "otp"; the OTP remote method only
 * returns an error status. Every certificate lookup goes through CertificatesUSB, which filters
 * the current user's personal store by issuer and by the signer's email.
 */
using System;
using System.Security;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Net;
using eToken;
using System.DirectoryServices;
using cyviRix.Framework.Util;
using System.DirectoryServices.AccountManagement;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;

using cyviRix.Framework.Service;


namespace cyviRix.WebServices
{
    /// <summary>
    /// One instance holds one signer's identity and the secrets that signer entered. Apart from
    /// RemoteAuthenticateUser, RemoteSignDataOTP and the helpers, all state is per instance.
    /// </summary>
    public class SafeNet
    {
        #region Variables

        /// <summary>
        /// Shared status text for a wrong PIN, returned by both SignDataUSB and DecryptUSB.
        /// </summary>
        public const string IncorrectLoginMessage = "Unable to Sign: Invalid Password/PIN";

        /// <summary>
        /// Identity of the logged-on user. The domain is used both for credential validation and
        /// for the Domain\UserName field in the generated form.
        /// </summary>
        private Guid _loggedOnUserGuid = Guid.Empty;
        private string _loggedOnUserName = string.Empty;
        private string _loggedOnUserDomain = string.Empty;

        /// <summary>
        /// Signer identity. _signerEmail decides which store certificates CertificatesUSB accepts;
        /// it is compared, lowercased, against each certificate's RFC822 name.
        /// </summary>
        private Guid _signerUid = Guid.Empty;
        private string _signerName = string.Empty;
        private string _signerUserName = string.Empty;
        private string _signerEmail = string.Empty;

        /// <summary>
        /// Null means no password has been entered, which is exactly what HasUserPassword reports.
        /// ConvertToSecureString stores null for an empty entry.
        /// </summary>
        private SecureString _userPassword = null;

        /// <summary>
        /// Defaults to "pin". The routing switches recognise only "pin" and "otp"; any other value,
        /// including null, takes their default branch.
        /// </summary>
        private string _pinType = "pin";
        /// <summary>
        /// Holds the PIN or OTP code. EnterPinType resets it to null, so a code typed for one mode
        /// is never reused for the other.
        /// </summary>
        private SecureString _pinCode = null;

        /// <summary>
        /// Setting this property directly does not clear _pinCode, unlike EnterPinType.
        /// </summary>
        public string PinType
        {
            get { return _pinType; }
            set { _pinType = value; }
        }

        public bool HasUserPassword
        {
            get { return _userPassword != null; }
        }

        public bool HasPinCode
        {
            get { return _pinCode != null; }
        }

        /// <summary>
        /// Drops the references to both secrets, so HasUserPassword and HasPinCode report false
        /// until new values are entered.
        /// </summary>
        public void ClearSecurity()
        {
            _userPassword = null;
            _pinCode = null;
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Leaves the identity fields at Guid.Empty and string.Empty, and PinType at "pin".
        /// </summary>
        public SafeNet()
        {
        }

        /// <summary>
        /// Copies the identity values as given. A null pinType sends every routing switch to its
        /// default branch and hides both code inputs in the generated form.
        /// </summary>
        public SafeNet(Guid loggedOnUserGuid, string loggedOnUserName, string loggedOnUserDomain, Guid signerUid, string signerName, string signerUserName, string signerEmail, string pinType)
        {
            _loggedOnUserGuid = loggedOnUserGuid;
            _loggedOnUserName = loggedOnUserName;
            _loggedOnUserDomain = loggedOnUserDomain;
            _signerUid = signerUid;
            _signerName = signerName;
            _signerUserName = signerUserName;
            _signerEmail = signerEmail;
            _pinType = pinType;
        }

        #endregion

        #region Authentication Related functions

        public bool AuthenticateUser(PRMServerContext serverContext)
        {
            // RemoteAuthenticateUser is found by name, so renaming it breaks this call. The array
            // must line up, in order, with its parameters that follow dbContext. With no password
            // entered, an empty string is sent.
            return SyncTaskManagerClient.StartSyncTaskWithMethod<bool>(serverContext, typeof(SafeNet), "RemoteAuthenticateUser", new object[] { _loggedOnUserGuid, _loggedOnUserName, _loggedOnUserDomain, _signerUid, _signerUserName, ConvertToUnsecureString(_userPassword) });
        }

        /// <summary>
        /// Validates the signer's user name and password against the domain given by
        /// loggedOnUserDomain, using Negotiate. The signer must therefore be resolvable in the
        /// logged-on user's domain.
        /// </summary>
        public static bool RemoteAuthenticateUser(IDBContext dbContext, Guid loggedOnUserGuid, string loggedOnUserName, string loggedOnUserDomain, Guid signerUid, string signerUserName, string password)
        {
            PrmTracing log = new PrmTracing("EPCS_OTP_Validator");

            using (PrincipalContext pc = new PrincipalContext(ContextType.Domain, loggedOnUserDomain))
            {
                log.TraceInformation("Validating user " + ContextType.Domain.ToString() + "/" + loggedOnUserDomain);

                // ValidateCredentials returns false both for a wrong password and for an unknown
                // user. Both cases produce the same log line and the same false result.
                if (!pc.ValidateCredentials(signerUserName, password, ContextOptions.Negotiate))
                {
                    log.TraceInformation(" failed for username/password");
                    return false;
                }

                log.TraceInformation(" passed");
                return true;
            }
        }

        #endregion

        #region Sign and Verify data functions

        /// <summary>
        /// Routing function to sign data according to the PinType
        /// </summary>
        /// <param name="serverContext"></param>
        /// <param name="dataToSign"></param>
        /// <param name="dataHash"></param>
        /// <param name="publicKey"></param>
        /// <param name="errStatus"></param>
        /// <returns>Signed data</returns>
        public string SignData(PRMServerContext serverContext, string dataToSign, out string dataHash, out string publicKey, out string errStatus)
        {
            // Every branch must assign all three out values. "pin" signs locally on the token,
            // while "otp" goes through the remote call.
            switch (PinType)
            {
                case "pin":

                    return SignDataUSB(dataToSign, out dataHash, out publicKey, out errStatus);

                case "otp":

                    string signature = string.Empty;
                    // The array fills RemoteSignDataOTP's parameters after dbContext, in order.
                    // Its tuple is unpacked as signature, hash, public key and error status.
                    Tuple<string, string, string, string> result = SyncTaskManagerClient.StartSyncTaskWithMethod<Tuple<string, string, string, string>>(serverContext, typeof(SafeNet), "RemoteSignDataOTP", new object[] { signature, ConvertToUnsecureString(_pinCode), dataToSign });

                    dataHash = result.Item2;
                    publicKey = result.Item3;
                    errStatus = result.Item4;

                    return result.Item1;

                default:

                    dataHash = string.Empty;
                    publicKey = string.Empty;
                    errStatus = "Invalid signature type.";
                    return string.Empty;
            }
        }

        /// <summary>
        /// Routing function to expiration date
        /// </summary>
        /// <param name="serverContext"></param>
        /// <returns></returns>
        public DateTime? ExpirationDate(PRMServerContext serverContext)
        {
            // Only the token path has an expiration date. Both "otp" and unknown types give null.
            switch (PinType)
            {
                case "pin":
                    return ExpirationDateUSB();
                case "otp":
                    return null;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Verifies a previously signed piece of data
        /// This function is called on the web server
        /// </summary>
        /// <param name="serverContext"></param>
        /// <param name="dataHash"></param>
        /// <param name="publicKey"></param>
        /// <param name="digitalSignature"></param>
        /// <param name="errStatus"></param>
        /// <returns>True if the verification was successful</returns>
        public bool VerifySignature(PRMServerContext serverContext, string dataHash, string publicKey, string digitalSignature, out string errStatus)
        {
            errStatus = string.Empty;

            // All three inputs are the Base64 strings produced by SignDataUSB: the SHA1 hash, the
            // exported certificate and the signature. Malformed Base64 in any of them throws
            // FormatException instead of returning false.
            if (string.IsNullOrEmpty(dataHash) || string.IsNullOrEmpty(publicKey) || string.IsNullOrEmpty(digitalSignature))
            {
                errStatus = "Invalid Signature";
                return false;
            }

            // Create an X509Certificate2 Object to Hold Existing Key-Base Public Key/Certificate.
            X509Certificate2 cert = new X509Certificate2();
            // publicKey holds the whole certificate, exported with X509ContentType.Cert, so it is
            // imported as a certificate in order to reach its public key.
            cert.Import(Convert.FromBase64String(publicKey));

            // Only a key exposed as an RSACryptoServiceProvider is accepted. Any other key type
            // gives the "not found" status.
            RSACryptoServiceProvider rsa = cert.PublicKey.Key as RSACryptoServiceProvider;
            if (rsa == null)
            {
                errStatus = "Public Certificate not found";
                return false;
            }
            else
            {
                // VerifyHash checks the signature against the precomputed hash. This matches
                // SignDataUSB, which signs with SHA1 over the same ASCII bytes it hashes.
                return rsa.VerifyHash(Convert.FromBase64String(dataHash), CryptoConfig.MapNameToOID("SHA1"), Convert.FromBase64String(digitalSignature));
            }
        }

        /// <summary>
        /// Routing function to verify a signature according to the PinType
        /// </summary>
        /// <param name="serverContext"></param>
        /// <param name="dataToSign"></param>
        /// <param name="digitalSignature"></param>
        /// <param name="errStatus"></param>
        /// <returns>True if the signature is valid</returns>
        public bool VerifySignatureData(PRMServerContext serverContext, string dataToSign, string digitalSignature, out string errStatus)
        {
            // The "otp" branch always fails with a status message, so only token signatures can be
            // verified.
            switch (PinType)
            {
                case "pin":

                    return VerifySignatureDataUSB(serverContext, dataToSign, digitalSignature, out errStatus);

                case "otp":

                    errStatus = "OTP Verify Signature not currently implemented.";
                    return false;

                default:

                    errStatus = "Invalid signature type.";
                    return false;
            }
        }

        #endregion

        #region USB Pin Sign and Verify Functions

        /// <summary>
        /// Sign a piece of data using the USB Pin method
        /// </summary>
        /// <param name="dataToSign"></param>
        /// <param name="dataHash"></param>
        /// <param name="publicKey"></param>
        /// <param name="errStatus"></param>
        /// <returns>Signed data</returns>
        public string SignDataUSB(string dataToSign, out string dataHash, out string publicKey, out string errStatus)
        {
            // The outs start empty, so every early return leaves them defined. Failure shows as a
            // non-empty errStatus. The return value is then null for PIN errors and empty for slot
            // or certificate errors.
            dataHash = string.Empty;
            publicKey = string.Empty;
            errStatus = string.Empty;

            // Initialize the PKCS11 Library.
            string path = "etoken.dll";
            // The PKCS#11 library is loaded by bare file name on every call, so etoken.dll has to
            // be found through the normal DLL search order.
            PKCS11.Initialize(path);
            // Get the list of all slots that contain a token.
            PKCS11.Slot[] slots = PKCS11.GetSlotList(true);
            // With no token present no session is opened, and the caller gets an empty signature.
            // With several tokens present, only the first slot is used.
            if (slots.Length == 0)
            {
                errStatus = "Please connect a token and try again.";
                return string.Empty;
            }
            // Use the first slot in the list.
            PKCS11.Slot slot = slots[0];
            // Start a session and open it as a read-only session.
            PKCS11.Session session = PKCS11.OpenSession(slot, eToken.PKCS11.SessionType.Serial | eToken.PKCS11.SessionType.ReadOnly);
            // Log on as a normal user.   
            try
            {
                // The session is opened before the try block, so the finally block logs out and
                // closes it on every return, including the PIN error cases.
                int ret = session.Login(eToken.PKCS11.LoginType.User, ConvertToUnsecureString(_pinCode) );
                // Check the return value.
                switch (ret)
                {
                    // Known PIN failures map to fixed messages. Any other nonzero code is reported
                    // with its number.
                    case ((int)PKCS11.Return.PinIncorrect):
                        errStatus = IncorrectLoginMessage;
                        return null; ;
                    case ((int)PKCS11.Return.PinInvalid):
                        errStatus = "Invalid PIN";
                        return null; ;
                    case ((int)PKCS11.Return.PinExpired):
                        errStatus = "Expired PIN";
                        return null; ;
                    case ((int)PKCS11.Return.PinLocked):
                        errStatus = "PIN Locked";
                        return null; ;
                    // The default label sits before case 0, but C# matches case labels regardless
                    // of their order, so a zero return still reaches the signing branch.
                    default:
                        errStatus = "Unexpected PIN Error: " + ret.ToString();
                        return null;
                    case (0):

                        // The certificate comes from the current user's store through
                        // FindFirstCertificateUSB, not from the session object.
                        X509Certificate2 cert = FindFirstCertificateUSB();
                        
                        if (cert == null)
                        {
                            errStatus = "Certificate not found";
                            return string.Empty;
                        }

                        // Signing needs the private key as an RSACryptoServiceProvider. Anything
                        // else returns an empty result with a status.
                        RSACryptoServiceProvider rsa = cert.PrivateKey as RSACryptoServiceProvider;

                        if (rsa == null)
                        {
                            errStatus = "Private Certificate not found";
                            return string.Empty;
                        }

                        // The hash is returned for VerifySignature to use. The hash and the
                        // signature are built from the same ASCII bytes, so any non-ASCII
                        // character in dataToSign becomes '?' in both. For example, "é" is hashed
                        // as "?".
                        using (SHA1Managed shaM = new SHA1Managed())
                            dataHash = Convert.ToBase64String(shaM.ComputeHash(Encoding.ASCII.GetBytes(dataToSign)));
                        
                        // Exports only the public certificate, Base64-encoded. VerifySignature
                        // re-imports it later.
                        publicKey = Convert.ToBase64String(cert.Export(X509ContentType.Cert));

                        string digitalSignature = Convert.ToBase64String(rsa.SignData(Encoding.ASCII.GetBytes(dataToSign), CryptoConfig.MapNameToOID("SHA1")));

                        return digitalSignature;
                }
            }
            finally
            {
                // Log off.
                session.Logout();
                // Close the session.
                session.Close();
            }
        }

        /// <summary>
        /// Verified a previously-signed piece of data using the USB Pin method
        /// This function is called on the web server
        /// </summary>
        /// <param name="serverContext"></param>
        /// <param name="dataToSign"></param>
        /// <param name="digitalSignature"></param>
        /// <param name="errStatus"></param>
        /// <returns>True if the signature is valid</returns>
        public bool VerifySignatureDataUSB(PRMServerContext serverContext, string dataToSign, string digitalSignature, out string errStatus)
        {
            errStatus = string.Empty;

            // Unlike SignDataUSB, this method never logs in to a session. Verification needs only
            // the public key of the store certificate, so no PIN is required.
            if (string.IsNullOrEmpty(dataToSign) || string.IsNullOrEmpty(digitalSignature))
            {
                errStatus = "Invalid Signature";
                return false;
            }

            // Initialize the PKCS11 Library.
            string path = "etoken.dll";
            PKCS11.Initialize(path);
            // Get the list of all slots that contain a token.
            PKCS11.Slot[] slots = PKCS11.GetSlotList(true);
            if (slots.Length == 0)
            {
                errStatus = "Please connect a token and try again.";
                return false;
            }

            // Use the first slot in the list.
            PKCS11.Slot slot = slots[0];

            // The certificate is whichever one FindFirstCertificateUSB picks at the time of the
            // call. A signature made with a different certificate from the current first match
            // fails verification.
            X509Certificate2 cert = FindFirstCertificateUSB();

            if (cert == null)
            {
                errStatus = "Certificate not found";
                return false;
            }

            RSACryptoServiceProvider rsa = cert.PublicKey.Key as RSACryptoServiceProvider;

            if (rsa == null)
            {
                errStatus = "Public Certificate not found";
                return false;
            }

            string publicKey = Convert.ToBase64String(cert.Export(X509ContentType.Cert));

            using (SHA1Managed shaM = new SHA1Managed())
            {
                string dataHash = Convert.ToBase64String(shaM.ComputeHash(Encoding.ASCII.GetBytes(dataToSign)));
                // Recomputes the hash exactly as SignDataUSB does and hands it to VerifySignature,
                // which overwrites errStatus.
                return VerifySignature(serverContext, dataHash, publicKey, digitalSignature, out errStatus);
            }
        }

        /// <summary>
        /// Encrypt function - Encrypts a piece of data using the USB Pin method
        /// </summary>
        /// <param name="serverContext"></param>
        /// <param name="dataToEncrypt"></param>
        /// <param name="errStatus"></param>
        /// <returns>Encrypted data</returns>
        public string EncryptUSB(PRMServerContext serverContext, string dataToEncrypt, out string errStatus)
        {
            errStatus = string.Empty;

            // Encryption uses only the certificate's public key, so no token login or PIN is
            // involved.
            X509Certificate2 cert = FindFirstCertificateUSB();
            if (cert != null)
            {
                // The text is encoded as ASCII, then encrypted. The combined wrapped key, IV and
                // ciphertext are returned as Base64.
                return Convert.ToBase64String(Encrypt(cert, Encoding.ASCII.GetBytes(dataToEncrypt),out errStatus));
            }
            else
            {
                errStatus = "Please connect a token with certificate and try again.";
                return null;
            }
        }

        /// <summary>
        /// Decrypts a piece of data using the USB Pin method
        /// </summary>
        /// <param name="serverContext"></param>
        /// <param name="dataToDecrypt"></param>
        /// <param name="errStatus"></param>
        /// <returns>Decrtypted data</returns>
        public string DecryptUSB(PRMServerContext serverContext, string pinCode, string dataToDecrypt, out string errStatus)
        {
            // Takes the PIN as a parameter instead of reading _pinCode. Null input returns an
            // empty string. Token or PIN failures return null.
            errStatus = string.Empty;

            if (dataToDecrypt == null)
            {
                errStatus = "No data to decrypt.";
                return string.Empty;
            }
            errStatus = string.Empty;
            // Initialize the PKCS11 Library.
            string path = "etoken.dll";
            PKCS11.Initialize(path);
            // Get the list of all slots that contain a token.
            PKCS11.Slot[] slots = PKCS11.GetSlotList(true);
            if (slots.Length == 0)
            {
                errStatus = "Please connect a token and try again.";
                return null;
            }
            // Use the first slot in the list.
            PKCS11.Slot slot = slots[0];
            // Start a session and open it as a read-only session.
            PKCS11.Session session = PKCS11.OpenSession(slot, eToken.PKCS11.SessionType.Serial | eToken.PKCS11.SessionType.ReadOnly);
            // Log on as a normal user.
            try
            {
                // Logs in with the passed PIN. The finally block below logs out and closes the
                // session on every path.
                int ret = session.Login(eToken.PKCS11.LoginType.User, pinCode);

                // Check the return value.
                switch (ret)
                {
                    case ((int)PKCS11.Return.PinIncorrect):
                        errStatus = IncorrectLoginMessage;
                        return null; ;
                    case ((int)PKCS11.Return.PinInvalid):
                        errStatus = "Invalid PIN";
                        return null;
                    case ((int)PKCS11.Return.PinExpired):
                        errStatus = "Expired PIN";
                        return null;
                    case ((int)PKCS11.Return.PinLocked):
                        errStatus = "PIN Locked";
                        return null;
                    default:
                        errStatus = "Unexpected PIN Error: " + ret.ToString();
                        return null;
                    case (0):

                        X509Certificate2 cert = FindFirstCertificateUSB();
                        if (cert == null)
                        {
                            errStatus = "Please connect a token with certificate and try again.";
                            return string.Empty;
                        }
                        // dataToDecrypt must be Base64 of the layout built by Encrypt(RSA,
                        // byte[]). Invalid Base64 throws FormatException, which propagates after
                        // the finally block runs. A failing Decrypt returns null with the
                        // exception message in errStatus.
                        byte[] decrypted = Decrypt(cert, Convert.FromBase64String(dataToDecrypt), out errStatus);
                        return decrypted == null ? null : Encoding.ASCII.GetString(decrypted);
                        
                }
            }
            finally
            {
                // Log off.
                session.Logout();
                // Close the session.
                session.Close();
            }
        }

        /// <summary>
        /// Returns a list of all of valid certificates in the certificate store for USB authentication
        /// </summary>
        public List<X509Certificate2> CertificatesUSB
        {
            get
            {
                // A new list is built and the store is reopened on every read. ExpirationDateUSB
                // reads the property once into a local for that reason.
                List<X509Certificate2> certs = new List<X509Certificate2>();

                X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);

                try
                {
                    // OpenExistingOnly makes Open throw if the store is missing. The finally block
                    // still runs Close.
                    store.Open(OpenFlags.OpenExistingOnly);

                    X509Certificate2Enumerator certEnum = store.Certificates.GetEnumerator();

                    while (certEnum.MoveNext())
                    {
                        X509Certificate2 cert = certEnum.Current;

                        try
                        {
                            RSACryptoServiceProvider rsa = cert.PublicKey.Key as RSACryptoServiceProvider;

                            // A certificate qualifies only if its public key is an RSA CSP key and
                            // its issuer string contains both fixed fragments. Contains is a
                            // substring test, so neither the order nor the other issuer parts
                            // matter.
                            if (rsa != null && cert.Issuer.Contains("CN=IGC") && cert.Issuer.Contains("OU=IdenTrust"))
                            {
                                // make sure this certificate was issued to the selected signer
                                X509Extension dnsList = cert.Extensions["Subject Alternative Name"];
                                if (dnsList != null)
                                {
                                    AsnEncodedData asnData = new AsnEncodedData(dnsList.Oid, dnsList.RawData);

                                    // The Subject Alternative Name is formatted on one line and
                                    // split on commas. Each entry reads as Type=Value, and only
                                    // RFC822 Name entries are compared.
                                    string[] nameParts = asnData.Format(false).ToString().Trim().Split(new char[] { ',' });

                                    foreach (string namePart in nameParts)
                                    {
                                        if (namePart.Trim().StartsWith("RFC822 Name="))
                                        {
                                            string email = namePart.Trim().Substring("RFC822 Name=".Length).ToLower();
                                            // Both sides are lowercased, so the match ignores
                                            // case. A certificate with two matching RFC822 entries
                                            // is added twice.
                                            if (_signerEmail.ToLower() == email)
                                            {
                                                certs.Add(cert);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception )
                        {
                        }
                    }
                }
                finally
                {
                    store.Close();
                }

                return certs;
            }
        }

        /// <summary>
        /// Returns the first token-based stored certificate that is marked valid
        /// </summary>
        /// <returns></returns>
        private X509Certificate2 FindFirstCertificateUSB()
        {
            // Returns the first store match whose private key belongs to the named token provider
            // and whose chain passes Verify(). When several qualify, store order decides. A
            // certificate whose PrivateKey read throws is skipped.
            foreach (X509Certificate2 cert in CertificatesUSB)
            {
                try
                {
                    RSACryptoServiceProvider rsa = cert.PrivateKey as RSACryptoServiceProvider;

                    if (rsa != null && rsa.CspKeyContainerInfo.ProviderName == "eToken Base Cryptographic Provider" && cert.Verify())
                    {
                        return cert;
                    }
                }
                catch (Exception)
                {
                }
            }

            return null;
        }

        /// <summary>
        /// Return the first stored certificate that returns a valid expiration date
        /// </summary>
        /// <returns></returns>
        public DateTime? ExpirationDateUSB()
        {
            // Runs three passes, each less strict than the last. First, a token certificate that
            // verifies. Second, a token certificate whether or not it verifies. Third, the latest
            // expiry among all certificates that are already in effect.
            List<X509Certificate2> certs = CertificatesUSB;

            foreach (X509Certificate2 cert in certs)
            {
                try
                {
                    RSACryptoServiceProvider rsa = cert.PrivateKey as RSACryptoServiceProvider;

                    DateTime expireDate;
                    // GetExpirationDateString gives local-time text in the current culture, and
                    // TryParse reads it back with that same culture. Text that does not parse
                    // skips the certificate.
                    if (rsa != null && rsa.CspKeyContainerInfo.ProviderName == "eToken Base Cryptographic Provider" && cert.Verify() && DateTime.TryParse(cert.GetExpirationDateString(), out expireDate))
                    {
                        return expireDate;
                    }
                }
                catch (Exception ex)
                {
                }
            }

            // if there was no Safenet based cert, just return the first valid date
            foreach (X509Certificate2 cert in certs)
            {
                try
                {
                    RSACryptoServiceProvider rsa = cert.PrivateKey as RSACryptoServiceProvider;

                    DateTime expireDate;
                    if (rsa != null && rsa.CspKeyContainerInfo.ProviderName == "eToken Base Cryptographic Provider" && DateTime.TryParse(cert.GetExpirationDateString(), out expireDate))
                    {
                        return expireDate;
                    }
                }
                catch (Exception ex)
                {
                }
            }

            // if no Safenet certificate, fall back to an existing certificate with an effective date in the past
            DateTime? bestExpireDate = null;

            // This pass ignores the key provider and keeps the maximum expiry. For example,
            // in-effect certificates expiring in one year and in three years give the three-year
            // date. Certificates whose effective date is still in the future are skipped.
            foreach (X509Certificate2 cert in certs)
            {
                try
                {
                    DateTime effectiveDate;
                    if (DateTime.TryParse(cert.GetEffectiveDateString(), out effectiveDate) && effectiveDate <= DateTime.Now)
                    {
                        DateTime expireDate;
                        if (DateTime.TryParse(cert.GetExpirationDateString(), out expireDate))
                        {
                            if (!bestExpireDate.HasValue || bestExpireDate.Value < expireDate)
                            {
                                bestExpireDate = expireDate;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            if (bestExpireDate.HasValue)
            {
                return bestExpireDate.Value;
            }

            return null;
        }

        #endregion

        #region OTP Sign and Verify Functions

        /// <summary>
        ///  Signs a piece of data using the OTP Pin method; CURRENTLY THIS DOES NOTHING
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="emailID"></param>
        /// <param name="pinCode"></param>
        /// <param name="dataToSign"></param>
        /// <returns>Empty signature with an error status</returns> 
        public static Tuple<string, string, string, string> RemoteSignDataOTP(IDBContext dbContext, string emailID, string pinCode, string dataToSign)
        {
            // The tuple order must stay signature, hash, public key, error status, because
            // SignData unpacks Item1 through Item4 in that order.
            string dataHash = string.Empty;
            string publicKey = string.Empty;
            string errStatus = string.Empty;

            errStatus = "OTP Signature not currently implemented.";
            return new Tuple<string, string, string, string>(string.Empty, dataHash, publicKey, errStatus);
        }

        #endregion

        #region Helper Functions

        private static SecureString ConvertToSecureString(string s)
        {
            // Empty or null input gives null rather than an empty SecureString, so clearing a form
            // field makes HasUserPassword or HasPinCode false.
            if(string.IsNullOrEmpty(s))
            {
                return null;
            }

            SecureString ss = new SecureString();

            foreach (char c in s)
            {
                ss.AppendChar(c);
            }

            // Made read-only so the stored secret cannot be changed after it is built.
            ss.MakeReadOnly();

            return ss;
        }

        private static string ConvertToUnsecureString(SecureString ss)
        {
            // Null becomes an empty string, so an unset password or PIN is passed on as empty.
            if (ss == null)
            {
                return string.Empty;
            }

            IntPtr unmanagedString = IntPtr.Zero;
            try
            {
                // The secret is copied to unmanaged memory and read into a managed string. The
                // unmanaged buffer is zeroed and freed in finally, even when the copy throws and
                // the pointer is still IntPtr.Zero.
                unmanagedString = Marshal.SecureStringToGlobalAllocUnicode(ss);
                return Marshal.PtrToStringUni(unmanagedString);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(unmanagedString);
            }
        }

        /// <summary>
        /// A null certificate returns null with an empty status. Any failure returns null with the
        /// exception message, including a public key that is not an RSACryptoServiceProvider, where
        /// the cast throws.
        /// </summary>
        private static byte[] Encrypt(X509Certificate2 cert, byte[] data, out string errStatus)
        {
            errStatus = string.Empty;

            try
            {
                if (cert != null)
                {
                    RSACryptoServiceProvider rsacert = (RSACryptoServiceProvider)cert.PublicKey.Key;

                    byte[] enc = Encrypt(rsacert, data);

                    return enc;
                }
                else
                    return null;
            }
            catch (Exception ex)
            {
                errStatus = ex.Message;
                return null;
            }

        }  

        /// <summary>
        /// Mirrors Encrypt but casts the private key, so a certificate without an accessible RSA
        /// private key fails into errStatus.
        /// </summary>
        private static byte[] Decrypt(X509Certificate2 cert, byte[] enc, out string errStatus)
        {
            errStatus = string.Empty;

            try
            {
                if (cert != null)
                {
                    RSACryptoServiceProvider rsacert = (RSACryptoServiceProvider)cert.PrivateKey;

                    byte[] data = Decrypt(rsacert, enc); 

                    return data;
                }
                else
                    return null;

            }
            catch (Exception ex)
            {
                errStatus = ex.Message;
                return null;
            }

        }

        /// <summary>
        /// A fresh default symmetric key and IV encrypt the data, and RSA PKCS#1 v1.5 key exchange
        /// wraps the symmetric key. The output layout is wrapped key, then IV, then ciphertext. For
        /// example, with a 2048-bit RSA key and a 16-byte IV, the ciphertext starts at byte 256 +
        /// 16 = 272.
        /// </summary>
        private static byte[] Encrypt(RSA rsa, byte[] input)
        {
            SymmetricAlgorithm key = SymmetricAlgorithm.Create();
            ICryptoTransform transform = key.CreateEncryptor();
            byte[] outputData = transform.TransformFinalBlock(input, 0, input.Length);

            RSAPKCS1KeyExchangeFormatter formatter = new RSAPKCS1KeyExchangeFormatter(rsa);
            byte[] keyex = formatter.CreateKeyExchange(key.Key);
            byte[] result = new byte[keyex.Length + key.IV.Length + outputData.Length];
            Buffer.BlockCopy(keyex, 0, result, 0, keyex.Length);
            Buffer.BlockCopy(key.IV, 0, result, keyex.Length, key.IV.Length);
            Buffer.BlockCopy(outputData, 0, result, keyex.Length + key.IV.Length, outputData.Length);
            return result;
        }

        /// <summary>
        /// Reverses that layout. KeySize &gt;&gt; 3 turns the RSA key size from bits into bytes,
        /// which is the wrapped key's length; 2048 &gt;&gt; 3 = 256. The IV length is taken from a
        /// freshly created default algorithm, so it must match the one used to encrypt.
        /// </summary>
        private static byte[] Decrypt(RSA rsa, byte[] input)
        {
            SymmetricAlgorithm key = SymmetricAlgorithm.Create();
            byte[] keyex = new byte[rsa.KeySize >> 3];
            Buffer.BlockCopy(input, 0, keyex, 0, keyex.Length);
            RSAPKCS1KeyExchangeDeformatter deformatter = new RSAPKCS1KeyExchangeDeformatter(rsa);
            byte[] symkey = deformatter.DecryptKeyExchange(keyex);
            byte[] iv = new byte[key.IV.Length];
            Buffer.BlockCopy(input, keyex.Length, iv, 0, iv.Length);
            ICryptoTransform transform = key.CreateDecryptor(symkey, iv);
            byte[] outputData = transform.TransformFinalBlock(input, keyex.Length + iv.Length, input.Length - (keyex.Length + iv.Length));
            return outputData;
        }

        /// <summary>
        /// Returns an HTML-formatted table SafeNet information signing screen.
        /// </summary>
        /// <returns></returns>
        public string GenerateSignatureHTML()
        {
            // Builds a fixed five-column table. The signer name and Domain\UserName go
            // HTML-encoded into read-only inputs. The password and code inputs start empty and
            // pass each keystroke to script functions named like this class's Enter methods.
            StringBuilder sb = new StringBuilder();

            sb.Append("<table class='blueHeader std' cellpadding='0' cellspacing='0' width='100%'>");
            sb.Append("<tr height='26'>");
            sb.Append("<td nowrap class='std' align='center' colspan='5'>");
            sb.Append("<font size='+1'>Provider Signature for Prescribing Controlled Substances</font>");
            sb.Append("</td>");
            sb.Append("</tr>");

            #region User Row

            sb.Append("<tr height='26'>");

            sb.Append("<td nowrap class='std' align='right'>");
            sb.Append("<font color='white'>Medications for Provider: &nbsp;");
            sb.Append("</td>");

            sb.Append("<td nowrap class='std' align='left'>");
            sb.Append("<input type='text' id='signerName' name='signerName' readonly style='background-color:#C1C1C1' value='" + WebUtility.HtmlEncode(_signerName) + "' title='" + WebUtility.HtmlEncode(_loggedOnUserDomain + @"\" + _signerUserName) + "' size='33' />");
            sb.Append("</td>");

            sb.Append("<td nowrap class='std' align='right'>");
            sb.Append("&nbsp; &nbsp;");
            sb.Append("</td>");

            sb.Append("<td nowrap class='std' align='right'>");
            sb.Append("&nbsp; &nbsp;");
            sb.Append("</td>");

            sb.Append("<td nowrap class='std' align='right'>");
            sb.Append("&nbsp; &nbsp;");
            sb.Append("</td>");

            sb.Append("</tr>");

            #endregion

            #region Password Row 

            sb.Append("<tr height='26'>");

            sb.Append("<td nowrap class='std' align='right'>");
            sb.Append("<font color='white'>Domain\\UserName: &nbsp;");
            sb.Append("</td>");

            sb.Append("<td nowrap class='std' align='left'>");
            sb.Append("<input type='text' id='userName' name='userName' readonly style='background-color:#C1C1C1' value='" + WebUtility.HtmlEncode(_loggedOnUserDomain + @"\" + _signerUserName) + "' title='" + WebUtility.HtmlEncode(_loggedOnUserDomain + @"\" + _signerUserName) + "' size='33' />");
            sb.Append("</td>");

            sb.Append("<td nowrap class='std' align='right'>");
            sb.Append("&nbsp; &nbsp;");
            sb.Append("</td>");

            sb.Append("<td nowrap class='std' align='right'>");
            sb.Append("<font color='white'>EPCS PIN Type: &nbsp;");
            sb.Append("</td>");

            sb.Append("<td nowrap class='std' align='left' nowrap>");
            // Each radio button clears both code inputs and swaps which PIN or OTP label and input
            // pair is shown. The ids pinCode, otpCode, pinDiv1, pinDiv2, otpDiv1 and otpDiv2 must
            // stay in step with this inline script.
            sb.Append("<input type='radio' id='pinCodeCheck' name='codeType' value='pin' "
                + (PinType == "pin" ? "checked " : "")
                + "onclick='cyviRix.ePrescribeWarning.SafeNet.EnterPinType(this.value);"
                + "document.getElementById(\"pinCode\").value=\"\";"
                + "document.getElementById(\"otpCode\").value=\"\";"
                + "document.getElementById(\"pinDiv1\").style.visibility=\"visible\";"
                + "document.getElementById(\"pinDiv2\").style.visibility=\"visible\";"
                + "document.getElementById(\"otpDiv1\").style.visibility=\"hidden\";"
                + "document.getElementById(\"otpDiv2\").style.visibility=\"hidden\";"
                + "document.getElementById(\"pinDiv1\").style.display=\"block\";"
                + "document.getElementById(\"pinDiv2\").style.display=\"block\";"
                + "document.getElementById(\"otpDiv1\").style.display=\"none\";"
                + "document.getElementById(\"otpDiv2\").style.display=\"none\";'/>");
            sb.Append(" PIN &nbsp; &nbsp; ");
            sb.Append("<input type='radio' id='otpCodeCheck' name='codeType' value='otp' "
                + (PinType == "otp" ? "checked " : "")
                + "onclick='cyviRix.ePrescribeWarning.SafeNet.EnterPinType(this.value);"
                + "document.getElementById(\"pinCode\").value=\"\";"
                + "document.getElementById(\"otpCode\").value=\"\";"
                + "document.getElementById(\"pinDiv1\").style.visibility=\"hidden\";"
                + "document.getElementById(\"pinDiv2\").style.visibility=\"hidden\";"
                + "document.getElementById(\"otpDiv1\").style.visibility=\"visible\";"
                + "document.getElementById(\"otpDiv2\").style.visibility=\"visible\";"
                + "document.getElementById(\"pinDiv1\").style.display=\"none\";"
                + "document.getElementById(\"pinDiv2\").style.display=\"none\";"
                + "document.getElementById(\"otpDiv1\").style.display=\"block\";"
                + "document.getElementById(\"otpDiv2\").style.display=\"block\";'/>");
            sb.Append(" OTP");
            sb.Append("</td>");

            sb.Append("</tr>");

            sb.Append("<tr height='26'>");

            sb.Append("<td nowrap class='std' align='right'>");
            sb.Append("<font color='white'>Password: &nbsp;");
            sb.Append("</td>");

            sb.Append("<td nowrap class='std' align='left'>");
            sb.Append("<input type='password' id='userPassword' name='userPassword' onkeyup='cyviRix.ePrescribeWarning.SafeNet.EnterUserPassword(this.value);' size='33' />");
            sb.Append("</td>");

            sb.Append("<td nowrap class='std' align='right'>");
            sb.Append("&nbsp; &nbsp;");
            sb.Append("</td>");

            sb.Append("<td nowrap class='std' align='right'>");
            // Initial visibility follows PinType, so an unrecognised type renders with both
            // label-and-input pairs hidden.
            sb.Append("<div id='pinDiv1' style='" + (PinType == "pin" ? "visibility:visible;display:block;" : "visibility:hidden;display:none;") + "'>");
            sb.Append("<font color='white'>USB PIN Code: &nbsp;");
            sb.Append("</div>");
            sb.Append("<div id='otpDiv1' style='" + (PinType == "otp" ? "visibility:visible;display:block;" : "visibility:hidden;display:none;") + "'>");
            sb.Append("<font color='white'>OTP Code: &nbsp;");
            sb.Append("</div>");
            sb.Append("</td>");

            sb.Append("<td nowrap class='std' align='left'>");
            sb.Append("<div id='pinDiv2' style='" + (PinType == "pin" ? "visibility:visible;display:block;" : "visibility:hidden;display:none;") + "'>");
            // The PIN input is masked and the OTP input is plain text. Both feed the same
            // EnterPinCode handler, so only one code is kept.
            sb.Append("<input type='password' id='pinCode' name='pinCode' onkeyup='cyviRix.ePrescribeWarning.SafeNet.EnterPinCode(this.value);' size='33' />");
            sb.Append("</div>");
            sb.Append("<div id='otpDiv2' style='" + (PinType == "otp" ? "visibility:visible;display:block;" : "visibility:hidden;display:none;") + "'>");
            sb.Append("<input type='text' id='otpCode' name='otpCode' onkeyup='cyviRix.ePrescribeWarning.SafeNet.EnterPinCode(this.value);' size='33' />");
            sb.Append("</div>");
            sb.Append("</td>");

            sb.Append("</tr>");

            #endregion

            sb.Append("</table>");

            return sb.ToString();
        }

        /// <summary>
        /// Called to set the public value of the pin type
        /// </summary>
        /// <param name="pinType"></param>
        public void EnterPinType(string pinType)
        {
            PinType = pinType;

            // Clearing the code on a type switch stops a PIN from being sent as an OTP code or the
            // other way round. This matches the form, which clears both inputs.
            _pinCode = null;
        }

        /// <summary>
        /// Called to set the user's web login password
        /// </summary>
        /// <param name="userPassword"></param>
        public void EnterUserPassword(string userPassword)
        {
            // Replaces the stored password on each call; an empty value clears it.
            _userPassword = ConvertToSecureString(userPassword);
        }

        /// <summary>
        /// Called to set the user's USB PIN value
        /// </summary>
        /// <param name="pinCode"></param>
        public void EnterPinCode(string pinCode)
        {
            // Replaces the stored code on each call, whichever mode is active; an empty value
            // clears it.
            _pinCode = ConvertToSecureString(pinCode);
        }

        #endregion
    }
}
