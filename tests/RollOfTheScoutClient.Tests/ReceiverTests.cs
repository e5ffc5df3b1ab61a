/*
 * Checks the receiver that takes event frames from the room's master. It draws the class list
 * panel, the class intro, the notice toasts and the coloured class prefix on overhead names.
 * Deliver takes a sender actor, a kind, a payload and an optional header. Kind 1 assigns classes
 * as actor=class pairs, 3 names custom classes, 4 and 5 set a class's keywords and intro, 2 is a
 * notice, and 6 is a notice aimed at one actor. In these tests actor 1 is the host, 2 is the local
 * Alice and 3 is Bob.
 */
using System.Linq;
using Example;
using Photon.Pun;
using UnityEngine;
using Xunit;

namespace RollOfTheScoutClient.Tests
{
    public class ReceiverTests : Session
    {
        private const string PanelTitle = "<color=#FFE666>[职业分配 / Class List] Tab</color>";

        /// <summary>
        /// Finds a block's root transform by its GameObject name; Single throws unless exactly one
        /// such block exists.
        /// </summary>
        private static RectTransform Root(string block) => Resources.FindObjectsOfTypeAll<RectTransform>().Single(r => r.gameObject.name == block);

        /// <summary>
        /// Presses and releases a key, letting frames run after each step so the game sees both the
        /// press and the release.
        /// </summary>
        private static void Tap(KeyCode key)
        {
            Input.SetKey(key, true);
            Game.RunFrames(0.1f);
            Input.SetKey(key, false);
            Game.RunFrames(0.1f);
        }

        [Fact]
        public void TakesFramesOnlyFromTheMasterWithTheModHeader()
        {
            Start();
            Game.Deliver(3, (byte)2, "from Bob");
            // Actor 3 is not the master, and this frame carries another mod's header; neither
            // shows anything.
            Game.Deliver(1, (byte)2, "other mod", "com.other.Mod");
            // A kind that is not a byte is logged as a warning and does not stop later frames from
            // being handled.
            Game.Deliver(1, "x", "broken kind");
            Game.RunFrames(0.1f);

            Assert.Null(Game.Block("Toast"));
            Assert.Contains("[Warning:RollOfTheScoutClient] [RollOfTheScoutClient] 处理职业显示事件时异常", Log.ToString());

            Game.Deliver(1, (byte)2, "from Host");
            Game.RunFrames(0.1f);
            Assert.Equal("from Host", Game.Block("Toast"));
        }

        [Fact]
        public void ClassListShowsWhileTheKeyIsHeld()
        {
            Start();
            Game.Deliver(1, (byte)3, "31=Cartographer");
            Game.Deliver(1, (byte)1, "2=31;3=10;9=4");
            Game.RunFrames(0.1f);
            Assert.Null(Game.Block("ClassPanel"));

            Input.SetKey(KeyCode.Tab, true);
            Game.RunFrames(0.1f);
            // Class 31 takes the name sent in kind 3, and actor 9, who is not in the room, is
            // shown as #9.
            Assert.Equal(PanelTitle + "\nAlice：Cartographer\nBob：Scout · 童军\n#9：Doctor · 医生", Game.Block("ClassPanel"));

            Input.SetKey(KeyCode.Tab, false);
            Game.RunFrames(0.1f);
            Assert.Null(Game.Block("ClassPanel"));
        }

        [Fact]
        public void PressShowsTheListForFiveSecondsAndToggleFlipsIt()
        {
            Start();
            Game.Deliver(1, (byte)1, "2=10");
            ClientConfig.ClassListMode.Value = "2";
            Tap(KeyCode.Tab);
            // Tap takes 0.2 s, so after 4.5 s more (4.7 s) the list is still up, and at 5.2 s it
            // is gone.
            Game.RunFrames(4.5f);
            Assert.NotNull(Game.Block("ClassPanel"));
            Game.RunFrames(0.5f);
            Assert.Null(Game.Block("ClassPanel"));

            ClientConfig.ClassListMode.Value = "3";
            Tap(KeyCode.Tab);
            Game.RunFrames(6f);
            Assert.NotNull(Game.Block("ClassPanel"));
            Tap(KeyCode.Tab);
            // In toggle mode the list stays up past six seconds until a second tap hides it.
            Assert.Null(Game.Block("ClassPanel"));
        }

        [Fact]
        public void LeavingTheLevelClearsTheListAndTheHostSeesNone()
        {
            Start();
            Input.SetKey(KeyCode.Tab, true);
            Game.Deliver(1, (byte)1, "2=10");
            Game.Deliver(1, (byte)2, "notice");
            Game.RunFrames(0.1f);
            Assert.NotNull(Game.Block("ClassPanel"));

            // Leaving the gameplay scene for a frame clears the assignments and notices, and they
            // are still gone after coming back.
            GameHandler.IsInGameplayScene = false;
            Game.RunFrames(0.1f);
            GameHandler.IsInGameplayScene = true;
            Game.RunFrames(0.1f);
            Assert.Null(Game.Block("ClassPanel"));
            Assert.Null(Game.Block("Toast"));

            Game.Deliver(1, (byte)1, "2=10");
            // Once the local actor 2 is master, no list is shown even though assignments arrive.
            PhotonNetwork.CurrentRoom.MasterClientId = 2;
            Game.Deliver(1, (byte)1, "2=10");
            Game.RunFrames(0.1f);
            Assert.Null(Game.Block("ClassPanel"));
        }

        [Fact]
        public void IntroShowsTheLocalClassWithTheListAndNoticesMoveBelowIt()
        {
            Start();
            Game.Deliver(1, (byte)1, "2=10;3=31");
            Game.Deliver(1, (byte)4, "31=Maps");
            Game.Deliver(1, (byte)5, "31=Draws the route");
            Game.Deliver(1, (byte)2, "notice");
            Game.RunFrames(0.1f);
            Assert.Null(Game.Block("ClassIntro"));
            // With no intro shown, the toast sits 12 below its anchor.
            Assert.Equal(-12f, Root("Toast").anchoredPosition.y);

            Input.SetKey(KeyCode.Tab, true);
            Game.RunFrames(0.1f);
            Assert.Equal("<color=#FFE666>[职业介绍 / Class Intro] Scout · 童军</color>\n" + ClassIntroText.Keywords(10) + "\n" + ClassIntroText.Intro(10), Game.Block("ClassIntro"));
            // When the intro shows, the toast moves down by the intro's height plus an 8 gap; for
            // example, an intro 100 tall puts the toast at -120.
            Assert.Equal(-(12f + Root("ClassIntro").sizeDelta.y + 8f), Root("Toast").anchoredPosition.y);

            // A new class that ClassIntroText lacks takes the host's keywords and intro.
            Game.Deliver(1, (byte)1, "2=31");
            Game.RunFrames(0.1f);
            // Class 31 was never named through kind 3, so the title uses the fallback name.
            Assert.Equal("<color=#FFE666>[职业介绍 / Class Intro] None · 无职业</color>\nMaps\nDraws the route", Game.Block("ClassIntro"));
        }

        [Fact]
        public void NoticesKeepTheNewestFiveForEightSecondsAndTargetedOnesOnlyForTheirActor()
        {
            Start();
            // Kind 6 carries an actor, a tab and the text. Only the frame for the local actor 2
            // shows, and the frame with no tab is dropped.
            Game.Deliver(1, (byte)6, "2\tfor Alice");
            Game.Deliver(1, (byte)6, "3\tfor Bob");
            Game.Deliver(1, (byte)6, "no actor");
            Game.RunFrames(4f);
            Assert.Equal("for Alice", Game.Block("Toast"));

            foreach (string n in new[] { "n1", "n2", "n3", "n4" })
            {
                Game.Deliver(1, (byte)2, n);
            }
            Game.RunFrames(4.1f);
            // At 8.1 s Alice's notice has expired, while n1 to n4, now 4.1 s old, remain.
            Assert.Equal("n1\nn2\nn3\nn4", Game.Block("Toast"));

            Game.Deliver(1, (byte)2, "n5");
            Game.Deliver(1, (byte)2, "n6");
            Game.RunFrames(0.1f);
            // The sixth notice pushes out the oldest one, n1, so five are kept.
            Assert.Equal("n2\nn3\nn4\nn5\nn6", Game.Block("Toast"));
            Game.RunFrames(8f);
            Assert.Null(Game.Block("Toast"));
        }

        [Fact]
        public void OverheadNamesCarryTheColouredClassOnlyWithThePrefixSetting()
        {
            UIPlayerNames names = Start();
            Game.Deliver(1, (byte)3, "31=Cartographer");
            Game.Deliver(1, (byte)1, "2=31;3=10");
            Game.RunFrames(0.1f);
            // Without the prefix setting, names stay plain even when classes are assigned.
            Assert.Equal(new[] { "Host", "Alice", "Bob" }, names.playerNameText.Select(p => p.text.text));

            ClientConfig.NamePrefix.Value = true;
            Game.RunFrames(0.1f);
            // Custom class 31 shows its sent name in the prefix.
            Assert.Equal(new[] { "Host", "<color=#FF0000>【Cartographer】</color>Alice", "<color=#3399FF>【Scout · 童军】</color>Bob" },
                names.playerNameText.Select(p => p.text.text));
        }

        [Fact]
        public void BadItemsAreSkippedAndAnEmptyTextKeepsTheOldOne()
        {
            Start();
            Input.SetKey(KeyCode.Tab, true);
            Game.Deliver(1, (byte)3, "40=Pathfinder");
            // The empty text keeps Pathfinder, and the items with a non-numeric or empty id are
            // skipped.
            Game.Deliver(1, (byte)3, "40=;x=Nope;=Nope");
            Game.Deliver(1, (byte)4, "40=Maps");
            Game.Deliver(1, (byte)4, "40=;;");
            // Malformed pairs are skipped; 3= is dropped and the later 3=4 gives Bob class 4.
            Game.Deliver(1, (byte)1, "x=1;=3;2;3=;2=40;;3=4");
            Game.RunFrames(0.1f);
            Assert.Equal(PanelTitle + "\nAlice：Pathfinder\nBob：Doctor · 医生", Game.Block("ClassPanel"));
            Assert.Equal("<color=#FFE666>[职业介绍 / Class Intro] Pathfinder</color>\nMaps", Game.Block("ClassIntro"));

            // This frame has no usable assignment, and the panel disappears. So a class frame
            // replaces the earlier list instead of adding to it.
            Game.Deliver(1, (byte)1, "x=1;3=");
            Game.RunFrames(0.1f);
            Assert.Null(Game.Block("ClassPanel"));
        }
    }
}
