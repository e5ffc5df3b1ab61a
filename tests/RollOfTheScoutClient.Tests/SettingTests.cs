/*
 * Checks how config values are read: the key that opens the class list, the display mode, and the
 * bilingual section, key and description names in the config file.
 */
using Example;
using UnityEngine;
using Xunit;

namespace RollOfTheScoutClient.Tests
{
    public class SettingTests : Session
    {
        [Fact]
        public void KeyNamesIgnoreCaseAndSpacesAndUnknownOnesGiveTab()
        {
            Game.LoadPlugin();
            (string Raw, KeyCode Key)[] cases = { (" f1 ", KeyCode.F1), ("LEFTALT", KeyCode.LeftAlt), ("Nope", KeyCode.Tab), ("", KeyCode.Tab) };
            foreach ((string raw, KeyCode key) in cases)
            {
                ClientConfig.ClassListKey.Value = raw;
                Assert.Equal(key, ClientConfig.ParseKey());
            }
        }

        [Fact]
        public void ModeValuesAndLegacyWordsMapToHoldPressOrToggle()
        {
            Game.LoadPlugin();
            (string Raw, int Mode)[] cases = { ("1", 1), (" 3 ", 3), ("Hold", 1), ("按住", 1), ("toggle", 3), ("切换", 3), ("hold/toggle", 1), ("2", 2), ("", 2), ("banana", 2) };
            foreach ((string raw, int mode) in cases)
            {
                ClientConfig.ClassListMode.Value = raw;
                Assert.Equal(mode, ClientConfig.ClassListModeKind());
            }
        }

        [Fact]
        public void BilingualNamesSplitTheEnglishWordsOverTheChineseParts()
        {
            // Only known sections and keys gain English words and unknown ones pass through
            // unchanged; a known key's description starts in English.
            Assert.Equal("General通用", ConfigLocalization.Section("通用"));
            Assert.Equal("其它", ConfigLocalization.Section("其它"));
            Assert.Equal("ClassDisplay-Key职业显示-按键", ConfigLocalization.Key("通用", "职业显示-按键"));
            Assert.Equal("OverheadClassPrefix头顶职业前缀", ConfigLocalization.Key("通用", "头顶职业前缀"));
            Assert.Equal("未知-键", ConfigLocalization.Key("通用", "未知-键"));
            Assert.Equal("说明", ConfigLocalization.Desc("其它", "未知-键", "说明"));
            Assert.StartsWith("Key that shows", ConfigLocalization.Desc("通用", "职业显示-按键", "说明"));
        }
    }
}
