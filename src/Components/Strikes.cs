/*
 * Holds the data for one strike, plus a callback for projectiles told by the server where they
 * landed.
 */
using RoR2;
using RoR2.Projectile;
using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver.Components
{
	public struct StrikeArgs
	{
		public Vector3 pos;
		public float dmg;
		public bool crit;
		public TeamIndex team;
	}

	/// <summary>
	/// Implementers receive the landing position and rotation as reported from the server.
	/// </summary>
	public interface IProjectileLanded
	{
		void OnLandedFromServer(Vector3 position, Quaternion rotation);
	}
}
