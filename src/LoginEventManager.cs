/*
 * Drives a Unity game client from login to battle: it authenticates against an HTTP API, copies
 * the player's progress into SessionInfoModel, and moves between menu sub-screens by turning
 * GameObjects on and off. Matchmaking and battle each use a TcpClient on its own manager object,
 * activated on demand; coroutines poll these once per frame for up to five connection attempts and
 * write progress into a message box Text. Outgoing battle, hero-choice and matchmaking actions are
 * sent as short prefixed strings with semicolon-separated fields. Incoming results arrive through
 * the *Sentence, *Action and synchronize* methods and are forwarded to a ModelBattle that is
 * created on first use. While that model exists, Update feeds it mouse, touch and keyboard input
 * each frame; clearBattleScene drops it and restores the menu scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Scene-level controller that other code reaches through getInstance; displayHome registers it
/// with GroupManager as its event listener.
/// </summary>
public class LoginEventManager : MonoBehaviour, GroupEventListener
{
    /// <summary>
    /// When true, login, chat, matchmaking and battle connections go to a local host with fixed
    /// ports instead of the configured servers.
    /// </summary>
    public bool DEBUG = false;

    //Login screen component

    public GameObject loginScreen;
    /// <summary>
    /// Disabled together by setLoginFormInteractable while an authentication request is pending,
    /// and enabled again on failure or after reaching the menu.
    /// </summary>
    public InputField loginText;
    public InputField passwordText;
    public Button connectButton;

    //Login form
    public GameObject loginForm;

    //Pseudo form
    public GameObject pseudoForm;
    /// <summary>
    /// Pseudo creation fields, shown when the progress lookup after login fails;
    /// setPseudoFormInteractable disables them while the creation POST runs.
    /// </summary>
    public InputField pseudoText;
    public Button pseudoValidateButton;
    public Button pseudoCancelButton;

    //Chat manager
    public GameObject chatNetworkManager;

    //menu
    public GameObject menuScreen;

    //sub screens
    public GameObject HomeSubScreen;
    /// <summary>
    /// The play callbacks hide one sub-screen and show the next; resetMenu hides all of them except
    /// HomeSubScreen.
    /// </summary>
    public GameObject PlaySubScreen;
    public GameObject PlayDungeonSubScreen;
    public GameObject PlayPvpSubScreen;

    /// <summary>
    /// Assigned in Update rather than Awake, so getInstance returns null until this component has
    /// run its first Update.
    /// </summary>
    private static LoginEventManager instance = null;

    public static LoginEventManager getInstance()
    {
        return instance;
    }

    /// <summary>
    /// Activating this object starts its TcpClient; it is deactivated on kick, on failed
    /// connection, on cancel and once a match is found.
    /// </summary>
    public GameObject MatchmakingNetworkManager;
    public GameObject dungeonMessageBox;
    public GameObject pvpMessageBox;
    /// <summary>
    /// True from a successful subscription send until a match is found, the subscription is
    /// cancelled, the client is kicked or the connection fails.
    /// </summary>
    private bool hasSubscribe = false;
    /// <summary>
    /// Last subscription message sent, resent by onMatchmakingReconnection and cleared when a match
    /// is found or the subscription is cancelled.
    /// </summary>
    private string cachedMatchmakingMessage = null;
    /// <summary>
    /// Set by onMatchmakingKicked so the connection loop in subscribeToDungeonAsync ends early.
    /// </summary>
    private bool matchmakingKicked = false;
    /// <summary>
    /// Text of the box the current subscription writes to; onMatchFound hands the same Text to the
    /// battle connection.
    /// </summary>
    private Text matchmakingTextToUpdate = null;

    //Chat
    private Dictionary<string, FriendChatHistory> chatMessagesCache = new Dictionary<string, FriendChatHistory>();
    /// <summary>
    /// Unread flag per friend pseudo; chatMessagesCache above keeps each friend's message history
    /// under the same key.
    /// </summary>
    private Dictionary<string, bool> newMessagesFlags = new Dictionary<string, bool>();

    //Setting
    public GameObject settingButtonParticle;
    public GameObject settingButtonClickParticle;
    public SettingsManager settingsManager;
    public bool settingButtonParticleIsPlaying = false;

    //FriendDetails
    public FriendDetailsManager friendDetailsManager;

    //Heros Menu
    public GameObject heroMenuContainer;
    public GameObject heroListMenuContainer;
    public HeroDetail heroDetail;
    public SkyboxManagement menuSkybox;
    public LightManagement menuLightConfiguration;
    public GameObject MenuCamera;
    public GameObject MenuBackgroundObjects;

    //Battle
    public GameObject battleNetworkManager;
    /// <summary>
    /// Same role as matchmakingKicked, for the battle connection loop in connectToGameServerAsync.
    /// </summary>
    private bool battleServerKicked = false;
    private Text battleTextToUpdate = null;
    public GameObject messageBox;
    public GameObject chatWindow;

    //CharacterChoice
    public GameObject CharacterChoiceScreen;

    //Battle - player status
    public GameObject BattlePlayerStatusContentGO;
    /// <summary>
    /// Holds the flat player status list that playerOnline and playerOffline search by pseudo.
    /// </summary>
    public GameObject BattlePlayerStatusEntryPrefab;

    /// <summary>
    /// Per-team HeroSelectionManager containers; the ally one gets the local player's team when the
    /// player's pseudo is in the synchronized list.
    /// </summary>
    public GameObject PlayerStatusAllyContentGO;
    public GameObject PlayerStatusEnnemyContentGO;
    public GameObject PlayerStatusEntryPrefab;

    //Hero selection
    public List<HeroSelectionManager> allyHeroesSelectionManagers = new List<HeroSelectionManager>();
    /// <summary>
    /// Local player's entry inside the ally container, null until addTeamInGameObject finds it;
    /// hero selection requests and myHeroChoiceIsLock depend on it.
    /// </summary>
    public HeroSelectionManager myHeroesSelection;
    /// <summary>
    /// Hero ids already picked by any entry of the ally team, rebuilt from nothing by
    /// updateLockedHeroesList.
    /// </summary>
    public HashSet<int> lockedHeroesIds = new HashSet<int>();

    public GameObject battleScene;
    public MapLoader mapLoader;
    public GameObject cellOverlayPrefab;
    public BattleUIElements battleUIElements;
    public LoadingScreenManager loadingScreenManager;
    public PopupDisplay popupManager;

    /// <summary>
    /// The settings manager is initialized once here, before any settings button callback can open
    /// it.
    /// </summary>
    void Start()
    {
        settingsManager.initialize();
    }
    /// <summary>
    /// Gates cell hovering on touch screens; Awake sets it to 0 and a touch that begins while
    /// hovering a cell replaces it with that touch's fingerId.
    /// </summary>
    private int fingerID = -1;
    /// <summary>
    /// Mouse position at the last scroll-wheel zoom over a cell, used to tell whether the pointer
    /// moved between two scrolls.
    /// </summary>
    private Vector3 lastMousePosition = Vector3.zero;
    // Update is called once per frame
    void Update()
    {
        // Battle input runs only while a ModelBattle exists, and before battle.update, so a click
        // or spell selection made this frame reaches the model before its update.
        if(battle != null)
        {
            manageHoveredAndClickedCell();
            manageKeyboardInputs();
            battle.update(Time.deltaTime);
        }
        instance = this;
    }

    void Awake()
    {
        this.fingerID = 0;
    }

    /// <summary>
    /// Pinch state: lastDist is the finger distance at the previous frame where both touches moved,
    /// touchDist the change since then.
    /// </summary>
    private float touchDist  = 0;
    private float lastDist = 0;

    /// <summary>
    /// Drag and click state: hit_position and camera_position are captured on mouse down,
    /// current_position follows the held button, and timeclick is the press time used to tell a
    /// click from a drag.
    /// </summary>
    Vector3 hit_position = Vector3.zero;
    Vector3 current_position = Vector3.zero;
    Vector3 camera_position = Vector3.zero;
    float timeclick = 0;
    bool IsDrag = false;
    /// <summary>
    /// Per-frame pointer handling on the battle map: two touches pinch-zoom, otherwise a raycast
    /// against cells sets the hovered cell, the wheel zooms, and a short press and release that
    /// barely moved becomes a cell click; with fewer than two touches the held button also drags
    /// the camera.
    /// </summary>
    private void manageHoveredAndClickedCell()
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;

        // Restricts the raycast to layer 8 only, so hovered cells come from objects placed on that
        // layer.
        int cellBitMask = 1 << 8;
        bool manageDrag = true;
        // With two touches dragging is off and only the pinch runs. Example: fingers 200 px apart
        // at the start and 220 px on the next moved frame give touchDist -20, so zoomMap(1.0)
        // shrinks the orthographic size by 1 within the zoom bounds.
        if(Input.touchCount == 2)
        {
            manageDrag = false;
            Touch t1 = Input.GetTouch(0);
            Touch t2 = Input.GetTouch(1);
            if(t1.phase == TouchPhase.Began && t2.phase == TouchPhase.Began)
            {
                lastDist = Vector2.Distance(t1.position, t2.position);
            }
            if (t1.phase == TouchPhase.Moved && t2.phase == TouchPhase.Moved)
            {
                float newDistance = Vector2.Distance(t1.position, t2.position);
                touchDist = lastDist - newDistance;
                lastDist = newDistance;
                zoomMap(-touchDist*0.05f);
            }
        }
        else
        {
            // Hovering is accepted with no touches, or with one touch while fingerID is 0; once a
            // touch begins over a cell, fingerID takes that touch's id, so later frames pass only
            // if that id is 0.
            if (Physics.Raycast(ray, out hit, Mathf.Infinity, cellBitMask) && ((Input.touchCount == 1 && this.fingerID == 0) || (Input.touchCount == 0)))
            {
                // Aim at cell
                if (hit.collider != null)
                {
                    Vector3 hitPointTest = hit.collider.gameObject.transform.position;
                    float scrollValue = Input.GetAxis("Mouse ScrollWheel");
                    if (scrollValue != 0)
                    {
                        // Computed from the size before zoomMap runs, with the same formula, so it
                        // predicts the unclamped size after this scroll.
                        float futurZoomValue = this.battleUIElements.battleCamera.orthographicSize - scrollValue;
                        this.zoomMap(scrollValue);
                        Vector3 moveOffset = Input.mousePosition - this.lastMousePosition;
                        // If fully zoomed, we focus the detected cell
                        if (futurZoomValue <= this.battleUIElements.battleCameraTarget.zoomMin)
                        {
                            // The camera target is moved onto the hovered cell only if the mouse
                            // moved more than one pixel on some axis since the previous scroll, so
                            // scrolling in place keeps the current target.
                            if (Mathf.Abs(moveOffset.x) > 1 || Mathf.Abs(moveOffset.y) > 1 || Mathf.Abs(moveOffset.z) > 1)
                            {
                                this.battleUIElements.battleCameraTarget.setOverrideBary(hitPointTest.x, hitPointTest.y, hitPointTest.z);
                            }
                        }
                        this.lastMousePosition = Input.mousePosition;
                    }

                    // Cell coordinates come from the collider object's world x and z, truncated to
                    // int; its y is ignored.
                    battle.GetPlayerContext().setHoveredCell((int)hitPointTest.x, (int)hitPointTest.z, true);
                    if (Input.touchCount > 0)
                    {
                        Touch touch1 = Input.GetTouch(0);
                        if (touch1.phase == TouchPhase.Began)
                        {
                            this.fingerID = Input.GetTouch(0).fingerId;
                        }
                    }

                    // A click counts only on release within 0.5 s of the press, with the pointer
                    // off any UI-layer object and at most 10 pixels between the press and the last
                    // held position; e.g. press at t=3.0 and release at t=3.4 after a 6-pixel move
                    // calls manageClick.
                    if (Input.GetMouseButtonUp(0))
                    {
                        if (Time.time - this.timeclick <= 0.5f && !this.IsPointerOverUIObject())
                        {
                            if (Vector3.Distance(this.current_position, this.hit_position) <= 10)
                            {
                                Debug.Log("Hit position : " + hitPointTest);
                                battle.manageClick((int)hitPointTest.x, (int)hitPointTest.z);
                            }
                        }
                    }
                }
                else
                {
                    battle.GetPlayerContext().setHoveredCell(0, 0, false);
                }
            }
            else
            {
                // Away from any cell the wheel still zooms, but without moving the camera target,
                // and the hover is cleared.
                float scrollValue = Input.GetAxis("Mouse ScrollWheel");
                if (scrollValue != 0)
                {
                    this.zoomMap(scrollValue);
                }
                battle.GetPlayerContext().setHoveredCell(0, 0, false);
            }
        }
        // Dragging runs on every frame the button is held, including the frames of a short click.
        if(manageDrag)
        { 
            // The camera target's position at the press is the anchor; dragMap adds the total
            // offset to it each frame instead of accumulating per-frame steps.
            if (Input.GetMouseButtonDown(0))
            {
                this.IsDrag = true;
                this.timeclick = Time.time;
                this.hit_position = Input.mousePosition;
                this.camera_position = this.battleUIElements.battleCameraTarget.transform.position;
            }

            if (Input.GetMouseButton(0))
            {
                this.current_position = Input.mousePosition;
                this.dragMap();
            }
        }
    }

    /// <summary>
    /// Subtracts pace from the orthographic size and clamps it to [zoomMax, zoomMin], zoomMin being
    /// the upper size bound. Example with zoomMin 10 and zoomMax 3: size 9.5 and pace -1 give 10.5,
    /// so the size becomes 10 and resetBary is called; size 3.2 and pace 0.5 give 2.7, clamped to
    /// 3.
    /// </summary>
    private void zoomMap(float pace)
    {
        float futurZoomValue = battleUIElements.battleCamera.orthographicSize - pace;
        if (futurZoomValue <= battleUIElements.battleCameraTarget.zoomMin && futurZoomValue >= battleUIElements.battleCameraTarget.zoomMax)
        {
            this.battleUIElements.battleCamera.orthographicSize = futurZoomValue;
        }
        else
        {
            if (futurZoomValue > battleUIElements.battleCameraTarget.zoomMin)
            {
                this.battleUIElements.battleCamera.orthographicSize = battleUIElements.battleCameraTarget.zoomMin;
                this.battleUIElements.battleCameraTarget.resetBary();
            }
            else
            {
                if (futurZoomValue < battleUIElements.battleCameraTarget.zoomMax)
                {
                    this.battleUIElements.battleCamera.orthographicSize = battleUIElements.battleCameraTarget.zoomMax;
                }
            }
        }
    }

    private void dragMap()
    {
        // The offset is measured in world units between the press and current screen points,
        // through Camera.main rather than battleCamera.
        Vector3 drag = Camera.main.ScreenToWorldPoint(this.current_position) - Camera.main.ScreenToWorldPoint(this.hit_position);
        // Negated so the camera target moves opposite to the pointer, which makes the map appear
        // to follow it.
        drag *= -1;
        Vector3 destination = this.camera_position + drag;
        this.battleUIElements.battleCameraTarget.transform.position = destination;
    }

    /// <summary>
    /// True when any EventSystem raycast hit at the mouse position is on layer 5, Unity's built-in
    /// UI layer; hits on other layers are ignored.
    /// </summary>
    private bool IsPointerOverUIObject() {
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        bool found = false;
        foreach (RaycastResult result in results) {
            if (result.gameObject.layer == 5) {
                found = true;
                break;
            }
        }
        return found;
    }

    /// <summary>
    /// Number keys 1 to 8 select spell slots 0 to 7 and Escape clears the selection; only the first
    /// pressed key in that order is read each frame.
    /// </summary>
    void manageKeyboardInputs()
    {
        int spellIndex = -1;
        bool pass = false;
        if(Input.GetKeyDown(KeyCode.Alpha1))
        {
            spellIndex = 0;
        }
        else if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            spellIndex = 1;
        }
        else if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            spellIndex = 2;
        }
        else if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            spellIndex = 3;
        }
        else if (Input.GetKeyDown(KeyCode.Alpha5))
        {
            spellIndex = 4;
        }
        else if (Input.GetKeyDown(KeyCode.Alpha6))
        {
            spellIndex = 5;
        }
        else if (Input.GetKeyDown(KeyCode.Alpha7))
        {
            spellIndex = 6;
        }
        else if (Input.GetKeyDown(KeyCode.Alpha8))
        {
            spellIndex = 7;
        }
        else if (Input.GetKeyDown(KeyCode.Escape))
        {
            pass = true;
        }
        // Nothing is sent to the model on frames without one of these keys. Escape and any spell
        // the condition manager refuses both end as setSelectedSpell(-1); e.g. pressing 3 for a
        // spell with no valid launch selects -1, not 2.
        if (spellIndex >= 0 || pass)
        {
            if(!pass)
            {
                ModelEntity control = this.getBattleData().getCurrentlyControlledEntity();
                if (control != null)
                {
                    var spell = control.getSpell(spellIndex);
                    // canLaunchOnTarget is asked with a null target, so only whether the spell can
                    // be cast at all is checked; a null spell or no controlled entity keeps the
                    // chosen index.
                    if(spell != null && !this.getBattleData().getConditionManager().canLaunchOnTarget(control, spell, null, false))
                    {
                        spellIndex = -1;
                    }
                }
            }
            this.getBattleData().GetPlayerContext().setSelectedSpell(spellIndex);
        }
    }

    public void onSettingButtonHover()
    {
        if (this.settingButtonParticle != null)
        {
            this.settingButtonParticle.SetActive(true);
        }
    }

    public void onSettingButtonExit()
    {
        if (this.settingButtonParticle != null)
        {
            this.settingButtonParticle.SetActive(false);
        }
    }

    public void onSettingButtonClick()
    {
        this.settingsManager.gameObject.SetActive(true);
        if (this.settingButtonClickParticle != null)
        {
            ParticleSystem[] r = this.settingButtonClickParticle.GetComponentsInChildren<ParticleSystem>();
            GameObject sphereTag1 = GameObject.FindGameObjectWithTag("tag1");
            ParticleSystem sphereTagTag1 = sphereTag1.GetComponent<ParticleSystem>();
            if(r != null)
            {
                // Flips settingButtonParticleIsPlaying on each click while click particles are
                // assigned.
                if (settingButtonParticleIsPlaying)
                {
                    settingButtonParticleIsPlaying = false;
                } else
                {
                    settingButtonParticleIsPlaying = true;
                }
            }
        }
    }



    public void openFriendDetails(FriendListItemInfo friendListItemInfo)
    {
        if (this.friendDetailsManager != null)
        {
            this.friendDetailsManager.setFriendItem(friendListItemInfo);
            this.friendDetailsManager.gameObject.SetActive(true);
        }
    }

    public void onSettingBackButtonClick()
    {
        this.settingsManager.gameObject.SetActive(false);
    }

    /// <summary>
    /// Opens the hero list with details hidden; menuScreen is hidden for as long as the hero menu
    /// container is shown.
    /// </summary>
    public void onHeroButtonClick()
    {
        this.menuScreen.SetActive(false);
        this.heroListMenuContainer.SetActive(true);
        this.heroDetail.gameObject.SetActive(false);
        this.heroMenuContainer.SetActive(true);
    }

    public void onHeroListBackButtonclick()
    {
        this.heroListMenuContainer.SetActive(false);
        this.heroMenuContainer.SetActive(false);
        this.menuScreen.SetActive(true);
    }

    /// <summary>
    /// Shows one hero's details in place of the list; onHeroDetailBackButtonClick restores the
    /// list.
    /// </summary>
    public void onHeroDetailButtonClick(ModelHero modelHero)
    {
        this.heroDetail.setHero(modelHero);
        this.heroDetail.gameObject.SetActive(true);
        this.heroListMenuContainer.SetActive(false);
    }

    public void onHeroDetailBackButtonClick()
    {
        this.heroDetail.gameObject.SetActive(false);
        this.heroListMenuContainer.SetActive(true);
    }

    /// <summary>
    /// Called when all connections are lost; the whole session UI falls back to the login screen.
    /// </summary>
    public void manageDisconnectedFromAllServices()
    {
        this.resetToLoginScreen();
    }

    private void resetToLoginScreen()
    {
        // resetMenu shows menuScreen, so it is hidden again right after; the subscription flag is
        // cleared along with the matchmaking connection, and chat is closed before login is shown.
        this.resetBattle();
        this.resetMenu();
        this.menuScreen.SetActive(false);
        this.battleNetworkManager.SetActive(false);
        this.MatchmakingNetworkManager.SetActive(false);
        this.hasSubscribe = false;
        this.chatNetworkManager.SetActive(false);
        this.loginScreen.SetActive(true);
    }

    /// <summary>
    /// Full reset that also closes the hero menu.
    /// </summary>
    public void resetMenu()
    {
        this.resetMenu(true);
    }

    /// <summary>
    /// Hides the play, PvP, dungeon and character choice screens and their message boxes, then
    /// shows Home inside the menu.
    /// </summary>
    public void resetMenu(bool resetHomeSubMenu)
    {
        this.dungeonMessageBox.SetActive(false);
        this.PlayDungeonSubScreen.SetActive(false);
        this.pvpMessageBox.SetActive(false);
        this.PlayPvpSubScreen.SetActive(false);
        this.PlaySubScreen.SetActive(false);
        this.HomeSubScreen.SetActive(true);
        this.CharacterChoiceScreen.SetActive(false);
        this.menuScreen.SetActive(true);
        // 2 cas a traiter :
        // Le chef du groupe revient au menu principal => ok
        // Un membre du groupe revient au menu principal => géré par onGroupUpdated
        if (resetHomeSubMenu)
        {
            this.heroMenuContainer.SetActive(false);
        }
        else
        {
            // With resetHomeSubMenu false an open hero menu is kept and menuScreen hidden again,
            // so the hero menu stays in front.
            if (this.heroMenuContainer.activeInHierarchy)
            {
                this.menuScreen.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Disconnects the battle client, clears queued animations and tears down the battle scene.
    /// </summary>
    public void resetBattle()
    {
        this.battleNetworkManager.SetActive(false);
        AnimationManager.getInstance().clear();
        clearBattleScene();
    }

    /// <summary>
    /// Detruit tous les objets de la scene de combat pour recharger une nouvelle carte plus propre
    /// Ferme aussi le menu de fin de combat si celui-ci est ouvert
    /// </summary>
    private void clearBattleScene()
    {
        // Scene teardown happens only while the battle scene is shown; the mob cache below is
        // cleared in every case.
        if (battleScene.activeSelf)
        {
            List<GameObject> objectsToDestroy = new List<GameObject>();
            foreach (Transform child in mapLoader.PlayZoneObject.transform)
            {
                objectsToDestroy.Add(child.gameObject);
            }

            foreach (Transform child in mapLoader.DecorationObject.transform)
            {
                objectsToDestroy.Add(child.gameObject);
            }

            foreach (Transform child in mapLoader.CharactersObject.transform)
            {
                objectsToDestroy.Add(child.gameObject);
            }

            foreach (Transform child in this.battleUIElements.entitiesNameAndLifeBarContainer.transform)
            {
                objectsToDestroy.Add(child.gameObject);
            }

            // Children are collected first and destroyed afterwards, so no container's child list
            // changes while it is being enumerated.
            objectsToDestroy.ForEach(x => Destroy(x));

            // Menu camera, background, skybox and lighting are restored before the battle scene is
            // hidden.
            this.MenuCamera.SetActive(true);
            this.MenuBackgroundObjects.SetActive(true);
            this.menuScreen.SetActive(true);
            this.menuSkybox.applySkybox();
            this.menuLightConfiguration.applyConfiguration();


            this.battleScene.SetActive(false);
            // Dropping the model stops battle input in Update; the next getBattleData call builds
            // a fresh one.
            this.battle = null;

            //reset end battle screen
            this.battleUIElements.endOfBattleScreen.gameObject.SetActive(false);
        }
        MobsLoader.getInstance().clearMobCache();
    }

    /// <summary>
    /// Instantiates an entity's visual under CharactersObject, from the loaded mob assets when
    /// isMob is true and from the hero assets otherwise, both looked up by classId;
    /// clearBattleScene later destroys these children.
    /// </summary>
    public GameObject GetVisualPrefab(bool isMob, int classId)
    {
        GameObject res = null;
        if (isMob)
        {
            res = Instantiate(MobsLoader.getInstance().getLoadedMobsAssetsMap()[classId].mobPrefab, mapLoader.CharactersObject.transform);
        }
        else
        {
            res = Instantiate(HeroesLoader.getInstance().getHeroesAssetsMap()[classId].heroPrefab, mapLoader.CharactersObject.transform);
        }
        return res;
    }



    /**
    * Set the Login screen to not interactable
    */
    private void setLoginFormInteractable(bool interactable)
    {
        this.loginText.interactable = interactable;
        this.passwordText.interactable = interactable;
        this.connectButton.interactable = interactable;
    }

    //Login callback
    public void onLoginClicked()
    {
        // Credentials are stored in the session and the form disabled, then POST /authenticate
        // runs; on success a token and a fresh secret are stored and GET /progress decides between
        // the home menu and pseudo creation.
        String login = loginText.text;
        String password = passwordText.text;

        SessionInfoModel.getInstance().setUsernamePassword(login, password);

        setLoginFormInteractable(false);

        var authModel = new AuthModel(login, password);

        var body = JsonUtility.ToJson(authModel);

        // In DEBUG the shared API URL is overwritten, so later calls such as the pseudo POST also
        // go to the local server.
        if (DEBUG)
        {
            Configuration.ArenaAPIServerURL = "http://localhost:8082";
        }

        //Faire un POST sur /authenticate
        StartCoroutine(API.PostHttp(Configuration.ArenaAPIServerURL + "/authenticate", body, (UnityWebRequest www) => {

            if (www.result == UnityWebRequest.Result.Success)
            {
                var result = www.downloadHandler.text;
                var tokenModel = JsonUtility.FromJson<TokenModel>(result);
                // A new 16-character random secret is made on each successful login and sent with
                // the token on every progress request.
                var secret = Utils.RandomString(16);

                SessionInfoModel.getInstance().setToken(tokenModel.token);
                SessionInfoModel.getInstance().setSecret(secret);
                //Faire un GET sur /progress
                StartCoroutine(API.GetHttp(Configuration.ArenaAPIServerURL + "/progress?username=" + UnityWebRequest.EscapeURL(login) + "&token=" + tokenModel.token + "&secret=" + secret, (API.WebRequestResult progressSentence) => {

                    //Si le GET ne fonctionne pas => Gérer l'erreur 404
                    //dans ce cas afficher la page de création de pseudo
                    if (progressSentence.Request.result == UnityWebRequest.Result.Success)
                    {
                        // Only a successful progress response reaches the menu; its body is parsed
                        // into ProgressModel and handed to displayHome.
                        var resultProgress = progressSentence.Content;
                        var progress = JsonUtility.FromJson<ProgressModel>(resultProgress);

                        Debug.Log(resultProgress);

                        displayHome(progress);
                        //connexion au serveur de jeu
                        if (progress.ip != null && progress.ip.Length > 0)
                        {
                            // When the progress carries a game server address, the battle
                            // connection starts at once with no Text, so its progress and failures
                            // are not displayed.
                            StartCoroutine(connectToGameServerAsync(progress.ip, progress.port, null));
                        }
                    }
                    else
                    {
                        // Every non-success result of the progress GET lands here, not only 404.
                        if (this.pseudoForm != null)
                        {
                            // on replie le formulaire de login 
                            // et on déroule le formulaire de pseudo
                            this.loginForm.SetActive(false);
                            // Re-enabled here because the request disabled it, while it stays
                            // hidden behind the pseudo form.
                            setLoginFormInteractable(true);
                            this.pseudoForm.SetActive(true);
                            // Places the pseudo form at local y -150 and clears any earlier
                            // pseudo.
                            this.pseudoForm.GetComponent<RectTransform>().transform.localPosition = new Vector3(0.0f, -150.0f, 0.0f);
                            this.pseudoText.text = "";
                        }
                    }


                }));
            }
            else
            {
                // Built from the HTTP error, then the response body is tried as a ProgressModel; a
                // parse failure is ignored and the base message kept.
                String errorText = "Une erreur est survenue pendant la tentative d'authentification !\nMessage d'erreur : " + www.error;
                try
                {
                    ProgressModel progressError = JsonUtility.FromJson<ProgressModel>(www.downloadHandler.text);

                    if (progressError != null)
                    {
                        // The API message is appended only when the body parses and its error has
                        // non-empty result text.
                        if (progressError.error != null && progressError.error.result.Length > 0)
                        {
                            errorText += "\nMessage API : " + progressError.error.result;
                        }
                    }
                } catch(Exception e)
                {
                    //Parse failed, the original error text is sufficient
                }
                
                
                Debug.LogError(errorText);
                // The login form is re-enabled only when the message box and its Content
                // Group/Text child are found, the same lookup the matchmaking boxes use.
                if(messageBox != null)
                {
                    Transform contentTextTransform = this.messageBox.transform.Find("Content Group/Text");
                    if (contentTextTransform != null)
                    {
                        contentTextTransform.GetComponent<Text>().text = errorText;
                        this.messageBox.SetActive(true);
                        this.setLoginFormInteractable(true);
                    }
                }
            }

        }));
    }

    /// <summary>
    /// Fills the end-of-battle screen and updates session statistics; victory means winnerTeamId
    /// equals the controlled entity's team.
    /// </summary>
    internal void battleEndAction(int winnerTeamId, bool isDungeon, int duration, int xpGain, int goldGain, int gemGain, bool saveSuccess)
    {
        bool victory = false;
        if (winnerTeamId == this.getBattleData().getCurrentlyControlledEntity().getTeamId())
        {
            this.battleUIElements.endOfBattleScreen.setVictoryState();
            victory = true;
        }
        else
        {
            this.battleUIElements.endOfBattleScreen.setDefeatState();
        }
        this.battleUIElements.endOfBattleScreen.setSaveSuccess(saveSuccess);
        this.battleUIElements.endOfBattleScreen.setBattleDuration(duration);
        // Rewards go to the session on any victory and on any dungeon result. Example: a dungeon
        // defeat with xpGain 50 calls addLossDungeon and addXp(50); a PvP defeat with xpGain 50
        // calls addLossPvp and shows 0, 0, 0.
        if (victory || isDungeon)
        {
            if (isDungeon)
            {
                if (victory)
                {
                    SessionInfoModel.getInstance().addVictoryDungeon();
                }
                else
                {
                    SessionInfoModel.getInstance().addLossDungeon();
                }
            }
            else
            {
                SessionInfoModel.getInstance().addVictoryPvp();
            }
            SessionInfoModel.getInstance().addXp(xpGain);
            SessionInfoModel.getInstance().addGold(goldGain);
            SessionInfoModel.getInstance().addGem(gemGain);

            this.battleUIElements.endOfBattleScreen.setReward(xpGain, goldGain, gemGain);
        }
        else
        {
            SessionInfoModel.getInstance().addLossPvp();
            this.battleUIElements.endOfBattleScreen.setReward(0, 0, 0);
        }
        // The end screen's music is started through changeMusic with 1.0 and 0.5, then looping is
        // turned off.
        AudioManager.getInstance().changeMusic(this.battleUIElements.endOfBattleScreen.getMusic(), 1.0f, 0.5f);
        AudioManager.getInstance().setLoop(false);
        this.battleUIElements.endOfBattleScreen.gameObject.SetActive(true);
    }

    /// <summary>
    /// Return path from the end screen: battle teardown, full menu reset, then menu music.
    /// </summary>
    public void onEndBattleReturnToMenuButtonClicked()
    {
        this.resetBattle();
        this.resetMenu();
        AudioManager.getInstance().switchToMenuMusic();
    }

    /// <summary>
    /// Incoming battle updates below are forwarded to the ModelBattle, which getBattleData creates
    /// on first use.
    /// </summary>
    internal void battleTimelineUpdatedAction(List<int> timeline)
    {
        this.getBattleData().setTimeline(timeline);
    }

    internal void battleEntityTeleportAction(int entityId, int x, int y)
    {
        this.getBattleData().changeEntityPosition(entityId, x, y);
    }



    internal void battleTakeDamageOrHealAction(int entityId, int damage)
    {
        this.getBattleData().entityTakeDamageOrHeal(entityId, damage);
    }


    internal void battleEntityCharacteristicsSynchronizationAction(int entityId, int life, int mana, int pm, int maxLifeBonus)
    {
        this.getBattleData().entityCharacteristicsSynchronization(entityId, life, mana, pm, maxLifeBonus);
    }

    public void battleEntityTurn(int entityId)
    {
        // The turn notification shows only when the turn belongs to the entity this client
        // controls; other entities' turns change nothing here.
        if(this.getBattleData().getCurrentlyControlledEntity().getEntityId().Equals(entityId))
        {
            if (this.battleUIElements.beginTurnNotif != null)
            {
                this.battleUIElements.beginTurnNotif.SetActive(true);
            }
        }
    }

    public void battleMoveRequest(ModelEntity entity, int turnNumber, List<ModelNode> path)
    {
        // A move is sent only while the battle manager is active and its client connected;
        // otherwise the request is dropped without notice.
        if(this.battleNetworkManager.activeSelf)
        {
            TcpClient battleClient = this.battleNetworkManager.GetComponent<TcpClient>();
            if(battleClient.IsConnected())
            {
                // Format is bm<entity>;<turn>; followed by x,y pairs joined by semicolons: entity
                // 4 on turn 2 moving through (1,2) then (1,3) sends bm4;2;1,2;1,3, and an empty
                // path sends bm4;2;.
                string cMsg = "bm" + entity.getEntityId() + ";" + turnNumber + ";";
                bool firstNode = true;
                foreach (ModelNode node in path)
                {
                    if (!firstNode)
                    {
                        cMsg += ";";
                    }
                    firstNode = false;
                    cMsg += node.X + "," + node.Y;
                }
                battleClient.Send(cMsg);
            }
        }
    }

    /// <summary>
    /// Path received from the battle server for an entity, applied to the model.
    /// </summary>
    public void battleMoveSentence(int entityId, List<ModelNode> path)
    {
        this.getBattleData().setEntityPath(entityId, path);
    }


    public void battleLaunchSpellRequest(ModelEntity entity, int turnNumber, int selectedSpellIndex, int x, int y)
    {
        if (this.battleNetworkManager.activeSelf)
        {
            TcpClient battleClient = this.battleNetworkManager.GetComponent<TcpClient>();
            if (battleClient.IsConnected())
            {
                // Sends bs<entity>;<turn>;<spell>;<x>;<y>, e.g. bs4;2;1;5;6 for spell 1 at cell
                // (5,6).
                string cMsg = "bs" + entity.getEntityId() + ";" + turnNumber + ";"+ selectedSpellIndex + ";" + x + ";" + y;
                battleClient.Send(cMsg);
            }
        }
        // The spell selection is cleared whether or not the message was sent.
        this.getBattleData().GetPlayerContext().setSelectedSpell(-1);
    }

    public void battleLaunchSpellSentence(int entityId, int spellIndex, int x, int y, List<CharacterLaunchSpellAction.MovedEntityData> movedEntityData)
    {
        this.getBattleData().entityLaunchSpell(entityId, spellIndex, x, y, movedEntityData);
    }


    /// <summary>
	/// Envoi une requete pour placer l'entité au pays
    /// </summary>
	public void heroChangePositionRequest(int controlledEntityId, int x, int y)
    {
        // Sends EP<entity>;<x>;<y>; the local view changes only through
        // heroChangePositionSentence, which queues a HeroChangePositionAction.
        if (this.battleNetworkManager.activeSelf)
        {
            TcpClient battleClient = this.battleNetworkManager.GetComponent<TcpClient>();
            if (battleClient.IsConnected())
            {
                string cMsg = "EP" + controlledEntityId + ";" + x + ";" + y;
                battleClient.Send(cMsg);
            }
        }
    }

    /// <summary>
    /// Réponse à la requete de changement de position
    /// </summary>
    public void heroChangePositionSentence(int entityId, int x, int y)
    {
        //Play animation

        AnimationManager.getInstance().addAnimation(new HeroChangePositionAction(this, entityId, x, y));
    }

    /**
     * End player turn, move token to next entity
     */
    public void playerEndTurnRequest()
    {

        // Ends the turn of whichever entity holds the token, not necessarily the controlled one,
        // as bt<holder>;<turn>, e.g. bt7;12.
        if (this.battleNetworkManager.activeSelf)
        {
            TcpClient battleClient = this.battleNetworkManager.GetComponent<TcpClient>();
            if (battleClient.IsConnected())
            {
                ModelBattle battle = this.getBattleData();
                if (battle != null)
                {
                    ModelEntity currentTokenHolder = battle.getTurnToken();
                    if (currentTokenHolder != null)
                    {
                        string cMsg = "bt" + currentTokenHolder.getEntityId() + ";" + battle.getTurnNumber();
                        battleClient.Send(cMsg);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Battle model created on first use and set back to null by clearBattleScene when the battle
    /// scene is shown.
    /// </summary>
    ModelBattle battle = null;
    public void setBattleMap(ModelMap map)
    {
        // Map and entity positions may arrive before anything else created the model, so both
        // setters create it when needed.
        if(this.battle == null)
        {
            this.battle = new ModelBattle(this);
        }
        this.battle.setMap(map);
    }

    public void synchronizeBattleEntitiesPosition(List<BattleEntityModel> models)
    {
        if (this.battle == null)
        {
            this.battle = new ModelBattle(this);
        }
        this.battle.setEntitiesPosition(models);
    }

    public bool isAlreadyInBattle()
    {
        if(this.battle != null)
        {
            // True only during BATTLE_PHASE; a model in any other state counts as not in battle.
            if(this.battle.getBattleState() == ModelBattle.BattleStateEnum.BATTLE_PHASE)
            {
                return true;
            }
        }
        return false;
    }

    public ModelBattle getBattleData()
    {
        if(this.battle == null)
        {
            this.battle = new ModelBattle(this);
        }
        return this.battle;
    }

    /// <summary>
    /// Posts the username, token and secret saved at login plus the typed pseudo to /progress, with
    /// the pseudo form disabled meanwhile; on success the returned progress opens the home menu.
    /// </summary>
    public void onCreatePseudoValidateClicked()
    {
        //Faire un POST sur /progress
        var progressPost = new ProgressModelPost();
        progressPost.username = SessionInfoModel.getInstance().getUsername();
        progressPost.token = SessionInfoModel.getInstance().getToken();
        progressPost.secret = SessionInfoModel.getInstance().getSecret();
        progressPost.pseudo = this.pseudoText.text;

        var body = JsonUtility.ToJson(progressPost);

        setPseudoFormInteractable(false);

        StartCoroutine(API.PostHttp(Configuration.ArenaAPIServerURL + "/progress", body, (www) => {

            if (www.result == UnityWebRequest.Result.Success)
            {
                var result = www.downloadHandler.text;
                var progress = JsonUtility.FromJson<ProgressModel>(result);

                Debug.Log(result);

                displayHome(progress);
            } else
            {
                // Same error handling as login, re-enabling the pseudo form instead of the login
                // form.
                String errorText = "Une erreur est survenue pendant la création de votre pseudo !\nMessage d'erreur : " + www.error;
                try
                {
                    ProgressModel progressError = JsonUtility.FromJson<ProgressModel>(www.downloadHandler.text);

                    if (progressError != null)
                    {
                        if (progressError.error != null && progressError.error.result.Length > 0)
                        {
                            errorText += "\nMessage API : " + progressError.error.result;
                        }
                    }
                }
                catch (Exception e)
                {
                    //Parse failed, the original error text is sufficient
                }
                Debug.LogError(errorText);
                if (this.messageBox != null)
                {
                    Transform contentTextTransform = this.messageBox.transform.Find("Content Group/Text");
                    if (contentTextTransform != null)
                    {
                        contentTextTransform.GetComponent<Text>().text = errorText;
                        this.messageBox.SetActive(true);
                        this.setPseudoFormInteractable(true);
                    }
                }
            }
        }));
    }

    /// <summary>
    /// Returns both forms to their first state: login shown and enabled, pseudo hidden, cleared and
    /// enabled.
    /// </summary>
    private void resetLoginScreen()
    {
        //Reset champs login / mdp / pseudo
        this.loginForm.SetActive(true);
        this.pseudoForm.SetActive(false);
        this.pseudoText.text = "";
        this.setLoginFormInteractable(true);
        this.setPseudoFormInteractable(true);
    }

    /// <summary>
    /// Entry to the main menu after login or pseudo creation: hides login, copies the progress into
    /// the session, shows the menu, starts chat by activating its manager and registers for group
    /// events.
    /// </summary>
    private void displayHome(ProgressModel progress)
    {
        resetLoginScreen();

        //On cache l'écran de login
        loginScreen.SetActive(false);

        // Field mapping: moneyshop is stored as gems, moneygame as gold and scorepvp as Elo
        // rating.
        SessionInfoModel.getInstance().setPseudo(progress.pseudo);
        SessionInfoModel.getInstance().setGem(progress.moneyshop);
        SessionInfoModel.getInstance().setGold(progress.moneygame);
        SessionInfoModel.getInstance().setXp(progress.xp);
        SessionInfoModel.getInstance().setAmountVictoryPvp(progress.amountvictorypvp);
        SessionInfoModel.getInstance().setAmountVictoryDungeon(progress.amountvictorydungeon);
        SessionInfoModel.getInstance().setAmountLossPvp(progress.amountlosspvp);
        SessionInfoModel.getInstance().setAmountLossDungeon(progress.amountlossdungeon);
        SessionInfoModel.getInstance().setEloRating(progress.scorepvp);

        resetMenuScreen();
        menuScreen.SetActive(true);

        // Connexion au Socket de chat
        if (DEBUG)
        {
            // In DEBUG the chat client gets a local host and fixed port before its object is
            // activated.
            TcpClient connectionClient = this.chatNetworkManager.GetComponent<TcpClient>();
            if (connectionClient != null)
            {
                connectionClient.RemoteHost = "127.0.0.1";
                connectionClient.RemotePort = 8087;
            }
        }

        chatNetworkManager.SetActive(true);
        // From here on GroupManager holds this instance as its listener.
        GroupManager.getInstance().setEventListener(this);
    }

    /**
     * Set the Login screen to not interactable
     */
    private void setPseudoFormInteractable(bool interactable)
    {
        this.pseudoValidateButton.interactable = interactable;
        this.pseudoCancelButton.interactable = interactable;
        this.pseudoText.interactable = interactable;
    }

    /// <summary>
    /// Reverses the progress failure path: pseudo form hidden, login form shown and enabled.
    /// </summary>
    public void onCreatePseudoCancelClicked()
    {
        //On replie le formulaire de pseudo
        // et on déroule le formulaire de login 
        this.pseudoForm.SetActive(false);
        this.loginForm.SetActive(true);
        setLoginFormInteractable(true);
    }

    private void resetMenuScreen()
    {
    }


    //Menu Screen callback
    public void onPlayButtonClicked()
    {
        this.HomeSubScreen.SetActive(false);
        this.PlaySubScreen.SetActive(true);
    }

    public void onPlayDungeonButtonClicked()
    {
        this.PlaySubScreen.SetActive(false);
        this.PlayDungeonSubScreen.SetActive(true);
    }

    public void onBackToHomeButtonClicked()
    {
        this.PlaySubScreen.SetActive(false);
        this.HomeSubScreen.SetActive(true);
    }

    /// <summary>
    /// Entering the PvP screen subscribes to matchmaking at once with one player.
    /// </summary>
    public void onPlayPvpButtonClicked()
    {
        this.PlaySubScreen.SetActive(false);
        this.PlayPvpSubScreen.SetActive(true);
        onSubscribeToPvp(1);
    }

    public void onBackToPlayScreenButtonClicked()
    {
        this.PlayDungeonSubScreen.SetActive(false);
        this.PlayPvpSubScreen.SetActive(false);
        this.PlaySubScreen.SetActive(true);
    }

    /// <summary>
    /// Only the flag is checked, not the state of the matchmaking client.
    /// </summary>
    public bool canSubscribeToMatchmaking()
    {
        return !this.hasSubscribe;
    }

    /// <summary>
    /// Shows the dungeon box with a waiting text when its Content Group/Text exists, then
    /// subscribes with the real dungeon id, which produces an SM0 message.
    /// </summary>
    public void onSubscribeToDungeon(int dungeonId, int nbPlayer)
    {
        Text textToUpdate = null;
        if (this.dungeonMessageBox != null)
        {
            Transform contentTextTransform = this.dungeonMessageBox.transform.Find("Content Group/Text");
            if (contentTextTransform != null)
            {
                textToUpdate = contentTextTransform.GetComponent<Text>();
                textToUpdate.text = "En attente de connexion au serveur de matchmaking ...";
                this.dungeonMessageBox.SetActive(true);
            }
        }
        StartCoroutine(subscribeToDungeonAsync(dungeonId, nbPlayer, textToUpdate));
    }

    public void onSubscribeToPvp(int nbPlayer)
    {
        Text textToUpdate = null;
        if (this.pvpMessageBox != null)
        {
            Transform contentTextTransform = this.pvpMessageBox.transform.Find("Content Group/Text");
            if (contentTextTransform != null)
            {
                textToUpdate = contentTextTransform.GetComponent<Text>();
                textToUpdate.text = "En attente de connexion au serveur de matchmaking ...";
                this.pvpMessageBox.SetActive(true);
            }
        }
        // Here dungeonId is a mode code: -2 for one player, -1 otherwise; nbPlayer 1 sends SM2;1
        // and nbPlayer 3 sends SM1;3.
        var dungeonId = -1;
        if(nbPlayer == 1)
        {
            dungeonId = -2;
        }
        StartCoroutine(subscribeToDungeonAsync(dungeonId, nbPlayer, textToUpdate));
    }

    public void onSubscribeToPvpTeamControl()
    {
        Text textToUpdate = null;
        if (this.pvpMessageBox != null)
        {
            Transform contentTextTransform = this.pvpMessageBox.transform.Find("Content Group/Text");
            if (contentTextTransform != null)
            {
                textToUpdate = contentTextTransform.GetComponent<Text>();
                textToUpdate.text = "En attente de connexion au serveur de matchmaking ...";
                this.pvpMessageBox.SetActive(true);
            }
        }
        // Team-control PvP uses mode -2 with 2 players, sending SM2;2.
        StartCoroutine(subscribeToDungeonAsync(-2, 2, textToUpdate));
    }

    internal void onMatchmakingKicked()
    {
        // The flag makes the loop in subscribeToDungeonAsync stop on its next frame.
        this.matchmakingKicked = true;
        this.MatchmakingNetworkManager.SetActive(false);
        this.hasSubscribe = false;

        if (this.matchmakingTextToUpdate != null)
        {
            this.matchmakingTextToUpdate.text = "Connexion au serveur de matchmaking impossible, vous êtes déjà associé à un combat en cours !";
        }
    }

    //Dungeon Screen callback
    private IEnumerator subscribeToDungeonAsync(int dungeonId, int nbPlayer, Text toUpdate)
    {
        // Clears a kick left from an earlier attempt before a new subscription starts.
        matchmakingKicked = false;
        if (DEBUG)
        {
            TcpClient matchmakingConnectionClient = this.MatchmakingNetworkManager.GetComponent<TcpClient>();
            if (matchmakingConnectionClient != null)
            {
                matchmakingConnectionClient.RemoteHost = "127.0.0.1";
                matchmakingConnectionClient.RemotePort = 9087;
            }
        }

        // Stored so onMatchmakingKicked and onMatchFound write to the same box.
        matchmakingTextToUpdate = toUpdate;
        MatchmakingNetworkManager.SetActive(true);
        TcpClient client = this.MatchmakingNetworkManager.GetComponent<TcpClient>();
        // Polls once per frame until connected, kicked, or ConnectionAttempt reaches 5; the text
        // shows ConnectionAttempt+1, e.g. Tentative 3 / 5 after two attempts.
        while (!client.IsConnected() && client.ConnectionAttempt < 5 && !matchmakingKicked)
        {
            toUpdate.text = "En attente de connexion au serveur de matchmaking ... (Tentative "+(client.ConnectionAttempt+1)+" / 5)";
            yield return null;
        }

        // On failure the manager is deactivated and the subscription flag cleared, with the kicked
        // message if onMatchmakingKicked fired.
        if(!client.IsConnected())
        {
            if (matchmakingKicked)
            {
                toUpdate.text = "Connexion au serveur de matchmaking impossible, vous êtes déjà associé à un combat en cours !";
            }
            else
            {
                toUpdate.text = "La connexion au serveur a échouée, veuillez réessayer plus tard ...";
            }
            MatchmakingNetworkManager.SetActive(false);
            this.hasSubscribe = false;
        }
        else
        {
            if (!matchmakingKicked)
            {
                string cMsg = "SM";
                bool updateTextInMatchmaking = true;
                // Layout is SM then mode;players, plus ;dungeonId for dungeons (mode 0): dungeonId
                // 3 with 2 players sends SM0;2;3.
                if (dungeonId == -1)
                {
                    cMsg += "1;" + nbPlayer;
                }
                else if (dungeonId == -2)
                {
                    cMsg += "2;" + nbPlayer;
                }
                else
                {
                    // Donjon
                    updateTextInMatchmaking = false;
                    cMsg += "0;" + nbPlayer + ";" + dungeonId;
                }
                client.Send(cMsg);
                // Cached after sending so onMatchmakingReconnection can resend the same
                // subscription.
                this.cachedMatchmakingMessage = cMsg;
                if (updateTextInMatchmaking)
                {
                    toUpdate.text = "Match JCJ - En attente d'adversaire ...";
                }
                else
                {
                    toUpdate.text = "Donjon - En attente du serveur ...";
                }
                this.hasSubscribe = true;
            }
        }
    }

    /// <summary>
    /// Resends the cached subscription on the matchmaking client; does nothing when none is cached.
    /// </summary>
    public void onMatchmakingReconnection()
    {
        if(this.cachedMatchmakingMessage != null)
        {
            TcpClient client = this.MatchmakingNetworkManager.GetComponent<TcpClient>();
            client.Send(this.cachedMatchmakingMessage);
        }
    }

    /// <summary>
    /// Callback du matchmaking lorsqu'un match est trouvé
    /// </summary>
    /// <param name="url"></param>
    /// <param name="port"></param>
    internal void onMatchFound(string url, int port)
    {

        // A match found after a cancel or kick is ignored; either way the matchmaking connection
        // is closed and the cache dropped below.
        if (this.hasSubscribe)
        {
            this.hasSubscribe = false;
            // The battle connection's progress goes to the box the subscription uses (PvP or dungeon).
            StartCoroutine(connectToGameServerAsync(url, port, this.matchmakingTextToUpdate));
        }
        this.MatchmakingNetworkManager.SetActive(false);
        this.cachedMatchmakingMessage = null;
    }

    internal void onBattleKicked()
    {
        // Like onMatchmakingKicked: the flag ends the loop in connectToGameServerAsync.
        this.battleServerKicked = true;
        this.battleNetworkManager.SetActive(false);

        if (this.battleTextToUpdate != null)
        {
            this.battleTextToUpdate.text = "Connexion au serveur de combat impossible, vous n'êtes pas associé à un combat en cours sur ce serveur !";
        }
    }


    //Dungeon Screen callback
    public IEnumerator connectToGameServerAsync(string url, int port, Text toUpdate)
    {
        // Connects the battle client and reports into toUpdate, which is null when called right
        // after login.
        this.battleServerKicked = false;
        TcpClient battleClient = battleNetworkManager.GetComponent<TcpClient>();
        // DEBUG replaces both the caller's url and port with a local endpoint.
        battleClient.RemoteHost = DEBUG ? "127.0.0.1" : url;
        battleClient.RemotePort = DEBUG ? 10087 : port;
        this.battleNetworkManager.SetActive(true);
        this.battleTextToUpdate = toUpdate;
        // Same five-attempt loop as matchmaking, but each text update is skipped when toUpdate is
        // null.
        while (!battleClient.IsConnected() && battleClient.ConnectionAttempt < 5 && !battleServerKicked)
        {
            if (toUpdate != null)
            {
                toUpdate.text = "En attente de connexion au serveur de combat ... (Tentative "+(battleClient.ConnectionAttempt + 1)+" / 5)";
            }
            yield return null;
        }

        // The messages after the loop, and the deactivation after a kick, run only when toUpdate
        // is set.
        if(!battleClient.IsConnected())
        {
            if (toUpdate != null)
            {
                if (!battleServerKicked)
                {
                    toUpdate.text = "La connexion au serveur a échouée, veuillez réessayer plus tard ...";
                }
                else
                {
                    toUpdate.text = "Connexion au serveur de combat impossible, vous n'êtes pas associé à un combat en cours sur ce serveur !";
                    this.battleNetworkManager.SetActive(false);
                }
            }
        }
        else
        {
            if (toUpdate != null)
            {
                if (!battleServerKicked)
                {
                    toUpdate.text = "Connexion au serveur effectuée, synchronisation du combat en attente ...";
                }
                else
                {
                    toUpdate.text = "Connexion au serveur de combat impossible, vous n'êtes pas associé à un combat en cours sur ce serveur !";
                    this.battleNetworkManager.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Shows the loading screen at 0, clears any previous battle scene, asks mapLoader to load,
    /// then lets waitMap complete the switch.
    /// </summary>
    public void loadMap(int idMap)
    {
        this.loadingScreenManager.gameObject.SetActive(true);
        this.loadingScreenManager.setLoadingPercent(0);
        // Clearing first also drops the old ModelBattle when the battle scene was shown.
        this.clearBattleScene();

        mapLoader.loadMap(idMap);
        StartCoroutine(waitMap());
    }

    private IEnumerator waitMap()
    {
        // Polls LoadingProgress each frame and mirrors it on the loading screen; once it reaches 1
        // the menu is hidden, the battle scene shown and LOD forced on the play zone.
        while (mapLoader.LoadingProgress < 1)
        {
            this.loadingScreenManager.setLoadingPercent(mapLoader.LoadingProgress);
            yield return null;
        }
        this.loadingScreenManager.setLoadingPercent(1);
        this.MenuCamera.SetActive(false);
        this.MenuBackgroundObjects.SetActive(false);
        this.menuScreen.SetActive(false);
        this.battleScene.SetActive(true);
        BigMeshOptimizer.forceLod(mapLoader.PlayZoneObject.transform);
        this.loadingScreenManager.gameObject.SetActive(false);
    }


    public void onCancelSubscriptionToMatchmaking()
    {
        // UM is sent only when subscribed and connected; the manager is deactivated and the cache
        // cleared in every case, even with no subscription.
        if (this.hasSubscribe)
        {
            if (this.MatchmakingNetworkManager.activeInHierarchy)
            {
                TcpClient battleClient = this.MatchmakingNetworkManager.GetComponent<TcpClient>();
                if (battleClient.IsConnected())
                {
                    battleClient.Send("UM");
                }
            }
            this.hasSubscribe = false;
        }
        this.MatchmakingNetworkManager.SetActive(false);
        this.cachedMatchmakingMessage = null;
    }

    /// <summary>
    /// Clears the chat window, sets the friend as target, marks their messages as seen and replays
    /// the cached history.
    /// </summary>
    public void openChatWindowWith(FriendListItemInfo friendListItemInfo)
    {
        Debug.Log("Open chat with " + friendListItemInfo.model.friendPseudo);
        this.chatWindow.SetActive(true);
        DuloGames.UI.Demo_AddChatMessage chatMessageComponent = this.chatWindow.GetComponent<DuloGames.UI.Demo_AddChatMessage>();
        chatMessageComponent.ClearChat();
        chatMessageComponent.SetTarget(friendListItemInfo.model.friendPseudo);
        this.newMessagesFlags[friendListItemInfo.model.friendPseudo] = false;
        // A friend with no history gets an empty entry so the replay loop has a list to read.
        if (!this.chatMessagesCache.ContainsKey(friendListItemInfo.model.friendPseudo))
        {
            this.chatMessagesCache.Add(friendListItemInfo.model.friendPseudo, new FriendChatHistory());
        }
        foreach (var message in this.chatMessagesCache[friendListItemInfo.model.friendPseudo])
        {
            chatMessageComponent.AddMessageInChat(message.from, message.message);
        }
    }

    /// <summary>
    /// Outgoing messages are cached under the recipient with the local pseudo as sender, so both
    /// directions share one history per friend.
    /// </summary>
    public void onChatSendMessage(string target, string message)
    {
        if (!this.chatMessagesCache.ContainsKey(target))
        {
            this.chatMessagesCache.Add(target, new FriendChatHistory());
        }
        this.chatMessagesCache[target].Add(new Message(SessionInfoModel.getInstance().getPseudo(), message));
    }

    /// <summary>
    /// Incoming messages are cached under the sender; the unread flag is set separately through
    /// notifyNotViewedMessagesFrom.
    /// </summary>
    public void onChatReceivedMessage(string from, string message)
    {
        if (!this.chatMessagesCache.ContainsKey(from))
        {
            this.chatMessagesCache.Add(from, new FriendChatHistory());
        }
        this.chatMessagesCache[from].Add(new Message(from, message));
    }

    public bool hasNotViewedMessagesFrom(string pseudo)
    {
        // An unknown pseudo counts as having nothing unread.
        if (!this.newMessagesFlags.ContainsKey(pseudo))
        {
            return false;
        }
        return this.newMessagesFlags[pseudo];
    }
    public void notifyNotViewedMessagesFrom(string pseudo)
    {
        this.newMessagesFlags[pseudo] = true;
    }

    /// <summary>
    /// Shows character choice inside menuScreen, hiding login, each sub-screen, the hero menu and
    /// friend details.
    /// </summary>
    public void showCharacterChoiceScreen()
    {
        this.loginScreen.SetActive(false);
        this.menuScreen.SetActive(true);
        this.PlayDungeonSubScreen.SetActive(false);
        this.PlayPvpSubScreen.SetActive(false);
        this.PlaySubScreen.SetActive(false);
        this.HomeSubScreen.SetActive(false);
        this.heroMenuContainer.SetActive(false);
        this.friendDetailsManager.gameObject.SetActive(false);
        this.CharacterChoiceScreen.SetActive(true);
    }

    /// <summary>
    /// Rebuilds the pre-battle player displays: the flat status list gets one entry per model, each
    /// team goes to the ally or enemy container, and hero selection state is reset.
    /// </summary>
    public void synchronizePlayerStatus(List<PlayerStatusEntryManager> models)
    {
        //Clear display
        var objectsToDestroy = new List<GameObject>();

        foreach (Transform child in this.BattlePlayerStatusContentGO.transform)
        {
            objectsToDestroy.Add(child.gameObject);
        }
        foreach (Transform child in this.PlayerStatusAllyContentGO.transform)
        {
            objectsToDestroy.Add(child.gameObject);
        }
        foreach (Transform child in this.PlayerStatusEnnemyContentGO.transform)
        {
            objectsToDestroy.Add(child.gameObject);
        }

        objectsToDestroy.ForEach(x => Destroy(x));

        List<PlayerStatusEntryManager> allyTeam = new List<PlayerStatusEntryManager>();
        List<PlayerStatusEntryManager> ennemyTeam = new List<PlayerStatusEntryManager>();
        // Stays 0 when the local pseudo is not in the list; 0 differs from 1, so team 1 is then
        // shown as the enemy.
        int myTeamId = 0;
        foreach (PlayerStatusEntryManager playerStatusEntry in models)
        {
            // Copies pseudo, status and team into a new entry of the flat list.
            PlayerStatusEntryManager playerStatus = Instantiate(BattlePlayerStatusEntryPrefab, this.BattlePlayerStatusContentGO.transform).GetComponent<PlayerStatusEntryManager>();
            playerStatus.pseudo = playerStatusEntry.pseudo;
            playerStatus.status = playerStatusEntry.status;
            playerStatus.teamId = playerStatusEntry.teamId;

            if (playerStatusEntry.pseudo.Equals(SessionInfoModel.getInstance().getPseudo()))
            {
                myTeamId = playerStatusEntry.teamId;
            }

            // allyTeam collects team 1 and ennemyTeam every other team id, whatever the local
            // player's team.
            if (playerStatusEntry.teamId == 1)
            {
                allyTeam.Add(playerStatusEntry);
            }
            else
            {
                ennemyTeam.Add(playerStatusEntry);
            }
        }

        // Selection state is cleared before addTeamInGameObject fills it again from the new ally
        // entries.
        this.allyHeroesSelectionManagers.Clear();
        this.myHeroesSelection = null;
        this.lockedHeroesIds.Clear();

        // The local player's side goes into the ally container: with myTeamId 2, the ennemyTeam
        // list fills PlayerStatusAllyContentGO.
        if (myTeamId == 1)
        {
            addTeamInGameObject(this.PlayerStatusAllyContentGO, allyTeam);
            addTeamInGameObject(this.PlayerStatusEnnemyContentGO, ennemyTeam);
        }
        else
        {
            addTeamInGameObject(this.PlayerStatusAllyContentGO, ennemyTeam);
            addTeamInGameObject(this.PlayerStatusEnnemyContentGO, allyTeam);
        }
    }

    /// <summary>
    /// Instantiates one HeroSelectionManager per player under the container and copies name,
    /// connection state and team into it.
    /// </summary>
    private void addTeamInGameObject(GameObject container, List<PlayerStatusEntryManager> team)
    {
        foreach (PlayerStatusEntryManager modelEntry in team)
        {
            HeroSelectionManager statusEntry = Instantiate(PlayerStatusEntryPrefab, container.transform).GetComponent<HeroSelectionManager>();
            statusEntry.playerName = modelEntry.pseudo;
            statusEntry.playerConnected = modelEntry.status;
            statusEntry.teamId = modelEntry.teamId;
            if (container == this.PlayerStatusAllyContentGO) // uniquement dans ma team
            {
                this.allyHeroesSelectionManagers.Add(statusEntry);

                // The entry matching the local pseudo becomes myHeroesSelection.
                if (statusEntry.playerName.Equals(SessionInfoModel.getInstance().getPseudo()))
                {
                    this.myHeroesSelection = statusEntry;
                }
            }
        }
    }

    /// <summary>
    /// Each choice is offered to every entry in both containers, and each entry applies it only if
    /// it concerns its player; ally locks are rebuilt afterwards.
    /// </summary>
    public void synchronizeHeroesChoice(List<HeroesChoiceModel> models)
    {
        foreach (var heroesChoiceModel in models)
        {
            updateHeroesChoiceInGameObject(this.PlayerStatusAllyContentGO, heroesChoiceModel);
            updateHeroesChoiceInGameObject(this.PlayerStatusEnnemyContentGO, heroesChoiceModel);
        }
        updateLockedHeroesList();
    }

    /// <summary>
    /// Collects the ids held by every ally entry, the local player included, so isHeroSelectable
    /// reflects the latest choices.
    /// </summary>
    private void updateLockedHeroesList()
    {
        this.lockedHeroesIds.Clear();

        foreach(var allyHeroSelectionManager in this.allyHeroesSelectionManagers)
        {
            var selectedHeroes = allyHeroSelectionManager.getSelectedHeroes();
            foreach (var heroId in selectedHeroes)
            {
                this.lockedHeroesIds.Add(heroId);
            }
        }
    }

    /// <summary>
    /// A hero chosen by a teammate or by the player is not selectable; enemy choices never block
    /// it.
    /// </summary>
    public bool isHeroSelectable(int heroId)
    {
        return !this.lockedHeroesIds.Contains(heroId);
    }

    private void updateHeroesChoiceInGameObject(GameObject container, HeroesChoiceModel model)
    {
        foreach (Transform child in container.transform)
        {
            HeroSelectionManager statusEntry = child.GetComponent<HeroSelectionManager>();
            statusEntry.updateHeroesSlotsIfConcerned(model);
        }
    }

    /// <summary>
    /// Overload for one slot change, forwarded to each entry of the container with player, slot
    /// index and hero.
    /// </summary>
    private void updateHeroesChoiceInGameObject(GameObject container, string pseudo, int controlledEntityIndex, int heroId)
    {
        foreach (Transform child in container.transform)
        {
            HeroSelectionManager statusEntry = child.GetComponent<HeroSelectionManager>();
            statusEntry.updateHeroesSlot(pseudo, controlledEntityIndex, heroId);
        }
    }

    /// <summary>
    /// Requests hero heroId for the local player's selected slot as HC&lt;slot&gt;;&lt;hero&gt;,
    /// e.g. HC1;12; nothing is sent before myHeroesSelection exists.
    /// </summary>
    public void selectHeroRequest(int heroId)
    {
        if(this.myHeroesSelection != null)
        {
            if (this.battleNetworkManager.activeSelf)
            {
                TcpClient battleClient = this.battleNetworkManager.GetComponent<TcpClient>();
                // Only a missing client stops the send; the connection state is not checked here.
                if ( battleClient != null )
                {
                    string cMsg = "HC" + this.myHeroesSelection.CurrentSelectedSlotIndex + ";" + heroId;
                    battleClient.Send(cMsg);
                }
            }
        }
    }

    public void selectHeroSentence(string pseudo, int controlledEntityIndex, int heroId)
    {
        // Single choices update only the ally container, then refresh the lock list.
        updateHeroesChoiceInGameObject(this.PlayerStatusAllyContentGO, pseudo, controlledEntityIndex, heroId);
        updateLockedHeroesList();
    }

    public void lockChoiceRequest()
    {
        if (this.battleNetworkManager.activeSelf)
        {
            TcpClient battleClient = this.battleNetworkManager.GetComponent<TcpClient>();
            // HL is sent whenever the manager is active, without a connection check.
            battleClient.Send("HL");
        }
    }

    /// <summary>
    /// Marks the player's choice as locked in whichever container holds them; only the first
    /// matching entry of each is changed.
    /// </summary>
    public void lockChoiceSentence(string pseudo)
    {
        updatePlayerChoiceLockStatusInGameObject(this.PlayerStatusAllyContentGO, pseudo);
        updatePlayerChoiceLockStatusInGameObject(this.PlayerStatusEnnemyContentGO, pseudo);
    }

    private void updatePlayerChoiceLockStatusInGameObject(GameObject container, string pseudo)
    {
        foreach (Transform child in container.transform)
        {
            HeroSelectionManager statusEntry = child.GetComponent<HeroSelectionManager>();
            if(statusEntry.playerName.Equals(pseudo))
            {
                statusEntry.choiceLocked = true;
                break;
            }
        }
    }

    /// <summary>
    /// False until the local entry exists.
    /// </summary>
    public bool myHeroChoiceIsLock()
    {
        if (this.myHeroesSelection != null)
        {
            return this.myHeroesSelection.choiceLocked;
        }
        return false;
    }

    /// <summary>
    /// Marks a player online in the flat list and both team containers, stopping at the first match
    /// in each; playerOffline does the same with false.
    /// </summary>
    public void playerOnline(string pseudo)
    {
        foreach (Transform child in this.BattlePlayerStatusContentGO.transform)
        {
            PlayerStatusEntryManager playerStatusEntryManager = child.GetComponent<PlayerStatusEntryManager>();
            if (playerStatusEntryManager.pseudo.Equals(pseudo))
            {
                playerStatusEntryManager.status = true;
                break;
            }
        }
        updatePlayerConnectionStatusInGameObject(this.PlayerStatusAllyContentGO, pseudo, true);
        updatePlayerConnectionStatusInGameObject(this.PlayerStatusEnnemyContentGO, pseudo, true);
    }

    private void updatePlayerConnectionStatusInGameObject(GameObject container, string pseudo, bool connected)
    {
        foreach (Transform child in container.transform)
        {
            HeroSelectionManager statusEntry = child.GetComponent<HeroSelectionManager>();
            if (statusEntry.playerName.Equals(pseudo))
            {
                statusEntry.playerConnected = connected;
                break;
            }
        }
    }

    public void playerOffline(string pseudo)
    {
        foreach (Transform child in this.BattlePlayerStatusContentGO.transform)
        {
            PlayerStatusEntryManager playerStatusEntryManager = child.GetComponent<PlayerStatusEntryManager>();
            if (playerStatusEntryManager.pseudo.Equals(pseudo))
            {
                playerStatusEntryManager.status = false;
                break;
            }
        }
        updatePlayerConnectionStatusInGameObject(this.PlayerStatusAllyContentGO, pseudo, false);
        updatePlayerConnectionStatusInGameObject(this.PlayerStatusEnnemyContentGO, pseudo, false);
    }

    public void onCharacterDetailCloseHover()
    {
        if (this.battleUIElements.characterDetailsCloseButtonParticle != null)
        {
            this.battleUIElements.characterDetailsCloseButtonParticle.SetActive(true);
        }
    }

    public void onCharacterDetailCloseOver()
    {
        if (this.battleUIElements.characterDetailsCloseButtonParticle != null)
        {
            this.battleUIElements.characterDetailsCloseButtonParticle.SetActive(false);
        }
    }

    public void onCharacterDetailClose()
    {
        if (this.battleUIElements.characterDetailsContainer != null)
        {
            this.battleUIElements.characterDetailsContainer.SetActive(false);
        }
    }

    /// <summary>
    /// Opening hides the close-button particle, which the hover callbacks then show and hide.
    /// </summary>
    public void onCharacterDetailOpen()
    {
        if (this.battleUIElements.characterDetailsContainer != null)
        {
            this.battleUIElements.characterDetailsCloseButtonParticle.SetActive(false);
            this.battleUIElements.characterDetailsContainer.SetActive(true);
        }
    }

    /// <summary>
    /// Sends PR1 when ready and PR0 otherwise, only while connected.
    /// </summary>
    public void playerReadyRequest(bool ready)
    {
        if (this.battleNetworkManager.activeSelf)
        {
            TcpClient battleClient = this.battleNetworkManager.GetComponent<TcpClient>();
            if (battleClient.IsConnected())
            {
                string cMsg = "PR" + (ready ? 1 : 0);
                battleClient.Send(cMsg);
            }
        }
    }
    /// <summary>
    /// Callback du GroupManager qui est appelé à chaque fois qu'un joueur rentre ou sort de son groupe
    /// </summary>
    public void onGroupUpdated()
    {
        if (GroupManager.getInstance() != null)
        {
            // On ne passe ici que si on est pas chef de groupe
            // car dans tous les autres cas, c'est l'écran de login qui gère le déclenchement du matchmaking
            if (!GroupManager.getInstance().isGroupLeader())
            {
                // For members, resetMenu(false) closes the play, PvP, dungeon and character choice
                // screens but keeps an open hero menu in front.
                this.resetMenu(false);
            }
        }
    }

    public void onGroupUpdated(GroupManager groupManager)
    {
        // Delegates to the parameterless version, which reads the manager through
        // GroupManager.getInstance().
        this.onGroupUpdated();
    }

}
