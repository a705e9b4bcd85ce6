// Stand-in for the game's RoR2.Achievements and RoR2.Stats API (BaseAchievement, BaseServerAchievement, BaseStatMilestoneAchievement, StatDef, StatSheet, PlayerStatsComponent): plain data and behaviour so the plug-in's code runs. Not the game's code.
using System.Collections.Generic;
using RoR2;
using RoR2.Stats;
using UnityEngine;

namespace RoR2.Achievements
{
    /// <summary>Client side of an achievement: the game calls the virtual hooks; Grant and SetServerTracked record their call.</summary>
    public partial class BaseAchievement
    {
        private bool granted;
        private bool serverTracked;

        public virtual BodyIndex LookUpRequiredBodyIndex()
        {
            return (BodyIndex)(-1);
        }

        public virtual void OnInstall()
        {
        }

        public virtual void OnUninstall()
        {
        }

        public virtual void OnBodyRequirementMet()
        {
        }

        public virtual void OnBodyRequirementBroken()
        {
        }

        public void Grant()
        {
            granted = true;
        }

        protected void SetServerTracked(bool shouldTrack)
        {
            serverTracked = shouldTrack;
        }
    }

    /// <summary>An achievement that completes when the <see cref="statDef"/> total reaches <see cref="statRequirement"/>.</summary>
    public partial class BaseStatMilestoneAchievement : BaseAchievement
    {
        public virtual StatDef statDef => null;

        public virtual ulong statRequirement => 0UL;
    }

    /// <summary>Server side of an achievement, tied to one network user.</summary>
    public partial class BaseServerAchievement
    {
        public NetworkUser networkUser;
        private bool granted;

        public virtual void OnInstall()
        {
        }

        public virtual void OnUninstall()
        {
        }

        public void Grant()
        {
            granted = true;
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

        public void PushStatValue(StatDef statDef, ulong statValue)
        {
            if (statDef == null)
            {
                return;
            }
            values.TryGetValue(statDef, out ulong current);
            values[statDef] = current + statValue;
        }
    }

    public partial class PlayerStatsComponent : MonoBehaviour
    {
        public StatSheet currentStats = new StatSheet();

        private void Awake()
        {
            // A clone keeps its own totals instead of sharing the prefab's sheet.
            currentStats = new StatSheet();
        }
    }
}
