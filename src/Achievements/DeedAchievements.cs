/*
 * Defines the Helldiver's unlock achievements, each tying one reward to one `Deed` kind. The
 * total-based ones only pick a deed and a `Requirement` count for `HelldiverTotalAchievement`. The
 * single-event ones pair a `HelldiverTrackedAchievement` with a nested `DeedTracker`, named as the
 * server tracker type in the attribute. The tracker only runs once the body requirement is met and
 * tracking is switched on. It then listens to `ServiceRecord.onDeed` and grants the achievement
 * the first time a matching deed for its own player reaches the mark.
 */
using HelldiversMod.Survivors.Helldiver.Components;
using RoR2;
using RoR2.Achievements;
using RoR2.Audio;
using RoR2.UI;
using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver.Achievements
{
	/// <summary>
	/// The reward unlock is the second attribute argument; the subclass supplies only which deed
	/// counts and the `Requirement` total it must reach.
	/// </summary>
	[RegisterAchievement("CALDAREX_HELLDIVER_ACH_PHASERS", "CALDAREX_HELLDIVER_UNLOCK_ORBITALEMS", null, 3)]
	public class PhasersAchievement : HelldiverTotalAchievement
	{
		protected override Deed deed => Deed.Stunned;
		public override ulong statRequirement => Requirement.stuns;
	}

	[RegisterAchievement("CALDAREX_HELLDIVER_ACH_EAGLEONSTATION", "CALDAREX_HELLDIVER_UNLOCK_EAGLESTRAFING", null, 3)]
	public class EagleOnStationAchievement : HelldiverTotalAchievement
	{
		protected override Deed deed => Deed.EagleCalled;
		public override ulong statRequirement => Requirement.eagles;
	}

	[RegisterAchievement("CALDAREX_HELLDIVER_ACH_INFINITEAMMO", "CALDAREX_HELLDIVER_UNLOCK_LEXINGTON", null, 3)]
	public class InfiniteAmmoAchievement : HelldiverTotalAchievement
	{
		protected override Deed deed => Deed.RoundFired;
		public override ulong statRequirement => Requirement.rounds;
	}

	[RegisterAchievement("CALDAREX_HELLDIVER_ACH_WHOLECLASS", "CALDAREX_HELLDIVER_UNLOCK_SUPPLYDROP", null, 3)]
	public class WholeClassAchievement : HelldiverTotalAchievement
	{
		protected override Deed deed => Deed.WeaponEmptied;
		public override ulong statRequirement => Requirement.weaponsEmptied;
	}

	[RegisterAchievement("CALDAREX_HELLDIVER_ACH_SLEEVESOPTIONAL", "CALDAREX_HELLDIVER_UNLOCK_SKIN_PREDATOR", null, 3)]
	public class SleevesOptionalAchievement : HelldiverTotalAchievement
	{
		protected override Deed deed => Deed.WoundedKill;
		public override ulong statRequirement => Requirement.woundedKills;
	}

	/// <summary>
	/// Base for the achievements whose progress is judged by a server-side `DeedTracker` instead of
	/// a client-side count.
	/// </summary>
	public abstract class HelldiverTrackedAchievement : HelldiverAchievement
	{
		public override void OnBodyRequirementMet()
		{
			base.OnBodyRequirementMet();
			// Tracking is switched on only after the base class has handled the requirement being
			// met, so the server tracker exists only while the required body is in play.
			SetServerTracked(true);
		}

		public override void OnBodyRequirementBroken()
		{
			// Tracking is switched off before the base class handles the break, reversing the
			// order used when the requirement is met.
			SetServerTracked(false);
			base.OnBodyRequirementBroken();
		}
	}

	/// <summary>
	/// Server half of a tracked achievement; subclasses choose the deed and, optionally, the
	/// minimum value it must carry.
	/// </summary>
	public abstract class DeedTracker : BaseServerAchievement
	{
		/// <summary>
		/// Set once `Grant` has been called, so later matching deeds in the same install are
		/// ignored instead of granting again.
		/// </summary>
		private bool granted;

		protected abstract Deed deed { get; }
		/// <summary>
		/// The default threshold of 1 lets any deed reported with value 1 or more count; for
		/// example a value of 0.5 fails `value &lt; mark` and is dropped.
		/// </summary>
		protected virtual float mark => 1;

		public override void OnInstall()
		{
			base.OnInstall();
			// `onDeed` is a static event shared by every tracker, so each tracker sees every
			// player's deeds and must filter them itself.
			ServiceRecord.onDeed += OnDeed;
		}

		public override void OnUninstall()
		{
			// Without unsubscribing, the static event would keep the uninstalled tracker alive and
			// it would go on reacting to deeds.
			ServiceRecord.onDeed -= OnDeed;
			base.OnUninstall();
		}

		private void OnDeed(CharacterMaster master, Deed what, float value)
		{
			// Cheapest checks come first: already granted, wrong kind, or below the threshold.
			if (granted || what != deed || value < mark) return;
			// Drops deeds by other players and those arriving when this tracker has no network
			// user; only the tracker's own player's master may grant.
			if (!networkUser || master != networkUser.master) return;

			granted = true;
			Grant();
		}
	}

	/// <summary>
	/// The last attribute argument names the nested tracker class that the server installs for this
	/// achievement.
	/// </summary>
	[RegisterAchievement("CALDAREX_HELLDIVER_ACH_REACHOUT", "CALDAREX_HELLDIVER_UNLOCK_DILIGENCE", null, 3, typeof(ReachOutAchievement.Tracker))]
	public class ReachOutAchievement : HelldiverTrackedAchievement
	{
		private class Tracker : DeedTracker
		{
			protected override Deed deed => Deed.LongShot;
		}
	}

	[RegisterAchievement("CALDAREX_HELLDIVER_ACH_SUBDUED", "CALDAREX_HELLDIVER_UNLOCK_STUNGRENADE", null, 3, typeof(SubduedAchievement.Tracker))]
	public class SubduedAchievement : HelldiverTrackedAchievement
	{
		private class Tracker : DeedTracker
		{
			protected override Deed deed => Deed.FourDebuffs;
		}
	}

	[RegisterAchievement("CALDAREX_HELLDIVER_ACH_TOWHOM", "CALDAREX_HELLDIVER_UNLOCK_EAGLE500KG", null, 3, typeof(ToWhomAchievement.Tracker))]
	public class ToWhomAchievement : HelldiverTrackedAchievement
	{
		private class Tracker : DeedTracker
		{
			protected override Deed deed => Deed.AirstrikeBossKill;
		}
	}

	[RegisterAchievement("CALDAREX_HELLDIVER_ACH_TEAMRELOAD", "CALDAREX_HELLDIVER_UNLOCK_AUTOCANNON", null, 3, typeof(TeamReloadAchievement.Tracker))]
	public class TeamReloadAchievement : HelldiverTrackedAchievement
	{
		private class Tracker : DeedTracker
		{
			protected override Deed deed => Deed.RecoillessBossKill;
		}
	}

	[RegisterAchievement("CALDAREX_HELLDIVER_ACH_FEETFIRST", "CALDAREX_HELLDIVER_UNLOCK_SKIN_HELLJUMPER", null, 3, typeof(FeetFirstAchievement.Tracker))]
	public class FeetFirstAchievement : HelldiverTrackedAchievement
	{
		private class Tracker : DeedTracker
		{
			protected override Deed deed => Deed.PodKill;
		}
	}

	[RegisterAchievement("CALDAREX_HELLDIVER_ACH_FACETHEWALL", "CALDAREX_HELLDIVER_UNLOCK_SKIN_INSPECTOR", null, 3, typeof(FaceTheWallAchievement.Tracker))]
	public class FaceTheWallAchievement : HelldiverTrackedAchievement
	{
		private class Tracker : DeedTracker
		{
			protected override Deed deed => Deed.AllyKill;
		}
	}

	[RegisterAchievement("CALDAREX_HELLDIVER_ACH_INJURY", "CALDAREX_HELLDIVER_UNLOCK_STIM", null, 3, typeof(InjuryAchievement.Tracker))]
	public class InjuryAchievement : HelldiverTrackedAchievement
	{
		private class Tracker : DeedTracker
		{
			protected override Deed deed => Deed.Healed;
			/// <summary>
			/// Here the deed's value must reach `Requirement.healed` in a single report, not as a
			/// running total.
			/// </summary>
			protected override float mark => Requirement.healed;
		}
	}

	[RegisterAchievement("CALDAREX_HELLDIVER_ACH_TARGETRICH", "CALDAREX_HELLDIVER_UNLOCK_ORBITALGATLING", null, 3, typeof(TargetRichAchievement.Tracker))]
	public class TargetRichAchievement : HelldiverTrackedAchievement
	{
		private class Tracker : DeedTracker
		{
			protected override Deed deed => Deed.StrikeKills;
			/// <summary>
			/// As with healing, one `StrikeKills` report must carry at least
			/// `Requirement.strikeKills`; smaller reports are ignored, not summed.
			/// </summary>
			protected override float mark => Requirement.strikeKills;
		}
	}

	[RegisterAchievement("CALDAREX_HELLDIVER_ACH_PRIORITYTARGET", "CALDAREX_HELLDIVER_UNLOCK_ORBITALLASER", null, 3, typeof(PriorityTargetAchievement.Tracker))]
	public class PriorityTargetAchievement : HelldiverTrackedAchievement
	{
		private class Tracker : DeedTracker
		{
			protected override Deed deed => Deed.OrbitalsOnBoss;
			protected override float mark => Requirement.orbitalsOnBoss;
		}
	}

	[RegisterAchievement("CALDAREX_HELLDIVER_ACH_AUTOMATEDDEMOCRACY", "CALDAREX_HELLDIVER_UNLOCK_ACSENTRY", null, 3, typeof(AutomatedDemocracyAchievement.Tracker))]
	public class AutomatedDemocracyAchievement : HelldiverTrackedAchievement
	{
		private class Tracker : DeedTracker
		{
			protected override Deed deed => Deed.SentryKills;
			protected override float mark => Requirement.sentryKills;
		}
	}

	[RegisterAchievement("CALDAREX_HELLDIVER_ACH_CATCH", "CALDAREX_HELLDIVER_UNLOCK_MORTARSENTRY", null, 3, typeof(CatchAchievement.Tracker))]
	public class CatchAchievement : HelldiverTrackedAchievement
	{
		private class Tracker : DeedTracker
		{
			protected override Deed deed => Deed.SentriesDeployed;
			protected override float mark => Requirement.sentries;
		}
	}

	[RegisterAchievement("CALDAREX_HELLDIVER_ACH_SMELLSLIKEVICTORY", "CALDAREX_HELLDIVER_UNLOCK_FLAMESENTRY", null, 3, typeof(SmellsLikeVictoryAchievement.Tracker))]
	public class SmellsLikeVictoryAchievement : HelldiverTrackedAchievement
	{
		private class Tracker : DeedTracker
		{
			protected override Deed deed => Deed.OneSentryKills;
			protected override float mark => Requirement.oneSentryKills;
		}
	}

	[RegisterAchievement("CALDAREX_HELLDIVER_ACH_DIVERTPOWER", "CALDAREX_HELLDIVER_UNLOCK_SHIELDRELAY", null, 3, typeof(DivertPowerAchievement.Tracker))]
	public class DivertPowerAchievement : HelldiverTrackedAchievement
	{
		private class Tracker : DeedTracker
		{
			protected override Deed deed => Deed.ShieldLost;
			protected override float mark => Requirement.shieldLost;
		}
	}
}
