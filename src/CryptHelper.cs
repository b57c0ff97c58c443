// CryptHelper.cs
 
using System;
using System.Text;
using System.Security;
using System.Security.Cryptography;
using System.IO;
using UnityEngine;
 
public class CryptHelper: MonoBehaviour
{
    /// <summary>
    /// GetKey cuts or space-pads key text to the 8-byte DES key, so only its first 8 ASCII
    /// characters count.
    /// </summary>
    public static string cryptKey = "PLACEHOLDER_PREFS_KEY";
    /// <summary>
    /// GetIV fits IV text the same way, to the 8-byte DES block size.
    /// </summary>
    public static string cryptIV  = "PLACEHOLDER_PREFS_IV";


	// Use this for initialization
    void Start ()
    {
	
	}
 
    // Update is called once per frame
    void Update ()
    {
	
	}
 
    /// <summary>
    /// ASCII encoding turns non-ASCII characters into '?', so such inputs can share a hash; the
    /// 16-byte MD5 digest becomes a 24-character Base64 string ending in '=='.
    /// </summary>
    public static string CalculateMD5Hash(string input)
    {
        MD5 md5 = System.Security.Cryptography.MD5.Create();
        byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
        byte[] hash = md5.ComputeHash(inputBytes);
        return  Convert.ToBase64String(hash);
    }

    public static void EncryptData(string inName, string outName, byte[] desKey, byte[] desIV)
    {
        //Create the file streams to handle the input and output files. 
        FileStream fin = new FileStream(inName, FileMode.Open, FileAccess.Read);
        FileStream fout = new FileStream(outName, FileMode.OpenOrCreate, FileAccess.Write);
        // OpenOrCreate keeps an existing file's bytes, so truncating here stops the tail of a
        // longer earlier file surviving past the new ciphertext.
        fout.SetLength(0);
 
        //Create variables to help with read and write. 
        byte[] bin = new byte[100];  
        long rdlen = 0;            
        long totlen = fin.Length;   
        int len; 
 
        //Create a new DES crypto service provider.
        DES des = new DESCryptoServiceProvider();
 
        //Create the crypto stream set to read and to encrypt.
        CryptoStream encStream = new CryptoStream(fout, des.CreateEncryptor(desKey, desIV), CryptoStreamMode.Write);
 
        //Read from the input file,then encrypt and write to the output file.
        while (rdlen < totlen)
        {
            // Read can return fewer than 100 bytes, so only len bytes are written and counted; a
            // 250-byte file is read as 100, 100, 50.
            len = fin.Read(bin, 0, 100);
            encStream.Write(bin, 0, len);
            rdlen = rdlen + len;
        }
 
        // Closing the CryptoStream writes the final padded block; with the default PKCS7 padding a
        // 250-byte file becomes 256 bytes of ciphertext.
        encStream.Close();
        fout.Close();
        fin.Close();
    }

    /// <summary>
    /// Fits text to the DES key length, which only the generated key supplies: longer text is cut
    /// and shorter text is space-padded, e.g. "abc" becomes "abc" plus five spaces. Null text
    /// throws here, outside the callers' try blocks.
    /// </summary>
    private static byte[] GetKey(SymmetricAlgorithm EncryptionService, string key)
    {
        string sTemp = key;
        //密钥必须满足一定的规则，如长度等        
        EncryptionService.GenerateKey();
        byte[] bytTemp = EncryptionService.Key;
        //密钥的大小(Byte)*8=密钥长度        
        int KeyLength = bytTemp.Length;
        if (sTemp.Length > KeyLength)
        {
            sTemp = sTemp.Substring(0, KeyLength);
        }
        else if (sTemp.Length < KeyLength)
        {
            sTemp = sTemp.PadRight(KeyLength, ' ');
        }
        //返回密钥的字节数组，用来初始化密钥           
        return ASCIIEncoding.ASCII.GetBytes(sTemp);
    }

    /// <summary>
    /// Same fitting as GetKey, against the IV length, so the IV text yields exactly 8 ASCII bytes.
    /// </summary>
    private static byte[] GetIV(SymmetricAlgorithm EncryptionService, string IV)
    {
        string sTemp = IV;
        EncryptionService.GenerateIV();
        byte[] bytTemp = EncryptionService.IV;
        //初始化向量的大小，即Block的大小(Byte)*8=Block的大小
        int IVLength = bytTemp.Length;
 
        if (sTemp.Length > IVLength)
        {
            sTemp = sTemp.Substring(0, IVLength);
        }
        else if (sTemp.Length < IVLength)
        {
            sTemp = sTemp.PadRight(IVLength, ' ');
        }
        return ASCIIEncoding.ASCII.GetBytes(sTemp);
    }


    /// <summary>
    /// Encrypts UTF-8 text with DES under the fitted key and IV and returns Base64, e.g. 5 input
    /// bytes pad to one 8-byte block and 12 Base64 characters; crypto or format errors are logged
    /// and give an empty string.
    /// </summary>
    public static string EncryptText(string str, string strKey, string strIV)
    {
        DES EncryptionService = System.Security.Cryptography.DES.Create();
        byte[] Key = GetKey(EncryptionService, strKey);
        byte[] IV = GetIV(EncryptionService, strIV);
        string EncryptedStr = string.Empty;
        try
        {
            byte[] Inputbyte = UTF8Encoding.UTF8.GetBytes(str);
            MemoryStream mStream = new MemoryStream();
            ICryptoTransform transform = EncryptionService.CreateEncryptor(Key, IV);
            CryptoStream cStream = new CryptoStream(mStream, transform, CryptoStreamMode.Write);
            cStream.Write(Inputbyte, 0, Inputbyte.Length);
            // FlushFinalBlock writes the padded last block; without it a trailing partial block
            // would be missing from the output.
            cStream.FlushFinalBlock();
            cStream.Close();
            byte[] result = mStream.ToArray();
            EncryptedStr = System.Convert.ToBase64String(result);

        }
        catch (CryptographicException e)
        {
            Debug.Log("Encrypt Error:" + e.Message);
        }
        catch (FormatException e)
        {
            Debug.Log("Encrypt Format Error:" + e.Message);
        }
        finally
        {
        }

        return EncryptedStr;
    }



    /// <summary>
    /// Reverses EncryptText when given the same key and IV strings: Base64 decode, DES decrypt,
    /// then read the bytes back as text; malformed Base64 or bad padding is logged and gives an
    /// empty string.
    /// </summary>
    public static string DecryptText(string strIn, string strKey, string strIV)
    {
        //实例化默认的对称密钥算法 
        DES EncryptionService = System.Security.Cryptography.DES.Create();
        byte[] Key = GetKey(EncryptionService, strKey);
        byte[] IV = GetIV(EncryptionService, strIV);
        string DecryptedStr = string.Empty;
        try
        {
            byte[] bIn = Convert.FromBase64String(strIn);
            MemoryStream mStream = new MemoryStream(bIn, 0, bIn.Length);
            ICryptoTransform transform = EncryptionService.CreateDecryptor(Key, IV);
            CryptoStream cStream = new CryptoStream(mStream, transform, CryptoStreamMode.Read);
            StreamReader srInput = new StreamReader(cStream);
            DecryptedStr = srInput.ReadToEnd();

        }
        catch (CryptographicException e)
        {
            Debug.Log("Decrypt Error:" + e.Message);
        }
        catch (FormatException e)
        {
            Debug.Log("Decrypt Format Error:" + e.Message);
        }
        finally
        {
        }

        return DecryptedStr;
    }
}
