using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    // Points the shell along its path of travel and rolls it about its own axis.
    public class ShellSpin : MonoBehaviour
    {
        public float spinRate = 1440f; // degrees per second about its own axis

        Vector3 last;
        bool hasLast;
        float roll;
        Quaternion heading;

        void LateUpdate()
        {
            // read after everything that moves it, and measured against its own path
            Vector3 now = transform.position;
            Vector3 step = now - last;
            last = now;

            if (!hasLast)
            {
                hasLast = true;
                // The first frame only records the position, since there is no step yet. The
                // heading starts from the current facing.
                heading = Quaternion.LookRotation(transform.forward, Vector3.up);
                return;
            }

            // Holds the last heading when it has not moved - a zero vector has no direction.
            if (step.sqrMagnitude > 1e-6f)
                heading = Quaternion.LookRotation(step.normalized, Vector3.up);

            roll += spinRate * Time.deltaTime;
            // Roll is applied about local forward after the heading, so the shell spins along its
            // path.
            transform.rotation = heading * Quaternion.AngleAxis(roll, Vector3.forward);
        }
    }
}
