/*
 * Receives class assignments that the master client broadcasts as Photon custom events, caches
 * them, and shows them to non-host players. The data appears as prefixes on overhead names, a
 * class list panel, an intro for the local player's class, and short timed messages. OnEvent drops
 * frames from anyone but the master, or frames without the matching mod id or with empty text, and
 * routes each kind to a parser that fills the caches. Update clears those caches on the host or
 * outside gameplay scenes, expires messages, reads the panel key and pushes everything to the
 * native overlay. When the overlay is not ready, OnGUI draws the same content instead.
 */
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;

namespace RollOfTheScoutClient
{
    /// <summary>
    /// 非主机客户端的职业显示(客户端侧 BepInEx 脚本,挂在常驻对象上)。
    /// 接收主机经 Photon 自定义事件广播的职业数据,显示玩家头顶职业名、右上「职业分配」看板、
    /// 左上「职业介绍」与左上「职业消息」。
    ///
    /// 事件契约:object[] [0]=ModId 字符串 / [1]=kind 字节 / [2]=文本;只接受 MasterClient 发出的帧。
    /// kind=1 快照帧「演员号=职业编码;...」/ 2 消息帧 / 3 职业名称帧「职业编码=显示名称;...」/
    /// 4 关键词帧 / 5 介绍帧 / 6 定向消息帧「演员号\t文本」。
    /// 优先推送到原生 Overlay(PeakNativeUi.NativeOverlay),不可用时回退 OnGUI 绘制。
    /// </summary>
    public sealed class ClassDisplayReceiver : MonoBehaviour, IOnEventCallback
    {
        /// <summary>
        /// Index 0 of every accepted frame must equal this string, so other events that share the
        /// code are dropped.
        /// </summary>
        private const string ModId = "com.zenredor.RollOfTheScout";
        /// <summary>
        /// Any event with a different code is rejected before the payload is touched.
        /// </summary>
        private const byte EventCode = 197;
        private const byte KindClassSnapshot = 1;
        private const byte KindToast = 2;
        private const byte KindClassNames = 3;
        private const byte KindClassKeywords = 4;
        private const byte KindClassIntro = 5;
        private const byte KindTargetedToast = 6;

        /// <summary>
        /// Keeps the host's order, so the panel lists players in the order they were sent; a
        /// repeated actor appears here twice while the map keeps its last code.
        /// </summary>
        private readonly List<KeyValuePair<int, int>> _remoteClasses = new List<KeyValuePair<int, int>>();   // 快照原文(ActorNumber, ClassCode),看板来源
        /// <summary>
        /// Filled together with _remoteClasses in SetSnapshot and cleared with it, so both always
        /// describe the same snapshot.
        /// </summary>
        private readonly Dictionary<int, int> _remoteClassMap = new Dictionary<int, int>();                  // 演员号 -> 职业编码,头衔 O(1) 查询用
        /// <summary>
        /// Never cleared by ClearReceivedData, so names survive scene changes and host periods
        /// until a later name frame overwrites them.
        /// </summary>
        private readonly Dictionary<int, string> _classNameByCode = new Dictionary<int, string>();   // 主机下发的职业名称
        private readonly Dictionary<int, string> _remoteKeywords = new Dictionary<int, string>();   // 主机下发的各职业关键词
        private readonly Dictionary<int, string> _remoteIntro = new Dictionary<int, string>();      // 主机下发的各职业介绍
        /// <summary>
        /// True only after a snapshot in which at least one entry parsed; both drawing paths hide
        /// the panel without it.
        /// </summary>
        private bool _hasRemoteSnapshot;
        private const float ToastDuration = 8f;   // 左上角消息停留秒数
        private const int ToastMaxCount = 5;      // 左上角最多同时保留条数,超出剔除最旧,防刷屏
        private readonly List<string> _toasts = new List<string>();        // 当前显示中的职业消息(队列,超上限剔最旧)
        /// <summary>
        /// Each entry is Time.time plus ToastDuration at insertion; every removal hits both lists
        /// at the same index to keep them paired.
        /// </summary>
        private readonly List<float> _toastExpiries = new List<float>();   // 与 _toasts 下标对齐的过期时刻
        private bool _classListHeld;          // Hold 模式:按键按住为真
        private bool _classListToggled;       // Toggle 模式:两次按下切换的开关状态
        /// <summary>
        /// Starts at 0, so in Press mode the panel stays hidden until the first key press.
        /// </summary>
        private float _classListPressUntil;   // Press 模式:最近一次按下后的自动关闭截止时刻
        private const float ClassListPressDuration = 5f;   // Press 模式下保持显示的秒数
        private GUIStyle _toastStyle;
        private GUIStyle _classListStyle;
        private GUIStyle _classListTitleStyle;
        private GUIStyle _classIntroStyle;       // 左上「职业介绍」说明
        private GUIStyle _classIntroTitleStyle;
        /// <summary>
        /// OnGUI resets this to 0 each pass and only DrawClassIntro raises it, so messages start at
        /// the top edge when no intro box was drawn.
        /// </summary>
        private float _imguiIntroBottom = 0f;    // OnGUI 介绍块底边 Y,DrawToasts 据此让位

        /// <summary>
        /// 职业介绍缓存:只在职业或文案变化时才重拼。
        /// _introVersion 在文案更新时递增,让缓存与 Overlay 知道需要刷新。
        /// </summary>
        private int _classIntroCacheCode = -1;
        /// <summary>
        /// Together with the code and version fields this holds the last built intro; a lookup hits
        /// only when the code and version both still match.
        /// </summary>
        private List<string> _classIntroCacheLines;
        private string _classIntroCacheTitle;
        private int _introCacheVersion;
        /// <summary>
        /// Starts above _introCacheVersion, so the very first lookup can never hit the cache.
        /// </summary>
        private int _introVersion = 1;

        /// <summary>看板防抖:signature 未变时复用上次拼好的列表引用。</summary>
        private int _panelSignature = int.MinValue;
        /// <summary>
        /// Null means no usable cache; BuildPanelLines rebuilds whenever this is null, even if the
        /// signatures match.
        /// </summary>
        private List<string> _panelLinesCache;

        /// <summary>
        /// Set in Awake and cleared on destroy only if it still points at this object.
        /// </summary>
        public static ClassDisplayReceiver Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
            // Registration is what makes Photon call OnEvent; OnDestroy removes it again.
            PhotonNetwork.AddCallbackTarget(this);
        }

        private void OnDestroy()
        {
            PhotonNetwork.RemoveCallbackTarget(this);
            PeakNativeUi.NativeOverlay.Dispose();
            if (Instance == this) { Instance = null; }
        }

        /// <summary>主机判定:当前在房间且即 MasterClient。</summary>
        private static bool IsHostNow()
        {
            return PhotonNetwork.InRoom && PhotonNetwork.IsMasterClient;
        }

        private void Update()
        {
            // Runs before the host check, so the name compatibility tick happens on host and
            // non-host frames alike.
            PeakOverheadCompat.ThirdPartyOverheadNameCompat.Tick(Plugin.HarmonyInstance);

            // 主机不使用收包数据:清空缓存与消息队列。
            if (IsHostNow())
            {
                // The host still pushes to the overlay afterwards, which shows an empty message
                // list and a hidden panel because the snapshot is gone.
                ClearReceivedData();
                _toasts.Clear();
                _toastExpiries.Clear();
                PushNativeOverlay();
                return;
            }

            // Expiry runs before the push, so a message past its time is never sent to the
            // overlay.
            ExpireToasts();
            UpdateClassListInput();

            // 不在出战场景即清空上一局的数据与消息。
            if (!IsInGameplayScene())
            {
                // Clears only when something is held, because each clear bumps the intro version;
                // skipping it keeps the version stable on idle frames.
                if (_remoteClasses.Count > 0 || _toasts.Count > 0)
                {
                    ClearReceivedData();
                    _toasts.Clear();
                    _toastExpiries.Clear();
                }
            }

            PushNativeOverlay();
        }

        /// <summary>清空收包缓存的全部数据,头衔与看板随之清空。</summary>
        private void ClearReceivedData()
        {
            // The class name map is deliberately left out here.
            _remoteClasses.Clear();
            _remoteClassMap.Clear();
            _remoteKeywords.Clear();
            _remoteIntro.Clear();
            _hasRemoteSnapshot = false;
            // Resetting the signature and nulling the cache together force the next panel build to
            // start from scratch.
            _panelSignature = int.MinValue;
            _panelLinesCache = null;           // 看板缓存作废,下一包必重拼
            InvalidateIntroCache();
        }

        /// <summary>把消息、看板与职业介绍推入原生 Overlay;Overlay 不可用时不推,由 OnGUI 回退绘制。</summary>
        private void PushNativeOverlay()
        {
            // When Ensure fails nothing is pushed, and OnGUI takes over because the overlay
            // reports not ready.
            if (!PeakNativeUi.NativeOverlay.Ensure())
            {
                return;
            }

            PeakNativeUi.NativeOverlay.SetToast(_toasts);

            // The panel needs the key state to allow it, a received snapshot, and at least one
            // entry.
            bool panelVisible = ClassListVisible() && _hasRemoteSnapshot && _remoteClasses.Count > 0;
            List<string> panelLines = panelVisible ? BuildPanelLines() : null;
            // An empty built list is treated as a hidden panel rather than an empty box.
            if (panelLines != null && panelLines.Count == 0)
            {
                panelLines = null;
                panelVisible = false;
            }

            string panelTitle = "[职业分配 / Class List] " + ClientConfig.ClassListKey.Value;
            // The change token mixes the panel signature with the title hash, so a change of the
            // configured key alone also counts as a change.
            PeakNativeUi.NativeOverlay.SetPanel(
                panelTitle,
                panelLines,
                panelVisible,
                _panelSignature * 31 + panelTitle.GetHashCode());

            string introTitle;
            List<string> introLines;
            // The intro follows panel visibility: with the panel hidden, or no text for the local
            // class, the overlay intro is hidden.
            if (panelVisible && TryBuildClassIntro(LocalClassCode(), out introTitle, out introLines))
            {
                PeakNativeUi.NativeOverlay.SetClassIntro(introTitle, introLines, true, _introVersion);
            }
            else
            {
                PeakNativeUi.NativeOverlay.SetClassIntroHidden();
            }
        }

        /// <summary>本机角色的职业编码;无本机角色时为 0。</summary>
        private int LocalClassCode()
        {
            Character local = Character.localCharacter;
            if (local == null)
            {
                return 0;
            }
            // Looks up the local character's own photon view owner in the snapshot, so a player
            // missing from the snapshot gets 0.
            return ClassCodeOf(local);
        }

        /// <summary>构建「职业介绍」文案:优先 ClassIntroText,缺失时用主机下发的关键词/介绍。</summary>
        private bool TryBuildClassIntro(int code, out string title, out List<string> lines)
        {
            title = null;
            lines = null;
            // Zero or negative codes mean no class, and no intro is shown.
            if (code <= 0) { return false; }
            if (code == _classIntroCacheCode && _introCacheVersion == _introVersion && _classIntroCacheLines != null)
            {
                title = _classIntroCacheTitle;   // 命中缓存
                lines = _classIntroCacheLines;
                return true;
            }
            string kw = ClassIntroText.KeywordsLine(code);
            string intro = ClassIntroText.IntroLine(code);
            // Local ClassIntroText comes first, and each field falls back to the host text on its
            // own; for example, local keywords with an empty local intro take the intro from the
            // host.
            if (string.IsNullOrEmpty(kw))
            {
                string rk; if (_remoteKeywords.TryGetValue(code, out rk)) { kw = rk; }
            }
            if (string.IsNullOrEmpty(intro))
            {
                string ri; if (_remoteIntro.TryGetValue(code, out ri)) { intro = ri; }
            }
            if (string.IsNullOrEmpty(kw) && string.IsNullOrEmpty(intro)) { return false; }   // 均为空: 不绘制
            // Keywords always come before the intro, with one line for each non-empty part.
            List<string> list = new List<string>(2);
            if (!string.IsNullOrEmpty(kw)) { list.Add(kw); }
            if (!string.IsNullOrEmpty(intro)) { list.Add(intro); }
            _classIntroCacheCode = code;
            _introCacheVersion = _introVersion;
            _classIntroCacheLines = list;
            // The title goes through NameOf, so a host-sent name replaces the described default.
            _classIntroCacheTitle = ClassIntroText.TitlePrefix + NameOf(code);
            title = _classIntroCacheTitle;
            lines = list;
            return true;
        }

        /// <summary>使职业介绍缓存失效,下一次使用时重拼。</summary>
        private void InvalidateIntroCache()
        {
            // Incrementing the version both misses the intro cache and changes the version passed
            // to SetClassIntro, which signals the overlay to refresh.
            _introVersion++;
            _classIntroCacheCode = -1;
            _classIntroCacheLines = null;
        }

        /// <summary>防抖:signature 未变即复用 _panelLinesCache 引用。</summary>
        private List<string> BuildPanelLines()
        {
            // The signature is computed on every call, so a cache hit still walks every entry and
            // room player lookup.
            int signature = ComputePanelSignature();
            if (signature == _panelSignature && _panelLinesCache != null)
            {
                return _panelLinesCache;
            }
            List<string> lines = new List<string>(_remoteClasses.Count);
            Room room = PhotonNetwork.CurrentRoom;
            for (int i = 0; i < _remoteClasses.Count; i++)
            {
                KeyValuePair<int, int> pair = _remoteClasses[i];
                // Nicknames come from the current room; a missing player or empty nickname shows
                // as "#" plus the actor number, such as "#5".
                Player player = room != null ? room.GetPlayer(pair.Key) : null;
                string name = player != null && !string.IsNullOrEmpty(player.NickName)
                    ? player.NickName
                    : string.Format("#{0}", pair.Key);
                // Each row is the display name, a full-width colon, then the class name from
                // NameOf.
                lines.Add(name + "\uFF1A" + NameOf(pair.Value));   // 全角冒号分隔
            }
            _panelSignature = signature;
            _panelLinesCache = lines;
            return lines;
        }

        private int ComputePanelSignature()
        {
            // A rolling 17/31 hash over actor, class code and nickname hash for each entry in
            // order, so reordering entries also changes it.
            int signature = 17;
            Room room = PhotonNetwork.CurrentRoom;
            for (int i = 0; i < _remoteClasses.Count; i++)
            {
                KeyValuePair<int, int> pair = _remoteClasses[i];
                // unchecked lets the multiplication wrap instead of throwing on overflow.
                unchecked { signature = signature * 31 + pair.Key; }
                unchecked { signature = signature * 31 + pair.Value; }
                Player player = room != null ? room.GetPlayer(pair.Key) : null;   // 与 BuildPanelLines 的昵称来源一致
                if (player != null && !string.IsNullOrEmpty(player.NickName))
                {
                    unchecked { signature = signature * 31 + player.NickName.GetHashCode(); }   // 改名时也会重拼
                }
            }
            return signature;
        }

        /// <summary>接收主机广播的职业显示自定义事件(EventCode=197)。
        /// 只接受 MasterClient 发出、且帧头 ModId 与本插件一致的帧。</summary>
        public void OnEvent(EventData photonEvent)
        {
            if (photonEvent == null || photonEvent.Code != EventCode)
            {
                return;
            }
            // The host drops every frame here, matching Update, which keeps clearing the host's
            // caches.
            if (IsHostNow())
            {
                return;   // 主机不处理收包
            }
            Player master = PhotonNetwork.MasterClient;
            // Sender must be the current master's actor number; frames from any other client are
            // ignored.
            if (master == null || photonEvent.Sender != master.ActorNumber)
            {
                return;   // 只接受主机发出的帧
            }
            try
            {
                // The payload must be an object array with mod id, kind and text in that order.
                object[] data = photonEvent.CustomData as object[];
                if (data == null || data.Length < 3)
                {
                    return;
                }
                // 帧头 ModId 必须等于本插件,杜绝同码的其他事件被本回调处理。
                string modId = data[0] as string;
                if (modId == null || modId != ModId)
                {
                    return;
                }
                // Convert.ToByte accepts any numeric type; a value it cannot convert throws and
                // ends up in the catch below.
                byte kindValue = Convert.ToByte(data[1]);
                string payload = data[2] as string;
                // Empty text is dropped for every kind, so an empty snapshot leaves the previous
                // snapshot in place.
                if (string.IsNullOrEmpty(payload))
                {
                    return;
                }
                // Kinds other than 1 to 6 fall through and are ignored.
                if (kindValue == KindClassSnapshot)
                {
                    SetSnapshot(payload);
                }
                else if (kindValue == KindClassNames)
                {
                    SetClassNames(payload);
                }
                else if (kindValue == KindClassKeywords || kindValue == KindClassIntro)
                {
                    SetClassText(kindValue, payload);   // 关键词 / 介绍,按职业编码缓存
                }
                else if (kindValue == KindTargetedToast)
                {
                    AddTargetedToast(payload);          // 定向消息:只在被指名的客户端显示
                }
                else if (kindValue == KindToast)
                {
                    AddToast(payload);
                }
            }
            catch (Exception ex)
            {
                // 契约破损时跳过,不影响主逻辑。
                Plugin.Log.LogWarning("[RollOfTheScoutClient] \u5904\u7406\u804c\u4e1a\u663e\u793a\u4e8b\u4ef6\u65f6\u5f02\u5e38\uff1a" + ex.Message);
            }
        }

        /// <summary>解析快照帧「演员号=职业编码;...」,整体替换之前的快照。</summary>
        private void SetSnapshot(string data)
        {
            // A snapshot replaces the previous one outright; for example "3=2;5=1" yields actor 3
            // with class 2 and actor 5 with class 1.
            _remoteClasses.Clear();
            _remoteClassMap.Clear();
            string[] items = data.Split(';');
            for (int i = 0; i < items.Length; i++)
            {
                string item = items[i];
                if (string.IsNullOrEmpty(item))
                {
                    continue;
                }
                int eq = item.IndexOf('=');
                // Items with no '=' or with it first, such as "=2", are skipped, and so are items
                // whose parts fail to parse as integers.
                if (eq <= 0)
                {
                    continue;
                }
                int actorNumber;
                int classCode;
                if (int.TryParse(item.Substring(0, eq), out actorNumber) &&
                    int.TryParse(item.Substring(eq + 1), out classCode))
                {
                    _remoteClasses.Add(new KeyValuePair<int, int>(actorNumber, classCode));
                    _remoteClassMap[actorNumber] = classCode;
                }
            }
            // If nothing parsed, the flag goes false and the panel hides even though a frame
            // arrived.
            _hasRemoteSnapshot = _remoteClasses.Count > 0;
            InvalidateIntroCache();   // 本机职业可能已变,介绍需重拼
        }

        /// <summary>解析职业名称帧「职业编码=显示名称;...」入缓存,后到覆盖先到。</summary>
        private void SetClassNames(string data)
        {
            string[] items = data.Split(';');
            for (int i = 0; i < items.Length; i++)
            {
                string item = items[i];
                if (string.IsNullOrEmpty(item))
                {
                    continue;
                }
                int eq = item.IndexOf('=');
                // Needs at least one character after '='; only the first '=' splits, so "2=A=B"
                // stores the name "A=B", while ';' can never be part of a name.
                if (eq <= 0 || eq + 1 >= item.Length)
                {
                    continue;
                }
                int code;
                if (int.TryParse(item.Substring(0, eq), out code))
                {
                    // Merges rather than replaces: codes absent from a later frame keep their
                    // earlier names.
                    _classNameByCode[code] = item.Substring(eq + 1);
                }
            }
            InvalidateIntroCache();   // 名称变化,介绍标题需重拼
        }

        /// <summary>解析职业文本帧「职业编码=文本;...」入缓存:
        /// kind=4 为关键词,kind=5 为介绍,后到覆盖先到。</summary>
        private void SetClassText(byte kind, string data)
        {
            // Only kind 4 goes to the keywords map, and any other kind passed in goes to the intro
            // map.
            Dictionary<int, string> target = kind == KindClassKeywords ? _remoteKeywords : _remoteIntro;
            string[] items = data.Split(';');
            for (int i = 0; i < items.Length; i++)
            {
                string item = items[i];
                if (string.IsNullOrEmpty(item))
                {
                    continue;
                }
                int eq = item.IndexOf('=');
                if (eq <= 0 || eq + 1 >= item.Length)
                {
                    continue;
                }
                int code;
                if (int.TryParse(item.Substring(0, eq), out code))
                {
                    // The same merge rule applies: an entry is overwritten only when a later frame
                    // names the same code.
                    target[code] = item.Substring(eq + 1);
                }
            }
            InvalidateIntroCache();
        }

        /// <summary>把职业编码解析成显示名:先用主机下发的名称映射,没有则用 ClassNames.Describe。</summary>
        public string NameOf(int code)
        {
            string name;
            // A stored but empty name also falls back to ClassNames.Describe.
            if (_classNameByCode.TryGetValue(code, out name) && !string.IsNullOrEmpty(name))
            {
                return name;
            }
            return ClassNames.Describe(code);
        }

        public string ClassNameOrEmptyOfActor(int actor)
        {
            int code = ClassCodeOfActor(actor);
            // An unknown actor gives an empty string rather than a described name for code 0.
            return code == 0 ? string.Empty : NameOf(code);
        }

        /// <summary>按角色的 PhotonView 所有者查收包缓存中的职业编码;未知为 0。</summary>
        public int ClassCodeOf(Character character)
        {
            // A missing character, photon view or owner all give 0.
            Player owner = character != null && character.photonView != null ? character.photonView.Owner : null;
            int classCode;
            if (owner != null && _remoteClassMap.TryGetValue(owner.ActorNumber, out classCode))
            {
                return classCode;
            }
            return 0;
        }

        /// <summary>按演员号查收包缓存中的职业编码;未知为 0。</summary>
        public int ClassCodeOfActor(int actor)
        {
            int classCode;
            return _remoteClassMap.TryGetValue(actor, out classCode) ? classCode : 0;
        }

        /// <summary>UpdatePlayerNames 后缀钩子:给头顶名字加上职业名。</summary>
        public void OnOverheadNameTick(UIPlayerNames ui, int index)
        {
            // When the config flag is off, names are left untouched.
            if (!ClientConfig.NamePrefix.Value)
            {
                return;
            }
            if (ui == null)
            {
                return;
            }
            PlayerName[] texts = ui.playerNameText;
            // Guards the index against the array bounds before reading the entry.
            if (texts == null || index < 0 || index >= texts.Length)
            {
                return;
            }
            PlayerName playerName = texts[index];
            if (playerName == null)
            {
                return;
            }
            CharacterInteractible interactable = playerName.characterInteractable;
            Character character = interactable != null ? interactable.character : null;
            if (character == null)
            {
                return;
            }
            // The callback returns an empty string for players without a known class.
            OverheadNamePrefix.Apply(playerName, character, OverheadClassNameOf);
        }

        private string OverheadClassNameOf(Character character)
        {
            int code = ClassCodeOf(character);
            return code == 0 ? string.Empty : NameOf(code);
        }

        /// <summary>定向消息「演员号\t文本」:只在演员号与本机一致时加入左上角消息。</summary>
        private void AddTargetedToast(string data)
        {
            // The tab must exist and follow at least one character; for example "7\tHello" shows
            // "Hello" only on the client whose actor number is 7.
            int sep = data.IndexOf('\t');
            if (sep <= 0)
            {
                return;
            }
            int target;
            if (!int.TryParse(data.Substring(0, sep), out target))
            {
                return;
            }
            Player local = PhotonNetwork.LocalPlayer;
            if (local == null || local.ActorNumber != target)
            {
                return;   // 不是发给本机的
            }
            // Empty text after the tab is dropped inside AddToast.
            AddToast(data.Substring(sep + 1));
        }

        private void AddToast(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            // New messages are appended, so index 0 is always the oldest; a sixth message evicts
            // it.
            if (_toasts.Count >= ToastMaxCount)   // 超出上限时剔除最旧一条
            {
                _toasts.RemoveAt(0);
                _toastExpiries.RemoveAt(0);
            }
            _toasts.Add(text);
            _toastExpiries.Add(Time.time + ToastDuration);
        }

        private void ExpireToasts()
        {
            if (_toasts.Count == 0)
            {
                return;
            }
            float now = Time.time;
            // Walking backwards keeps RemoveAt from shifting indices that have not been checked
            // yet.
            for (int i = _toasts.Count - 1; i >= 0; i--)
            {
                // A message is removed the moment the time reaches its expiry, not one frame
                // later.
                if (now >= _toastExpiries[i])
                {
                    _toasts.RemoveAt(i);
                    _toastExpiries.RemoveAt(i);
                }
            }
        }

        /// <summary>是否处于出战场景;读取异常时视为否。</summary>
        private static bool IsInGameplayScene()
        {
            // Any exception reading the scene state counts as not in gameplay, which makes Update
            // clear the received data.
            try
            {
                return GameHandler.IsInGameplayScene;
            }
            catch
            {
                return false;
            }
        }

        private void UpdateClassListInput()
        {
            // Key and mode are read every frame, so config changes take effect without a restart.
            KeyCode key = ClientConfig.ParseKey();
            int mode = ClientConfig.ClassListModeKind();
            bool downThisFrame = Input.GetKeyDown(key);
            bool heldNow = Input.GetKey(key);
            // Mode 1 is Hold, mode 3 is Toggle, and every other value behaves as Press.
            if (mode == 1)   // Hold:按住时显示
            {
                _classListHeld = heldNow;
            }
            else if (mode == 3)   // Toggle:每次按下切换显示/隐藏
            {
                if (downThisFrame)
                {
                    _classListToggled = !_classListToggled;
                }
            }
            else   // Press:按下后显示 ClassListPressDuration 秒
            {
                if (downThisFrame)
                {
                    // Each press restarts the window, so visibility lasts five seconds from the
                    // latest press.
                    _classListPressUntil = Time.time + ClassListPressDuration;
                }
            }
        }

        private bool ClassListVisible()
        {
            int mode = ClientConfig.ClassListModeKind();
            if (mode == 1)
            {
                return _classListHeld;
            }
            if (mode == 3)
            {
                return _classListToggled;
            }
            return Time.time < _classListPressUntil;
        }

        private void OnGUI()
        {
            // 原生 Overlay 可用时由其绘制,OnGUI 只作回退。
            if (PeakNativeUi.NativeOverlay.Ready)
            {
                return;
            }
            // The panel must be drawn before the messages, because DrawClassList calls
            // DrawClassIntro, which sets the bottom edge that DrawToasts reads.
            _imguiIntroBottom = 0f;
            DrawClassList();
            DrawToasts();
        }

        /// <summary>绘制右上角的「职业分配」看板,并绘制左上「职业介绍」。</summary>
        private void DrawClassList()
        {
            // The host draws nothing here either, matching the overlay path.
            if (IsHostNow())
            {
                return;   // 主机不显示
            }
            if (!ClassListVisible())
            {
                return;
            }
            if (!_hasRemoteSnapshot)
            {
                return;   // 尚未收到快照
            }
            // The title row goes first and shows the configured key, followed by the cached panel
            // rows.
            List<string> lines = new List<string>(_remoteClasses.Count + 1);
            lines.Add("[\u804c\u4e1a\u5206\u914d / Class List] " + ClientConfig.ClassListKey.Value);
            lines.AddRange(BuildPanelLines());
            // Styles are built lazily inside OnGUI, where GUI.skin is available, and only once, so
            // a later resolution change keeps the old size; at 1080 pixels high, 1080/48 = 22.5
            // rounds to 22.
            if (_classListStyle == null)
            {
                int fontSize = Mathf.Max(16, Mathf.RoundToInt(Screen.height / 48f));
                _classListTitleStyle = new GUIStyle(GUI.skin.label)
                {
                    fontSize = fontSize,
                    fontStyle = FontStyle.Normal,
                    alignment = TextAnchor.MiddleLeft
                };
                _classListTitleStyle.normal.textColor = new Color(1f, 0.9f, 0.4f);   // 标题金色
                _classListStyle = new GUIStyle(GUI.skin.label)
                {
                    fontSize = fontSize,
                    alignment = TextAnchor.MiddleLeft
                };
                _classListStyle.normal.textColor = Color.white;
            }
            // The box is 32% of the screen width and sits 12 px from the top right; with font 22
            // each row is 35.2 px, so four rows give 152.8 px.
            float width = Screen.width * 0.32f;
            float lineHeight = _classListStyle.fontSize * 1.6f;
            float height = lineHeight * lines.Count + 12f;
            Rect rect = new Rect(Screen.width - width - 12f, 12f, width, height);
            // A white texture tinted to 60% black makes the backdrop, and the color is reset to
            // white so the labels are not tinted.
            GUI.color = new Color(0f, 0f, 0f, 0.6f);
            GUI.DrawTexture(rect, Texture2D.whiteTexture);
            GUI.color = Color.white;
            for (int i = 0; i < lines.Count; i++)
            {
                // Row i sits at 6 + lineHeight × i inside the box, and row 0 uses the gold title
                // style.
                GUI.Label(new Rect(rect.x + 10f, rect.y + 6f + lineHeight * i, rect.width - 20f, lineHeight),
                    lines[i], i == 0 ? _classListTitleStyle : _classListStyle);
            }
            // The intro is drawn only when the panel is drawn, as in the overlay path.
            DrawClassIntro();
        }

        /// <summary>绘制左上「职业介绍」说明(按本机当前职业)。</summary>
        private void DrawClassIntro()
        {
            string introTitle;
            List<string> introLines;
            // Without intro text, the bottom edge stays 0 and the messages keep their default top
            // position.
            if (!TryBuildClassIntro(LocalClassCode(), out introTitle, out introLines))
            {
                return;
            }
            if (_classIntroStyle == null)
            {
                int size = Mathf.Max(16, Mathf.RoundToInt(Screen.height / 48f));
                _classIntroTitleStyle = new GUIStyle(GUI.skin.label)
                {
                    fontSize = size,
                    fontStyle = FontStyle.Normal,
                    alignment = TextAnchor.MiddleLeft
                };
                _classIntroTitleStyle.normal.textColor = new Color(1f, 0.9f, 0.4f);   // 标题金,与「职业分配」标题一致
                _classIntroStyle = new GUIStyle(GUI.skin.label)
                {
                    fontSize = size,
                    alignment = TextAnchor.MiddleLeft,
                    wordWrap = true
                };
                _classIntroStyle.normal.textColor = Color.white;   // 说明白
            }
            float width = Screen.width * 0.40f;
            float titleH = _classIntroStyle.fontSize * 1.6f;
            GUIContent bodyContent = new GUIContent(string.Join("\n", introLines));
            // CalcHeight with word wrap at the inner width lets long intro text grow the box
            // instead of being clipped.
            float bodyH = _classIntroStyle.CalcHeight(bodyContent, width - 20f);   // 按换行后的实际高度
            Rect rect = new Rect(12f, 12f, width, titleH + bodyH + 16f);
            GUI.color = new Color(0f, 0f, 0f, 0.6f);
            GUI.DrawTexture(rect, Texture2D.whiteTexture);
            GUI.color = Color.white;
            GUI.Label(new Rect(rect.x + 10f, rect.y + 6f, rect.width - 20f, titleH), introTitle, _classIntroTitleStyle);
            GUI.Label(new Rect(rect.x + 10f, rect.y + 6f + titleH, rect.width - 20f, bodyH), bodyContent, _classIntroStyle);
            // DrawToasts reads this in the same OnGUI pass to place itself below the intro box.
            _imguiIntroBottom = rect.yMax;   // 供 DrawToasts 在 IMGUI 回退路径下让位
        }

        /// <summary>左上角绘制「职业消息」;有职业介绍时排在其下方。</summary>
        private void DrawToasts()
        {
            if (_toasts.Count == 0)
            {
                return;
            }
            if (_toastStyle == null)
            {
                _toastStyle = new GUIStyle(GUI.skin.label)
                {
                    fontSize = Mathf.Max(16, Mathf.RoundToInt(Screen.height / 48f)),
                    fontStyle = FontStyle.Bold,
                    alignment = TextAnchor.MiddleLeft
                };
                _toastStyle.normal.textColor = Color.white;
            }
            // The message box is 45% of the screen width and one row taller for each message, plus
            // 12 px of padding.
            float width = Screen.width * 0.45f;
            float lineHeight = _toastStyle.fontSize * 1.6f;
            float height = lineHeight * _toasts.Count + 12f;
            // With an intro box drawn, messages start 8 px below its bottom; otherwise they start
            // 12 px from the top.
            float toastTop = _imguiIntroBottom > 0f ? _imguiIntroBottom + 8f : 12f;   // 介绍框存在时排在其下方
            Rect rect = new Rect(12f, toastTop, width, height);
            GUI.color = new Color(0f, 0f, 0f, 0.6f);
            GUI.DrawTexture(rect, Texture2D.whiteTexture);
            GUI.color = Color.white;
            for (int i = 0; i < _toasts.Count; i++)
            {
                GUI.Label(new Rect(rect.x + 10f, rect.y + 6f + lineHeight * i, rect.width - 20f, lineHeight), _toasts[i], _toastStyle);
            }
        }
    }
}
