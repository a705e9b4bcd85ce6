/*
 * Holds bay-exit settings: a direction vector, a speed and a duration.
 */
using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    public class SEAFBayExit : MonoBehaviour
    {
        public Vector3 direction = Vector3.forward;
        public float speed = 9f;
        public float duration = 1.1f;
    }
}
