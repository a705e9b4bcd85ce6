/*
 * Lists the kinds of notable event that trackers compare against the `what` argument of
 * `ServiceRecord.onDeed`, to tell which achievement a report concerns.
 */
using RoR2;
using RoR2.Networking;
using System.Timers;
using UnityEngine;
using UnityEngine.Events;

namespace HelldiversMod.Survivors.Helldiver.Components
{
	public enum Deed
	{
		/// <summary>
		/// Members have implicit values counting up from zero, so inserting one shifts every later
		/// value.
		/// </summary>
		Ignited,
		CloseKill,
		PunisherKill,
		BleedingKill,
		GrenadeThrown,
		Fall,
		StratagemKill,
		Stunned,
		EagleCalled,
		RoundFired,
		WeaponEmptied,
		WoundedKill,
		LongShot,
		FourDebuffs,
		AirstrikeBossKill,
		RecoillessBossKill,
		PodKill,
		AllyKill,
		Healed,
		StrikeKills,
		OrbitalsOnBoss,
		SentryKills,
		SentriesDeployed,
		OneSentryKills,
		ShieldLost
	}
}
