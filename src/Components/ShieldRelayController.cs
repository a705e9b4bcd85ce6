/*
 * Sets a shield relay's blink to start three seconds before its duration ends, gives it to the
 * player team on the server, and stops its loop sound when it is destroyed.
 */
using UnityEngine;
using UnityEngine.Networking;
using RoR2;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    public class ShieldRelayController : MonoBehaviour
    {
        void Start()
        {
            var blinker = GetComponent<BeginRapidlyActivatingAndDeactivating>();

            if (blinker != null)
                blinker.delayBeforeBeginningBlinking = Mathf.Max(0f, HelldiversStaticValues.shieldRelayDuration - 3f);

            // Only the server assigns the team.
            if (!NetworkServer.active) return;

            var team = GetComponent<TeamComponent>();

            if (team != null)
                team.teamIndex = TeamIndex.Player;
        }

        void OnDestroy()
        {
            Util.PlaySound("Stop_Relay_Loop", gameObject);
        }
    }
}
