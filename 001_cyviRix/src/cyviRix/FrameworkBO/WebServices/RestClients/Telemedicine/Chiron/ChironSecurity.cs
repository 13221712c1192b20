/*
 * Builds a request signature: an HMAC-SHA256 of "user_Id:timestamp", keyed by the UTF-8 bytes of
 * the client secret and written as lowercase hex.
 */
using System.Security.Cryptography;
using System.Text;

namespace cyviRix.FrameworkBO.WebServices.RestClients.Telemedicine.Chiron
{
    public static class ChironSecurity
    {
        /// <summary>
        /// Returns an empty string if any input is null or empty. Otherwise the 32-byte HMAC gives
        /// 64 hex characters, two per byte from "x2".
        /// </summary>
        public static string ComputeSha256Hash(string clientSecret, string user_Id, string timestamp)
        {
            StringBuilder builder = new StringBuilder();
            if (!string.IsNullOrEmpty(user_Id) && !string.IsNullOrEmpty(clientSecret) && !string.IsNullOrEmpty(timestamp))
            {
                using (SHA256 sha256Hash = SHA256.Create())
                {
                    byte[] keyByte = Encoding.UTF8.GetBytes(clientSecret);
                    byte[] messageBytes = Encoding.UTF8.GetBytes(user_Id + ":" + timestamp);

                    using (var hmacsha256 = new HMACSHA256(keyByte))
                    {
                        byte[] hashmessage = hmacsha256.ComputeHash(messageBytes);
                        for (int i = 0; i < hashmessage.Length; i++)
                        {
                            builder.Append(hashmessage[i].ToString("x2"));
                        }
                    }
                }
            }
            return builder.ToString();
        }
    }
}
