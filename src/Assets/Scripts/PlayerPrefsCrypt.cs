/*
 * Saves ints, floats and strings in PlayerPrefs as Base64 strings under encoded names. Both the
 * key's UTF-16 bytes and the value's bytes are XORed by CryptoXOR with a seed chosen from the key
 * length. Each getter rebuilds the same stored name and decodes the value unless the stored text
 * equals the default's ToString. A key must be read with the same type it was saved with, because
 * the bytes are reinterpreted by each method.
 */
using UnityEngine;
using System.Text;
using System;

public class PlayerPrefsCrypt
{
    /// <summary>
    /// String, Int, Float, Bool 등의 데이터를 불러온다.
    /// </summary>
    public static int GetInt(string key, int defaultValue = 0)
    {
        // The seed is the key length modulo the seed count. For example, "system_music" has 12
        // characters, and 12 % 5 = 2.
        int seed = key.Length % CryptoXOR.GetMaxSeed;
        string saveKey = Convert.ToBase64String(CryptoXOR.Encrypt(seed, Encoding.Unicode.GetBytes(key)));

        // The default's text doubles as the marker for a missing key. A stored int is always 8
        // Base64 characters ending in "==", which no decimal int text matches.
        string loadValue = PlayerPrefs.GetString(saveKey, defaultValue.ToString());

        if (loadValue == defaultValue.ToString())
        {
            return defaultValue;
        }
        else
        {
            // BitConverter reads the four bytes in the same platform byte order that SetInt wrote
            // them in.
            return BitConverter.ToInt32(CryptoXOR.Decrypt(seed, Convert.FromBase64String(loadValue)), 0);
        }
    }

    /// <summary>
    /// String, Int, Float, Bool 등의 데이터를 저장한다.
    /// </summary>
    public static void SetInt(string key, int value)
    {
        int seed = key.Length % CryptoXOR.GetMaxSeed;
        string saveKey = Convert.ToBase64String(CryptoXOR.Encrypt(seed, Encoding.Unicode.GetBytes(key)));
        // The value is XORed with the same seed as the key, so the getter's Decrypt with that seed
        // recovers the bytes.
        string saveValue = Convert.ToBase64String(CryptoXOR.Encrypt(seed, BitConverter.GetBytes(value)));

        // PlayerPrefs keeps this in memory until it is saved, for example by PlayerPrefs.Save or
        // on application quit.
        PlayerPrefs.SetString(saveKey, saveValue);
    }

    /// <summary>
    /// String, Int, Float, Bool 등의 데이터를 불러온다.
    /// </summary>
    public static float GetFloat(string key, float defaultValue = 0)
    {
        int seed = key.Length % CryptoXOR.GetMaxSeed;
        string saveKey = Convert.ToBase64String(CryptoXOR.Encrypt(seed, Encoding.Unicode.GetBytes(key)));

        string loadValue = PlayerPrefs.GetString(saveKey, defaultValue.ToString());

        if (loadValue == defaultValue.ToString())
        {
            return defaultValue;
        }
        else
        {
            // Reinterprets the four stored bytes as a float, matching what SetFloat wrote.
            return BitConverter.ToSingle(CryptoXOR.Decrypt(seed, Convert.FromBase64String(loadValue)), 0);
        }
    }

    /// <summary>
    /// String, Int, Float, Bool 등의 데이터를 저장한다.
    /// </summary>
    public static void SetFloat(string key, float value)
    {
        int seed = key.Length % CryptoXOR.GetMaxSeed;
        string saveKey = Convert.ToBase64String(CryptoXOR.Encrypt(seed, Encoding.Unicode.GetBytes(key)));
        string saveValue = Convert.ToBase64String(CryptoXOR.Encrypt(seed, BitConverter.GetBytes(value)));

        PlayerPrefs.SetString(saveKey, saveValue);
    }

    /// <summary>
    /// String, Int, Float, Bool 등의 데이터를 불러온다.
    /// </summary>
    public static string GetString(string key, string defaultValue = "")
    {
        int seed = key.Length % CryptoXOR.GetMaxSeed;
        string saveKey = Convert.ToBase64String(CryptoXOR.Encrypt(seed, Encoding.Unicode.GetBytes(key)));

        string loadValue = PlayerPrefs.GetString(saveKey, defaultValue.ToString());

        // Base64 of an empty string is empty, so a value saved as "" reads back through this
        // default branch.
        if (loadValue == defaultValue.ToString())
        {
            return defaultValue;
        }
        else
        {
            // The bytes are decoded as UTF-16, the same encoding SetString used.
            return Encoding.Unicode.GetString(CryptoXOR.Decrypt(seed, Convert.FromBase64String(loadValue)));
        }
    }

    /// <summary>
    /// String, Int, Float, Bool 등의 데이터를 저장한다.
    /// </summary>
    public static void SetString(string key, string value)
    {
        int seed = key.Length % CryptoXOR.GetMaxSeed;
        string saveKey = Convert.ToBase64String(CryptoXOR.Encrypt(seed, Encoding.Unicode.GetBytes(key)));
        string saveValue = Convert.ToBase64String(CryptoXOR.Encrypt(seed, Encoding.Unicode.GetBytes(value)));

        PlayerPrefs.SetString(saveKey, saveValue);
    }
}
