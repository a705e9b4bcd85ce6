// Stand-in for the game's achievement system (AchievementManager per local user, the profile's achievements, lifetime stats and unlockables, user sign-in): plain data and behaviour so the plug-in's achievements run. Not the game's code.
using System;
using System.Collections.Generic;
using RoR2.Achievements;
using RoR2.Stats;

namespace RoR2
{
    public static partial class AchievementManager
    {
        private static readonly Dictionary<LocalUser, List<BaseAchievement>> installed = new Dictionary<LocalUser, List<BaseAchievement>>();

        /// <summary>
        /// Installs, for the user's profile, one achievement of each collected def that the profile
        /// has not completed yet (an instance of the def's class, then OnInstall).
        /// </summary>
        public static void InstallFor(LocalUser localUser)
        {
            UninstallFor(localUser);
            var list = new List<BaseAchievement>();
            installed[localUser] = list;
            foreach (AchievementDef def in achievementDefs)
            {
                if (localUser.userProfile.HasAchievement(def.identifier) || !typeof(BaseAchievement).IsAssignableFrom(def.type))
                {
                    continue;
                }
                var achievement = (BaseAchievement)Activator.CreateInstance(def.type, true);
                achievement.localUser = localUser;
                achievement.userProfile = localUser.userProfile;
                achievement.achievementDef = def;
                list.Add(achievement);
            }
            foreach (BaseAchievement achievement in list.ToArray())
            {
                if (list.Contains(achievement))
                {
                    achievement.OnInstall();
                }
            }
        }

        public static void UninstallFor(LocalUser localUser)
        {
            if (!installed.TryGetValue(localUser, out List<BaseAchievement> list))
            {
                return;
            }
            installed.Remove(localUser);
            foreach (BaseAchievement achievement in list)
            {
                achievement.OnUninstall();
            }
        }

        /// <summary>A granted achievement: recorded in the profile with its reward unlockable, then uninstalled.</summary>
        internal static void Complete(BaseAchievement achievement)
        {
            UserProfile profile = achievement.userProfile;
            AchievementDef def = achievement.achievementDef;
            profile.achievementsList.Add(def.identifier);
            UnlockableDef reward = UnlockableCatalog.GetUnlockableDef(def.unlockableRewardIdentifier);
            if (reward)
            {
                profile.GrantUnlockable(reward);
            }
            if (installed.TryGetValue(achievement.localUser, out List<BaseAchievement> list) && list.Remove(achievement))
            {
                achievement.OnUninstall();
            }
        }
    }

    public partial class UserProfile
    {
        public readonly List<string> achievementsList = new List<string>();
        public readonly StatSheet statSheet = new StatSheet();

        /// <summary>Raised when stats from a run reach the profile.</summary>
        public event Action onStatsReceived;

        public bool HasAchievement(string achievementName)
        {
            return achievementsList.Contains(achievementName);
        }

        public void GrantUnlockable(UnlockableDef unlockableDef)
        {
            if (unlockableDef)
            {
                unlockables.Add(unlockableDef);
            }
        }

        internal void RaiseStatsReceived()
        {
            onStatsReceived?.Invoke();
        }
    }

    public static partial class LocalUserManager
    {
        /// <summary>
        /// Host: the player signs in with the profile (the first local user, made if there is none;
        /// a profile signed in before is signed out). Its achievements are installed.
        /// </summary>
        public static LocalUser SignIn(UserProfile profile)
        {
            LocalUser localUser = GetFirstLocalUser();
            if (localUser == null)
            {
                localUser = new LocalUser { inputPlayer = new Rewired.Player() };
                localUsersList.Add(localUser);
            }
            else
            {
                AchievementManager.UninstallFor(localUser);
            }
            localUser.userProfile = profile;
            if (localUser.currentNetworkUser && profile.name != null)
            {
                localUser.currentNetworkUser.userName = profile.name;
            }
            AchievementManager.InstallFor(localUser);
            return localUser;
        }
    }
}
