/*
 * Shared enums for stratagem kinds and their groups, support weapons, reinforcement kits and how
 * stratagem codes are entered.
 */
using RoR2;

namespace HelldiversMod.Survivors.Helldiver.Components
{
	public enum StratagemType
	{
		OrbitalPrecision,
		Orbital120mm,
		OrbitalGatling,
		OrbitalEMS,
		EagleAirstrike,
		EagleStrafing,
		Eagle500kg,
		MGTurret,
		ACTurret,
		MortarTurret,
		FlameTurret,
		RecoillessRifle,
		SupplyDrop,
		ShieldRelay,
		OrbitalLaser,
		AutocannonWeapon,
		LexingtonWeapon,
		SEAFReinforcements
	}

	public enum StratagemFamily
	{
		Orbital,
		Eagle,
		Sentry,
		SupportWeapon,
		Support
	}

	/// <summary>
	/// Byte-backed, so a value fits in a single byte; `None` is zero and marks no weapon.
	/// </summary>
	public enum PowerWeaponType : byte
	{
		None,
		Recoilless,
		Autocannon,
		Lexington
	}

	/// <summary>
	/// Also byte-backed, with implicit values from zero in the order listed.
	/// </summary>
	public enum SEAFKit : byte
	{
		Rifleman,
		MachineGunner,
		AntiTank,
		Medic
	}

	/// <summary>
	/// Values are fixed explicitly, so reordering the members leaves each one's number unchanged.
	/// </summary>
	public enum DialInput : int
	{
		QuickKeys = 0,
		ArrowKeys = 1,
		MoveKeys = 2
	}
}
