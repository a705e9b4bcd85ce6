/*
 * Moves a bomb model along a gravity arc that starts at from and lands on to duration seconds
 * later. It turns the model to face its velocity, and destroys the object when the time is up.
 */
using RoR2;
using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    //bomb falls under gravity from 'from' to 'to' in 'duration' - the arc is solved in Start
    public class EagleBomb : MonoBehaviour
    {
        public static float gravity = 60f;
        public Vector3 from;
        public Vector3 to;
        public float duration = 0.5f;

        private float age;
        private Vector3 v0;
        private Vector3 acc;

        private void Start()
        {
            float t = duration;
            acc = Vector3.down * gravity;
            // Solves to = from + v0·t + ½·acc·t². With duration 0.5 and gravity 60 the gravity
            // term is 7.5 units, so a straight 20-unit fall needs v0.y = (−20 + 7.5) / 0.5 = −25.
            v0 = (to - from - 0.5f * acc * t * t) / t;
            Place(0f);
        }

        private void Update()
        {
            age += Time.deltaTime;
            // The object is destroyed on the frame age reaches duration, with no final Place at
            // the end point.
            if (age >= duration)
            {
                Destroy(gameObject);
                return;
            }
            Place(age);
        }

        private void Place(float t)
        {
            Vector3 pos = from + v0 * t + 0.5f * acc * t * t;
            Vector3 vel = v0 + acc * t;
            transform.position = pos;
            // Skipped near zero speed, where there is no direction to face. The extra 90 degree
            // turn about the up axis is applied after facing the velocity.
            if (vel.sqrMagnitude > 0.0001f)
                transform.rotation = Quaternion.LookRotation(vel.normalized, Vector3.up) * Quaternion.AngleAxis(90f, Vector3.up);
        }
    }
}
