/*
 * Keeps the local player's name, login mode, id and photo in shared static fields;
 * SetLocalPlayerProfile writes all four before turning IsProfileLoaded true.
 */
using UnityEngine;

namespace GARTAREN.Eleven.Monopoly
{
    public static class LocalPlayerProfile
    {
        public static bool IsProfileLoaded;
        public static string Name;
        public static string LoginMode;
        public static string ProfileID;
        public static Sprite Photo;

        public static void SetLocalPlayerProfile(string name, string loginMode, string id, Sprite photo)
        {
            Name = name;
            LoginMode = loginMode;
            ProfileID = id;
            Photo = photo;
            IsProfileLoaded = true;
        }
    }
}
