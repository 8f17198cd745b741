// Stand-in for Google Play Games (a sign-in and achievements service), made the Social platform
// by Activate. Sign-in succeeds for a local player unless signInRefused is set (a test's own
// call; it also ends a sign-in already made). Reported progress is recorded; the achievements UI
// prints.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        public static bool DebugLogEnabled;
        public static bool signInRefused;
        public static PlayGamesPlatform Instance = new PlayGamesPlatform();

        public Dictionary<string, double> achievements = new Dictionary<string, double>();
        readonly LocalUser user = new LocalUser();

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser => user;

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            bool ok = user.authenticated && achievementID != "";
            if (ok) achievements[achievementID] = progress;
            callback?.Invoke(ok);
        }

        public void ShowAchievementsUI()
        {
            Debug.Log("Achievements UI shown");
        }

        class LocalUser : ILocalUser
        {
            bool signedIn;
            public bool authenticated => signedIn && !signInRefused;

            public void Authenticate(Action<bool, string> callback)
            {
                signedIn = !signInRefused;
                callback(signedIn, signedIn ? "signed in" : "sign-in refused");
            }
        }
    }
}
