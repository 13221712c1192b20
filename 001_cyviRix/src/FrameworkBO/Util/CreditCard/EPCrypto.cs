/*
 * Wraps Triple DES to turn text into a Base64 IV plus Base64 ciphertext pair and to turn such a
 * pair back into ASCII text, using a key given as hex digits or as raw ASCII bytes. Encrypt makes
 * a new random IV on every call and returns it with the ciphertext. The two-argument Decrypt
 * stores the IV it is given, and the one-argument Decrypt reuses that stored IV, so call order
 * matters.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace FrameworkBO.Util.CreditCard
{
    internal class EPCrypto
    {
        private byte[] EncryptionKey { get; set; }
        private byte[] Iv { get; set; }

        public EPCrypto(string pkey, string asciiHex)
        {
            // Only the first letter of the mode is checked, ignoring case: "hex" hex-decodes pkey,
            // and any other mode uses pkey's ASCII bytes.
            EncryptionKey = asciiHex.ToUpper().StartsWith("H") ? HexStringToByteArray(pkey) : Encoding.ASCII.GetBytes(pkey);
        }

        public EPCrypto(byte[] pkey)
        {
            EncryptionKey = pkey;
        }

        public string[] Encrypt(string textToEncrypt)
        {
            //initialize Triple DES key and IV.
            var objDesCryptoServiceProvider = new TripleDESCryptoServiceProvider { Key = EncryptionKey };
            // A fresh IV means the same plaintext encrypts differently each time, so the IV must
            // be kept with its ciphertext.
            objDesCryptoServiceProvider.GenerateIV();
            byte[] inputText = Encoding.ASCII.GetBytes(textToEncrypt);

            var toReturn = new string[2];
            toReturn[1] = Convert.ToBase64String(objDesCryptoServiceProvider.CreateEncryptor().TransformFinalBlock(inputText, 0, inputText.Length));
            // for the decrypt operation, pass this iv as base64 to the 'Decrypt' Method.
            toReturn[0] = Convert.ToBase64String(objDesCryptoServiceProvider.IV);

            //return the a two strings. First is the iv and second the encrypted text.
            return toReturn;
        }

        public string Decrypt(string textToDecrypt)
        {
            // Uses the IV stored by the most recent two-argument Decrypt call on this instance.
            byte[] inputText = Convert.FromBase64String(textToDecrypt);
            var objDesCryptoServiceProvider = new TripleDESCryptoServiceProvider { Key = EncryptionKey, IV = Iv };
            return Encoding.ASCII.GetString(objDesCryptoServiceProvider.CreateDecryptor().TransformFinalBlock(inputText, 0, inputText.Length));
        }

        public string Decrypt(string base64Msg, string base64Iv)
        {
            // Keeping the IV on the instance lets later one-argument Decrypt calls reuse it.
            Iv = Convert.FromBase64String(base64Iv);
            byte[] inputText = Convert.FromBase64String(base64Msg);

            var objDesCryptoServiceProvider = new TripleDESCryptoServiceProvider { Key = EncryptionKey, IV = Iv };

            return Encoding.ASCII.GetString(objDesCryptoServiceProvider.CreateDecryptor().TransformFinalBlock(inputText, 0, inputText.Length));
        }

        public static byte[] HexStringToByteArray(string hex)
        {
            if (hex.Length % 2 == 1)
                throw new Exception("The binary key cannot have an odd number of digits");

            var arr = new byte[hex.Length >> 1];

            for (var i = 0; i < hex.Length >> 1; ++i)
            {
                // Each byte comes from two characters, high nibble first: "3F" gives 3*16+15 = 63.
                arr[i] = (byte)((GetHexVal(hex[i << 1]) << 4) + (GetHexVal(hex[(i << 1) + 1])));
            }

            return arr;
        }

        public static string CreateByteStr(byte[] ba)
        {
            var sb = new StringBuilder(ba.Length * 2);
            foreach (var b in ba)
                sb.AppendFormat("{0:x2}", b);
            // Byte 171 formats as "ab", then becomes "AB".
            return sb.ToString().ToUpper();
        }

        private static int GetHexVal(char hex)
        {
            int val = char.ToUpperInvariant(hex);
            // '7' (55) gives 55-48 = 7; 'b' becomes 'B' (66) and gives 66-55 = 11.
            return val - (val < 58 ? 48 : 55);
        }
    }
}
