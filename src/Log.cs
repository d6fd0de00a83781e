/*
 * Static logging entry points used across the launcher; InfoColor also takes a sender tag and a
 * color.
 */
using UnityEngine;

public static class Log
{
    public static void Info(string message)
    {
    }

    public static void Error(string message)
    {
    }

    public static void Warning(string message)
    {
    }

    public static void InfoColor(string text, string sender = "", Color color = default(Color))
    {
    }
}
