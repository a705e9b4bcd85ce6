// Stand-in for the game's RoR2 API (riding a vehicle seat, the survivor pod's exit gate, the first entry of a run in a pod): plain behaviour so the plug-in's code runs. Not the game's code.
using UnityEngine;

namespace RoR2
{
    public partial class VehicleSeat
    {
        // Each seat has its own exit callbacks (a copy must not share the prefab's).
        protected virtual void Awake()
        {
            handleVehicleExitRequestServer = new CallbackCheck<bool, GameObject>();
        }

        /// <summary>Seats the body: it rides at the seat in the seat's passenger state.</summary>
        public void AssignPassenger(GameObject bodyObject)
        {
            CharacterBody body = bodyObject ? bodyObject.GetComponent<CharacterBody>() : null;
            if (!body || currentPassengerBody)
            {
                return;
            }
            currentPassengerBody = body;
            body.currentVehicle = this;
            EntityStateMachine bodyMachine = EntityStateMachine.FindByCustomName(bodyObject, "Body");
            if (bodyMachine && passengerState.stateType != null)
            {
                bodyMachine.SetNextState((EntityStates.EntityState)System.Activator.CreateInstance(passengerState.stateType));
            }
            FollowSeat();
        }

        // The rider follows the seat; pressing interact asks to get out. The exit callbacks decide
        // (one answering false keeps the rider in, one answering true takes the exit over); with no
        // answer the rider is ejected.
        protected virtual void FixedUpdate()
        {
            if (!currentPassengerBody)
            {
                return;
            }
            FollowSeat();
            InputBankTest input = currentPassengerBody.inputBank;
            if (input && input.interact.justPressed)
            {
                GameObject passenger = currentPassengerBody.gameObject;
                bool? result = null;
                handleVehicleExitRequestServer.Evaluate(passenger, ref result);
                if (!result.HasValue)
                {
                    EjectPassenger(passenger);
                }
            }
        }

        private void FollowSeat()
        {
            if (seatPosition && currentPassengerBody)
            {
                currentPassengerBody.transform.position = seatPosition.position;
            }
        }
    }

    public partial class SurvivorPodController : MonoBehaviour
    {
        public bool exitAllowed;

        // The pod keeps its rider in until it allows the exit.
        protected virtual void Start()
        {
            VehicleSeat seat = GetComponent<VehicleSeat>();
            if (seat)
            {
                seat.handleVehicleExitRequestServer.AddCallback(CheckExitAllowed);
            }
        }

        private void CheckExitAllowed(GameObject passenger, ref bool? result)
        {
            if (!exitAllowed)
            {
                result = false;
            }
        }
    }

    public partial class Run
    {
        /// <summary>
        /// A player's first entry into a stage: a body with a preferred pod arrives in it (the pod is
        /// made at the spawn point and the body seated); otherwise nothing happens.
        /// </summary>
        public void HandlePlayerFirstEntryAnimation(CharacterBody body, Vector3 spawnPosition, Quaternion spawnRotation)
        {
            if (!body || !body.preferredPodPrefab)
            {
                return;
            }
            GameObject pod = Instantiate(body.preferredPodPrefab, spawnPosition, spawnRotation);
            VehicleSeat seat = pod.GetComponent<VehicleSeat>();
            if (seat)
            {
                seat.AssignPassenger(body.gameObject);
            }
        }
    }
}
