using System;
using System.Security.Cryptography;

namespace FrameworkBO.Util.NameFormat
{
    /// <summary>
    /// General values for generated names.
    /// </summary>
    public class NameFormatGeneralValues
    {
        private const string Characters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

        /// <summary>
        /// A random string of letters and digits of the given length (cryptographically random, as
        /// it also serves as an OAuth state value).
        /// </summary>
        public string GenerateRandomString(int length)
        {
            var bytes = new byte[length];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(bytes);
            }
            var chars = new char[length];
            for (int i = 0; i < length; i++)
            {
                chars[i] = Characters[bytes[i] % Characters.Length];
            }
            return new string(chars);
        }
    }
}
