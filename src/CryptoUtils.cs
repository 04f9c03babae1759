/*
 * Encrypts a string's UTF-8 bytes with AES in ECB mode and PKCS7 padding and returns the
 * ciphertext as Base64.
 */
using System;
using System.Security.Cryptography;
using System.Text;

public class CryptoUtils
{

    public static string AESEncrypt (string toEncrypt, string secret) {

        // The secret's UTF-8 bytes become the key, so they must number 16, 24 or 32; the Key
        // setter rejects other lengths.
        AesManaged crypto = new AesManaged () {
            KeySize = 128,
            Key = Encoding.UTF8.GetBytes (secret),
            BlockSize = 128,
            Mode = CipherMode.ECB,
            Padding = PaddingMode.PKCS7,
            IV = zeroIV
        };

        ICryptoTransform cryptTransform = crypto.CreateEncryptor (crypto.Key, crypto.IV);
        byte[] toEncryptBytes = Encoding.UTF8.GetBytes (toEncrypt);
        // PKCS7 always pads, so 5 input bytes give one 16-byte block (24 Base64 characters) and 16
        // give two.
        byte[] resultArray = cryptTransform.TransformFinalBlock (toEncryptBytes, 0, toEncryptBytes.Length);

        string result = Convert.ToBase64String (resultArray);
        switch (result.Length % 4) {
            case 1:
                result += "===";
                break;
            case 2:
                result += "==";
                break;
            case 3:
                result += "=";
                break;
        }

        return result;
    }

    private static byte[] zeroIV = new byte[16];
}
