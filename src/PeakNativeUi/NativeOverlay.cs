/*
 * Draws the mod's on-screen text in three blocks: a toast log at the top left, a player panel at
 * the top right, and a class intro at the top left. They live on one persistent screen-space
 * canvas. Ensure must succeed before any setter has an effect, and every setter is a no-op while
 * Ready is false. Setters pass joined text to SetBlock, which resizes each block to its laid-out
 * height. Version numbers and cached content let repeated calls skip TMP layout. PositionToast
 * pushes the toast below the intro whenever the intro is showing.
 */
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PeakNativeUi
{
    /// <summary>
    /// 原生字体的独立文本叠加层——把本 mod 的屏显文字交给同一份解析出的 TMP 字体绘制。
    ///
    /// 挂在一个**全新、常驻**的 Canvas 上（挂 DontDestroyOnLoad），完全不碰游戏的
    /// UI 节点树，因此：
    ///   - 切换场景也照样显示；
    ///   - 也不用改任何既有布局。
    /// </summary>
    public static class NativeOverlay
    {
        private static bool _ready;
        /// <summary>
        /// Earliest Time.time at which Ensure may try to build again after a failure.
        /// </summary>
        private static float _nextTry;
        private static GameObject _root;
        private static Block _toast;   // 左上：短日志
        private static Block _panel;   // 右上：玩家面板
        private static Block _intro;   // 左上，Toast 正下方：开局身份提示

        /// <summary>叠加层是否已就绪。</summary>
        public static bool Ready
        {
            get
            {
                // A destroyed canvas compares equal to null in Unity, so Ready notices an external
                // destroy and lets Ensure rebuild.
                if (_ready && _root == null)
                {
                    // 画布已被销毁——标记作废，下次 Ensure 重建
                    _ready = false;
                }
                return _ready;
            }
        }

        /// <summary>
        /// 确保叠加层：解析字体 + 建画布。解析失败就返回 false，由调用方保持旧绘制兜底。
        /// </summary>
        public static bool Ensure()
        {
            if (Ready)
            {
                return true;
            }
            // 每秒最多试一次，别为一帧的事反复扫全局资源
            if (Time.time < _nextTry)
            {
                return false;
            }
            _nextTry = Time.time + 1f;

            try
            {
                TMP_FontAsset font = NativeFont.Resolve();
                if (font == null)
                {
                    return false;
                }

                // _ready is set only after Build returns, so an exception inside Build leaves the
                // overlay not ready.
                Build(font);
                _ready = true;
                return true;
            }
            catch (System.Exception ex)
            {
                Debug.LogWarning("[PeakNativeUi] 创建原生字体叠加层失败（将回退旧绘制）：" + ex.Message);
                return false;
            }
        }

        /// <summary>更新左上角短日志。</summary>
        public static void SetToast(IList<string> lines)
        {
            if (!Ready)
            {
                return;
            }
            // This overload leaves LastVersion alone, so a later versioned call still compares
            // against the last versioned value.
            SetBlock(_toast, Join(lines, null), _toast.Bold);
            PositionToast();
        }

        /// <summary>版本号重载：版本号非负且与上次相同时直接返回，不重排。</summary>
        public static void SetToast(IList<string> lines, int version)
        {
            if (!Ready)
            {
                return;
            }
            Block b = _toast;
            if (b == null)
            {
                return;
            }
            // A negative version always redraws, while version 7 followed by 7 again is skipped.
            // SetBlock's content cache can still skip an identical text.
            if (version >= 0 && version == b.LastVersion)
            {
                return;
            }
            b.LastVersion = version;
            SetBlock(b, Join(lines, null), b.Bold);
            PositionToast();
        }

        /// <summary>更新右上角玩家面板（标题置于首行醒目设色）。</summary>
        public static void SetPanel(string title, IList<string> lines, bool visible)
        {
            SetPanel(title, lines, visible, -1);
        }

        /// <summary>版本号重载：版本号非负且与上次相同时直接返回，不触发 TMP 重排。</summary>
        public static void SetPanel(string title, IList<string> lines, bool visible, int version)
        {
            if (!Ready)
            {
                return;
            }
            if (!visible)
            {
                SetBlock(_panel, null, _panel.Bold);
                // int.MinValue never equals a non-negative version, so the next visible call
                // always redraws even if its version is unchanged.
                _panel.LastVersion = int.MinValue;

                // 面板隐藏时开局身份提示一并清掉，Toast 回到顶格
                SetBlock(_intro, null, _intro.Bold);
                _intro.LastVersion = int.MinValue;

                PositionToast();
                return;
            }
            Block b = _panel;
            if (version >= 0 && version == b.LastVersion)
            {
                return;
            }
            b.LastVersion = version;
            SetBlock(b, Join(lines, title), b.Bold);
        }

        /// <summary>隐藏玩家面板，连同开局身份提示一起清掉。</summary>
        public static void SetPanelHidden()
        {
            if (!Ready)
            {
                return;
            }
            SetBlock(_panel, null, _panel.Bold);
            _panel.LastVersion = int.MinValue;
            SetBlock(_intro, null, _intro.Bold);
            _intro.LastVersion = int.MinValue;
            PositionToast();
        }

        /// <summary>开局身份提示（标题设色复用面板块的惯例）。</summary>
        public static void SetClassIntro(string title, IList<string> lines, bool visible)
        {
            SetClassIntro(title, lines, visible, -1);
        }

        /// <summary>版本号重载：可见时版本号非负且与上次相同就不重排。</summary>
        public static void SetClassIntro(string title, IList<string> lines, bool visible, int version)
        {
            if (!Ready)
            {
                return;
            }
            Block b = _intro;
            if (!visible)
            {
                SetBlock(b, null, b.Bold);
                b.LastVersion = int.MinValue;
                PositionToast();
                return;
            }
            // Unlike the panel, the toast is repositioned even when an unchanged version skips the
            // redraw.
            if (version < 0 || version != b.LastVersion)
            {
                b.LastVersion = version;
                SetBlock(b, Join(lines, title), b.Bold);
            }
            PositionToast();
        }

        /// <summary>隐藏开局身份提示，Toast 回到顶格。</summary>
        public static void SetClassIntroHidden()
        {
            if (!Ready)
            {
                return;
            }
            SetBlock(_intro, null, _intro.Bold);
            _intro.LastVersion = int.MinValue;
            PositionToast();
        }

        /// <summary>Toast 在开局身份提示之下时把它挪下去，双方都不盖住；身份提示不可见时 Toast 回顶格。</summary>
        private static void PositionToast()
        {
            Block b = _toast;
            if (b == null || b.Root == null)
            {
                return;
            }
            float topOffset = 12f;
            // Example: an active intro 100 units tall gives an offset of 12 + 100 + 8 = 120, which
            // places the toast at (12, -120). A hidden intro leaves it at (12, -12).
            if (_intro != null && _intro.Root != null && _intro.Root.gameObject.activeSelf)
            {
                topOffset += _intro.Root.sizeDelta.y + 8f;
            }
            b.Root.anchoredPosition = new Vector2(12f, -topOffset);
        }

        /// <summary>停用叠加层，连同画布一起销毁；下次 Ensure 再重建一套。</summary>
        public static void Dispose()
        {
            try
            {
                if (_root != null)
                {
                    Object.Destroy(_root);
                }
            }
            catch
            {
            }
            _root = null;
            _toast = null;
            _panel = null;
            _intro = null;
            _ready = false;
            // Resetting the throttle lets the next Ensure rebuild at once instead of waiting out
            // the one-second gap.
            _nextTry = 0f;
        }

        // ---------- 内部 ----------

        private static void Build(TMP_FontAsset font)
        {
            _root = new GameObject("RollOfTheScout.NativeOverlay", typeof(RectTransform));
            // Keeps the canvas across scene loads, so the text stays visible after a scene switch.
            Object.DontDestroyOnLoad(_root);

            var canvas = _root.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            // A very high sorting order draws this overlay canvas over the other UI.
            canvas.sortingOrder = 32000; // 压在游戏界面层之上

            _toast = CreateBlock("Toast", font, false, 0.45f, false);
            _panel = CreateBlock("ClassPanel", font, true, 0.32f, false);
            _intro = CreateBlock("ClassIntro", font, false, 0.40f, false);
        }

        private static Block CreateBlock(string name, TMP_FontAsset font, bool rightSide, float widthFraction, bool bold)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(_root.transform, false);

            var rect = go.GetComponent<RectTransform>();
            float a = rightSide ? 1f : 0f;
            // Anchor and pivot share the same corner, so the anchored position is an inward offset
            // of 12 from that top corner.
            rect.anchorMin = rect.anchorMax = new Vector2(a, 1f);
            rect.pivot = new Vector2(a, 1f);
            rect.anchoredPosition = rightSide ? new Vector2(-12f, -12f) : new Vector2(12f, -12f);
            // The width is later set to Screen.width * WidthFraction, and the height follows the
            // laid-out text.
            rect.sizeDelta = new Vector2(400f, 40f); // 占位，SetBlock 时重算

            var bg = go.AddComponent<Image>();
            bg.color = new Color(0f, 0f, 0f, 0.6f);
            bg.raycastTarget = false;

            var textGo = new GameObject("Text", typeof(RectTransform));
            textGo.transform.SetParent(go.transform, false);
            var textRect = textGo.GetComponent<RectTransform>();
            textRect.anchorMin = textRect.anchorMax = new Vector2(0f, 1f);
            textRect.pivot = new Vector2(0f, 1f);
            // The padding of 10 left and 6 top matches the width - 20 and height + 12 used in
            // SetBlock.
            textRect.anchoredPosition = new Vector2(10f, -6f);

            var tmp = textGo.AddComponent<TextMeshProUGUI>();
            tmp.font = font;

            // 用字体资产自带的材质，字重与外观和该字体一致
            if (font.material != null)
            {
                // Without this, TMP would keep its default material for the text.
                tmp.fontSharedMaterial = font.material;
            }
            tmp.raycastTarget = false;
            tmp.alignment = TextAlignmentOptions.TopLeft;
            tmp.textWrappingMode = TextWrappingModes.Normal;
            tmp.overflowMode = TextOverflowModes.Overflow;
            tmp.color = Color.white;
            tmp.fontStyle = bold ? FontStyles.Bold : FontStyles.Normal;

            return new Block
            {
                Root = rect,
                Bg = bg,
                Text = tmp,
                WidthFraction = widthFraction,
                Bold = bold
            };
        }

        /// <summary>写入文本并按排版后的高度调整文本框与背景；内容、字号和屏幕高度都没变时不重算。空内容则隐藏该块。</summary>
        private static void SetBlock(Block b, string content, bool bold)
        {
            if (b == null || b.Root == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(content))
            {
                if (b.Root.gameObject.activeSelf)
                {
                    b.Root.gameObject.SetActive(false);
                }
                b.Last = null;
                return;
            }

            if (!b.Root.gameObject.activeSelf)
            {
                b.Root.gameObject.SetActive(true);
            }

            float fontSize = CurrentFontSize();
            // Compares text, font size and screen height but not width, so a change of width alone
            // does not resize a block.
            if (content == b.Last && Mathf.Approximately(fontSize, b.LastSize) && Screen.height == b.LastScreenHeight)
            {
                return; // 没变，不重算
            }
            b.Last = content;
            b.LastSize = fontSize;
            b.LastScreenHeight = Screen.height;
            // Example: on a 1920-wide screen the toast (0.45) is 864 wide with 844 for the text,
            // and the panel (0.32) is 614.4 wide.
            float width = Screen.width * b.WidthFraction;

            TextMeshProUGUI tmp = b.Text;
            tmp.fontSize = fontSize;
            tmp.fontStyle = bold ? FontStyles.Bold : FontStyles.Normal;
            tmp.text = content;

            RectTransform textRect = tmp.rectTransform;
            // A tall temporary height stops the height from limiting layout, so ForceMeshUpdate
            // and preferredHeight measure the full wrapped text.
            textRect.sizeDelta = new Vector2(width - 20f, 4000f);
            tmp.ForceMeshUpdate();
            float height = tmp.preferredHeight;

            textRect.sizeDelta = new Vector2(width - 20f, height);
            // The background gets 12 extra units for the 6-unit top and bottom padding around the
            // text.
            b.Root.sizeDelta = new Vector2(width, height + 12f);
        }

        /// <summary>随窗口高度放大（高分辨率窗口下小字太糊）。</summary>
        private static float CurrentFontSize()
        {
            // Example: 1440 / 48 = 30, and 720 / 48 = 15, which is raised to the floor of 16.
            return Mathf.Max(16f, Mathf.RoundToInt(Screen.height / 48f));
        }

        private static string Join(IList<string> lines, string title)
        {
            // A null result makes SetBlock hide the block, so empty input hides it rather than
            // drawing an empty box.
            if ((lines == null || lines.Count == 0) && string.IsNullOrEmpty(title))
            {
                return null;
            }
            StringBuilder sb = new StringBuilder();
            if (!string.IsNullOrEmpty(title))
            {
                // 标题固定设色，置于首行
                sb.Append("<color=#FFE666>").Append(title).Append("</color>");
            }
            if (lines != null)
            {
                for (int i = 0; i < lines.Count; i++)
                {
                    if (!string.IsNullOrEmpty(lines[i]))
                    {
                        // Newlines go only between non-empty parts. Example: title "T" with lines
                        // "a", "", "b" gives the colored T, then a, then b, one per line.
                        if (sb.Length > 0)
                        {
                            sb.Append('\n');
                        }
                        sb.Append(lines[i]);
                    }
                }
            }
            return sb.Length > 0 ? sb.ToString() : null;
        }

        /// <summary>一个文本块：背景、文本组件与上次排版的缓存状态。</summary>
        private sealed class Block
        {
            public RectTransform Root;
            public Image Bg;
            public TextMeshProUGUI Text;
            public float WidthFraction;
            public bool Bold;
            public string Last;
            public float LastSize;
            public int LastScreenHeight;

            /// <summary>上次写入的版本号，用于跳过内容未变的更新。</summary>
            public int LastVersion = -1;
        }
    }
}
