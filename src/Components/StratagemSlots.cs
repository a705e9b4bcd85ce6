/*
 * Holds a fixed array of four skill slots and returns one by index, or null for an index out of
 * range.
 */
using RoR2;
using UnityEngine;

namespace HelldiversMod.Survivors.Helldiver.Components
{
    public class StratagemSlots : MonoBehaviour
    {
        public const int Count = 4;
        public GenericSkill[] slots = new GenericSkill[Count];

        public GenericSkill Slot(int i)
        {
            if (i < 0 || i >= slots.Length) return null;
            return slots[i];
        }
    }
}
