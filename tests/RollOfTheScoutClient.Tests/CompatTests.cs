/*
 * Checks the compat layer that puts the coloured class prefix into the labels of two overhead-name
 * mods, and tests its two string helpers. The first test installs both mods and turns the prefix
 * on. It then delivers class assignments from the master and reads back each character's two
 * labels. The other two tests call Strip and TryActorFromObjName directly with good and malformed
 * input.
 */
using System.Linq;
using Example;
using PeakOverheadCompat;
using Xunit;

namespace RollOfTheScoutClient.Tests
{
    public class CompatTests : Session
    {
        /// <summary>
        /// Reads, for each character in turn, its BetterPlayerDistance label text and then its
        /// SenseOfDirection label text, so three characters give six strings.
        /// </summary>
        private static string[] Labels() => Character.AllCharacters.SelectMany(c => new[]
            { c.GetComponent<BetterPlayerDistance.PlayerLabel>().Text, c.GetComponent<SenseOfDirection.PlayerLabel>().Text }).ToArray();

        /// <summary>
        /// Doubles each name to match Labels: Twice("Host", "Bob") gives Host, Host, Bob, Bob.
        /// </summary>
        private static string[] Twice(params string[] names) => names.SelectMany(n => new[] { n, n }).ToArray();

        [Fact]
        public void NameModLabelsCarryTheSameColouredClassAsTheNameplates()
        {
            Start();
            Game.InstallNameMods();
            ClientConfig.NamePrefix.Value = true;
            Game.Deliver(1, (byte)1, "2=4;3=10");
            Game.RunFrames(1.2f);
            Assert.Contains("已挂载第三方头顶id显示模组兼容补丁", Log.ToString());
            // Alice has class 4 and is red, Bob has class 10 and is blue, and the host has no
            // class and keeps a bare name.
            Assert.Equal(Twice("Host", "<color=#FF0000>【Doctor · 医生】</color>Alice", "<color=#3399FF>【Scout · 童军】</color>Bob"), Labels());

            Game.Deliver(1, (byte)1, "2=10;3=10");
            Game.RunFrames(0.1f);
            // Alice moves to class 10 but stays red, so the colour follows the character, not the
            // class.
            Assert.Equal(Twice("Host", "<color=#FF0000>【Scout · 童军】</color>Alice", "<color=#3399FF>【Scout · 童军】</color>Bob"), Labels());

            ClientConfig.NamePrefix.Value = false;
            Game.RunFrames(0.1f);
            // Turning the prefix off removes it from labels that are already drawn.
            Assert.Equal(Twice("Host", "Alice", "Bob"), Labels());
        }

        [Fact]
        public void StripRemovesOnlyALeadingClassPrefix()
        {
            Assert.Equal("Bob", ThirdPartyOverheadNameCompat.Strip("<color=#FF0000>【Scout】</color>Bob"));
            // Each of these comes back unchanged: a colour with no bracketed class, brackets after
            // the tag, a prefix not at the start, an unclosed tag, and the empty and null strings.
            foreach (string kept in new[] { "<color=#FF0000>Bob</color>", "<color=#FF0000>Bob</color>【X】", "Bob<color=#FF0000>【X】</color>", "<color=#FF0000>【X】Bob", "", null })
            {
                Assert.Equal(kept, ThirdPartyOverheadNameCompat.Strip(kept));
            }
        }

        [Fact]
        public void TheActorNumberComesAfterTheLastColonInTheBrackets()
        {
            Assert.True(ThirdPartyOverheadNameCompat.TryActorFromObjName("Character [Bob : 3]", out int actor));
            Assert.Equal(3, actor);
            // The name part may hold colons of its own; only the text after the last colon is
            // parsed.
            Assert.True(ThirdPartyOverheadNameCompat.TryActorFromObjName("Character [a:b : 12]", out actor));
            Assert.Equal(12, actor);
            // Each of these fails: no brackets, a colon outside the brackets, no colon, a
            // non-number, empty and null.
            foreach (string bad in new[] { "Character Bob : 3", "Character : 3 [Bob]", "Character [Bob]", "Character [Bob : x]", "", null })
            {
                Assert.False(ThirdPartyOverheadNameCompat.TryActorFromObjName(bad, out _));
            }
        }
    }
}
