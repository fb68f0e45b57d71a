// Stand-in for EasyMobile's notifications, game services, rating, sharing and ads. None of these
// services can be had here: each call writes what it was asked as one line to standard output.
using System;
using UnityEngine;

namespace EasyMobile
{
    public class NotificationContent
    {
        public string title, subtitle, body;
    }

    public static class Notifications
    {
        public static void ScheduleLocalNotification(TimeSpan delay, NotificationContent content)
        {
            Engine.Say("notification in " + delay + ": " + content.title + " - " + content.subtitle + " - " + content.body);
        }

        public static void CancelAllPendingLocalNotifications()
        {
            Engine.Say("notifications cancelled");
        }
    }

    public static class GameServices
    {
        static bool initialized;

        public static bool IsInitialized()
        {
            return initialized;
        }

        // Signs in as the stand-in's player.
        public static void Init()
        {
            initialized = true;
            Engine.Say("game services signed in as " + GooglePlayGames.PlayGamesPlatform.playername);
        }

        public static void ShowLeaderboardUI()
        {
            Engine.Say("leaderboards shown");
        }

        public static void ShowAchievementsUI()
        {
            Engine.Say("achievements shown");
        }

        public static void ReportScore(long score, string leaderboardName)
        {
            Engine.Say("score " + leaderboardName + " " + score);
        }

        public static void UnlockAchievement(string achievementName)
        {
            Engine.Say("achievement " + achievementName);
        }

        public static void ReportAchievementProgress(string achievementName, double progress)
        {
            Engine.Say("achievement " + achievementName + " progress " + progress + "%");
        }
    }

    public static class StoreReview
    {
        public static bool CanRequestRating()
        {
            // Always true in this stub. EasyMobile's own check can return false, for example once
            // its limits on how often the rating popup may be shown are reached.
            return true;
        }

        public static void RequestRating()
        {
            Engine.Say("rating requested");
        }
    }

    public static class Sharing
    {
        // A blank picture: nothing is drawn here.
        public static Texture2D CaptureScreenshot()
        {
            Texture2D shot = new Texture2D();
            shot.name = "screenshot";
            Engine.Say("screenshot taken");
            return shot;
        }

        public static void ShareTexture2D(Texture2D texture, string filename, string message, string subject)
        {
            Engine.Say("shared picture " + filename + ": " + message);
        }

        public static void ShareURL(string url, string subject)
        {
            Engine.Say("shared link " + url);
        }
    }

    public static class Advertising
    {
        public static void ShowInterstitialAd()
        {
            Engine.Say("interstitial ad shown");
        }
    }
}
