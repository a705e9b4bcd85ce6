/*
 * Checks how RecoilProfile.Entry maps a shot index onto its pattern: shots past the end loop back
 * from loopFrom, and each entry is multiplied by patternScale.
 */
using HelldiversMod.Survivors.Helldiver;
using UnityEngine;
using Xunit;

namespace HelldiversMod.Tests
{
    public class RecoilProfileTests
    {
        [Fact]
        public void ShotsPastThePatternLoopFromLoopFrom()
        {
            // Liberator: 7 entries, loopFrom 5, so shot 7 reads entry 5 and shot 8 entry 6.
            var p = RecoilProfile.Liberator;
            Assert.Equal(p.Entry(5), p.Entry(7));
            Assert.Equal(p.Entry(6), p.Entry(8));
            Assert.Equal(p.Entry(5), p.Entry(9));
            // The last two entries swing: same rise, mirrored sideways.
            Assert.Equal(p.Entry(5).x, p.Entry(6).x);
            Assert.Equal(-p.Entry(5).y, p.Entry(6).y);
        }

        [Fact]
        public void LoopFromPastTheEndRepeatsTheLastEntryScaled()
        {
            // Two entries with loopFrom 2, one past the last index, so shot 5 repeats the last
            // entry (2, 3), doubled by patternScale to (4, 6); an empty profile yields zero.
            var p = new RecoilProfile { pattern = new[] { new Vector2(1f, 0f), new Vector2(2f, 3f) }, loopFrom = 2, patternScale = 2f };
            Assert.Equal(new Vector2(4f, 6f), p.Entry(5));
            Assert.Equal(Vector2.zero, new RecoilProfile().Entry(3));
        }
    }
}
