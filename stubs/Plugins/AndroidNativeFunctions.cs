// Stand-in for the Android native functions plug-in: the phone's share sheet prints the shared text.
using System;

public static class AndroidNativeFunctions
{
    public static void ShareText(string text, string subject, string chooserTitle)
    {
        Console.WriteLine("Share (" + chooserTitle + ") " + subject + ":\n" + text);
    }
}
