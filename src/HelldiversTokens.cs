/*
 * Registers the English text tokens for the Helldiver survivor under the CALDAREX_HELLDIVER_
 * prefix: the survivor's name, description, lore and outros, skin names, skill names and
 * descriptions, stratagem and summoned-body names, loadout menu labels, Stratagem Hero minigame
 * strings and achievement texts. Init calls AddHelldiversTokens, which writes the base text
 * through Language.Add. Stratagem descriptions come from one builder that takes a sink callback,
 * so the same text can go into the base tokens or into an R2API language overlay. A handler on
 * TrueDemocracy.onChanged removes the previous overlay and, while the mode is active, rebuilds it
 * from the builder. The Hero of Super Earth description is registered later, on
 * RoR2Application.onLoad, so it can check whether Typhoon is loaded.
 */
using HelldiversMod.Modules;
using HelldiversMod.Survivors.Helldiver.Components;
using HelldiversMod.Survivors.Helldiver.SkillStates;
using System;

namespace HelldiversMod.Survivors.Helldiver
{
    /// <summary>
    /// Static token registry; its only state is the overlay reference, and every other member
    /// writes strings into the language tables.
    /// </summary>
    public static class HelldiversTokens
    {
        /// <summary>
        /// Entry point. Each call to AddHelldiversTokens adds another onChanged subscription and
        /// another onLoad handler, so this is meant to run once.
        /// </summary>
        public static void Init()
        {
            AddHelldiversTokens();
        }

        // Overlay holding the stratagem descriptions while True Democracy is active.
        // Removing the overlay restores the base text.
        private static R2API.LanguageAPI.LanguageOverlay tdOverlay;

        /// <summary>
        /// Handles True Democracy changes. At most one overlay from this class is live at a time,
        /// and the base tokens are never rewritten here, so turning the mode off restores the base
        /// descriptions.
        /// </summary>
        private static void RefreshStratagemDescriptions()
        {
            // The old overlay is removed before anything else. Otherwise a second overlay would
            // stack on the first each time the mode changes, and turning the mode off would leave
            // stale text in place.
            if (tdOverlay != null) { tdOverlay.Remove(); tdOverlay = null; }
            // When the mode is inactive the method stops after the removal, so the base
            // descriptions show through.
            if (!TrueDemocracy.Active) return;

            // The builder is run again here rather than reusing the base strings, so values read
            // inside it are taken at refresh time. These include the charge counts and the flame
            // sentry range.
            var texts = new System.Collections.Generic.Dictionary<string, string>();
            // The lambda assigns through the indexer, so a repeated token replaces the earlier
            // entry instead of throwing as Dictionary.Add would.
            StratagemDescriptions("CALDAREX_HELLDIVER_", (token, text) => texts[token] = text);
            // The dictionary is passed whole to AddOverlay, and the returned handle is kept so the
            // next refresh can remove it.
            tdOverlay = R2API.LanguageAPI.AddOverlay(texts);
        }

        // Charge count appended to a description when the stratagem has more than one charge.
        private static string Charges(StratagemType type)
        {
            // Charge suffix example: a count of 3 returns " <style=cIsUtility>3 charges</style>."
            // A count of 1, 0 or any negative value returns an empty string, so single-charge
            // stratagems get no suffix.
            int n = StratagemCatalog.Charges(type);
            // The suffix begins with a space and ends with its own period, because it follows a
            // description that already ends a sentence.
            return n <= 1 ? "" : $" <style=cIsUtility>{n} charges</style>.";
        }

        /// <summary>
        /// Writes every stratagem description through the given sink, with each token formed as
        /// prefix plus a fixed key. AddHelldiversTokens calls it with Language.Add, and
        /// RefreshStratagemDescriptions calls it with a dictionary writer. The order of the calls
        /// does not matter to either sink. Each call ends with Charges for its own StratagemType,
        /// so the key and the type passed must refer to the same stratagem.
        /// </summary>
        private static void StratagemDescriptions(string prefix, System.Action<string, string> add)
        {
            // Orbitals
            add(prefix + "STRATAGEM_ORBITALPRECISION_DESCRIPTION",
                $"Call in a precise orbital round. Deals <style=cIsDamage>6000% damage</style> in a tight area." + Charges(StratagemType.OrbitalPrecision));
            // The 6 salvos, 3 rounds, 18 seconds and 2000% in this text are literals. Unlike the
            // flame range and the supply drop bonus, they are not read from fields, so a gameplay
            // change also needs an edit here.
            add(prefix + "STRATAGEM_ORBITAL120MM_DESCRIPTION",
                $"Call in a barrage of 6 salvos of 3 rounds each, scattered randomly across the target zone over " +
                $"18 seconds. Each round deals <style=cIsDamage>2000% damage</style>." + Charges(StratagemType.Orbital120mm));
            // 120 shells, 10 seconds and 550% are typed as text as well.
            add(prefix + "STRATAGEM_ORBITALGATLING_DESCRIPTION",
                $"Call in a sustained stream of 120 gatling shells raining on the target zone over 10 seconds. Each deals " +
                $"<style=cIsDamage>550% damage</style>." + Charges(StratagemType.OrbitalGatling));
            // The EMS text states that it deals no damage, so no damage figure is styled. Duration
            // and radius use the utility style instead.
            add(prefix + "STRATAGEM_ORBITALEMS_DESCRIPTION",
                $"Call in an EMS shell that deploys a <style=cIsUtility>static field</style> for <style=cIsUtility>12s</style>, " +
                $"<style=cIsUtility>rooting all enemies</style> within <style=cIsUtility>15m</style>. Deals no damage." + Charges(StratagemType.OrbitalEMS));

            // Eagles
            add(prefix + "STRATAGEM_EAGLEAIRSTRIKE_DESCRIPTION",
                $"Call in an Eagle strike, dropping 3 bombs in a line. Each deals <style=cIsDamage>3000% damage</style>." + Charges(StratagemType.EagleAirstrike));
            // The boss bonus is written as a share of max health, and it is a separate figure from
            // the 8000% area damage.
            add(prefix + "STRATAGEM_EAGLE500KG_DESCRIPTION",
                $"Call in a massive 500kg bomb. Deals <style=cIsDamage>8000% damage</style> in a huge area, plus <style=cIsDamage>40% of max health</style> as bonus damage to bosses." + Charges(StratagemType.Eagle500kg));
            // 50 hits along a 40m line is literal text.
            add(prefix + "STRATAGEM_EAGLESTRAFING_DESCRIPTION",
                $"Call in an Eagle strafing pass raking 50 hits along a 40m line. Each deals " +
                $"<style=cIsDamage>300% damage</style>." + Charges(StratagemType.EagleStrafing));

            // Support weapons
            add(prefix + "STRATAGEM_MGTURRET_DESCRIPTION",
                $"Deploy an MG-43 machine gun sentry. Fires at <style=cIsDamage>70% damage</style> per bullet at 750 RPM. " +
                $"<style=cIsUtility>Lasts 120s.</style>" + Charges(StratagemType.MGTurret));
            // The AC sentry text gives per-shell damage. The burst size of 3 is literal.
            add(prefix + "STRATAGEM_ACTURRET_DESCRIPTION",
                $"Deploy an AC-8 autocannon sentry. Fires <style=cIsDamage>explosive 3-round bursts</style> for <style=cIsDamage>450% damage</style> per shell. " +
                $"<style=cIsUtility>Lasts 120s.</style>" + Charges(StratagemType.ACTurret));
            // The cIsHealth style sets off the friendly-fire warning from the other sentry
            // descriptions. The 12m blast and the 8m minimum range are literal text.
            add(prefix + "STRATAGEM_MORTARTURRET_DESCRIPTION",
                $"Deploy a mortar sentry that lobs <style=cIsDamage>explosive shells over cover</style> for <style=cIsDamage>800% damage</style> in a 12m blast. " +
                $"Won't fire at enemies closer than 8m. <style=cIsHealth>Shells hurt allies.</style> <style=cIsUtility>Lasts 120s.</style>" + Charges(StratagemType.MortarTurret));
            // The range is read from FlameStream.range and formatted with "0", so it shows as a
            // whole number; for example, 9.6 shows as "10".
            add(prefix + "STRATAGEM_FLAMETURRET_DESCRIPTION",
                $"Deploy a flamethrower sentry that <style=cIsDamage>bathes everything within {FlameStream.range:0}m</style> in fire. Helpless at range. " +
                $"<style=cIsUtility>Lasts 120s.</style>" + Charges(StratagemType.FlameTurret));

            // Ground assets
            add(prefix + "STRATAGEM_RECOILLESS_DESCRIPTION",
                $"Call down a Recoilless Rifle. Walk over it to equip, replacing your Primary with <style=cIsDamage>4 rockets</style> for " +
                $"<style=cIsDamage>3000% damage</style> each." + Charges(StratagemType.RecoillessRifle));
            // The figures here (20 shells, 600%) repeat those in the PRIMARY_AUTOCANNON
            // description, and both are literals, so they must be kept in step by hand.
            add(prefix + "STRATAGEM_AUTOCANNON_DESCRIPTION",
                $"Call down an AC-8 Autocannon. Walk over it to equip, replacing your Primary with <style=cIsDamage>20 explosive shells</style> for " +
                $"<style=cIsDamage>600% damage</style> each." + Charges(StratagemType.AutocannonWeapon));
            // The 300 rounds and 330% repeat the PRIMARY_LEXINGTON text.
            add(prefix + "STRATAGEM_LEXINGTON_DESCRIPTION",
                $"Call down a Lexington Heavy MG. Walk over it to equip, replacing your Primary with a <style=cIsDamage>300-round plate</style> at " +
                $"<style=cIsDamage>330% damage</style> per round." + Charges(StratagemType.LexingtonWeapon));

            // The only stratagem description with no styled figures. It still appends the charge
            // suffix.
            add(prefix + "STRATAGEM_SEAF_DESCRIPTION",
                $"Call in a squad of four SEAF troopers who fight at your side until they fall." + Charges(StratagemType.SEAFReinforcements));

            // Only the attack speed bonus is computed. The 60s, 6% HP/s and +30 armor are literal
            // text.
            add(prefix + "STRATAGEM_SUPPLYDROP_DESCRIPTION",
                $"Drop an orbital supply pod that creates a support zone for <style=cIsUtility>60s</style>. " +
                $"Allies inside gain <style=cIsHealing>6% HP/s</style>, " +
                $"<style=cIsUtility>+{HelldiversStaticValues.supplyDropAtkSpdBonus * 100f}% attack speed</style>, and " +
                $"<style=cIsUtility>+30 armor</style>." + Charges(StratagemType.SupplyDrop));

            // The shield relay text gives duration and radius, both literal.
            add(prefix + "STRATAGEM_SHIELDRELAY_DESCRIPTION",
                $"Deploy a shield generator that projects a <style=cIsUtility>dome blocking all incoming projectiles</style> for " +
                $"<style=cIsUtility>30s</style>. " +
                $"<style=cIsUtility>12m</style> radius." + Charges(StratagemType.ShieldRelay));

            // The laser text is the only one that describes a ping input. Duration and per-tick
            // damage are literals.
            add(prefix + "STRATAGEM_ORBITALLASER_DESCRIPTION",
                $"Call in an <style=cIsDamage>orbital laser</style> that autonomously walks toward enemies for " +
                $"<style=cIsUtility>20s</style>. " +
                $"Deals <style=cIsDamage>400% damage</style> per tick. " +
                $"<style=cIsUtility>Ping an enemy</style> to redirect the beam." + Charges(StratagemType.OrbitalLaser));
        }

        /// <summary>
        /// Derives the name and description keys from the same id through the Tokens helpers, so
        /// each achievement's two strings stay paired under one id.
        /// </summary>
        private static void Achievement(string id, string name, string howToEarn)
        {
            // The name token goes in first; the description follows from the same id.
            Language.Add(Tokens.GetAchievementNameToken(id), name);
            Language.Add(Tokens.GetAchievementDescriptionToken(id), howToEarn);
        }

        /// <summary>
        /// Builds the long strings, registers every base token, then wires the overlay handler. It
        /// is public, so it can also be called directly, apart from Init.
        /// </summary>
        public static void AddHelldiversTokens()
        {

            // The achievement ids further down spell out this same prefix as literals instead of
            // using this variable.
            string prefix = "CALDAREX_HELLDIVER_";

            // The opening sentence is plain text, before any rich-text tag.
            string desc = "Super Earth Armed Forces, Helldivers Division. Elite drop shock infantry, deployable anywhere, at any time, for the glory of Super Earth.";
            // The color tag opened here stays open to the end of the description, so every bullet
            // after it renders in that color.
            desc += "<color=#CCD3E0>" + Environment.NewLine + Environment.NewLine;

            // Each bullet ends with two newlines, which leaves a blank line between bullets in the
            // description panel.
            desc += "< ! > STRATAGEM UPLINK: Equip four stratagems before deployment. Each recharges on its own timer. "
                  + "Mix fire support, sentries, and field equipment to cover every engagement." + Environment.NewLine + Environment.NewLine;

            // Six primary weapons are named in this text. It matches the six PRIMARY_*_NAME
            // entries registered below, not counting the three support-weapon replacements.
            desc += "< ! > PRIMARY WEAPON: Choose between six different primary weapons. From assault rifles to shotguns to DMRs, all with their own strengths and weaknesses." + Environment.NewLine + Environment.NewLine;

            // The three grenades named here match the three SECONDARY entries below.
            desc += "< ! > SECONDARY EQUIPMENT: Frag, Stun, and Smoke. All used to give you better moment-to-moment control of the battlefield." + Environment.NewLine + Environment.NewLine;

            // The mobility bullet and the friendly-fire bullet are joined in one statement, with
            // the same double newline between them.
            desc += "< ! > MOBILITY: Combat Dive gives you more survivability, and functions as a mobility option. Stim gives you a powerful self-heal with short-term buffs. The Jump Pack is the ultimate in Helldiver relocation equipment."
                  + Environment.NewLine + Environment.NewLine
                  + "< ! > DANGER, FRIENDLY FIRE IS LIVE: Orbital and Eagle ordnance does not discriminate. All personnel in the blast radius will sustain casualties, allies included. Designate beacons responsibly." + Environment.NewLine + Environment.NewLine;

            // The lore starts with a header line and a blank line before the transcript body.
            string loreFlavorNoise = "//--AUTO-TRANSCRIPTION OF TRANSLATOR OUTPUT, UNKNOWN INTERCEPTED COMMUNICATIONS--//" + Environment.NewLine + Environment.NewLine;
            // Bracketed phrases stand for untranslated words. The error list at the end gives one
            // entry per distinct bracketed phrase, six in all, and the count line states 6, so
            // adding or removing a phrase means updating both.
            loreFlavorNoise +=
            "LINE OPEN." + " [your eminence]" + " SPEAKS." + Environment.NewLine + Environment.NewLine + "ATTENTION, SERVILE MAGGOTS." + Environment.NewLine + Environment.NewLine +
            "A NEW ENEMY HAS INTRUDED UPON [the white plane]" + " AND ENCROACHES UPON THE HOME OF [your eminence]. THE HOME OF YOUR PEOPLE." + Environment.NewLine + Environment.NewLine +
            "THEY FALL AS [torrential rain]" + " UPON THE PLANET. IF THEY BELIEVE THEIR RESERVES ENDLESS, WE WILL EXHAUST THEM." + Environment.NewLine + Environment.NewLine +
            "LOWLY METAL CREATURES FOLLOW IN THEIR WAKE. AS THEY WREAK THEIR DEATH AND DESTRUCTION, WE WILL SHATTER THEM." + Environment.NewLine + Environment.NewLine +
            "THE SKY SPOUTS FIRE AT THEIR COMMAND, MASSACRING ALL WHOM THEY ENCOUNTER. SHOULD THE SKY STAND AGAINST US, WE WILL SMOTHER THE SKY ITSELF." + Environment.NewLine + Environment.NewLine +
            "[the red plane]" + " WILL NOT FALL TO SUCH A MEAGER THREAT. WE ARE STRONGER. WE ARE SMARTER. WE ARE MORE NUMEROUS EVEN THAN THEY." + Environment.NewLine + Environment.NewLine +
            "[your eminence]" + " DEMANDS IT." + Environment.NewLine + Environment.NewLine +
            "WE WILL BOLSTER OUR FORCES, IMPROVE OUR TACTICS, LEST WE BECOME [mere prey]" + " TO THIS CEASELESS BARRAGE OF FLESH AND FIRE." + Environment.NewLine + Environment.NewLine +
            "[your eminence]" + " DENIES THIS. WE WILL FIGHT. WE WILL SURVIVE. WE WILL WIN." + Environment.NewLine + Environment.NewLine +
            "IF" + " [hell]" + " FALLS UPON US, WE SHALL GIVE" + " [hell]" + " BACK." + Environment.NewLine + Environment.NewLine +
            "THIS IS THE WILL OF" + " [your eminence]" + ". MAKE IT SO." + Environment.NewLine + Environment.NewLine +
            "//--END OF RECORDING--//" + Environment.NewLine + Environment.NewLine +
            "// TRANSLATION ERRORS: 6" + Environment.NewLine +
            $"// 1> [your eminence]" + " could not be fully translated." + Environment.NewLine +
            "// 2> [the white plane]" + " could not be fully translated." + Environment.NewLine +
            "// 3> [torrential rain]" + " could not be fully translated." + Environment.NewLine +
            "// 4> [the red plane]" + " could not be fully translated." + Environment.NewLine +
            "// 5> [mere prey]" + " could not be fully translated." + Environment.NewLine +
            $"// 6> [hell]" + " could not be fully translated.";

            // The monospace style is applied after the whole text is assembled, so it covers the
            // header, the body and the error list alike.
            loreFlavorNoise = "<style=cMono>" + loreFlavorNoise + "</style>";

            // The text for a run that ends in escape; it is registered as OUTRO_FLAVOR below.
            string outroFlavor = "..and so they left, with no questions and no doubts.";
            // The text for a failed run; it is registered as OUTRO_FAILURE.
            string outroFailure = "..and so they vanished, still believing.";

            // Core survivor tokens. The description and lore strings built above are registered
            // here unchanged.
            Language.Add(prefix + "NAME", "Helldiver");
            Language.Add(prefix + "DESCRIPTION", desc);
            Language.Add(prefix + "SUBTITLE", "Soldier of Super Earth");
            Language.Add(prefix + "LORE", loreFlavorNoise);
            Language.Add(prefix + "OUTRO_FLAVOR", outroFlavor);
            Language.Add(prefix + "OUTRO_FAILURE", outroFailure);

            // One display name per skin token. The survivor's skin setup has to look these up
            // under the same keys.
            Language.Add(prefix + "SKIN_DEFAULT_NAME", "B-01 Tactical");
            Language.Add(prefix + "SKIN_CLASSIC_NAME", "DP-00 Tactical");
            Language.Add(prefix + "SKIN_ODST_NAME", "A-9 Helljumper");
            Language.Add(prefix + "SKIN_ENFORCER_NAME", "UF-16 Inspector");
            Language.Add(prefix + "SKIN_VIPER_NAME", "PH-9 Predator");
            Language.Add(prefix + "SKIN_CHEESE_NAME", "TR-40 Gold Eagle");
            Language.Add(prefix + "SKIN_YOGURT_NAME", "TR-7 Ambassador of the Brand");
            Language.Add(prefix + "SKIN_BRASCH_NAME", "General Brasch");

            #region Primary

            // Only the Liberator derives its damage figure from a field; the other primaries type
            // their percentages as text.
            Language.Add(prefix + "PRIMARY_LIBERATOR_NAME", "AR-23 Liberator");
            // The percentage here is formatted from the damage coefficient rather than typed as
            // text, so the number shown depends on how that float is formatted.
            Language.Add(prefix + "PRIMARY_LIBERATOR_DESCRIPTION", $"Automatic rifle. Fire for <style=cIsDamage>{HelldiversStaticValues.liberatorDamageCoefficient * 100f}% damage</style>.");

            Language.Add(prefix + "PRIMARY_COYOTE_NAME", "AR-2 Coyote");
            // The Coyote's 110% and 35% ignite chance are literals.
            Language.Add(prefix + "PRIMARY_COYOTE_DESCRIPTION", $"<style=cIsDamage>Incendiary</style> automatic rifle. Fire for <style=cIsDamage>110% damage</style>. Each bullet has a <style=cIsDamage>35% chance to ignite</style>.");

            Language.Add(prefix + "PRIMARY_PUNISHER_NAME", "SG-8 Punisher");
            // The Punisher's pellet count and per-pellet damage are given separately, so total
            // damage is their product: 9 × 80% = 720% if all pellets hit.
            Language.Add(prefix + "PRIMARY_PUNISHER_DESCRIPTION", $"Pump-action shotgun. Fire <style=cIsDamage>9 pellets</style> for <style=cIsDamage>80% damage</style> each. <style=cIsUtility>Reloads one shell at a time.</style>");

            Language.Add(prefix + "PRIMARY_BREAKER_NAME", "SG-225 Breaker");
            // Breaker example: 11 × 55% = 605% if all pellets land.
            Language.Add(prefix + "PRIMARY_BREAKER_DESCRIPTION", $"<style=cIsDamage>Automatic</style> shotgun. Fire <style=cIsDamage>11 pellets</style> for <style=cIsDamage>55% damage</style> each. Devastating at close range. <style=cIsUtility>16-round magazine.</style>");

            Language.Add(prefix + "PRIMARY_DILIGENCECS_NAME", "R-63 Diligence CS");
            // The DMR text states no damage falloff. The 400% is literal.
            Language.Add(prefix + "PRIMARY_DILIGENCECS_DESCRIPTION", $"<style=cIsDamage>Semi-automatic</style> precision DMR. Fire a single high-velocity round for <style=cIsDamage>400% damage</style> with <style=cIsDamage>no damage falloff</style>. <style=cIsUtility>20-round magazine.</style>");

            Language.Add(prefix + "PRIMARY_DOMINATOR_NAME", "JAR-5 Dominator");
            // The Dominator's shrapnel has no separate damage figure in this text.
            Language.Add(prefix + "PRIMARY_DOMINATOR_DESCRIPTION", $"<style=cIsDamage>Semi-automatic</style> explosive anti-armor rifle. Fire an explosive bolt for <style=cIsDamage>300% damage</style>, then spray <style=cIsDamage>shrapnel</style> in a forward cone. <style=cIsUtility>15-round magazine.</style>");

            // Support-weapon loadout replacements
            Language.Add(prefix + "PRIMARY_RECOILLESS_NAME", "GR-8 Recoilless Rifle");
            // These describe the support weapons once they are equipped. The stratagem
            // descriptions above describe calling them down, and both state the same ammo and
            // damage as literals.
            Language.Add(prefix + "PRIMARY_RECOILLESS_DESCRIPTION",
                $"Shoulder-fired rocket launcher. Fire a rocket for <style=cIsDamage>3000% damage</style> in a huge area. <style=cIsUtility>4 rockets total. Reverts to primary on empty.</style>");
            Language.Add(prefix + "PRIMARY_AUTOCANNON_NAME", "AC-8 Autocannon");
            // The autocannon stated as 20 shells at 600%, the same as its stratagem description.
            Language.Add(prefix + "PRIMARY_AUTOCANNON_DESCRIPTION",
                $"Semi-auto shoulder cannon. Fire explosive shells for <style=cIsDamage>600% damage</style> in a small area. <style=cIsUtility>20 shells total. Reverts to primary on empty.</style>");
            Language.Add(prefix + "PRIMARY_LEXINGTON_NAME", "MG-1775 Lexington");
            // The Lexington, a 300-round magazine at 330% per round.
            Language.Add(prefix + "PRIMARY_LEXINGTON_DESCRIPTION",
                $"Plate-fed support machine gun. Fire for <style=cIsDamage>330%</style> per round. <style=cIsUtility>300-round magazine. Reverts to primary on empty.</style>");

            #endregion

            #region Secondary



            // Frag Grenade
            Language.Add(prefix + "SECONDARY_FRAG_NAME", "G-6 Frag Grenade");
            // The frag grenade's damage is literal text.
            Language.Add(prefix + "SECONDARY_FRAG_DESCRIPTION", $"Throw a frag grenade for <style=cIsDamage>2000% damage</style> in an area.");

            // Stun Grenade
            Language.Add(prefix + "SECONDARY_STUN_NAME", "G-23 Stun Grenade");
            // The stun lasts 4 seconds in this text, and the slow area has no stated duration.
            Language.Add(prefix + "SECONDARY_STUN_DESCRIPTION", $"Throw a stun grenade. Enemies in range are <style=cIsDamage>stunned for 4 seconds</style> when it lands, with a lingering area that applies slow.");

            // Smoke Grenade
            Language.Add(prefix + "SECONDARY_SMOKE_NAME", "G-3 Smoke Grenade");
            // The smoke text says invisibility breaks on attack. Only text is set here.
            Language.Add(prefix + "SECONDARY_SMOKE_DESCRIPTION", $"Throw a smoke canister that creates a lingering cloud. <style=cIsUtility>Allies inside become invisible.</style> Invisibility breaks when you attack.");
            #endregion

            #region Utility

            Language.Add(prefix + "UTILITY_DIVE_NAME", "Combat Dive");
            // Dive text names damage reduction without a figure.
            Language.Add(prefix + "UTILITY_DIVE_DESCRIPTION", "Dive in your movement direction, gaining brief but significant <style=cIsUtility>damage reduction</style>.");

            Language.Add(prefix + "UTILITY_DIVEROLL_NAME", "Dive Roll");
            // The Dive Roll says invulnerability lasts until the roll ends.
            Language.Add(prefix + "UTILITY_DIVEROLL_DESCRIPTION", "Roll in your movement direction. <style=cIsUtility>Invulnerable</style> until the roll ends.");

            Language.Add(prefix + "UTILITY_STIM_NAME", "Stim");
            // Heal fraction and buff duration come from StimPack fields formatted with "0"; a heal
            // fraction of 0.35 shows as "35%". The +30% speed is a literal.
            Language.Add(prefix + "UTILITY_STIM_DESCRIPTION", $"Inject a combat stimulant. <style=cIsHealing>Instantly heal {StimPack.healFraction * 100f:0}% of max health</style> and gain <style=cIsUtility>+30% move and attack speed</style> for {StimPack.buffDuration:0} seconds.");

            Language.Add(prefix + "UTILITY_JUMPPACK_NAME", "LIFT-850 Jump Pack");
            // Jump pack text only, with no figures.
            Language.Add(prefix + "UTILITY_JUMPPACK_DESCRIPTION", "Fire your jump pack, launching up and forward in a <style=cIsUtility>ballistic arc</style>. The pack reignites near the ground to <style=cIsUtility>brake your landing</style>.");
            #endregion

            #region Special

            // The Special skill's name. The per-slot labels below are numbered from 1 up to
            // StratagemSlots.Count, so they follow the slot count.
            Language.Add(prefix + "SPECIAL_UPLINK_NAME", "Stratagem Uplink");

            // Per-slot labels
            for (int i = 1; i <= StratagemSlots.Count; i++)
                Language.Add(prefix + $"STRATAGEM_SLOT_{i}", $"Stratagem {i}");

            // Labels for the loadout editor. Each FAMILY token names one group of stratagems in
            // the menu.
            Language.Add(prefix + "LOADOUT_STRATAGEMS", "Stratagems");
            Language.Add(prefix + "LOADOUT_EQUIPPED", "Equipped");
            Language.Add(prefix + "LOADOUT_EDIT", "Set Stratagems");
            Language.Add(prefix + "LOADOUT_EDIT_HINT", "Click a slot to set your stratagems.");
            Language.Add(prefix + "LOADOUT_CLOSE", "Close");
            Language.Add(prefix + "LOADOUT_FAMILY_ORBITAL", "Orbital");
            Language.Add(prefix + "LOADOUT_FAMILY_EAGLE", "Eagle");
            Language.Add(prefix + "LOADOUT_FAMILY_SENTRY", "Sentries");
            Language.Add(prefix + "LOADOUT_FAMILY_SUPPORTWEAPON", "Support Weapons");
            Language.Add(prefix + "LOADOUT_FAMILY_SUPPORT", "Support");

            // The keys 1/2/3/4 are literal text. They match four slots, not StratagemSlots.Count.
            Language.Add(prefix + "SPECIAL_UPLINK_DESCRIPTION", "Access your wrist uplink. Press <style=cIsUtility>1/2/3/4</style> to select an equipped stratagem and throw its beacon. Each stratagem has its own cooldown. Change dial type in config.");

            // The overlay is refreshed whenever True Democracy changes.
            StratagemDescriptions(prefix, Language.Add);
            // Subscribing does not invoke the handler, so no overlay exists until the first
            // onChanged event; until then the base descriptions registered just above are shown.
            TrueDemocracy.onChanged += RefreshStratagemDescriptions;

            // Stratagem names are registered after the descriptions. Names are not overlaid, so
            // they stay the same in True Democracy.
            Language.Add(prefix + "STRATAGEM_ORBITALPRECISION_NAME", "Orbital Precision Strike");

            Language.Add(prefix + "STRATAGEM_ORBITAL120MM_NAME", "Orbital 120mm HE Barrage");

            Language.Add(prefix + "STRATAGEM_ORBITALGATLING_NAME", "Orbital Gatling Barrage");

            Language.Add(prefix + "STRATAGEM_ORBITALEMS_NAME", "Orbital EMS Strike");

            Language.Add(prefix + "STRATAGEM_EAGLEAIRSTRIKE_NAME", "Eagle Airstrike");
            Language.Add(prefix + "STRATAGEM_EAGLE500KG_NAME", "Eagle 500kg Bomb");

            Language.Add(prefix + "STRATAGEM_EAGLESTRAFING_NAME", "Eagle Strafing Run");

            Language.Add(prefix + "STRATAGEM_MGTURRET_NAME", "MG-43 Machine Gun Sentry");
            // Each sentry has a stratagem name and a separate body name with the same text, for
            // the deployed sentry itself.
            Language.Add(prefix + "MGTURRET_BODY_NAME", "MG-43 Machine Gun Sentry");

            Language.Add(prefix + "STRATAGEM_ACTURRET_NAME", "AC-8 Autocannon Sentry");
            Language.Add(prefix + "ACTURRET_BODY_NAME", "AC-8 Autocannon Sentry");

            Language.Add(prefix + "STRATAGEM_MORTARTURRET_NAME", "M-12 Mortar Sentry");
            Language.Add(prefix + "MORTARTURRET_BODY_NAME", "M-12 Mortar Sentry");

            Language.Add(prefix + "STRATAGEM_FLAMETURRET_NAME", "FLAM-40 Flame Sentry");
            Language.Add(prefix + "FLAMETURRET_BODY_NAME", "FLAM-40 Flame Sentry");

            // The three support weapons use the same display names as their PRIMARY_*_NAME tokens.
            Language.Add(prefix + "STRATAGEM_RECOILLESS_NAME", "GR-8 Recoilless Rifle");
            Language.Add(prefix + "STRATAGEM_AUTOCANNON_NAME", "AC-8 Autocannon");
            Language.Add(prefix + "STRATAGEM_LEXINGTON_NAME", "MG-1775 Lexington");
            Language.Add(prefix + "STRATAGEM_SEAF_NAME", "SEAF Reinforcements");
            // The four SEAF body names cover one squad of four.
            Language.Add(prefix + "SEAF_BODY_NAME", "SEAF Rifleman");
            Language.Add(prefix + "SEAF_MG_BODY_NAME", "SEAF Machinegunner");
            Language.Add(prefix + "SEAF_AT_BODY_NAME", "SEAF Anti-Tank");
            Language.Add(prefix + "SEAF_MEDIC_BODY_NAME", "SEAF Medic"); 

            // Artifact name and description. The description lists the effects of True Democracy
            // as text only.
            Language.Add(prefix + "ARTIFACT_DEMOCRACY_NAME", "Artifact of True Democracy");
            Language.Add(prefix + "ARTIFACT_DEMOCRACY_DESCRIPTION", "Fight the way the Ministry of Truth always intended. All aspects of your kit are friendly fire enabled, stratagem cooldowns are adjusted, stratagem dialing is mandatory, and your dive is more realistic.");

            // The SEAF subtitle and skin names are separate from the body names above.
            Language.Add(prefix + "SEAF_BODY_SUBTITLE", "Super Earth Armed Forces");
            Language.Add(prefix + "SKIN_SEAF_NAME", "SEAF");
            Language.Add(prefix + "SKIN_SEAFMEDIC_NAME", "SEAF Medic");

            // The last three stratagem names pair with the last three descriptions in the builder.
            Language.Add(prefix + "STRATAGEM_SUPPLYDROP_NAME", "Supply Drop");
            Language.Add(prefix + "STRATAGEM_SHIELDRELAY_NAME", "FX-12 Shield Generator Relay");
            Language.Add(prefix + "STRATAGEM_ORBITALLASER_NAME", "Orbital Laser");
            #endregion

            // Stratagem Hero minigame
            Language.Add(prefix + "HERO_CONTEXT_PLAYED", "Stratagem Hero: one game per helldiver, democracy demands fairness");
            // {0} is a format placeholder filled by the caller.
            Language.Add(prefix + "HERO_CONTEXT_INSERT", "Stratagem Hero: insert coin, {0}");
            Language.Add(prefix + "HERO_CONTEXT_PLAY", "Stratagem Hero: play, {0}");
            // A singular and a plural form are kept as separate tokens, so the caller has to pick
            // one by the coin count.
            Language.Add(prefix + "HERO_COIN", "{0} lunar coin");
            Language.Add(prefix + "HERO_COINS", "{0} lunar coins");
            Language.Add(prefix + "HERO_DENIED_PLAYED", "<style=cIsUtility>Stratagem Hero:</style> Only one chance per visit, better luck next time.");
            Language.Add(prefix + "HERO_DENIED_COINS", "<style=cIsUtility>Stratagem Hero:</style> Submit an R-16v Lunar Requisition Form for more coins.");
            // These chat messages use positional placeholders {0}, {1} and {2}, so the arguments
            // must be passed in that order. There are reward and rewards forms for singular and
            // plural.
            Language.Add(prefix + "HERO_CHAT_REWARD", "<style=cIsUtility>{0}</style> scored <style=cIsDamage>{1}</style> in Stratagem Hero, {2} reward!");
            Language.Add(prefix + "HERO_CHAT_REWARDS", "<style=cIsUtility>{0}</style> scored <style=cIsDamage>{1}</style> in Stratagem Hero, {2} rewards!");
            // The no-reward message uses only {0} and {1}.
            Language.Add(prefix + "HERO_CHAT_NO_REWARD", "<style=cIsUtility>{0}</style> scored <style=cIsDamage>{1}</style> in Stratagem Hero. No reward. Sweet liberty...");
            Language.Add(prefix + "HERO_ROUND", "ROUND");
            Language.Add(prefix + "HERO_SCORE", "SCORE");
            Language.Add(prefix + "HERO_COMPLETE", "MISSION COMPLETE  -  FINAL SCORE {0}");
            // HERO_FAILED takes three arguments in order: round, total rounds, score.
            Language.Add(prefix + "HERO_FAILED", "MISSION FAILED  -  ROUND {0}/{1}  -  SCORE {2}");

            // Achievements
            Achievement("CALDAREX_HELLDIVER_ACH_FIREDISCIPLINE", "Fire Discipline", "As the Helldiver, ignite 40 enemies.");
            // Each Achievement call registers a name and a how-to-earn text under one id.
            Achievement("CALDAREX_HELLDIVER_ACH_POINTBLANKDIPLOMACY", "Point Blank Diplomacy", "As the Helldiver, kill 25 enemies within 6m.");
            Achievement("CALDAREX_HELLDIVER_ACH_BUCKSHOTBUDGET", "Buckshot Budget Approved", "As the Helldiver, kill 100 enemies with the SG-8 Punisher.");
            Achievement("CALDAREX_HELLDIVER_ACH_DOYOUBLEED", "\"Do You Bleed? You Will.\"", "As the Helldiver, kill 30 bleeding enemies.");
            Achievement("CALDAREX_HELLDIVER_ACH_REACHOUT", "Reach Out and Liberate Someone", "As the Helldiver, kill an enemy from over 100m away with a primary weapon.");
            Achievement("CALDAREX_HELLDIVER_ACH_SUBDUED", "Subdued for Processing", "As the Helldiver, have 4 debuffs on a single enemy at once.");
            Achievement("CALDAREX_HELLDIVER_ACH_HOTBOX", "Hotbox", "As the Helldiver, throw 30 grenades.");
            Achievement("CALDAREX_HELLDIVER_ACH_INJURY", "Injury? What Injury?", "As the Helldiver, heal 3 times your maximum health in a single run.");
            Achievement("CALDAREX_HELLDIVER_ACH_GRAVITYCOMPLAINT", "Gravity Complaint Filed", "As the Helldiver, take fall damage 15 times.");
            Achievement("CALDAREX_HELLDIVER_ACH_WHOLEBATTERY", "Bring the Whole Battery", "As the Helldiver, kill 50 enemies with stratagems.");
            Achievement("CALDAREX_HELLDIVER_ACH_TARGETRICH", "Target-Rich Environment", "As the Helldiver, kill 8 enemies with a single stratagem. Sentries do not count.");
            Achievement("CALDAREX_HELLDIVER_ACH_PHASERS", "\"Set phasers to stun.\"", "As the Helldiver, stun 100 enemies.");
            Achievement("CALDAREX_HELLDIVER_ACH_PRIORITYTARGET", "Priority Target Designated", "As the Helldiver, hit a boss with 5 orbital stratagems in a single run.");
            Achievement("CALDAREX_HELLDIVER_ACH_TOWHOM", "\"To Whom It May Concern...\"", "As the Helldiver, land the killing blow on a teleporter boss with an Eagle Airstrike.");
            Achievement("CALDAREX_HELLDIVER_ACH_EAGLEONSTATION", "Eagle-1 on Station", "As the Helldiver, call in 15 Eagle stratagems.");
            Achievement("CALDAREX_HELLDIVER_ACH_AUTOMATEDDEMOCRACY", "Automated Democracy", "As the Helldiver, have your sentries kill 150 enemies in a single run.");
            Achievement("CALDAREX_HELLDIVER_ACH_CATCH", "\"Catch!\"", "As the Helldiver, deploy 20 sentries in a single run.");
            Achievement("CALDAREX_HELLDIVER_ACH_SMELLSLIKEVICTORY", "Smells Like Victory", "As the Helldiver, have a single sentry kill 25 enemies in one deployment.");
            Achievement("CALDAREX_HELLDIVER_ACH_TEAMRELOAD", "Team Reload Not Required", "As the Helldiver, land the killing blow on a teleporter boss with the GR-8 Recoilless Rifle.");
            Achievement("CALDAREX_HELLDIVER_ACH_INFINITEAMMO", "Infinite Ammo, Bandana Sold Separately", "As the Helldiver, fire 5,000 rounds from primary weapons.");
            Achievement("CALDAREX_HELLDIVER_ACH_WHOLECLASS", "Enough For the Whole Class", "As the Helldiver, run a support weapon dry 5 times.");
            Achievement("CALDAREX_HELLDIVER_ACH_DIVERTPOWER", "\"Divert Power to Shields!\"", "As the Helldiver, lose 1,000 points of shield in a single run.");
            // This name is registered directly, because its description is added later through
            // onLoad rather than through Achievement.
            Language.Add(Tokens.GetAchievementNameToken("CALDAREX_HELLDIVER_ACH_HEROOFSUPEREARTH"), "Hero of Super Earth");
            // The description names Typhoon when it is loaded, Monsoon otherwise.
            RoR2.RoR2Application.onLoad += () => Language.Add(Tokens.GetAchievementDescriptionToken("CALDAREX_HELLDIVER_ACH_HEROOFSUPEREARTH"),
                "As the Helldiver, beat the game or obliterate on " + (HelldiversUnlockables.TyphoonLoaded() ? "Typhoon." : "Monsoon."));
            // Decorated Veteran's description states Monsoon only, while Hero of Super Earth names
            // Typhoon when it is loaded.
            Achievement("CALDAREX_HELLDIVER_ACH_DECORATEDVETERAN", "Decorated Veteran", "As the Helldiver, beat the game or obliterate on Monsoon.");
            Achievement("CALDAREX_HELLDIVER_ACH_FEETFIRST", "Feet First Into Hell", "As the Helldiver, kill an enemy with a stratagem pod's landing.");
            Achievement("CALDAREX_HELLDIVER_ACH_FACETHEWALL", "\"Face the wall, Traitor\"", "As the Helldiver, kill an ally.");
            Achievement("CALDAREX_HELLDIVER_ACH_SLEEVESOPTIONAL", "Sleeves Optional", "As the Helldiver, kill 100 enemies while below half health.");
            // The last achievement repeats the Monsoon condition and adds the True Democracy
            // artifact.
            Achievement("CALDAREX_HELLDIVER_ACH_BRASCHTACTICS", "Brasch Tactics", "As the Helldiver, beat the game or obliterate on Monsoon with the Artifact of True Democracy active.");
        }
    }
}
