/*
 * Hashes a string's UTF-8 bytes with MD5 and returns the 16-byte digest as 32 lowercase hex
 * characters.
 */
using UnityEngine;
using System;
using System.Text;
using System.Security.Cryptography;

public class MD5 {

    public static string GenerateHash(string strToEncrypt) {
        UTF8Encoding ue = new UTF8Encoding();
        byte[] bytes = ue.GetBytes(strToEncrypt);

        // hash bytes
        System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
        byte[] hashBytes = md5.ComputeHash(bytes);
        
        // Convert the hash bytes to a hex string
        string hashString = "";
        for (int i = 0; i < hashBytes.Length; i++) {
            // Convert.ToString(byte, 16) drops a leading zero, so PadLeft keeps two characters per
            // byte (0x0A becomes "0a") and 16 bytes give 32 characters.
            hashString += Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
        }

        return hashString.PadLeft(32, '0');
    }

}
