/*
 * Encrypts and decrypts short strings such as saved passwords with Triple DES, producing and
 * accepting Base64 text. Both methods derive the same 24-byte key: a copy of the shared base key
 * with the factor's characters XORed in, so a value decrypts only with the factor it was encrypted
 * with. A failure inside the cipher transform returns an empty string.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace Com.Zenvalor.Phoebe.Communication
{
    public class StringEncryptHelper
    {
        /// <summary>
        /// Shared base key, copied into a fresh 24-byte buffer on each call so the XOR never alters
        /// it; it must be at most 24 bytes for CopyTo to succeed.
        /// </summary>
        private static byte[] m_sOriginalKey = Convert.FromBase64String("PLACEHOLDERKEYBASE64VALUE0000000");
        /// <summary> Encode String</summary>
        /// <param name="code"> Be Encoded String</param>
        /// <param name="factor">factor：encode factor,maxlength is 24byte.By UTF8.</param>
        /// <returns>Returns Encoded String by base64，it will return an empty string when error appends</returns>
        public static string StringEncrypt(string code, string factor)
        {
            byte[] code_key = new byte[24];
         
            m_sOriginalKey.CopyTo(code_key, 0);
            string sKeyFactor;
            //Username factor contains basedomain,it should
            if (factor.Contains("@"))
            {
                sKeyFactor = factor.Substring(0, factor.IndexOf('@'));
            }
            else
            {
                sKeyFactor = factor;
            }
            //encode factor is longer than 24
            if (sKeyFactor.Length > 24)
            {
                sKeyFactor = sKeyFactor.Substring(0, 24);
            }
            int i = 0;
            // Each character's low 8 bits are XORed into successive key bytes, e.g. factor "abc"
            // XORs 0x61, 0x62 and 0x63 into bytes 0, 1 and 2 and leaves the other 21 unchanged;
            // the 24-character cap keeps i inside the buffer.
            foreach (char c in sKeyFactor)
            {
                code_key[i++] ^= ((byte)c);
            }

            TripleDESCryptoServiceProvider cp = new TripleDESCryptoServiceProvider();
            cp.KeySize = 192;
            //encode key
            cp.Key = code_key;
            //Mode set to ECB
            cp.Mode = CipherMode.ECB;
            //Padding
            cp.Padding = PaddingMode.PKCS7;
            ICryptoTransform ct = cp.CreateEncryptor();
            //default is unicode
            byte[] bClearCode = Encoding.UTF8.GetBytes(code);
            byte[] bEncyptedCode;
            try
            {
                 bEncyptedCode = ct.TransformFinalBlock(bClearCode, 0, bClearCode.Length);
            }
            catch (Exception )
            {
                return string.Empty;
            }
            // PKCS7 padding makes the ciphertext a multiple of 8 bytes, e.g. a 5-byte input
            // becomes one 8-byte block, which is 12 Base64 characters.
            return Convert.ToBase64String(bEncyptedCode);

        }

        /// <summary> 解码字符串 </summary>
        /// <param name="code"> 要解码的字符串 </param>
        /// <param name="factor"> factor： 解码参数，超过24位时截断。 </param>
        /// <returns>返回解码后的语言</returns>
        public static string StringDecrypt (string code, string factor)//解密
        {

            byte[] code_key = new byte[24];
            m_sOriginalKey.CopyTo(code_key, 0);
            string sKeyFactor;

            // Key derivation must stay identical to StringEncrypt's; any change makes previously
            // stored values undecryptable.
            if (factor.Contains("@"))
            {
                sKeyFactor = factor.Substring(0, factor.IndexOf('@'));
            }
            else
            {
                sKeyFactor = factor;
            }
            //encode key is longer than 24
            if (sKeyFactor.Length > 24)
            {
                sKeyFactor = sKeyFactor.Substring(0, 24);
            }
            

            int i = 0;
            foreach (char c in sKeyFactor)
            {
                code_key[i++] ^= ((byte)c);
            }

            TripleDESCryptoServiceProvider cp = new TripleDESCryptoServiceProvider();
            cp.KeySize = 192;
            cp.Key = code_key;
            cp.Mode = CipherMode.ECB;
            cp.Padding = PaddingMode.PKCS7;
            ICryptoTransform ct = cp.CreateDecryptor();

            // Malformed Base64 throws FormatException to the caller, since only the transform is
            // inside the try.
            byte[] bEncyptedCode = Convert.FromBase64String(code);
            byte[] bClearCode;
            try
            {
                bClearCode= ct.TransformFinalBlock(bEncyptedCode, 0, bEncyptedCode.Length);
            }
            catch (Exception )
            {
                // A wrong key usually breaks the padding check and lands here, yielding an empty
                // string.
                return string.Empty;
            }
            return Encoding.UTF8.GetString(bClearCode);


        }

    }
}
