using System;
using System.Security.Cryptography;
using System.Text;

public static class userQuasiRsa
{
    // cipher: base64 of the RSA-encrypted (PKCS#1 v1.5) UTF-8 text; key1 + key2: the two parts of the private key's XML.
    public static string DecryptStringFromBytes_RSA(string cipher, string key1, string key2)
    {
        using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
        {
            rsa.FromXmlString(key1 + key2);
            return Encoding.UTF8.GetString(rsa.Decrypt(Convert.FromBase64String(cipher), false));
        }
    }
}
