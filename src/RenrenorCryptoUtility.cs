/*
 * Computes the lowercase hexadecimal MD5 digest of a string's UTF-8 bytes. When SECRET is set, it
 * first wraps the text in SECRET on both sides.
 */
using System;
using Solmevio.Utils.Extensions;

public class RenrenorCryptoUtility{
	
	
	public static string SECRET = string.Empty;
	
	public static string ToMD5(string sText) {
        if (SECRET != string.Empty) {
            sText = SECRET + sText + SECRET;
        }

        System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
        byte[] bytes = ue.GetBytes(sText);

        // hash bytes
        System.Security.Cryptography.MD5CryptoServiceProvider md5 =
            new System.Security.Cryptography.MD5CryptoServiceProvider();
        byte[] hashBytes = md5.ComputeHash(bytes);

        // Convert the hash bytes to a string (base 16)
        string hashString = "";

        for (int i = 0; i < hashBytes.Length; i++) {
            // Each byte gives two hex digits (0x0A gives "0a"), so the 16 digest bytes give 32
            // characters.
            hashString += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
        }

        return hashString.PadLeft(32, '0');
    }
	
	
}
