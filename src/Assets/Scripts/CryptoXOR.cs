using UnityEngine;

/// <summary>
/// Each byte is XORed with one seed byte picked by the key. Applying the same key twice restores
/// the input, which is why Decrypt matches Encrypt.
/// </summary>
public class CryptoXOR
{
    private static readonly byte[] _seed = { 0x01, 0x02, 0x03, 0x04, 0x05 };
    /// <summary>
    /// Callers take a key modulo this value so it always falls in range.
    /// </summary>
    public static int GetMaxSeed { get { return _seed.Length; } }
    public static byte[] Encrypt(int cryptoKey, byte[] buffer)
    {
        if (cryptoKey >= _seed.Length || cryptoKey < 0)             // 잘못된 seed를 String에 넣어주면 0번째 seed로 설정
        {
            cryptoKey = 0;
        }

        byte code = _seed[cryptoKey];

        // The caller's array is overwritten, so its plain bytes are gone after this loop.
        for (int i = 0; i < buffer.Length; i++)
        {
            buffer[i] ^= code;
        }

        return buffer;              // OFC : Original byte 배열이 전달됨.
    }

    public static byte[] Decrypt(int cryptoKey, byte[] buffer)      // Encrypt와 동일.
    {
        if (cryptoKey >= _seed.Length || cryptoKey < 0)             // 잘못된 seed를 String에 넣어주면 0번째 seed로 설정
        {
            cryptoKey = 0;
        }

        byte code = _seed[cryptoKey];

        for (int i = 0; i < buffer.Length; i++)
        {
            buffer[i] ^= code;
        }

        return buffer;              // OFC : Original byte 배열이 전달됨.
    }
}
