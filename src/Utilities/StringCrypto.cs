/*
 * Encrypts strings with TripleDES, using a key and IV fixed when the type is first used, and
 * returns Base64 text; DecryptString reverses it. Both methods return empty or null input
 * unchanged. The encrypted bytes are followed by one extra zero byte before Base64 encoding, and
 * decryption drops the last decoded byte, so the two methods must change together.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace Utilities
{
/// <summary>
/// This class is used for encrypting/decrypting strings
/// </summary>
	public class StringCrypto
	{
        private static TripleDESCryptoServiceProvider clientDESCryptoServiceProvider;
		static StringCrypto()
		{
			clientDESCryptoServiceProvider = new TripleDESCryptoServiceProvider();
            // The key is 16 ASCII bytes, a length TripleDES accepts, and the IV is 8 bytes, its
            // block size; fixed values make equal input always give equal output.
            clientDESCryptoServiceProvider.Key = Encoding.ASCII.GetBytes("KEY_PLACEHOLDER_");
            clientDESCryptoServiceProvider.IV = Encoding.ASCII.GetBytes("IV_PLACE");
		}

        public static string EncryptString(string AString)
        {
            string functionReturnValue = null;
            MemoryStream ms = null;
            Byte[] Buffer = null;
            ICryptoTransform desEncrypt;

            // CompareString treats null as empty, so null is also returned as it is.
            if (Operators.CompareString(AString, string.Empty, false) == 0)
            {
                return AString;
            }

            desEncrypt = clientDESCryptoServiceProvider.CreateEncryptor();

            try
            {
                ms = new MemoryStream();
                CryptoStream cs = null;

                try
                {
                    cs = new CryptoStream(ms, desEncrypt, CryptoStreamMode.Write);
                    StreamWriter sw = null;
                    try
                    {
                        // StreamWriter writes UTF-8 by default, which matches the decoding in
                        // DecryptString.
                        sw = new StreamWriter(cs);
                        sw.Write(AString);
                        sw.Flush();
                        // FlushFinalBlock pads the last block, so the cipher text length is a
                        // multiple of 8.
                        cs.FlushFinalBlock();
                        ms.Position = 0;
                        // The buffer is one byte longer than the cipher text and ends with a zero.
                        // For example, 8 cipher bytes become 9, which encode to 12 Base64
                        // characters.
                        Buffer = new Byte[checked((int)(ms.Length + 1))];
                        ms.Read(Buffer, 0, (int)(ms.Length));
                        functionReturnValue = Convert.ToBase64String(Buffer);
                    }
                    finally
                    {
                        sw.Close();
                    }
                }
                finally
                {
                    cs.Close();
                }

            }

            finally
            {
                ms.Close();
            }
            return functionReturnValue;
        }
        public static string DecryptString(string AString)
        {
            string functionReturnValue = null;

            MemoryStream ms = null;
            Byte[] Buffer = null;
            CryptoStream cs = null;

            if (Operators.CompareString(AString, string.Empty, false) == 0)
            {
                return AString;
            }

            // Text that is not Base64 throws FormatException here; the wrong key or bad padding
            // throws CryptographicException at FlushFinalBlock.
            Buffer = Convert.FromBase64String(AString);
            try
            {
                ms = new MemoryStream();
                try
                {
                    ICryptoTransform desEncrypt;
                    int byteCount;

                    desEncrypt = clientDESCryptoServiceProvider.CreateDecryptor();
                    cs = new CryptoStream(ms, desEncrypt, CryptoStreamMode.Write);
                    // This skips the trailing byte that EncryptString appends. For example, 12
                    // characters decode to 9 bytes, and 8 are decrypted.
                    cs.Write(Buffer, 0, Buffer.Length - 1);
                    cs.FlushFinalBlock();
                    ms.Position = 0;

                    byteCount = (int)ms.Length;
                    Buffer = new Byte[byteCount];
                    ms.Read(Buffer, 0, byteCount);
                    // The whole decrypted buffer is decoded as UTF-8, matching the StreamWriter
                    // encoding used for encryption.
                    functionReturnValue = Encoding.UTF8.GetString(Buffer, 0, byteCount);

                }
                finally
                {
                    cs.Close();
                }
            }
            finally
            {
                ms.Close();
            }
            return functionReturnValue;
        }

	}
}
