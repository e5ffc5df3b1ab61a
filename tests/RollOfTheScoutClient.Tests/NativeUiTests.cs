/*
 * Checks the on-screen overlay that shows notices, the class list and the class intro. It covers
 * which TextMeshPro font the overlay picks and how it is rebuilt after its canvas is destroyed. It
 * also covers the fall-back to OnGUI labels when no font covers Chinese text.
 */
using System.Linq;
using Example;
using PeakNativeUi;
using TMPro;
using UnityEngine;
using Xunit;

namespace RollOfTheScoutClient.Tests
{
    public class NativeUiTests : Session
    {
        [Fact]
        public void OverlayUsesTheResolvedFontAndIsBuiltAgainAfterItsCanvasIsDestroyed()
        {
            Start();
            Game.Deliver(1, (byte)2, "notice");
            Game.RunFrames(0.1f);
            TextMeshProUGUI toast = Resources.FindObjectsOfTypeAll<TextMeshProUGUI>().Single(t => t.text == "notice");
            // The toast uses the font that Start loads.
            Assert.Equal("NotoSansCJK-Regular SDF", toast.font.name);

            Object.Destroy(Resources.FindObjectsOfTypeAll<Canvas>().Single().gameObject);
            Game.RunFrames(0.1f);
            // The overlay sees its canvas is gone within a tenth of a second, but it is rebuilt
            // only during the following second, and the queued notice is shown again.
            Assert.False(NativeOverlay.Ready);
            Game.RunFrames(1f);
            Assert.True(NativeOverlay.Ready);
            Assert.Equal("notice", Game.Block("Toast"));
        }

        [Fact]
        public void WithNoFontCoveringCjkTheSameTextIsDrawnThroughOnGui()
        {
            // This font has Latin letters only, so no font can draw the Chinese strings.
            new TMP_FontAsset("LiberationSans SDF", "ABCabc");
            Start(font: false);
            Game.Deliver(1, (byte)1, "2=10;3=4");
            Game.Deliver(1, (byte)2, "notice");
            Input.SetKey(KeyCode.Tab, true);
            Game.RunFrames(0.1f);

            Assert.False(NativeOverlay.Ready);
            // The labels come in this order: list title, one line per assigned actor, intro title,
            // keywords with intro, then notices.
            Assert.Equal(new[] { "[职业分配 / Class List] Tab", "Alice：Scout · 童军", "Bob：Doctor · 医生",
                "[职业介绍 / Class Intro] Scout · 童军", ClassIntroText.Keywords(10) + "\n" + ClassIntroText.Intro(10), "notice" },
                GUI.Labels.Select(l => l.Text));
            // The notice is placed below the intro, not on top of it.
            Assert.True(GUI.Labels[5].Rect.y > GUI.Labels[4].Rect.yMax);
        }

        [Fact]
        public void FontChoiceGoesThinThenAnyCjkAndLatinThenTheDefault()
        {
            new TMP_FontAsset("LiberationSans SDF", "A");
            var daruma = new TMP_FontAsset("Daruma SDF", "A职");
            var noto = new TMP_FontAsset("NotoSans SDF", "A职");
            TMP_Settings.defaultFontAsset = new TMP_FontAsset("TMP Default", "职");

            // Noto wins over Daruma, though both cover Latin and CJK, and the Latin-only font is
            // never picked. The default comes last even though it lacks Latin, and with every
            // candidate gone Resolve returns null.
            Assert.Same(noto, NativeFont.Resolve());
            Object.Destroy(noto);
            Assert.Same(daruma, NativeFont.Resolve());
            Object.Destroy(daruma);
            Assert.Same(TMP_Settings.defaultFontAsset, NativeFont.Resolve());
            Object.Destroy(TMP_Settings.defaultFontAsset);
            Assert.Null(NativeFont.Resolve());
        }
    }
}
