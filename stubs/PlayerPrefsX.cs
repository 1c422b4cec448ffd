// Replaces PlayerPrefsX, a community PlayerPrefs helper: booleans and arrays kept in PlayerPrefs.
using System;
using System.Linq;
using UnityEngine;

public static class PlayerPrefsX
{
    public static bool GetBool(string key) { return PlayerPrefs.GetInt(key, 0) == 1; }
    public static void SetBool(string key, bool value) { PlayerPrefs.SetInt(key, value ? 1 : 0); }

    public static int[] GetIntArray(string key)
    {
        string saved = PlayerPrefs.GetString(key, "");
        return saved.Length == 0 ? new int[0] : saved.Split(',').Select(int.Parse).ToArray();
    }

    /// <summary>
    /// Arrays are kept as comma-joined text here; the community helper stores Base64-encoded bytes
    /// instead.
    /// </summary>
    public static void SetIntArray(string key, int[] values) { PlayerPrefs.SetString(key, string.Join(",", values)); }

    public static bool[] GetBoolArray(string key) { return GetIntArray(key).Select(v => v == 1).ToArray(); }
    public static void SetBoolArray(string key, bool[] values) { SetIntArray(key, values.Select(v => v ? 1 : 0).ToArray()); }
}
