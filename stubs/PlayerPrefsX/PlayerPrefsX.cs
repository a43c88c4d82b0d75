// Stands for PlayerPrefsX (the array extension of PlayerPrefs): string arrays kept in one PlayerPrefs string.
using System.Text;
using UnityEngine;

public static class PlayerPrefsX
{
    // Stored as "<count>|" then each element as "<length>:<text>", so any text (separators included) round-trips.
    public static bool SetStringArray(string key, string[] stringArray)
    {
        if (stringArray == null)
        {
            return false;
        }

        StringBuilder builder = new StringBuilder();
        builder.Append(stringArray.Length).Append('|');
        for (int i = 0; i < stringArray.Length; i++)
        {
            string item = stringArray[i] ?? string.Empty;
            builder.Append(item.Length).Append(':').Append(item);
        }
        PlayerPrefs.SetString(key, builder.ToString());
        return true;
    }

    // A missing key (or a value not written by SetStringArray) gives an empty array.
    public static string[] GetStringArray(string key)
    {
        if (!PlayerPrefs.HasKey(key))
        {
            return new string[0];
        }

        string stored = PlayerPrefs.GetString(key);
        int bar = stored.IndexOf('|');
        int count;
        if (bar < 0 || !int.TryParse(stored.Substring(0, bar), out count) || count < 0)
        {
            return new string[0];
        }

        string[] result = new string[count];
        int position = bar + 1;
        for (int i = 0; i < count; i++)
        {
            int colon = stored.IndexOf(':', position);
            int length;
            if (colon < 0 || !int.TryParse(stored.Substring(position, colon - position), out length)
                || length < 0 || colon + 1 + length > stored.Length)
            {
                return new string[0];
            }
            result[i] = stored.Substring(colon + 1, length);
            position = colon + 1 + length;
        }
        return result;
    }
}
