/*
 * Ties achievements derived from this base to the Helldiver body, looking up its body index from
 * the survivor instance's body name.
 */
using HelldiversMod.Survivors.Helldiver;
using RoR2;
using RoR2.Achievements;

namespace HelldiversMod.Survivors.Helldiver.Achievements
{
    public abstract class HelldiverAchievement : BaseAchievement
    {
        public override BodyIndex LookUpRequiredBodyIndex()
        {
            return BodyCatalog.FindBodyIndex(HelldiversMod.Modules.Characters.CharacterBase<HelldiversSurvivor>.instance.bodyName);
        }
    }
}
