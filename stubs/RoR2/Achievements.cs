// Stand-in for the game's RoR2.Achievements and RoR2.Stats API (BaseAchievement, BaseServerAchievement, BaseStatMilestoneAchievement, StatDef, StatSheet, PlayerStatsComponent; achievements are installed by RoR2.AchievementManager): plain data and behaviour so the plug-in's code runs. Not the game's code.
using System.Collections.Generic;
using RoR2;
using RoR2.Stats;
using UnityEngine;

namespace RoR2.Achievements
{
    /// <summary>
    /// Client side of an achievement, installed for one local user (AchievementManager). With a
    /// required body, it follows the user's body: OnBodyRequirementMet/Broken on each change.
    /// Grant completes it: the profile gets the achievement and its reward unlockable, and it is
    /// uninstalled. SetServerTracked(true) installs its server tracker for the user's NetworkUser.
    /// </summary>
    public partial class BaseAchievement
    {
        public LocalUser localUser;
        public UserProfile userProfile;
        public AchievementDef achievementDef;

        private bool granted;
        private bool serverTracked;
        private BodyIndex requiredBodyIndex = BodyIndex.None;
        private bool meetsBodyRequirement;
        private BaseServerAchievement serverAchievement;

        public virtual BodyIndex LookUpRequiredBodyIndex()
        {
            return (BodyIndex)(-1);
        }

        public virtual void OnInstall()
        {
            requiredBodyIndex = LookUpRequiredBodyIndex();
            if (requiredBodyIndex != BodyIndex.None)
            {
                localUser.onBodyChanged += OnBodyChanged;
                OnBodyChanged();
            }
        }

        public virtual void OnUninstall()
        {
            if (requiredBodyIndex != BodyIndex.None)
            {
                localUser.onBodyChanged -= OnBodyChanged;
                SetMeetsBodyRequirement(false);
            }
            SetServerTracked(false);
        }

        public virtual void OnBodyRequirementMet()
        {
        }

        public virtual void OnBodyRequirementBroken()
        {
        }

        private void OnBodyChanged()
        {
            CharacterBody body = localUser.cachedBody;
            SetMeetsBodyRequirement(body && body.bodyIndex == requiredBodyIndex);
        }

        private void SetMeetsBodyRequirement(bool meets)
        {
            if (meets == meetsBodyRequirement)
            {
                return;
            }
            meetsBodyRequirement = meets;
            if (meets)
            {
                OnBodyRequirementMet();
            }
            else
            {
                OnBodyRequirementBroken();
            }
        }

        public void Grant()
        {
            if (granted)
            {
                return;
            }
            granted = true;
            AchievementManager.Complete(this);
        }

        protected void SetServerTracked(bool shouldTrack)
        {
            if (shouldTrack == serverTracked)
            {
                return;
            }
            serverTracked = shouldTrack;
            if (shouldTrack && achievementDef != null && achievementDef.serverTrackerType != null)
            {
                serverAchievement = (BaseServerAchievement)System.Activator.CreateInstance(achievementDef.serverTrackerType, true);
                serverAchievement.owner = this;
                serverAchievement.networkUser = localUser.currentNetworkUser;
                serverAchievement.OnInstall();
            }
            else if (!shouldTrack && serverAchievement != null)
            {
                BaseServerAchievement tracker = serverAchievement;
                serverAchievement = null;
                tracker.OnUninstall();
            }
        }
    }

    /// <summary>
    /// An achievement that completes when the user's profile total of <see cref="statDef"/> reaches
    /// <see cref="statRequirement"/>: checked at install and each time the profile's stats change.
    /// </summary>
    public partial class BaseStatMilestoneAchievement : BaseAchievement
    {
        public virtual StatDef statDef => null;

        public virtual ulong statRequirement => 0UL;

        public override void OnInstall()
        {
            base.OnInstall();
            userProfile.onStatsReceived += CheckStat;
            CheckStat();
        }

        public override void OnUninstall()
        {
            userProfile.onStatsReceived -= CheckStat;
            base.OnUninstall();
        }

        private void CheckStat()
        {
            if (statDef != null && userProfile.statSheet.GetStatValueULong(statDef) >= statRequirement)
            {
                Grant();
            }
        }
    }

    /// <summary>Server side of an achievement, tied to one network user; Grant completes its client achievement.</summary>
    public partial class BaseServerAchievement
    {
        public NetworkUser networkUser;
        internal BaseAchievement owner;

        public virtual void OnInstall()
        {
        }

        public virtual void OnUninstall()
        {
        }

        public void Grant()
        {
            if (owner != null)
            {
                owner.Grant();
            }
        }
    }
}

namespace RoR2.Stats
{
    public enum StatRecordType
    {
        Sum,
    }

    public enum StatDataType
    {
        ULong,
    }

    /// <summary>A named stat; <see cref="Register"/> keeps every registered one by name.</summary>
    public partial class StatDef
    {
        private static readonly Dictionary<string, StatDef> byName = new Dictionary<string, StatDef>();

        public delegate string DisplayValueFormatterDelegate(double value);

        public string name;
        public StatRecordType recordType;
        public StatDataType dataType;
        public double pointValue;
        public DisplayValueFormatterDelegate displayValueFormatter;

        public static StatDef Register(string name, StatRecordType recordType, StatDataType dataType, double pointValue, DisplayValueFormatterDelegate displayValueFormatter = null)
        {
            StatDef def = new StatDef
            {
                name = name,
                recordType = recordType,
                dataType = dataType,
                pointValue = pointValue,
                displayValueFormatter = displayValueFormatter,
            };
            byName[name] = def;
            return def;
        }
    }

    /// <summary>Stat totals: <see cref="PushStatValue"/> adds to a stat's running sum.</summary>
    public partial class StatSheet
    {
        private readonly Dictionary<StatDef, ulong> values = new Dictionary<StatDef, ulong>();
        internal PlayerStatsComponent owner;

        public void PushStatValue(StatDef statDef, ulong statValue)
        {
            if (statDef == null)
            {
                return;
            }
            values.TryGetValue(statDef, out ulong current);
            values[statDef] = current + statValue;
            if (owner)
            {
                owner.SendToUser(statDef, statValue);
            }
        }

        public ulong GetStatValueULong(StatDef statDef)
        {
            return statDef != null && values.TryGetValue(statDef, out ulong value) ? value : 0UL;
        }
    }

    /// <summary>
    /// A player master's stats for the run. Each push is also added at once to the player's
    /// profile (its lifetime statSheet), whose onStatsReceived is then raised.
    /// </summary>
    public partial class PlayerStatsComponent : MonoBehaviour
    {
        public StatSheet currentStats = new StatSheet();

        private void Awake()
        {
            // A clone keeps its own totals instead of sharing the prefab's sheet.
            currentStats = new StatSheet { owner = this };
        }

        internal void SendToUser(StatDef statDef, ulong statValue)
        {
            CharacterMaster master = GetComponent<CharacterMaster>();
            PlayerCharacterMasterController player = master ? master.playerCharacterMasterController : null;
            LocalUser user = player && player.networkUser ? player.networkUser.localUser : null;
            if (user == null || user.userProfile == null)
            {
                return;
            }
            user.userProfile.statSheet.PushStatValue(statDef, statValue);
            user.userProfile.RaiseStatsReceived();
        }
    }
}
