using System;
using System.Text;

namespace LordaTix.Base;

/// <summary>
/// 登录信息的加密与解密：按密钥异或后 Base64 编码
/// </summary>
public class EncryptUtils
{
    public string cpass_encode(string text, string key)
    {
        return Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(text), key));
    }

    public string cpass_decode(string text, string key)
    {
        return Encoding.UTF8.GetString(Xor(Convert.FromBase64String(text), key));
    }

    private static byte[] Xor(byte[] data, string key)
    {
        byte[] keyBytes = Encoding.UTF8.GetBytes(key);
        for (int i = 0; i < data.Length; i++)
        {
            data[i] ^= keyBytes[i % keyBytes.Length];
        }
        return data;
    }
}
