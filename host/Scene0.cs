/*
 * Builds scene 0 in code: the GameObjects that the game's scripts expect and the references
 * between them. Build runs the part builders in a fixed order. BuildCore creates the managers
 * object, lem, the canvas and the three network clients, which the later builders read from
 * fields. lem is the hub: most screens are stored on it and most buttons call its handlers by
 * name. Client gives each network object a TcpClient aimed at settings.GameHost.
 */
using DuloGames.UI;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Scene 0: the menu and the battle, with the objects the scripts reference and the wiring the
    /// Inspector gives them. Each part of the game builds its own objects (Scene0.*.cs).
    /// </summary>
    public partial class Scene0
    {
        /// <summary>
        /// Supplies the host and the chat and matchmaking ports; fixed at construction.
        /// </summary>
        private readonly Settings settings;
        /// <summary>
        /// The event manager each builder stores its screens on; null until BuildCore runs.
        /// </summary>
        private LoginEventManager lem;
        private GameObject managers;
        private GameObject canvas;
        /// <summary>
        /// The clients are kept as fields so later builders can use them, as BuildMatchmaking and
        /// BuildHeader do.
        /// </summary>
        private TcpClient chatClient;
        private TcpClient matchmakingClient;
        private TcpClient battleClient;

        public Scene0(Settings settings)
        {
            this.settings = settings;
        }

        public void Build()
        {
            // BuildCore must come first since it creates lem, managers and canvas; BuildMenu then
            // makes the sub-screens that BuildSocial and BuildMatchmaking fill.
            BuildCore();
            BuildMenu();
            BuildSocial();
            BuildMatchmaking();
            BuildBattle();
            BuildTrailerButton();
        }

        /// <summary>
        /// The start: managers and loaders, the download screen, the login and pseudo forms, the
        /// message box, the popup and the three network objects.
        /// </summary>
        private void BuildCore()
        {
            // Scene-root holder for the shared components, which BuildMenu and BuildHeroMenu add
            // to later.
            managers = Kit.Obj("Managers", (Transform)null);
            Kit.Add<SessionInfoModel>(managers);
            Kit.Add<ThreadUtils>(managers);
            Kit.Add<EventSystem>(managers);
            Kit.Add<LangLoader>(managers);
            Kit.Add<GameObjectLoader>(managers);
            Kit.Add<FriendStatusCache>(managers);
            Kit.Add<AurasLoader>(managers);
            Kit.Add<SpellsLoader>(managers);
            // The two loaders are kept in locals so they can point back at lem once it exists.
            HeroesLoader heroesLoader = Kit.Add<HeroesLoader>(managers);
            MobsLoader mobsLoader = Kit.Add<MobsLoader>(managers);
            GameObject audio = Kit.Obj("Audio", managers);
            Kit.Add<DoubleAudioSource>(audio);
            Kit.Add<AudioManager>(audio);
            // lem is its own root GameObject named GameEventManager, outside the canvas.
            lem = Kit.Add<LoginEventManager>("GameEventManager", (GameObject)null);
            heroesLoader.gameEventManager = lem;
            mobsLoader.gameEventManager = lem;

            // The canvas is made directly with a RectTransform and a Canvas, not through Kit.
            canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));

            DownloadingScreenManager download = Kit.Add<DownloadingScreenManager>("DownloadingScreen", canvas);
            download.loginEventManager = lem;
            // Both download bars run from 0 to 100.
            download.loadingMainBarSlider = Kit.Slider(download.gameObject, "MainBar", 0, 100);
            download.loadingMainBarText = Kit.Tmp(download.gameObject, "MainBarText");
            download.loadingBundleBarSlider = Kit.Slider(download.gameObject, "BundleBar", 0, 100);
            download.loadingBundleBarText = Kit.Tmp(download.gameObject, "BundleBarText");

            lem.loginScreen = Kit.Obj("LoginScreen", canvas, false);
            lem.loginForm = Kit.Obj("LoginForm", lem.loginScreen);
            Kit.Label(lem.loginForm, "Title", "Connexion");
            lem.loginText = Kit.Input(lem.loginForm, "Login");
            lem.passwordText = Kit.Input(lem.loginForm, "Password");
            lem.connectButton = Kit.Button(lem.loginForm, "Connect", "Se connecter", lem, "onLoginClicked");
            // LoginKeysEvent gets the password field and lem's GameObject.
            LoginKeysEvent keys = Kit.Add<LoginKeysEvent>(lem.loginForm);
            keys.passwordField = lem.passwordText;
            keys.loginEventObject = lem.gameObject;
            lem.pseudoForm = Kit.Obj("PseudoForm", lem.loginScreen, false);
            Kit.Label(lem.pseudoForm, "Title", "Choisissez votre pseudo");
            lem.pseudoText = Kit.Input(lem.pseudoForm, "Pseudo");
            lem.pseudoValidateButton = Kit.Button(lem.pseudoForm, "Validate", "Valider", lem, "onCreatePseudoValidateClicked");
            lem.pseudoCancelButton = Kit.Button(lem.pseudoForm, "Cancel", "Annuler", lem, "onCreatePseudoCancelClicked");

            lem.messageBox = Kit.Obj("MessageBox", canvas, false);
            Kit.Label(Kit.Obj("Content Group", lem.messageBox), "Text");
            // The general message box's Ok only hides it.
            Kit.Button(lem.messageBox, "Ok", "Ok", lem.messageBox, "SetActive", false);

            PopupDisplay popup = Kit.Add<PopupDisplay>("Popup", canvas, false);
            popup.text = Kit.Tmp(popup.gameObject, "Text");
            // Ok and Cancel get a null caption from Kit.Button; their TMP Text children are kept
            // as okText and cancelText instead.
            popup.okGO = Kit.Button(popup.gameObject, "Ok", null, popup, "ok").gameObject;
            popup.okText = Kit.Tmp(popup.okGO, "Text");
            popup.cancelGO = Kit.Button(popup.gameObject, "Cancel", null, popup, "cancel").gameObject;
            popup.cancelText = Kit.Tmp(popup.cancelGO, "Text");
            popup.inputText = Kit.Add<TMP_InputField>("Input", popup.gameObject);
            lem.popupManager = popup;

            // Each network object sits at the scene root and is built with the false flag.
            GameObject chat = Kit.Obj("ChatNetworkManager", (Transform)null, false);
            chatClient = Client(chat, settings.ChatPort);
            Demo_AddChatMessage chatMessages = Kit.Add<Demo_AddChatMessage>(chat);
            chatMessages.uiEventManager = lem;
            Demo_Chat chatWindow = Kit.Add<Demo_Chat>(chat);
            // Sending is wired both ways: chatMessages gets the window in m_Chat, and the window's
            // onSendMessage calls chatMessages.OnSendMessage.
            Kit.Set(chatMessages, "m_Chat", chatWindow);
            Kit.On(chatWindow.onSendMessage, chatMessages, "OnSendMessage");
            GameObject chatPanel = Kit.Obj("Chat", chat);
            chatWindow.dstPseudo = Kit.Label(chatPanel, "Target");
            Kit.Set(chatWindow, "m_Lines", Kit.Label(chatPanel, "Lines"));
            Kit.Set(chatWindow, "m_InputField", Kit.Input(chatPanel, "Input"));
            Kit.Button(chatPanel, "Send", "Envoyer", chatWindow, "SendChatMessage");
            lem.chatNetworkManager = chat;
            // lem keeps the chat object under two fields, chatNetworkManager and chatWindow.
            lem.chatWindow = chat;

            GameObject matchmaking = Kit.Obj("MatchmakingNetworkManager", (Transform)null, false);
            matchmakingClient = Client(matchmaking, settings.MatchmakingPort);
            Kit.Add<MatchmakingMessageProcessor>(matchmaking).gameEventManager = lem;
            lem.MatchmakingNetworkManager = matchmaking;

            GameObject battle = Kit.Obj("BattleNetworkManager", (Transform)null, false);
            // The battle client gets the game host but port 0, not a port from settings.
            battleClient = Client(battle, 0);
            Kit.Add<BattleMessageProcessor>(battle).gameEventManager = lem;
            lem.battleNetworkManager = battle;

            // The hero slots HeroesLoader makes go on the hero choice screen, their preview beside them.
            lem.CharacterChoiceScreen = Kit.Obj("CharacterChoice", canvas, false);
            heroesLoader.heroesContainer = Kit.Obj("Heroes", lem.CharacterChoiceScreen);
            heroesLoader.previewManager = Kit.Add<CharacterPreviewManager>("HeroPreview", lem.CharacterChoiceScreen);
            heroesLoader.previewManager.referenceCanvas = canvas.GetComponent<Canvas>();
            heroesLoader.previewManager.targetPositionOnScreen = (RectTransform)Kit.Obj("PreviewAnchor", lem.CharacterChoiceScreen).transform;
            // Each hero slot calls SelectHero on its own HeroSlotModel when clicked; its icon gets
            // the false flag.
            heroesLoader.heroSlotPrefab = Kit.Prefab("HeroSlot", slot =>
            {
                HeroSlotModel model = slot.AddComponent<HeroSlotModel>();
                Kit.On(slot.AddComponent<Button>().onClick, model, "SelectHero");
                model.iconContainer = Kit.Add<Image>("Icon", slot, false);
            });

            // The notification manager is given the battle client alone, and its panel is built
            // with the false flag.
            DisconnectedFromServerNotificationManager lost = Kit.Add<DisconnectedFromServerNotificationManager>(managers);
            lost.battleNetworkConnection = battleClient;
            lost.disconnectedNotificationPanel = Kit.Obj("ConnectionLost", canvas, false);
            Kit.Label(lost.disconnectedNotificationPanel, "Text", "Connexion au serveur de combat perdue, reconnexion en cours ...");
        }

        /// <summary>
        /// Adds a TcpClient to the given object, aimed at settings.GameHost and the given port, and
        /// returns it for the caller to keep.
        /// </summary>
        private TcpClient Client(GameObject go, int port)
        {
            TcpClient client = Kit.Add<TcpClient>(go);
            client.RemoteHost = settings.GameHost;
            client.RemotePort = port;
            return client;
        }
    }
}
