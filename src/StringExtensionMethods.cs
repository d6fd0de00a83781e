using System;

public static class StringExtensionMethods
{
    /// <summary>
    /// Null or empty returns defaultValue; other text is parsed case-insensitively, and an unknown
    /// name makes Enum.Parse throw.
    /// </summary>
    public static T ToEnum<T>(this string value, T defaultValue) where T : Enum
    {
        if (string.IsNullOrEmpty(value))
        {
            return defaultValue;
        }

        return (T)Enum.Parse(typeof(T), value, true);
    }
}
