/*
 * Runs the whole front-end menu from one MonoBehaviour. Awake restores settings and save flags
 * from EPP prefs, builds the arrow-key navigation graph and starts StartMenu, which animates the
 * main buttons in and then runs UpdateTouch for the rest of the scene. UpdateTouch polls InputGUI
 * every frame and dispatches the touched collider by menuState, and on the main menu by
 * mainMenuMode, to the BA_ coroutines; these swap visible groups and set the next state. Local
 * wifi play adds a handshake: the host creates a Network server and broadcasts a '~'-joined info
 * string through LanBroadcastService, while clients collect those strings in
 * hostInfoMessagesReceived, connect, and wait for a prefs RPC that sets serverPlayerType. Every
 * choice is written to EPP keys that LoadLevel and the gameplay scenes read, so those writes must
 * happen before LoadLevel runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Utils.PlaySoundClip calls throughout this class pass the component's audio, so Unity adds an
/// AudioSource when the script is attached and that reference is not null.
/// </summary>
[RequireComponent(typeof(AudioSource))]

public class MainMenu : MonoBehaviour
{
    /// <summary>
    /// The single state UpdateTouch switches on to decide what a touch means. The BA_ coroutines,
    /// the RPC handlers and the network callbacks each set it when the visible group changes. A
    /// state with no case in UpdateTouch, such as WaitingForTransactionToComplete, makes every
    /// touch do nothing.
    /// </summary>
    public enum MenuState { MainMenu, ModeSelect, CharacterSelect, DifficultySelect, StorySlides, LoadMenu, OptionsMenu, CreditsMenu1, CreditsMenu2, CreditsMenu3, GameInProgressOverWrite, SurvivalModeSelect, ServerFull, WaitingToConnect, ReadingAboutWifi, AskingToBuyFullVersion, WaitingForTransactionToComplete };
    /// <summary>
    /// multiPlayerMode and menuNewLoadMode hold these values. LoadLevel turns them into the
    /// PP_Split_Screen, PP_COOP or PPS_COOP, and PP_Network_COOP flags before any scene is loaded.
    /// </summary>
    public enum MultiPlayerMode { SinglePlayer, SplitScreen, LocalWifi, Online };
    /// <summary>
    /// The explicit numbers are sent as integers inside the broadcast string and cast back in
    /// ProcessHostData, so renumbering them changes what other devices read. A DemoArcade server
    /// advertises itself as Arcade (1).
    /// </summary>
    public enum GameMode { Arcade = 1, Mercenary = 2, SurvivalClassic = 3, SurvivalWave = 4, DemoArcade = 5 };
    /// <summary>
    /// Sub-state of MenuState.MainMenu. It picks which second-row buttons UpdateTouch checks:
    /// new/load/join, the multiplayer type, or the wifi lobby. ShowMainMenuButtons resets it to
    /// MainMenu.
    /// </summary>
    public enum MainMenuMode { MultiplayerMode, NewLoadGame, WifiLobby, MainMenu };
    /// <summary>
    /// The argument to LoadLevel. The two gameplay values both load the 'GamePlay' scene and differ
    /// only in the PPS_Survival_Mode flag written before loading.
    /// </summary>
    public enum LevelToLoad { LevelSelectMenu, GamePlayCampaign, GamePlaySurvival };

    /// <summary>
    /// Seconds that PlayButtonClickedAnimation waits after starting 'clicked', and the length of
    /// each half of the GrowSelectPlayerText pulse.
    /// </summary>
    private const float BUTTON_CLICKED_TIME = 0.3f;
    private const float HOST_LIST_REFRESH_RATE = 1.0f;
    private const string GAME_NAME = "GUERRILA BOBS test";
    private const bool FILTER_NAT_HOSTS = false;
    /// <summary>
    /// Passed as the NAT argument of Network.InitializeServer in CreateWifiServer.
    /// </summary>
    private const bool USE_NAT = false;
    /// <summary>
    /// Assigned to Network.maxConnections in Awake. OnPlayerConnected also turns away a second
    /// client by checking Network.connections.
    /// </summary>
    private const int MAX_PLAYERS_PER_GAME = 2;

    public bool debugMouseMode = true;

    /// <summary>
    /// Written to both PP_Health and PP_MaxHealth when a campaign starts from difficulty select or
    /// from the wifi demo server path in CharacterSelectionCompleted.
    /// </summary>
    public float healthBob = 600.0f;
    /// <summary>
    /// Starting lives written to PP_Lives. Easy difficulty and the wifi demo path use livesEasy,
    /// and hard difficulty uses livesHard.
    /// </summary>
    private int livesEasy = 9;
    private int livesHard = 5;
    /// <summary>
    /// Index 0 is never read. Awake fills entries 1 to 4 from PP_SaveSlot1..4, and ShowLoadMenu
    /// passes the array by ref to Utils.ShowSavedGames.
    /// </summary>
    private bool[] saveSlotActive = new bool[5]; // true if game is saved in corresponding slot
    /// <summary>
    /// The LoadMenu case in UpdateTouch treats the first true entry in 1..4 as the open
    /// confirmation and sends every touch to that slot's yes and no colliders.
    /// </summary>
    private bool[] overwriteSlot = new bool[5]; // true if overwrite buttons should appear for the corresponding slot
    private GameMode gameInProgressClickMode = GameMode.Arcade; // when game is in progress, different modes may request overwrite dialog, this var keeps track of which mode to start
    private MainMenuMode mainMenuMode = MainMenuMode.MainMenu; //mainMenuMode is for figuring out if hitting escape should quit the game or go back to the menu
    /// <summary>
    /// Read from PP_JohnGoreUnlocked in Awake. While it is true, ShowCharacterSelectMenu hides that
    /// character's collider, and touching the locked image shows the locked text and plays the
    /// error sound instead of selecting.
    /// </summary>
    private bool johnGoreLocked = true;
    /// <summary>
    /// Set by CreateWifiServer. StartBroadCastingServerInfo reads it to choose which score key and
    /// mode number to advertise, OnPlayerConnected reads it to choose which prefs to push, and
    /// LoadLevel reads it to flag a host-started demo.
    /// </summary>
    private GameMode serverCreatedGameMode = GameMode.Arcade;
    private bool showPads = true; // if false, don't show too much game controls
    private Texture[] storyTextures = new Texture[4]; // story slides shown before the first level
    /// <summary>
    /// The mode that character select is serving; CharacterSelectionCompleted and
    /// BA_CharacterSelected switch on it. It is set by the mode-select coroutines, by the overwrite
    /// dialog, and on clients by the prefs RPCs the server sends.
    /// </summary>
    private GameMode characterSelectClickMode = GameMode.Arcade;
    /// <summary>
    /// -1 means nothing picked yet. ShowCharacterSelectMenu resets it to -1, and split-screen
    /// selection uses -1 to tell the first pick from the second. Real values are the character ids
    /// 0, 1, 2 and 6 that UpdateTouch passes in.
    /// </summary>
    private int playerOneCharacter = -1;
    private int playerTwoCharacter = -1;
    /// <summary>
    /// A client's WaitUntilClientReceivesServerPlayerType stays in its loop until a prefs RPC sets
    /// this. DisableServerPickedCharacter then hides that character so both players end up with
    /// different ones.
    /// </summary>
    private int serverPlayerType = -1; // character picked by the server, -1 when unknown

    public float buttonAppearTime = 0.1f; // time between consecutive button animations when menu is loaded.
    public float serverSlotTimeout = 0.9f; // seconds until the server is removed from list
    public float intervalHostListRefresh = 0.1f; // seconds until check for server list is done on server broadcast list
    public LanBroadcastService lanBroadcastService;
    public Camera mainMenuCamera;
    public Transform[] tips; // related with loading screen
    public TextMesh LoadingText;
    public AudioSource MusicPlayer;
    public GameObject MainMenuParent;
    public GameObject MainMenuBlackBackground;
    public GameObject MainMenuGroup;
    public GameObject CreditsMenu1Group; // credits have 3 pages
    public GameObject CreditsMenu2Group;
    public GameObject CreditsMenu3Group;
    public GameObject DifficultySelectMenuGroup;
    public GameObject MainMenuNewLoadGameGroup;
    public GameObject MainMenuMultiplayerModeGroup;
    public GameObject ArcadeMercenarySelectGroup;
    public Collider ArcadeMercenarySurvivalButton; // touching this enters survival mode select group
    public Collider ArcadeMercenaryBackButton; // touching this returns to MainMenuGroup
    public GameObject textArcade; // the arcade animated sign
    public GameObject textMercenary; // the mercenary animated sign
    public GameObject textDemo; // shown if player hasn't unlocked story content
    public GameObject textFullStory; // shown if player hasn't unlocked story content
    public TextMesh textMercenaryBubble;
    public GameObject BubbleArcadeInfo; // the bubbles that come out after first pressing on Arcade and Mercenary buttons
    public GameObject BubbleMercenaryInfo;
    public GameObject BubbleSurvivalInfo;
    public GameObject OptionsMenuGroup;
    public GameObject BGCredits; // icon on the far left bottom of the credits screens
    public TextMesh textMeshAboutWifi;
    public Collider fullScreenMessageCollider; // it doesn't do anything,  used for cycling back to main menu
    public Collider characterSelectBackButton;
    public Collider buttonConnectToIpAddress;
    public Collider buttonManualConnect;
    public Collider buttonShowServerInfo; // used to show server ip after choosing a character in wifi games
    public Collider buttonNewGame;
    public Collider buttonJoinGame;
    public Collider buttonLoadGame;
    public Collider buttonOptions;
    public Collider buttonCrystal; // shows OpenFeint achievements
    public Collider buttonLeaderboards; // it currently quits the game
    public Collider buttonSinglePlayer;
    public Collider buttonMultiPlayer;
    public Collider buttonSameDevice;
    public Collider buttonLocalWiFi;
    public Collider buttonOnline;
    public Font normalIphoneFont; // used to load an appropiate font for retina displays
    public Font iphone4Font; // used to load an appropiate font for retina displays
    public BoxCollider textFieldIPBoundaries; // used for calculating the size of the TextField displayed to enter the ip manually
    public BoxCollider textFieldPortBoundaries;
    public GUISkin guiSkinConnect; // TextField font settings (size)
    public GameObject localWifiLobbyGroup;
    public GameObject loadingScreen;
    public GameObject MainMenuButtonsGroup;
    public GameObject GameInProgressButtonsGroup;
    public GUITexture mouseCursor;
    public TextMesh checkFirewallText;
    public AudioClip soundClick;
    public AudioClip soundPop;
    public AudioClip soundClickBack;
    public AudioClip soundClickError;
    public AudioClip soundSlide;
    public AudioClip soundMenuSwitchButton;
    public GameObject particleSparks;
    public GameObject CharacterSelectMenuGroup;
    public GameObject CharacterSelectGroup;
    public GameObject JohnGoreLockedImage;
    public TextMesh CharacterTextSanta; // character "selected" text that is displayed once a character is selected.
    public TextMesh CharacterTextBob;
    public TextMesh CharacterTextScottish;
    public TextMesh CharacterTextJohn;
    public TextMesh CharacterTextJohnLocked; // tells the player goregore is locked
    public TextMesh SelectPlayerOneTwoText; // tells the player to choose characters on splitscreen mode.
    public GameObject SurvivalModeSelectGroup;
    public Collider SurvivalButtonClassic;
    public Collider SurvivalButtonWave;
    public Collider GameInProgressYes;
    public Collider GameInProgressNo;
    public MeshRenderer DifficultyEasyGradientMesh; // green gradient
    public MeshRenderer DifficultyHardGradientMesh; // orange gradien
    public TextMesh autosaveSlotStoryText; // text mesh that appears on the autosave screen for the story game
    public TextMesh autosaveSlotSurvivalText; // text mesh that appears on the autosave screen for the surv game
    public TextMesh[] saveSlotText; // used to display level and time spent on save games
    public TextMesh autosaveSlotStoryHeaderText;
    public TextMesh autosaveSlotSurvivalHeaderText;
    public TextMesh[] saveSlotHeaderText;
    public Collider autosaveSlotStoryRectangle;
    public Collider autosaveSlotSurvivalRectangle;
    public Collider[] saveSlotRectangle;
    public GameObject autosaveSlotStoryThumb;
    public GameObject autosaveSlotSurvivalThumb;
    public GameObject[] saveSlotThumb;
    public Collider saveBackButton; // this is not displayed as a button, but it exits the load game/save menu when the player touches outside
    public Transform saveGameMenuGroup;
    public Transform saveGameOverwriteGroupBlack; // used to darken the background when zoom into a save game
    public Transform[] saveGameOverwriteGroupSlot;
    public GameObject emptySlotSurvival;
    public GameObject emptySlotStory;
    public GameObject[] emptySlots;
    public Collider[] saveGameOverwriteYesSlot; // self explanatory
    public Collider[] saveGameOverwriteNoSlot;
    private bool showLoadMenu = false; // decides wheter to show the load game

    public Collider[] hostsListButtonColliders; // list of wifi games were the player can join
    /// <summary>
    /// Parallel arrays filled by CacheReferencesWifiLocal from the named children of each
    /// hostsListButtonColliders entry. Index i in every array belongs to host slot i.
    /// </summary>
    private Transform[] hostListThumbTransforms;
    private TextMesh[] hostListHeaders;
    private TextMesh[] hostListStats;
    private int hostCount = 0;
    /// <summary>
    /// CacheReferencesWifiLocal overwrites this with the number of host slot colliders, so the
    /// initial 3 matters only until Awake runs.
    /// </summary>
    private int maxHostsToDisplay = 3;
    /// <summary>
    /// The port the server listens on in CreateWifiServer and the port a manual IP connect dials. A
    /// connect from the host list uses the port that host advertised instead.
    /// </summary>
    public int listenPort = 25000;

    /// <summary>
    /// Guard that lets only one WaitUntilClientReceivesServerPlayerType run its wait. A second call
    /// while the flag is set returns at once.
    /// </summary>
    private bool waitingUntilClientReceivesServerPlayerType = false;
    /// <summary>
    /// Set by ShowManualConnectUI. OnGUI draws the IP text field only while this is true and the
    /// menu is in the wifi lobby.
    /// </summary>
    bool enteringManualIP = false;
    /// <summary>
    /// OnGUI edits this live through the text field, which holds up to 15 characters. Awake seeds
    /// it from PP_LastUsedIP, falling back to this device's own address, and OnConnectedToServer
    /// saves it back after a manual connect.
    /// </summary>
    string manualConnectionServerIP = string.Empty;
    /// <summary>
    /// A screen rectangle in GUI coordinates, computed once by SetIPFieldBounds in Awake.
    /// </summary>
    Rect textFieldIPBounds;

    /// <summary>
    /// CreateWifiServer clears it and StartBroadCastingServerInfo, reached from
    /// OnServerInitialized, sets it. WaitForServerToInitialize yields until it is true.
    /// </summary>
    bool serverInitialized = false;

    /// <summary>
    /// One lobby entry for each server heard from. Its fields keep their initial values until
    /// ProcessHostData parses a broadcast with at least ten fields that all read as numbers; a
    /// malformed message leaves them unchanged, but the entry is still listed.
    /// </summary>
    class HostInfo
    {
        /// <summary>
        /// Refreshed on every broadcast from this IP. PollHostList removes the entry once it is
        /// older than serverSlotTimeout.
        /// </summary>
        public System.DateTime messageReceivedTime;
        public int serverPort;
        public string serverIP;
        public string serverInfo;
        public string serverName = "manual connection";
        public string serverCharacter = Utils.CharacterName(0); // default character
        public GameMode serverGameMode = GameMode.Arcade;
        public string difficulty = "EASY";
        public int maxLevelUnlocked;
        public int totalScoreOrMoney;
        public float timeSurvival = 0.001f;
        public int currentWave;
        /// <summary>
        /// LobbyUpdate compares this with 14 through Utils.CompatibleMultiplayerVersion, for hosts
        /// whose mode is neither survival nor Arcade/Mercenary.
        /// </summary>
        public int gameVersion = 13;
    }

    // received info from server, or entered manually
    List<HostInfo> hostInfoMessagesReceived = new List<HostInfo>();
    /// <summary>
    /// Wraps OnJoinedServer. BA_LocalWiFi_JoinGame hands it to
    /// LanBroadcastService.StartSearchBroadCasting when the player opens the join lobby.
    /// </summary>
    private LanBroadcastService.delJoinServer delegateJoinServer;
    /// <summary>
    /// The host picked from the list, or null for a manual IP connect. OnConnectedToServer uses
    /// that difference to decide which name to record and whether to save the IP.
    /// </summary>
    private HostInfo serverConnectedTo = null;
    /// <summary>
    /// Called for each broadcast received. It matches entries on the sender IP, so repeated
    /// broadcasts from one server update a single entry instead of adding duplicates. Refreshing
    /// the timestamp is what keeps the entry alive in PollHostList; an IP not seen before is parsed
    /// the same way and appended.
    /// </summary>
    private void OnJoinedServer(string serverIP, string message)
    {
        bool serverAlreadyFound = false;
        for (int i = 0; i < hostInfoMessagesReceived.Count; i++)
        {
            if (hostInfoMessagesReceived[i].serverIP.Equals(serverIP))
            {
                serverAlreadyFound = true;
                // refresh info
                hostInfoMessagesReceived[i].serverInfo = message;
                ProcessHostData(hostInfoMessagesReceived[i], message);
                hostInfoMessagesReceived[i].messageReceivedTime = System.DateTime.Now;
            }
        }

        if (!serverAlreadyFound)
        {
            HostInfo newHostInfo = new HostInfo();
            newHostInfo.messageReceivedTime = System.DateTime.Now;
            newHostInfo.serverIP = serverIP;
            newHostInfo.serverInfo = message;
            ProcessHostData(newHostInfo, message);
            hostInfoMessagesReceived.Add(newHostInfo);
        }
    }

    /// <summary>
    /// Touch areas of the options buttons. Awake caches child 0 of each as the visible icon, and
    /// its material colour shows whether the setting is on or off.
    /// </summary>
    public Collider boundsMusic;
    public Collider boundsSfx;
    public Collider boundsShowPads;
    public Collider boundsTellFriend;
    public Collider boundsCredits;
    public Collider boundsOptionsBack;
    private GameObject musicButton; // the icon itself, it contains the mesh renderer
    private GameObject sfxButton;
    private GameObject showPadsButton;
    private GameObject tellFriendButton;
    private GameObject creditsButton;
    private GameObject optionsBackButton;
    /// <summary>
    /// Character touch areas. UpdateTouch maps characterBob to id 0, characterMiniGore to 1,
    /// characterScottish to 2 and characterSanta to 6.
    /// </summary>
    public Collider characterSanta;
    public Collider characterBob;
    public Collider characterMiniGore;
    public Collider characterScottish;
    public Collider boundsHard;
    public Collider boundsEasy;
    public Collider boundsArcade;
    public Collider boundsMercenary;
    public Collider boundsDiffBack;
    /// <summary>
    /// The mode actually used to start a game; LoadLevel, CharacterSelectionCompleted,
    /// BA_CharacterSelected and SetPrefsForSurvival read it.
    /// </summary>
    MultiPlayerMode multiPlayerMode;
    /// <summary>
    /// The mode chosen from the second-row menu before New or Load is pressed.
    /// BA_SinglePlayer_NewGame and BA_SinglePlayer_LoadGame copy it into multiPlayerMode, and
    /// ResumeSurvivalGame reads it directly.
    /// </summary>
    MultiPlayerMode menuNewLoadMode;
    /// <summary>
    /// The StorySlides case adds one per touch. The touch that would take it past 3 loads level
    /// select instead of showing a texture.
    /// </summary>
    private int storySlideIndex=0; // story slides that appear when starting a game for the first time
    bool survivalInProgress = false; // used to determine if survivaltype gameinprogress screen should appear
    bool gameInProgress = false; // used to determine if gameinprogress screen should appear
    /// <summary>
    /// PP_TimeLevel as read in Awake. ResumeGame treats a value above zero as a level in progress
    /// and loads gameplay directly instead of the level select menu.
    /// </summary>
    float timeLevelInProgress = 0.0f;
    float timeSurvivalLevelInProgress = 0.0f;
    TextMesh textServerFullOrDisconnectedFromServer; // this msg is shown in the full screenmessagecollider
    public TextMesh textNetworkNotifications; // used for network info messages
    public TextMesh textSearchingForServers;
    private MenuState menuState = MenuState.MainMenu; // this var is used to keep the state of the entire menu + controlling the action to be taken by player's touches
    public GameObject serverFullGroup; // contains all objects for server full/connection with server lost
    
    // wifi transaction info text
    bool waitingForTransactionToComplete = false;
    public GameObject waitingForTransactionToCompleteBackground;
    public GameObject bobSpinningFace;
    public TextMesh textTransactionInfo;

    /// <summary>
    /// True while DisplayNetworkRelatedMessageFor shows a message. A second request in that time is
    /// dropped, and PollHostList does not turn the searching text back on over it.
    /// </summary>
    bool displayingNetworkMessage = false;

    /// <summary>
    /// Prepares prefs to start the demo at level 10 with a zeroed score, lives lost and power-up
    /// count. The PPT_ keys copy the current PP_ weapons, lives and weapon choice. In a wifi game
    /// the same weapons are also copied to _P2 keys and sent to the other peer, and a server
    /// additionally pushes its campaign-in-progress prefs.
    /// </summary>
    private void SetPlayerPrefsForStartingDemoLevel(bool isWifiNetworkGame)
    {
        EPP.SetInt("PP_KeepScore", 0);
        EPP.SetInt("PP_CurrentLevel", 10);
        EPP.SetInt("PP_Score", 0);
        EPP.SetInt("PP_GameInProgress", 1);
        EPP.SetFloat("PP_TimeLevel", 0.001f);
        EPP.SetInt("PP_PowerUpsNumberPicked", 0);
        EPP.SetInt("PP_LivesLost", 0);
        EPP.SetInt("PPA_PlayerNotHit", 1);
        // Each PPT_ value is read from the matching PP_ key at this moment, with 0 when the key is
        // absent.
        EPP.SetInt("PPT_WeaponA", EPP.GetInt("PP_WeaponA", 0));
        EPP.SetInt("PPT_WeaponB", EPP.GetInt("PP_WeaponB", 0));
        EPP.SetInt("PPT_WeaponC", EPP.GetInt("PP_WeaponC", 0));
        EPP.SetInt("PPT_Lives", EPP.GetInt("PP_Lives", 0));
        EPP.SetInt("PPT_CurrentWeapon", EPP.GetInt("PP_CurrentWeapon", 0));
        if (isWifiNetworkGame)
        {
            EPP.SetInt("PPT_WeaponA_P2", EPP.GetInt("PP_WeaponA", 0));
            EPP.SetInt("PPT_WeaponB_P2", EPP.GetInt("PP_WeaponB", 0));
            EPP.SetInt("PPT_WeaponC_P2", EPP.GetInt("PP_WeaponC", 0));
            // Unlike the player-one copy above, the player-two current weapon defaults to 1 when
            // PP_CurrentWeapon is absent.
            EPP.SetInt("PPT_CurrentWeapon_P2", EPP.GetInt("PP_CurrentWeapon", 1));

            // Sends player one's three weapons, current weapon and total score to every other
            // peer. This runs on both server and client, unlike the server-only push below it.
            networkView.RPC("SendPrefsToClientTempStatsRPC", RPCMode.Others,
                EPP.GetInt("PP_WeaponA", 0), EPP.GetInt("PP_WeaponB", 0), EPP.GetInt("PP_WeaponC", 0),
                EPP.GetInt("PP_CurrentWeapon", 1), EPP.GetInt("PP_TotalScore", 0));
            if (Network.isServer)
            {
                Utils.SendPrefsFromServerToClient(networkView, Utils.PrefsMode.CampaignLevelInProgress);
            }
        }
    }

    /// <summary>
    /// Shows a modal message for at most timeToShow seconds, or until PurchaseComplete clears
    /// waitingForTransactionToComplete. With billing supported it shows the spinning face and the
    /// in-progress text. Otherwise it shows the billing-unsupported text or the no-wifi text,
    /// depending on Utils.IsWifiAvailable. The WaitingForTransactionToComplete state has no case in
    /// UpdateTouch, so touches do nothing until the window closes.
    /// </summary>
    private IEnumerator ShowWaitingForTransactionWindow(bool billingSupported, float timeToShow)
    {
        waitingForTransactionToComplete = true;
        if (billingSupported)
        {
            waitingForTransactionToCompleteBackground.SetActiveRecursively(true);
            textTransactionInfo.gameObject.active = true;
            bobSpinningFace.gameObject.active = true;
            textTransactionInfo.text = Text.TRANSACTION_IN_PROGRESS;
        }
        else
        {
            waitingForTransactionToCompleteBackground.SetActiveRecursively(true);
            textTransactionInfo.gameObject.active = true;
            bobSpinningFace.gameObject.active = false;
            if (Utils.IsWifiAvailable)
            {
                textTransactionInfo.text = Text.BILLING_NOT_SUPPORTED;
            }
            else
            {
                textTransactionInfo.text = Text.NO_WIFI;
            }
        }
        menuState = MenuState.WaitingForTransactionToComplete;
        float waitTimer = timeToShow;
        // Counts down with frame time rather than WaitForSeconds, so the flag is checked every
        // frame. With 6.0 seconds at 30 fps the loop runs about 180 frames, unless
        // PurchaseComplete ends it sooner.
        while (waitingForTransactionToComplete && waitTimer > 0)
        {
            waitTimer -= Time.deltaTime;
            yield return null;
        }
        waitingForTransactionToCompleteBackground.SetActiveRecursively(false);
        textTransactionInfo.gameObject.active = false;
        bobSpinningFace.gameObject.active = false;
        // Returns to ModeSelect whether the wait timed out or the purchase finished. In the second
        // case PurchaseComplete has already rebuilt the mode select group by the time this runs.
        menuState = MenuState.ModeSelect;
    }

    /// <summary>
    /// Public entry point for the billing side when a purchase finishes. It ends the waiting loop
    /// and rebuilds the mode select group, whose signs and bubble text are chosen from
    /// Utils.StoryUnlocked at that moment.
    /// </summary>
    public void PurchaseComplete()
    {
        waitingForTransactionToComplete = false;
        HideArcadeMercenaryGroup();
        MainMenuGroup.SetActiveRecursively(false);
        MainMenuButtonsGroup.SetActiveRecursively(false);
        ShowArcadeMercenarySelectGroup();
    }

    bool serverRequestedDisconnection = false;
    /// <summary>
    /// Set by DisconnectFromServerRPC, so the disconnect that follows keeps the server-full text
    /// instead of the lost-connection text. ClientConnectToServer clears it before each new connect
    /// from the list.
    /// </summary>
    private void OnDisconnectedFromServer(NetworkDisconnection info)
    {
        if (Network.isClient && InputGUI.hitCollider != characterSelectBackButton && !serverRequestedDisconnection) // if hitting the back button or server has disconnected because of max client reached leave this text
        {
            // mustDisconnectFromServer is static, so it keeps its value across scene loads.
            // UpdateTouch turns it into a forced input, which the CharacterSelect case handles
            // with BA_CharacterSelect_Back.
            textServerFullOrDisconnectedFromServer.text = Text.SERVER_HAS_DISCONNECTED;
            mustDisconnectFromServer = true;
            Utils.otherNetworkDeviceName = string.Empty;
        }
    }
    /// <summary>
    /// Server side: if the client leaves while the host is still on character select, the host goes
    /// back to waiting. It shows the IP button again and restarts broadcasting so another client
    /// can find it.
    /// </summary>
    private void OnPlayerDisconnected(NetworkPlayer player)
    {
        if (Network.connections.Length < 2 && menuState == MenuState.CharacterSelect)
        {
            SelectPlayerOneTwoText.text = Utils.otherNetworkDeviceName + " disconnected";
            SelectPlayerOneTwoText.text += "\nWaiting for client to connect";
            Utils.otherNetworkDeviceName = string.Empty;
            ShowServerIPInfo();
            StartBroadCastingServerInfo();
        }
    }

    /// <summary>
    /// Only the host of a network game gets this button. WaitForGameStart fills its text with this
    /// device's IP when it is touched.
    /// </summary>
    private void ShowServerIPInfo()
    {
        if (Utils.IsNetworkGame && Network.isServer)
        {
            buttonShowServerInfo.gameObject.SetActiveRecursively(true);
            buttonShowServerInfo.transform.GetChild(0).animation.Play("appear");
        }
    }

    /// <summary>
    /// Server callback for a new client. Broadcasting stops once a client is in. A locked-story
    /// DemoArcade server sets up demo prefs and sends save-slot prefs; every mode other than
    /// DemoArcade sends survival prefs. WaitForClientDetails then waits for the client's device
    /// name.
    /// </summary>
    private void OnPlayerConnected(NetworkPlayer player)
    {
        if (Network.connections.Length > 1) // shouldn't happen, but should be checked 
        {
            // tell player he couldn't join the server, and disconnect him
            networkView.RPC("DisconnectFromServerRPC", player);
        }
        else
        {
            lanBroadcastService.StopBroadCasting(); // we don't broadcast server after one client is connected.
            if (serverCreatedGameMode == GameMode.DemoArcade)
            {
                if (!Utils.StoryUnlocked)
                {
                    SetPlayerPrefsForStartingDemoLevel(true);
                    Utils.SendPrefsFromServerToClient(networkView, Utils.PrefsMode.CampaignSaveSlot); // these prefs are sent to pass enemy stats, it makes the game backwards compatible
                }
            }
            else
            {
                Utils.SendPrefsFromServerToClient(networkView, Utils.PrefsMode.Survival);
            }
            StartCoroutine(WaitForClientDetails());
        }
    }

    /// <summary>
    /// Checks every frame until SendDeviceNameRPC fills Utils.otherNetworkDeviceName, then hides
    /// the IP button and greets the client by that name.
    /// </summary>
    private IEnumerator WaitForClientDetails()
    {
        while (Utils.otherNetworkDeviceName.Equals(string.Empty)) // wait until client reveal its device name, needed to greet it
        {
            yield return null;
        }
        buttonShowServerInfo.gameObject.SetActiveRecursively(false);
        SelectPlayerOneTwoText.gameObject.active = true;
        SelectPlayerOneTwoText.text = Utils.otherNetworkDeviceName + " connected";
        SelectPlayerOneTwoText.text += "\nWaiting For Client To Choose Character";
    }
    /// <summary>
    /// Brings the options icons in, half of buttonAppearTime apart. sfxButton is not hidden first,
    /// so it only replays its appear animation. The tell-friend icon appears only when BundleLoader
    /// reports at least one bundle left to download.
    /// </summary>
    private IEnumerator ShowOptionsButtons()
    {
        if (Utils.PlaystationPhone)
        {
            ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, boundsMusicNode);
        }
        // escapeColliderNode is the button InputGUI acts on for the back key, so it is set before
        // any icon shows.
        escapeColliderNode = boundsOptionsBackNode;
        // hide all buttons initially
        musicButton.SetActiveRecursively(false);
        optionsBackButton.SetActiveRecursively(false);
        showPadsButton.SetActiveRecursively(false);
        creditsButton.SetActiveRecursively(false);
        tellFriendButton.SetActiveRecursively(false);
        // show buttons one after another
        sfxButton.animation.Play("appear");
        yield return new WaitForSeconds(buttonAppearTime / 2.0f);

        showPadsButton.SetActiveRecursively(true);
        showPadsButton.animation.Play("appear");
        musicButton.SetActiveRecursively(true);
        musicButton.animation.Play("appear");
        yield return new WaitForSeconds(buttonAppearTime / 2.0f);

        creditsButton.SetActiveRecursively(true);
        creditsButton.animation.Play("appear");
        yield return new WaitForSeconds(buttonAppearTime / 2.0f);

        optionsBackButton.SetActiveRecursively(true);
        optionsBackButton.animation.Play("appear");
        if (BundleLoader.CheckNumberOfBundlesToDownload() != 0)
        {
            tellFriendButton.SetActiveRecursively(true);
            tellFriendButton.animation.Play("appear");
        }
        yield return null;
    }

    /// <summary>
    /// Hands every save widget to Utils.ShowSavedGames, which fills the story and survival autosave
    /// rectangles and slots 1 to 4. saveSlotActive is passed by ref, so that call can change it.
    /// </summary>
    private void ShowLoadMenu()
    {
        if (Utils.PlaystationPhone)
        {
            ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, autosaveSlotStoryRectangleNode);
        }
        escapeColliderNode = saveBackButtonNode;
        Utils.ShowSavedGames(saveGameMenuGroup, emptySlotStory,
            timeLevelInProgress, autosaveSlotStoryHeaderText, autosaveSlotStoryText, autosaveSlotStoryThumb,
            emptySlotSurvival, autosaveSlotSurvivalHeaderText, autosaveSlotSurvivalText,
            timeSurvivalLevelInProgress, autosaveSlotSurvivalThumb, ref saveSlotActive, saveSlotHeaderText,
            saveSlotText, saveSlotThumb, emptySlots,
            saveGameOverwriteGroupSlot, saveGameOverwriteGroupBlack);
    }

    /// <summary>
    /// Runs before StartMenu and sets up everything UpdateTouch later relies on: billing init, the
    /// navigation graph, the GUI font, the manual IP rectangle and its default text, network
    /// limits, cached lobby widgets, the lobby delegate, saved toggles and save flags. Some steps
    /// depend on earlier ones: the child icons are cached before their colours are set, and
    /// showLoadMenu is known before the join button is moved.
    /// </summary>
    private void Awake()
    {
        Utils.BillingSupported = Utils.BillingSupportedEnum.NOTSET;
        InAppBilling.Init("InAppBillingObject", "ServerResponse");
        
        InitButtonKeysNavigation();

        // A width over 480 pixels picks the larger font: a width of 960 gets iphone4Font, while
        // 480 gets normalIphoneFont. If the chosen font is unassigned, the skin keeps its current
        // font.
        if (Screen.width > 480) // retina displays require larger fonts
        {
            if (iphone4Font)
            {
                guiSkinConnect.textField.font = iphone4Font;
            }
        }
        else
        {
            if (normalIphoneFont)
            {
                guiSkinConnect.textField.font = normalIphoneFont;
            }
        }

        SetIPFieldBounds();
        // The manual IP field starts with the last IP that connected, or with this device's own
        // address if none was saved.
        manualConnectionServerIP = EPP.GetString("PP_LastUsedIP", Network.player.ipAddress);

        // Turns on sending for network group 0.
        Network.SetSendingEnabled(0, true);
        Network.maxConnections = MAX_PLAYERS_PER_GAME; // 1 server + 1 client = 2 connections
        CacheReferencesWifiLocal();
        delegateJoinServer = new LanBroadcastService.delJoinServer(OnJoinedServer);
        hostInfoMessagesReceived = new List<HostInfo>();
        StartCoroutine(GetInfoAboutWifiFromSiteAndConstantlyCheckForWifi()); // get "about wifi" info from the server
        Utils.SetScreenOrientation(false); // the user can click around with his finger and a wrong screen orientation shows up
        if (EPP.GetInt("PP_JohnGoreUnlocked", 0) == 0) // check if goregore is already unlocked
        {
            johnGoreLocked = true;
        }
        else
        {
            johnGoreLocked = false;
        }

        // cache references to childs, since those particular buttons won't just have a "clicked" animation, it also changes shape when touched. this is too complex to process with only one animation.
        // using the code makes it easier to handle different states
        // child (0) is the button itself
        musicButton = boundsMusic.transform.GetChild(0).gameObject;
        sfxButton = boundsSfx.transform.GetChild(0).gameObject;
        showPadsButton = boundsShowPads.transform.GetChild(0).gameObject;
        tellFriendButton = boundsTellFriend.transform.GetChild(0).gameObject;
        creditsButton = boundsCredits.transform.GetChild(0).gameObject;
        optionsBackButton = boundsOptionsBack.transform.GetChild(0).gameObject;

        // Missing keys default to 1, so music, sound effects and pads start switched on for a new
        // install.
        Utils.musicOn = (EPP.GetInt("PP_MusicOn", 1) == 1);
        Utils.sfxOn = (EPP.GetInt("PP_SfxOn", 1) == 1);
        showPads = (EPP.GetInt("PP_ShowPads", 1) == 1);

        survivalInProgress = (EPP.GetInt("PPS_SurvivalInProgress", 0) == 1);
        gameInProgress = (EPP.GetInt("PP_GameInProgress", 0) == 1);
        saveSlotActive[1] = (EPP.GetInt("PP_SaveSlot1", 0) == 1);
        saveSlotActive[2] = (EPP.GetInt("PP_SaveSlot2", 0) == 1);
        saveSlotActive[3] = (EPP.GetInt("PP_SaveSlot3", 0) == 1);
        saveSlotActive[4] = (EPP.GetInt("PP_SaveSlot4", 0) == 1);

        timeLevelInProgress = EPP.GetFloat("PP_TimeLevel", 0.0f);
        timeSurvivalLevelInProgress = EPP.GetFloat("PPS_TimeLevel", 0.0f);
        if (survivalInProgress || gameInProgress || saveSlotActive[1] || saveSlotActive[2] || saveSlotActive[3] || saveSlotActive[4]) // if any gameprefs exist, show button save load in the menu
        {
            showLoadMenu = true;
        }

        // Starts an asynchronous load only if the music bundle was already downloaded; otherwise
        // MusicPlayer keeps whatever clip it already has.
        LoadMusicFromAssetBundle();

        // Green means on and red means off for all three toggle icons. The OptionsMenu case in
        // UpdateTouch sets the same colours when they are toggled.
        if (Utils.musicOn)
        {
            musicButton.renderer.material.SetColor("_Color", Color.green);
        }
        else
        {
            MusicPlayer.audio.Stop();
            musicButton.renderer.material.SetColor("_Color", Color.red);
        }
        if (Utils.sfxOn)
        {
            sfxButton.renderer.material.SetColor("_Color", Color.green);
        }
        else
        {
            sfxButton.renderer.material.SetColor("_Color", Color.red);
        }
        if (showPads)
        {
            showPadsButton.renderer.material.SetColor("_Color", Color.green);
        }
        else
        {
            showPadsButton.renderer.material.SetColor("_Color", Color.red);
        }
        StartCoroutine(StartMenu()); // show buttons

        if (!showLoadMenu)
        {
            buttonJoinGame.transform.position = buttonLoadGame.transform.position; // if we are not showing the load game button(case where player hasn't played the game at all), move the join game button closer to the new game button
        }
    }

    // colliders are touch detection within the unity editor, its touch areas.
    private ColliderNode currentColliderNode = null;  // root of the tree traversed with arrow keys on the playstation version
    private ColliderNode escapeColliderNode = null; // button that is acted upon when back key is pressed on playstation version
    // these nodes are only for the playstation version - keeps the graph of moves based on arrow buttons
    private ColliderNode ArcadeMercenarySurvivalButtonNode;
    private ColliderNode ArcadeMercenaryBackButtonNode;
    private ColliderNode characterSelectBackButtonNode;
    private ColliderNode buttonConnectToIpAddressNode;
    private ColliderNode buttonManualConnectNode;
    private ColliderNode buttonShowServerInfoNode;
    private ColliderNode buttonNewGameNode;
    private ColliderNode buttonJoinGameNode;
    private ColliderNode buttonLoadGameNode;
    private ColliderNode buttonOptionsNode;
    private ColliderNode buttonAchievementsNode;
    private ColliderNode buttonQuitNode;
    private ColliderNode buttonSinglePlayerNode;
    private ColliderNode buttonMultiPlayerNode;
    private ColliderNode buttonOnlineNode;
    private ColliderNode SurvivalButtonClassicNode;
    private ColliderNode SurvivalButtonWaveNode;
    private ColliderNode GameInProgressYesNode;
    private ColliderNode GameInProgressNoNode;
    private ColliderNode autosaveSlotStoryRectangleNode;
    private ColliderNode autosaveSlotSurvivalRectangleNode;
    private ColliderNode saveBackButtonNode;
    private ColliderNode boundsMusicNode;
    private ColliderNode boundsSfxNode;
    private ColliderNode boundsShowPadsNode;
    private ColliderNode boundsCreditsNode;
    private ColliderNode boundsOptionsBackNode;
    private ColliderNode characterSantaNode;
    private ColliderNode characterBobNode;
    private ColliderNode characterMiniGoreNode;
    private ColliderNode characterScottishNode;
    private ColliderNode boundsHardNode;
    private ColliderNode boundsEasyNode;
    private ColliderNode boundsArcadeNode;
    private ColliderNode boundsMercenaryNode;
    private ColliderNode boundsDiffBackNode;

    private ColliderNode[] saveSlotRectangleNode;
    private ColliderNode[] saveGameOverwriteYesSlotNode;
    private ColliderNode[] saveGameOverwriteNoSlotNode;
    private ColliderNode[] hostsListButtonCollidersNode;

    /// <summary>
    /// Selection callbacks for the easy and hard nodes: key focus shows the matching gradient, and
    /// losing focus hides it. The collider argument fits the delegate signature and is not read.
    /// </summary>
    private void FocusEasyDifficulty(Collider easyCollider)
    {
        DifficultyEasyGradientMesh.enabled = true;
    }
    private void UnfocusEasyDifficulty(Collider easyCollider)
    {
        DifficultyEasyGradientMesh.enabled = false;
    }
    private void FocusHardDifficulty(Collider hardCollider)
    {
        DifficultyHardGradientMesh.enabled = true;
    }
    private void UnfocusHardDifficulty(Collider hardCollider)
    {
        DifficultyHardGradientMesh.enabled = false;
    }
    /// <summary>
    /// Builds the arrow-key graph used when Utils.PlaystationPhone is true.
    /// ColliderNode.ClearColliderNodesList runs first so the static node list holds only this
    /// scene's nodes. Each SetNeighbours call takes four nodes, and null marks a direction with no
    /// move. Several BA_ coroutines rewire some of these links later to suit the screen in view.
    /// </summary>
    void InitButtonKeysNavigation()
    {
        ColliderNode.ClearColliderNodesList();
        // - create colliderNodes
        ArcadeMercenarySurvivalButtonNode = new ColliderNode(ArcadeMercenarySurvivalButton);
        ArcadeMercenaryBackButtonNode = new ColliderNode(ArcadeMercenaryBackButton);
        characterSelectBackButtonNode = new ColliderNode(characterSelectBackButton);
        buttonConnectToIpAddressNode = new ColliderNode(buttonConnectToIpAddress);
        buttonManualConnectNode = new ColliderNode(buttonManualConnect);
        buttonShowServerInfoNode = new ColliderNode(buttonShowServerInfo);
        buttonNewGameNode = new ColliderNode(buttonNewGame);
        buttonJoinGameNode = new ColliderNode(buttonJoinGame);
        buttonLoadGameNode = new ColliderNode(buttonLoadGame);
        buttonOptionsNode = new ColliderNode(buttonOptions);
        buttonAchievementsNode = new ColliderNode(buttonCrystal);
        buttonQuitNode = new ColliderNode(buttonLeaderboards);
        buttonSinglePlayerNode = new ColliderNode(buttonSinglePlayer);
        buttonMultiPlayerNode = new ColliderNode(buttonMultiPlayer);
        buttonOnlineNode = new ColliderNode(buttonOnline);
        SurvivalButtonClassicNode = new ColliderNode(SurvivalButtonClassic);
        SurvivalButtonWaveNode = new ColliderNode(SurvivalButtonWave);
        GameInProgressYesNode = new ColliderNode(GameInProgressYes);
        GameInProgressNoNode = new ColliderNode(GameInProgressNo);
        autosaveSlotStoryRectangleNode = new ColliderNode(autosaveSlotStoryRectangle);
        autosaveSlotSurvivalRectangleNode = new ColliderNode(autosaveSlotSurvivalRectangle);
        saveBackButtonNode = new ColliderNode(saveBackButton);
        boundsMusicNode = new ColliderNode(boundsMusic);
        boundsSfxNode = new ColliderNode(boundsSfx);
        boundsShowPadsNode = new ColliderNode(boundsShowPads);
        boundsCreditsNode = new ColliderNode(boundsCredits);
        boundsOptionsBackNode = new ColliderNode(boundsOptionsBack);
        characterSantaNode = new ColliderNode(characterSanta);
        characterBobNode = new ColliderNode(characterBob);
        characterMiniGoreNode = new ColliderNode(characterMiniGore);
        characterScottishNode = new ColliderNode(characterScottish);
        boundsHardNode = new ColliderNode(boundsHard);
        boundsEasyNode = new ColliderNode(boundsEasy);
        boundsArcadeNode = new ColliderNode(boundsArcade);
        boundsMercenaryNode = new ColliderNode(boundsMercenary);
        boundsDiffBackNode = new ColliderNode(boundsDiffBack);


        // The save arrays use indexes 1 to 4 to match saveSlotActive, so element 0 of each node
        // array stays null. The lines below index 1 to 4 directly, so each of these inspector
        // arrays needs at least five entries.
        saveSlotRectangleNode = new ColliderNode[saveSlotRectangle.Length];
        saveGameOverwriteNoSlotNode = new ColliderNode[saveGameOverwriteNoSlot.Length];
        saveGameOverwriteYesSlotNode = new ColliderNode[saveGameOverwriteYesSlot.Length];
        hostsListButtonCollidersNode = new ColliderNode[hostsListButtonColliders.Length];

        // Starts at 1; slot 0 gets no node.
        for (int i = 1; i < saveSlotRectangle.Length; i++)
        {
            saveSlotRectangleNode[i] = new ColliderNode(saveSlotRectangle[i]);
            saveGameOverwriteNoSlotNode[i] = new ColliderNode(saveGameOverwriteNoSlot[i]);
            saveGameOverwriteYesSlotNode[i] = new ColliderNode(saveGameOverwriteYesSlot[i]);
        }
        for(int i = 0; i < hostsListButtonCollidersNode.Length; i++)
        {
            hostsListButtonCollidersNode[i] = new ColliderNode(hostsListButtonColliders[i]);
        }
        // - init node neighbours
        // first line, main menu buttons
        buttonSinglePlayerNode.SetNeighbours(buttonQuitNode, buttonMultiPlayerNode, null, buttonNewGameNode);
        buttonMultiPlayerNode.SetNeighbours(buttonSinglePlayerNode, buttonOptionsNode, null, buttonLoadGameNode);
        buttonOptionsNode.SetNeighbours(buttonMultiPlayerNode, buttonAchievementsNode, null, buttonJoinGameNode);
        buttonAchievementsNode.SetNeighbours(buttonOptionsNode, buttonQuitNode, null, buttonOnlineNode);
        buttonQuitNode.SetNeighbours(buttonAchievementsNode, buttonSinglePlayerNode, null, buttonOnlineNode);
        // second line, buttons that accompany single, multi, online, gamescreen
        buttonNewGameNode.SetNeighbours(buttonOnlineNode, buttonLoadGameNode, buttonSinglePlayerNode, null);
        buttonLoadGameNode.SetNeighbours(buttonNewGameNode, buttonJoinGameNode, buttonMultiPlayerNode, buttonNewGameNode);
        buttonJoinGameNode.SetNeighbours(buttonLoadGameNode, buttonOnlineNode, buttonOptionsNode, null);
        buttonOnlineNode.SetNeighbours(buttonJoinGameNode, buttonNewGameNode, buttonAchievementsNode, null);

        // wifi game lobby
        buttonConnectToIpAddressNode.SetNeighbours(hostsListButtonCollidersNode[0], hostsListButtonCollidersNode[1], buttonSinglePlayerNode, buttonManualConnectNode);
        buttonManualConnectNode.SetNeighbours(buttonConnectToIpAddressNode, hostsListButtonCollidersNode[1], buttonSinglePlayerNode, buttonConnectToIpAddressNode);
        hostsListButtonCollidersNode[0].SetNeighbours(hostsListButtonCollidersNode[1], null, buttonOptionsNode, buttonManualConnectNode); // difference with manual and lobby info is that manual has two nodes vertically and the hosts is one node horizontally
        hostsListButtonCollidersNode[1].SetNeighbours(buttonManualConnectNode, hostsListButtonCollidersNode[0], buttonSinglePlayerNode, hostsListButtonCollidersNode[0]);

        // options menu
        boundsMusicNode.SetNeighbours(null, boundsOptionsBackNode, null, boundsSfxNode);
        boundsSfxNode.SetNeighbours(null, boundsCreditsNode, boundsMusicNode, boundsShowPadsNode);
        boundsShowPadsNode.SetNeighbours(null, null, boundsSfxNode, null);
        boundsCreditsNode.SetNeighbours(boundsSfxNode, null, boundsOptionsBackNode, null);
        boundsOptionsBackNode.SetNeighbours(boundsMusicNode, null, null, boundsCreditsNode);
        // mode select arcade mercenary
        boundsArcadeNode.SetNeighbours(null, ArcadeMercenaryBackButtonNode, null, ArcadeMercenarySurvivalButtonNode);
        boundsMercenaryNode.SetNeighbours(null, null, ArcadeMercenarySurvivalButtonNode, null);
        ArcadeMercenarySurvivalButtonNode.SetNeighbours(null, null, boundsArcadeNode, boundsMercenaryNode);
        ArcadeMercenaryBackButtonNode.SetNeighbours(boundsArcadeNode, null, null, ArcadeMercenarySurvivalButtonNode);
        // game in progress
        GameInProgressYesNode.SetNeighbours(null, null, null, GameInProgressNoNode);
        GameInProgressNoNode.SetNeighbours(null, null, GameInProgressYesNode, null);
        // survival mode
        SurvivalButtonClassicNode.SetNeighbours(null, ArcadeMercenaryBackButtonNode, ArcadeMercenaryBackButtonNode, SurvivalButtonWaveNode);
        SurvivalButtonWaveNode.SetNeighbours(null, null, SurvivalButtonClassicNode, null);
        // character select
        characterSelectBackButtonNode.SetNeighbours(characterBobNode, null, null, characterBobNode);
        characterBobNode.SetNeighbours(buttonShowServerInfoNode, characterSelectBackButtonNode, characterSelectBackButtonNode, characterScottishNode);
        characterScottishNode.SetNeighbours(buttonShowServerInfoNode, null, characterBobNode, characterMiniGoreNode);
        characterMiniGoreNode.SetNeighbours(buttonShowServerInfoNode, null, characterScottishNode, characterSantaNode);
        characterSantaNode.SetNeighbours(buttonShowServerInfoNode, null, characterMiniGoreNode, null);
        buttonShowServerInfoNode.SetNeighbours(null, characterBobNode, null, null);
        // difficulty select
        boundsHardNode.SetNeighbours(boundsDiffBackNode, null, boundsEasyNode, null);
        boundsEasyNode.SetNeighbours(boundsDiffBackNode, null, null, boundsHardNode);
        boundsDiffBackNode.SetNeighbours(null, boundsEasyNode, null, boundsHardNode);
        // survival load menu
        autosaveSlotStoryRectangleNode.SetNeighbours(saveBackButtonNode, saveSlotRectangleNode[1], null, autosaveSlotSurvivalRectangleNode);
        autosaveSlotSurvivalRectangleNode.SetNeighbours(saveBackButtonNode, saveSlotRectangleNode[2], autosaveSlotStoryRectangleNode, null);
        saveBackButtonNode.SetNeighbours(null, autosaveSlotStoryRectangleNode, null, autosaveSlotSurvivalRectangleNode);
        // any game mode load menu
        saveGameOverwriteNoSlotNode[1].SetNeighbours(null, null, saveGameOverwriteYesSlotNode[1], null);
        saveGameOverwriteNoSlotNode[2].SetNeighbours(null, null, saveGameOverwriteYesSlotNode[2], null);
        saveGameOverwriteNoSlotNode[3].SetNeighbours(null, null, saveGameOverwriteYesSlotNode[3], null);
        saveGameOverwriteNoSlotNode[4].SetNeighbours(null, null, saveGameOverwriteYesSlotNode[4], null);
        saveGameOverwriteYesSlotNode[1].SetNeighbours(null, null, null, saveGameOverwriteNoSlotNode[1]);
        saveGameOverwriteYesSlotNode[2].SetNeighbours(null, null, null, saveGameOverwriteNoSlotNode[2]);
        saveGameOverwriteYesSlotNode[3].SetNeighbours(null, null, null, saveGameOverwriteNoSlotNode[3]);
        saveGameOverwriteYesSlotNode[4].SetNeighbours(null, null, null, saveGameOverwriteNoSlotNode[4]);
        saveSlotRectangleNode[1].SetNeighbours(autosaveSlotStoryRectangleNode, saveSlotRectangleNode[3], null, saveSlotRectangleNode[2]);
        saveSlotRectangleNode[2].SetNeighbours(autosaveSlotSurvivalRectangleNode, saveSlotRectangleNode[4], saveSlotRectangleNode[1], null);
        saveSlotRectangleNode[3].SetNeighbours(saveSlotRectangleNode[1], null, null, saveSlotRectangleNode[4]);
        saveSlotRectangleNode[4].SetNeighbours(saveSlotRectangleNode[2], null, saveSlotRectangleNode[3], null);

        // grow effect with keys on the wide collider nodes
        saveSlotRectangleNode[1].SetDelegateWhenSelectionOccurs(saveSlotRectangleNode[1].GrowScaleByLittle);
        saveSlotRectangleNode[2].SetDelegateWhenSelectionOccurs(saveSlotRectangleNode[2].GrowScaleByLittle);
        saveSlotRectangleNode[3].SetDelegateWhenSelectionOccurs(saveSlotRectangleNode[3].GrowScaleByLittle);
        saveSlotRectangleNode[4].SetDelegateWhenSelectionOccurs(saveSlotRectangleNode[4].GrowScaleByLittle);
        autosaveSlotStoryRectangleNode.SetDelegateWhenSelectionOccurs(autosaveSlotStoryRectangleNode.GrowScaleByLittle);
        autosaveSlotSurvivalRectangleNode.SetDelegateWhenSelectionOccurs(autosaveSlotSurvivalRectangleNode.GrowScaleByLittle);
        boundsArcadeNode.SetDelegateWhenSelectionOccurs(boundsArcadeNode.GrowScaleByLittle);
        boundsMercenaryNode.SetDelegateWhenSelectionOccurs(boundsMercenaryNode.GrowScaleByLittle);
        ArcadeMercenarySurvivalButtonNode.SetDelegateWhenSelectionOccurs(ArcadeMercenarySurvivalButtonNode.GrowScaleByLittle);

        // highlight the difficulty gradients
        boundsEasyNode.SetDelegateWhenSelectionOccurs(FocusEasyDifficulty);
        boundsEasyNode.SetDelegateWhenDeselectionOccurs(UnfocusEasyDifficulty);
        boundsHardNode.SetDelegateWhenSelectionOccurs(FocusHardDifficulty);
        boundsHardNode.SetDelegateWhenDeselectionOccurs(UnfocusHardDifficulty);

        currentColliderNode = buttonSinglePlayerNode; // the root of the tree traversed by the player with the buttons
    }
    /// <summary>
    /// Converts the IP box collider's world-space size into the GUI rectangle that OnGUI uses.
    /// Height and width come from projecting a point and the same point moved by size.y and then by
    /// size.x, taking the absolute screen difference. The origin is the box position minus half its
    /// size, projected and then flipped, because screen points count y from the bottom and GUI
    /// rects count it from the top: on a 480-high screen, a projected y of 100 becomes 380.
    /// </summary>
    private void SetIPFieldBounds()
    {
        // textfield
        Vector3 aPos = textFieldIPBoundaries.transform.position;
        Vector2 pointA = mainMenuCamera.WorldToScreenPoint(aPos);
        aPos.y += textFieldIPBoundaries.size.y;
        Vector2 pointB = mainMenuCamera.WorldToScreenPoint(aPos);

        // For example, points projected at y 200 and y 240 give a height of 40 pixels.
        int height = (int)Mathf.Abs(pointB.y - pointA.y);

        pointA = mainMenuCamera.WorldToScreenPoint(aPos);
        aPos.x += textFieldIPBoundaries.size.x;
        pointB = mainMenuCamera.WorldToScreenPoint(aPos);

        int widthIP = (int)Mathf.Abs(pointB.x - pointA.x);

        pointA = mainMenuCamera.WorldToScreenPoint(aPos);
        aPos.x += textFieldPortBoundaries.size.x;
        pointB = mainMenuCamera.WorldToScreenPoint(aPos);

        aPos = textFieldIPBoundaries.transform.position;

        aPos.x -= textFieldIPBoundaries.size.x / 2;
        aPos.y -= textFieldIPBoundaries.size.y / 2;
        pointA = mainMenuCamera.WorldToScreenPoint(aPos);

        int x = (int)pointA.x;
        // Flip from screen space, where y grows upward, to GUI space, where y grows downward from
        // the top of the screen.
        int y = Screen.height - (int)pointA.y;

        textFieldIPBounds = new Rect(x, y, widthIP, height);
    }
    /// <summary>
    /// Reuses the server-full overlay for purchase and version messages. Setting
    /// AskingToBuyFullVersion means the next touch anywhere closes the overlay and opens mode
    /// select.
    /// </summary>
    private void ShowPurchaseRequiredMessage(string messageToShow)
    {
        Utils.PlaySoundClip(audio, soundClickError);
        textServerFullOrDisconnectedFromServer.text = messageToShow;
        serverFullGroup.SetActiveRecursively(true);
        menuState = MenuState.AskingToBuyFullVersion;
    }

    /// <summary>
    /// Static, so it keeps its value across scene loads. StartMenu, OnDisconnectedFromServer,
    /// UpdateTouch and BA_CharacterSelect_Back set it, read it or clear it.
    /// </summary>
    public static bool mustDisconnectFromServer = false;
    /// <summary>
    /// The entry coroutine started from Awake. It shows any pending disconnect message, waits for
    /// the button animation, jumps to mode select if the prefs ask for that, and only then starts
    /// the endless UpdateTouch loop, so touches are not handled while the buttons are still
    /// appearing.
    /// </summary>
    private IEnumerator StartMenu()
    {
        if (mustDisconnectFromServer) // player lost connection due to server disconnect
        {
            mustDisconnectFromServer = false;
            textServerFullOrDisconnectedFromServer.text = Text.DISCONNECTED_FROM_SERVER;
            serverFullGroup.SetActiveRecursively(true);
            menuState = MenuState.ServerFull;
            Utils.otherNetworkDeviceName = string.Empty;
        }
        yield return StartCoroutine(ShowMainMenuButtons());
        if (EPP.GetInt("PP_ShouldStartAtModeSelectMenu", 0) == 1) // after buying full version
        {
            MainMenuButtonsGroup.SetActiveRecursively(false);
            MainMenuGroup.SetActiveRecursively(false);
            ShowArcadeMercenarySelectGroup();
            // Cleared after use so the jump to mode select happens once.
            EPP.SetInt("PP_ShouldStartAtModeSelectMenu", 0);
        }
        StartCoroutine(UpdateTouch());
    }

    /// <summary>
    /// Hides the top row, then reveals the buttons one at a time, buttonAppearTime apart. With 0.1
    /// s that is 0.3 s of waiting without buttonLeaderboards and 0.4 s with it. buttonLeaderboards
    /// may be unassigned and is tested before use. It also resets mainMenuMode, so the second-row
    /// handling in UpdateTouch starts from the top level.
    /// </summary>
    private IEnumerator ShowMainMenuButtons()
    {
        if (Utils.PlaystationPhone)
        {
            ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, buttonSinglePlayerNode);
        }
        mainMenuMode = MainMenuMode.MainMenu;
        // hide all buttons initially
        buttonMultiPlayer.gameObject.SetActiveRecursively(false);
        buttonOptions.gameObject.SetActiveRecursively(false);
        buttonCrystal.gameObject.SetActiveRecursively(false);
        if (buttonLeaderboards)
        {
            buttonLeaderboards.gameObject.SetActiveRecursively(false);
        }

        buttonSinglePlayer.gameObject.SetActiveRecursively(true);
        buttonSinglePlayer.transform.GetChild(0).animation.Play("appear");
        yield return new WaitForSeconds(buttonAppearTime);

        buttonMultiPlayer.gameObject.SetActiveRecursively(true);
        buttonMultiPlayer.transform.GetChild(0).animation.Play("appear");
        yield return new WaitForSeconds(buttonAppearTime);

        buttonOptions.gameObject.SetActiveRecursively(true);
        buttonOptions.transform.GetChild(0).animation.Play("appear");
        yield return new WaitForSeconds(buttonAppearTime);

        buttonCrystal.gameObject.SetActiveRecursively(true);
        buttonCrystal.transform.GetChild(0).animation.Play("appear");
        if (buttonLeaderboards)
        {
            yield return new WaitForSeconds(buttonAppearTime);
            buttonLeaderboards.gameObject.SetActiveRecursively(true);
            buttonLeaderboards.transform.GetChild(0).animation.Play("appear");
        }
        yield return null;
    }

    /// <summary>
    /// Called on all peers with RPCMode.All by the client after it picks a survival character, so
    /// host and client both start loading survival gameplay from the same request.
    /// </summary>
    [RPC()]
    private void StartSurvivalLevelRPC()
    {
        StartCoroutine(LoadLevel(LevelToLoad.GamePlaySurvival));
    }

    /// <summary>
    /// Called on all peers with RPCMode.All by the client after it picks a demo character, so host
    /// and client both start loading the campaign gameplay scene.
    /// </summary>
    [RPC()]
    private void StartDemoLevelRPC()
    {
        StartCoroutine(LoadLevel(LevelToLoad.GamePlayCampaign));
    }
    /// <summary>
    /// Used on the host after it picks, so only its own character's label stays visible. The cases
    /// are character ids; an id other than 0, 1, 2 or 6 changes nothing.
    /// </summary>
    private void HideCharacterNames(int selectedCharacter)
    {
        switch (selectedCharacter)
        {
            case 0: // bob
                CharacterTextSanta.gameObject.active = false;
                CharacterTextJohn.gameObject.active = false;
                CharacterTextScottish.gameObject.active = false;
                CharacterTextJohnLocked.gameObject.active = false;
                break;
            case 1: // john gore
                CharacterTextSanta.gameObject.active = false;
                CharacterTextScottish.gameObject.active = false;
                CharacterTextBob.gameObject.active = false;
                break;
            case 6: // santa
                CharacterTextJohn.gameObject.active = false;
                CharacterTextScottish.gameObject.active = false;
                CharacterTextJohnLocked.gameObject.active = false;
                CharacterTextBob.gameObject.active = false;
                break;
            case 2: // scottish
                CharacterTextSanta.gameObject.active = false;
                CharacterTextJohnLocked.gameObject.active = false;
                CharacterTextJohn.gameObject.active = false;
                CharacterTextBob.gameObject.active = false;
                break;
        }
    }

    #region load game unlock songs from asset bundle
    private void LoadMusicFromAssetBundle()
    {
        if (BundleLoader.BundleAlreadyDownloaded((int)BundleLoader.Bundle.Music)) // check if we downloaded the asset bundle already
        {
            StartCoroutine("LoadLocalMusicBundle", "file://" + Application.persistentDataPath + "/" + BundleLoader.assetBundleNames[(int)BundleLoader.Bundle.Music] + ".assetbundle");
        }
    }
    IEnumerator LoadLocalMusicBundle(string fPath)
    {
        WWW www = new WWW(fPath);

        yield return www;

        // The bundle is used only if it loaded without error, is larger than 1000 bytes, and
        // contains the menu theme; if any check fails, the current clip is left alone.
        if (www.error == null && www.size > 1000 && www.assetBundle && www.assetBundle.Contains("GuerillaBobMenuTheme"))
        {
            MusicPlayer.clip = (AudioClip)www.assetBundle.Load("GuerillaBobMenuTheme", typeof(AudioClip));
            if (MusicPlayer.clip != null)
            {
                if (Utils.musicOn)
                {
                    MusicPlayer.audio.Play();
                }
            }
            // Unload(false) frees the bundle but keeps the clip already loaded from it, so
            // MusicPlayer can go on playing it.
            www.assetBundle.Unload(false);
        }
    }
    #endregion
    /// <summary>
    /// Received from the other peer. It closes character select, shows the demo-version purchase
    /// message and drops the connection.
    /// </summary>
    [RPC]
    public void ClientEnteredLevelSelectMenuRPC()
    {
        CharacterSelectMenuGroup.SetActiveRecursively(false);
        ShowPurchaseRequiredMessage(Text.CLIENT_SHOULD_BE_USING_DEMO_VERSION);
        Utils.DisconnectFromServer();
    }
    [RPC]
    public void ClientIsReadyRPC()
    {
    }
    /// <summary>
    /// Continues after a character is picked, branching on characterSelectClickMode. Arcade and
    /// Mercenary save the picks and open difficulty select, except on a network client, which goes
    /// straight to level select. DemoArcade and survival in local wifi first create a server if
    /// there is no connection yet; then the host waits and the client sends its character and
    /// starts the level on both peers. Offline, DemoArcade opens difficulty select and survival
    /// loads directly.
    /// </summary>
    private IEnumerator CharacterSelectionCompleted()
    {
        switch (characterSelectClickMode)
        {
            case GameMode.Arcade:
            case GameMode.Mercenary:
                if (Utils.IsNetworkGame && Network.isClient)
                {
                    StartCoroutine(LoadLevel(LevelToLoad.LevelSelectMenu));
                }
                else
                {
                    EPP.SetInt("PP_Character", playerOneCharacter);
                    if (multiPlayerMode == MultiPlayerMode.SplitScreen)
                    {
                        EPP.SetInt("PP_Character_P2", playerTwoCharacter);
                    }
                    menuState = MenuState.DifficultySelect;
                    if (Utils.PlaystationPhone)
                    {
                        ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, boundsEasyNode);
                    }
                    escapeColliderNode = boundsDiffBackNode;
                    DifficultySelectMenuGroup.SetActiveRecursively(true);
                    CharacterSelectMenuGroup.SetActiveRecursively(false);
                    // Story slides are loaded only for character 0, which matches the StorySlides
                    // path that difficulty select takes for that character.
                    if (playerOneCharacter == 0)
                    {
                        storyTextures[0] = (Texture)Resources.Load("Story1", typeof(Texture));
                        storyTextures[1] = (Texture)Resources.Load("Story2", typeof(Texture));
                        storyTextures[2] = (Texture)Resources.Load("Story3", typeof(Texture));
                        storyTextures[3] = (Texture)Resources.Load("Story4", typeof(Texture));
                    }
                }
                break;
            case GameMode.DemoArcade:
                // A Disconnected peer type means no connection exists yet, so this device becomes
                // the host. A client that already joined has another peer type and skips this
                // block.
                if ((multiPlayerMode == MultiPlayerMode.LocalWifi) && (Network.peerType == NetworkPeerType.Disconnected))
                {
                    EPP.SetInt("PP_Character", playerOneCharacter);
                    EPP.SetInt("PPS_Survival_Mode", 0);
                    EPP.SetInt("PP_Difficulty", 0);
                    EPP.SetInt("PP_Lives", livesEasy);
                    EPP.SetFloat("PP_Health", healthBob);
                    EPP.SetFloat("PP_MaxHealth", healthBob);
                    EPP.SetInt("PP_GameInProgress", 0);
                    // The arguments are whether this is wifi, whether PP_Arcade is 0, and whether
                    // this is split screen.
                    SaveManager.ResetPrefsForNewGame((multiPlayerMode == MultiPlayerMode.LocalWifi), EPP.GetInt("PP_Arcade", 0) == 0, (multiPlayerMode == MultiPlayerMode.SplitScreen));
                    // Written after ResetPrefsForNewGame, so 10 is the level that remains,
                    // whatever that call stored in PP_CurrentLevel.
                    EPP.SetInt("PP_CurrentLevel", 10);

                    CreateWifiServer(characterSelectClickMode);
                    // Yields until OnServerInitialized has started broadcasting, so
                    // Network.isServer below sees the running server.
                    yield return StartCoroutine(WaitForServerToInitialize());
                }
                if (Utils.IsNetworkGame)
                {
                    if (Network.isServer)
                    {
                        SelectPlayerOneTwoText.text = Text.WAITING_FOR_CLIENT_TO_CONNECT;
                        HideCharacterNames(playerOneCharacter);
                        ShowServerIPInfo();
                    }
                    else
                    {
                        Utils.SendPrefsFromClientToServer(networkView, Utils.PrefsMode.CharacterCampaign);
                        // RPCMode.All runs StartDemoLevelRPC on this client too, so both peers
                        // start loading.
                        networkView.RPC("StartDemoLevelRPC", RPCMode.All);
                    }
                    // WaitForGameStart keeps handling the back button and the IP button; only the
                    // back button ends it.
                    yield return StartCoroutine(WaitForGameStart());
                }
                else
                {
                    EPP.SetInt("PP_Character", playerOneCharacter);
                    menuState = MenuState.DifficultySelect;
                    if (Utils.PlaystationPhone)
                    {
                        ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, boundsEasyNode);
                    }
                    escapeColliderNode = boundsDiffBackNode;
                    DifficultySelectMenuGroup.SetActiveRecursively(true);
                    CharacterSelectMenuGroup.SetActiveRecursively(false);
                    if (playerOneCharacter == 0)
                    {
                        storyTextures[0] = (Texture)Resources.Load("Story1", typeof(Texture));
                        storyTextures[1] = (Texture)Resources.Load("Story2", typeof(Texture));
                        storyTextures[2] = (Texture)Resources.Load("Story3", typeof(Texture));
                        storyTextures[3] = (Texture)Resources.Load("Story4", typeof(Texture));
                    }
                }

                break;
            case GameMode.SurvivalClassic:
            case GameMode.SurvivalWave:
                EPP.SetInt("PPS_Character", playerOneCharacter);
                if (multiPlayerMode == MultiPlayerMode.SplitScreen)
                {
                    EPP.SetInt("PPS_Character_P2", playerTwoCharacter);
                }
                if ((multiPlayerMode == MultiPlayerMode.LocalWifi) && (Network.peerType == NetworkPeerType.Disconnected))
                {
                    // PPS_Arcade 0 means classic survival and 1 means wave survival, the same
                    // encoding that ResumeSurvivalGame and SendPrefsToClientSurvivalRPC read.
                    if (characterSelectClickMode == GameMode.SurvivalClassic)
                    {
                        EPP.SetInt("PPS_Arcade", 0);
                    }
                    else
                    {
                        EPP.SetInt("PPS_Arcade", 1);
                    }
                    EPP.SetInt("PPS_Survival_Mode", 1);

                    CreateWifiServer(characterSelectClickMode);
                    yield return StartCoroutine(WaitForServerToInitialize());
                }
                if (Utils.IsNetworkGame)
                {
                    if (Network.isServer)
                    {
                        SelectPlayerOneTwoText.text = Text.WAITING_FOR_CLIENT_TO_CONNECT;
                        HideCharacterNames(playerOneCharacter);
                        ShowServerIPInfo();
                    }
                    else
                    {
                        Utils.SendPrefsFromClientToServer(networkView, Utils.PrefsMode.CharacterSurvival);
                        networkView.RPC("StartSurvivalLevelRPC", RPCMode.All);
                    }
                    yield return StartCoroutine(WaitForGameStart());
                }
                else
                {
                    CharacterSelectMenuGroup.SetActiveRecursively(false);
                    StartCoroutine(StartSurvivalLevel(characterSelectClickMode));
                }
                break;
        }
        // Runs after every branch, replaying the appear animation of the difficulty back button.
        boundsDiffBack.transform.GetChild(0).animation.Play("appear");
        yield return null;
    }
    /// <summary>
    /// Polls input on its own while a network game waits for the other player, independently of
    /// UpdateTouch. The back button leaves through BA_CharacterSelect_Back; the IP button plays its
    /// click and then shows this device's address.
    /// </summary>
    private IEnumerator WaitForGameStart()
    {
        while (true)
        {
            // check for escape key in android
            if (Utils.PlaystationPhone)
            {
                InputGUI.CheckForInputActivity(mainMenuCamera, ref currentColliderNode, escapeColliderNode, audio, soundMenuSwitchButton);
            }
            else
            {
                InputGUI.CheckForInputActivity(mainMenuCamera, escapeColliderNode);
            }
            if (InputGUI.inputActivity)
            {
                if (InputGUI.hitCollider == characterSelectBackButton)
                {
                    yield return StartCoroutine(BA_CharacterSelect_Back());
                    break;
                }
                if (InputGUI.hitCollider == buttonShowServerInfo)
                {
                    yield return StartCoroutine(PlayButtonClickedAnimation(buttonShowServerInfo));
                    buttonShowServerInfo.GetComponentInChildren<TextMesh>().text = "IP: " + Network.player.ipAddress;
                }
            }
            yield return null;
        }
    }

    /// <summary>
    /// Has three outcomes. If showUI is false, both controls are hidden. If showIPFields is also
    /// true, the connect button shows and OnGUI's text field turns on. Otherwise only the
    /// manual-connect button shows. The UI is forced hidden unless both story and survival are
    /// unlocked.
    /// </summary>
    private void ShowManualConnectUI(bool showUI, bool showIPFields)
    {
        if (!(Utils.StoryUnlocked && Utils.SurvivalUnlocked))
        {
            showUI = false;
        }
        if (showUI)
        {
            if (showIPFields)
            {
                enteringManualIP = true;
                buttonConnectToIpAddress.gameObject.SetActiveRecursively(true);
                buttonManualConnect.gameObject.SetActiveRecursively(false);
            }
            else
            {
                enteringManualIP = false;
                buttonConnectToIpAddress.gameObject.SetActiveRecursively(false);
                buttonManualConnect.gameObject.SetActiveRecursively(true);
                buttonManualConnect.transform.GetChild(0).animation.Play("appear");
            }
        }
        else
        {
            enteringManualIP = false;
            buttonConnectToIpAddress.gameObject.SetActiveRecursively(false);
            buttonManualConnect.gameObject.SetActiveRecursively(false);
        }
    }

    /// <summary>
    /// Refreshes the lobby every intervalHostListRefresh seconds while the main menu stays in
    /// wifi-lobby mode. Each pass fills the first maxHostsToDisplay slots from
    /// hostInfoMessagesReceived, hides the rest, then removes entries older than serverSlotTimeout.
    /// When the lobby is left, it hides the UI, clears the list and stops broadcasting, so entering
    /// the lobby again starts with an empty list.
    /// </summary>
    private IEnumerator PollHostList()
    {
        ShowManualConnectUI(true, false);
        while ((menuState == MenuState.MainMenu) && (mainMenuMode == MainMenuMode.WifiLobby))
        {
            bool bLoopedAll = false;
            // With nothing heard yet, the whole slot group is hidden and the searching text shows,
            // unless a network message is on screen.
            if (hostInfoMessagesReceived.Count == 0)
            {
                textSearchingForServers.text = Text.SEARCHING_FOR_HOSTS;
                hostsListButtonColliders[0].transform.parent.gameObject.SetActiveRecursively(false);
                if (!displayingNetworkMessage)
                    textSearchingForServers.gameObject.active = true;
            }
            else
            {
                // disable all colliders, then show them when they are ready
                // not all colliders will get active
                for (int i = hostInfoMessagesReceived.Count; i < maxHostsToDisplay; i++)
                {
                    hostsListButtonColliders[i].gameObject.SetActiveRecursively(false);
                }
                for (int i = 0; (i < hostInfoMessagesReceived.Count) && (i < maxHostsToDisplay); i++)
                {
                    ProcessHostListSlots(i, hostInfoMessagesReceived[i].serverInfo);
                }
                textSearchingForServers.gameObject.active = false;
            }
            // Each removal breaks out of the foreach and the scan starts again. The scan ends when
            // the last entry is reached without a removal, or when the list is empty. Example with
            // a 0.9 s timeout and entries aged 0.2, 1.5 and 0.4 s: the first pass removes the 1.5
            // s entry, and the second pass reaches the 0.4 s entry last and stops.
            while (!bLoopedAll && (hostInfoMessagesReceived.Count > 0))
            {
                foreach (HostInfo hostMessage in hostInfoMessagesReceived)
                {
                    // each host ping time
                    System.DateTime timeNow = System.DateTime.Now;
                    System.TimeSpan duration = timeNow - hostMessage.messageReceivedTime;
                    if (duration.TotalSeconds > serverSlotTimeout)
                    {
                        // the list is modified inside the foreach, so leave it right away
                        hostInfoMessagesReceived.Remove(hostMessage);
                        break;
                    }
                    else
                    {
                        // HostInfo does not override Equals, so this is a reference comparison
                        // that detects the last element of the list.
                        if (hostInfoMessagesReceived[hostInfoMessagesReceived.Count - 1].Equals(hostMessage))
                        {
                            bLoopedAll = true;
                        }
                    }
                }
            }
            // The slots are drawn before expired entries are removed, so a removed host disappears
            // from the screen on the next pass.
            yield return new WaitForSeconds(intervalHostListRefresh);
        }
        Debug.Log("stopped polling host list");
        ShowManualConnectUI(false, false);
        hostInfoMessagesReceived.Clear();
        lanBroadcastService.StopBroadCasting();
        hostsListButtonColliders[0].transform.parent.gameObject.SetActiveRecursively(false);
        textSearchingForServers.gameObject.active = false;
    }

    /// <summary>
    /// Client callback once Network.Connect succeeds. For a host picked from the list, its
    /// broadcast name becomes the other device's name. For a manual connect, the typed IP is used
    /// as the name and saved as PP_LastUsedIP for next time. Then this device's name is sent to the
    /// server, which WaitForClientDetails is waiting for.
    /// </summary>
    private void OnConnectedToServer()
    {
        if (serverConnectedTo != null)
        {
            Utils.otherNetworkDeviceName = serverConnectedTo.serverName;
        }
        else
        {
            // must save this ip, for later in the host info list (server lobby)
            Utils.otherNetworkDeviceName = manualConnectionServerIP;
            EPP.SetString("PP_LastUsedIP", manualConnectionServerIP);
        }
        Utils.SendDeviceNameToConnectedDevice(networkView);
    }

    /// <summary>
    /// Called from OnServerInitialized, and again from OnPlayerDisconnected when a client leaves.
    /// It marks the server ready for WaitForServerToInitialize, builds the '~'-joined announce
    /// string and starts broadcasting. The field order matches what ProcessHostData parses: name,
    /// character, mode, difficulty, max level, score, survival time, wave, port, version.
    /// </summary>
    private void StartBroadCastingServerInfo()
    {
        serverInitialized = true;

        int totalScore = 0;
        // Campaign modes advertise PP_TotalScore and survival modes advertise PPS_Score;
        // ProcessHostListSlots shows that number as a score or as money, depending on the mode.
        switch (serverCreatedGameMode)
        {
            case GameMode.Arcade:
            case GameMode.Mercenary:
            case GameMode.DemoArcade:
                totalScore = EPP.GetInt("PP_TotalScore", 0);
                break;
            case GameMode.SurvivalClassic:
            case GameMode.SurvivalWave:
                totalScore = EPP.GetInt("PPS_Score", 0);
                break;
        }

        int maxLevelUnlocked = 0; // max level unlocked on campaign, not for survival mode
        int levelUnlocked = 0;
        timeSurvivalLevelInProgress = EPP.GetFloat("PPS_TimeLevel", 0.0f);
        int currentWave = EPP.GetInt("PPS_CurrentWave", 1);
        // The result is the highest level from 1 to 7 whose PP_RankLevel value is not Locked (5),
        // or 0 if all seven are locked. Example: ranks 2, 3, 1, 5, 5, 5, 5 give 3.
        for (int i = (int)MissionManager.Mission.MissionSheild; i <= (int)MissionManager.Mission.MissionBossCity; i++)
        {
            levelUnlocked = EPP.GetInt("PP_RankLevel" + i, 0);
            if (levelUnlocked != (int)MissionManager.RankObtained.Locked)
            {
                maxLevelUnlocked = i;
            }
        }

        int difficulty = EPP.GetInt("PP_Difficulty", 0);

        string deviceName = Utils.DeviceName;
        // when we get broadcast info, and it was server DemoArcade we need to convert to arcade (number 1)

        if (serverCreatedGameMode == GameMode.DemoArcade)
        {
            // A demo server advertises mode 1 (Arcade) and maximum level 9. LobbyUpdate lets any
            // client join an Arcade host advertising level 9, even without the story unlocked.
            lanBroadcastService.strToSend = deviceName + "~" + playerOneCharacter.ToString() + "~" + (int)GameMode.Arcade + "~" + difficulty + "~9~" + totalScore + "~" + timeSurvivalLevelInProgress + "~" + currentWave + "~" + Network.player.port + "~" + 14;
        }
        else
        {
            // The last field is the version number 14, the same value LobbyUpdate compares
            // against.
            lanBroadcastService.strToSend = deviceName + "~" + playerOneCharacter.ToString() + "~" + (int)serverCreatedGameMode + "~" + difficulty + "~" + maxLevelUnlocked + "~" + totalScore + "~" + timeSurvivalLevelInProgress + "~" + currentWave + "~" + Network.player.port + "~" + 14;
        }
        lanBroadcastService.StartAnnounceBroadCasting();
    }

    /// <summary>
    /// Unity server callback after InitializeServer succeeds. Broadcasting starts here, so
    /// Network.player.port in the announce string is read once the server is running.
    /// </summary>
    private void OnServerInitialized()
    {
        StartBroadCastingServerInfo();
    }
    /// <summary>
    /// Parses a broadcast such as 'Name~0~4~1~0~2500~95.5~3~25000~14' into hostInfo. Fields 1 to 9
    /// must all parse as numbers, with field 6 parsed as a float; otherwise the method returns and
    /// every field stays as it was. A message with fewer than ten fields also leaves hostInfo
    /// untouched. Difficulty 0 becomes "EASY" and any other value "HARD".
    /// </summary>
    private void ProcessHostData(HostInfo hostInfo, string inputString)
    {
        char[] delimiterChars = { '~' };
        string[] words = inputString.Split(delimiterChars);
        if (words.Length > 9)
        {
            int character, gameMode, difficulty, maxLevelUnlocked, totalScoreOrMoney, currentWave, serverPort, gameVersion;
            float timeSurvival;
            if (!int.TryParse(words[1], out character)
                || !int.TryParse(words[2], out gameMode)
                || !int.TryParse(words[3], out difficulty)
                || !int.TryParse(words[4], out maxLevelUnlocked)
                || !int.TryParse(words[5], out totalScoreOrMoney)
                || !float.TryParse(words[6], out timeSurvival)
                || !int.TryParse(words[7], out currentWave)
                || !int.TryParse(words[8], out serverPort)
                || !int.TryParse(words[9], out gameVersion))
            {
                return;
            }
            hostInfo.serverName = words[0];
            hostInfo.serverCharacter = Utils.CharacterName(character);
            // An integer outside GameMode still casts. ProcessHostListSlots then matches no case
            // and fills only the header before activating the slot.
            hostInfo.serverGameMode = (GameMode)gameMode;
            hostInfo.difficulty = difficulty == 0 ? "EASY" : "HARD";
            hostInfo.maxLevelUnlocked = maxLevelUnlocked;
            hostInfo.totalScoreOrMoney = totalScoreOrMoney;
            hostInfo.timeSurvival = timeSurvival;
            hostInfo.currentWave = currentWave;
            hostInfo.serverPort = serverPort;
            hostInfo.gameVersion = gameVersion;
        }
    }
    /// <summary>
    /// Writes slot i's header, stats text and thumbnail from list entry i; the inputString argument
    /// is not read. Campaign modes use the thumbnail 'Thumb_L' plus the max level, and survival
    /// modes use Thumb_L9. Survival time is shown as mm:ss: a timeSurvival of 125.7 is cast to 125
    /// first, giving 02:05.
    /// </summary>
    private void ProcessHostListSlots(int i, string inputString)
    {
        hostListHeaders[i].text = hostInfoMessagesReceived[i].serverName;
        switch (hostInfoMessagesReceived[i].serverGameMode)
        {
            case GameMode.Arcade:
                hostListStats[i].text = hostInfoMessagesReceived[i].serverCharacter;
                hostListStats[i].text += "\nArcade L" + hostInfoMessagesReceived[i].maxLevelUnlocked + " | " + hostInfoMessagesReceived[i].difficulty + " |";
                hostListStats[i].text += "\n" + hostInfoMessagesReceived[i].totalScoreOrMoney;
                hostListThumbTransforms[i].renderer.material.mainTexture = (Texture)Resources.Load("Thumb_L" + hostInfoMessagesReceived[i].maxLevelUnlocked, typeof(Texture));
                break;
            case GameMode.Mercenary:
                hostListStats[i].text = hostInfoMessagesReceived[i].serverCharacter;
                hostListStats[i].text += "\nMercenary L" + hostInfoMessagesReceived[i].maxLevelUnlocked + " | " + hostInfoMessagesReceived[i].difficulty + " |";
                hostListStats[i].text += "\n$" + hostInfoMessagesReceived[i].totalScoreOrMoney;
                hostListThumbTransforms[i].renderer.material.mainTexture = (Texture)Resources.Load("Thumb_L" + hostInfoMessagesReceived[i].maxLevelUnlocked, typeof(Texture));
                break;
            case GameMode.SurvivalClassic:
                hostListStats[i].text = hostInfoMessagesReceived[i].serverCharacter;
                hostListStats[i].text += "\nClassic Survival " + " | " + string.Format("{0:00}:{1:00}\n", (int)hostInfoMessagesReceived[i].timeSurvival / 60, (int)hostInfoMessagesReceived[i].timeSurvival % 60);
                hostListStats[i].text += "score: " + hostInfoMessagesReceived[i].totalScoreOrMoney;
                hostListThumbTransforms[i].renderer.material.mainTexture = (Texture)Resources.Load("Thumb_L9", typeof(Texture));
                break;
            case GameMode.SurvivalWave:
                hostListStats[i].text = hostInfoMessagesReceived[i].serverCharacter;
                hostListStats[i].text += "\nWave Attack" + " | " + string.Format("{0:00}:{1:00}\n", (int)hostInfoMessagesReceived[i].timeSurvival / 60, (int)hostInfoMessagesReceived[i].timeSurvival % 60);
                hostListStats[i].text += "Wave " + hostInfoMessagesReceived[i].currentWave + " | Money: $" + hostInfoMessagesReceived[i].totalScoreOrMoney;
                hostListThumbTransforms[i].renderer.material.mainTexture = (Texture)Resources.Load("Thumb_L9", typeof(Texture));
                break;
        }
        hostsListButtonColliders[i].gameObject.SetActiveRecursively(true);
    }

    /// <summary>
    /// Handles one lobby touch. The manual-connect button opens the IP field. The connect button
    /// checks the typed IP and dials listenPort. A host slot is checked against what this install
    /// has unlocked before connecting: survival hosts need survival unlocked, and Arcade/Mercenary
    /// hosts need the story unlocked unless they advertise max level 9. Any other mode connects
    /// only if the versions are compatible.
    /// </summary>
    private IEnumerator LobbyUpdate()
    {
        // check for manual connect ui
        if (buttonManualConnect == InputGUI.hitCollider)
        {
            if (Utils.PlaystationPhone)
            {
                ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, buttonConnectToIpAddressNode);
            }
            yield return StartCoroutine(PlayButtonClickedAnimation(buttonManualConnect));
            ShowManualConnectUI(true, true);
            StartCoroutine(DisplayNetworkRelatedMessageFor(3.0f, "Enter Server IP address:", true));
        }
        else
        {
            if (buttonConnectToIpAddress == InputGUI.hitCollider)
            {
                yield return StartCoroutine(PlayButtonClickedAnimation(buttonConnectToIpAddress));
                if (Utils.IsValidIP(manualConnectionServerIP))
                {
                    // Success arrives through OnConnectedToServer; the wait started below watches
                    // only for the server's prefs RPC.
                    Network.Connect(manualConnectionServerIP, listenPort);

                    StartCoroutine(WaitUntilClientReceivesServerPlayerType()); // don't let the game proceed to character select
                }
                else
                {
                    yield return StartCoroutine(DisplayNetworkRelatedMessageFor(2.0f, "Invalid IP address", true));
                }
            }
            else
            {
                for (int i = 0; (i < hostInfoMessagesReceived.Count) && (i < maxHostsToDisplay); i++)
                {
                    if (hostsListButtonColliders[i] == InputGUI.hitCollider)
                    {
                        // clicked on slot i of host list
                        if (hostInfoMessagesReceived[i].serverGameMode == GameMode.SurvivalClassic ||
                            hostInfoMessagesReceived[i].serverGameMode == GameMode.SurvivalWave)
                        {
                            if (Utils.SurvivalUnlocked)
                            {
                                yield return StartCoroutine(ClientConnectToServer(i));
                            }
                            else
                            {
                                ShowPurchaseRequiredMessage(Text.PURCHASE_SURVIVAL_MODE_TO_UNLOCK);
                            }
                        }
                        else
                        if (hostInfoMessagesReceived[i].serverGameMode == GameMode.Arcade ||
                            hostInfoMessagesReceived[i].serverGameMode == GameMode.Mercenary)
                        {
                            if ((hostInfoMessagesReceived[i].maxLevelUnlocked == 9) || Utils.StoryUnlocked)
                            {
                                yield return StartCoroutine(ClientConnectToServer(i));
                            }
                            else
                            {
                                ShowPurchaseRequiredMessage(Text.PURCHASE_STORY_MODE_TO_UNLOCK);
                            }
                        }
                        else
                        if (Utils.CompatibleMultiplayerVersion(14, hostInfoMessagesReceived[i].gameVersion)) // demo only
                        {
                            yield return StartCoroutine(ClientConnectToServer(i));
                        }
                        else
                        {
                            // Decides which side must update: a host below version 14 is told to
                            // update; otherwise this client is.
                            if (14 > hostInfoMessagesReceived[i].gameVersion)
                            {
                                yield return StartCoroutine(DisplayNetworkRelatedMessageFor(2.0f, Text.SERVER_SHOULD_UPDATE_GAME_VERSION, false));
                            }
                            else
                            {
                                yield return StartCoroutine(DisplayNetworkRelatedMessageFor(2.0f, Text.CLIENT_SHOULD_UPDATE_GAME_VERSION, false));
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Stops this device's own discovery broadcast, dials the host's advertised IP and port, and
    /// clears the previous peer name and serverRequestedDisconnection. It remembers the host for
    /// OnConnectedToServer, then waits for the server's character.
    /// </summary>
    private IEnumerator ClientConnectToServer(int i)
    {
        lanBroadcastService.StopBroadCasting();
        Network.Connect(hostInfoMessagesReceived[i].serverIP, hostInfoMessagesReceived[i].serverPort);
        serverRequestedDisconnection = false;
        Utils.otherNetworkDeviceName = string.Empty;
        serverConnectedTo = hostInfoMessagesReceived[i];
        yield return StartCoroutine(PlayButtonClickedAnimation(hostsListButtonColliders[i]));
        StartCoroutine(WaitUntilClientReceivesServerPlayerType()); // not show ready screen this should only happen after char selection
    }
    /// <summary>
    /// Waits up to 4 seconds for serverPlayerType to leave -1, which happens when
    /// SendPrefsToClientCampaignRPC or SendPrefsToClientSurvivalRPC arrives. On success it opens
    /// character select. On timeout it disconnects and shows the timeout message, plus the firewall
    /// hint where that text exists.
    /// </summary>
    private IEnumerator WaitUntilClientReceivesServerPlayerType()
    {
        if (!waitingUntilClientReceivesServerPlayerType)
        {
            waitingUntilClientReceivesServerPlayerType = true;
            float connectionTimedOutTimer = 0.0f;
            StartCoroutine(DisplayNetworkRelatedMessageFor(3.9f, "Connecting...", true));
            while (serverPlayerType == -1)
            {
                connectionTimedOutTimer += Time.deltaTime;
                if (connectionTimedOutTimer > 4.0f)
                {
                    Network.Disconnect();
                    break;
                }
                yield return null;
            }
            // After the break the timer is above 4, so this test separates arriving in time from
            // timing out: prefs that arrive after 1.2 s leave the timer at 1.2, and character
            // select opens.
            if (connectionTimedOutTimer < 4.0f)
            {
                menuState = MenuState.CharacterSelect;
                MainMenuParent.SetActiveRecursively(false);
                ShowCharacterSelectMenu();
            }
            else
            {
                if (checkFirewallText) // atm only android's got this textmesh available
                {
                    StartCoroutine(ShowFireWallText());
                }
                yield return StartCoroutine(DisplayNetworkRelatedMessageFor(3.0f, "Server connection timed out", true));
            }
            waitingUntilClientReceivesServerPlayerType = false;
        }
    }
    /// <summary>
    /// Waits 0.5 s, then shows the firewall hint for 3 s.
    /// </summary>
    private IEnumerator ShowFireWallText()
    {
        yield return new WaitForSeconds(0.5f);
        checkFirewallText.gameObject.active = true;
        yield return new WaitForSeconds(3f);
        checkFirewallText.gameObject.active = false;
    }
    /// <summary>
    /// Finds the server-full text and, for each host slot, its TextHeader, TextStats and
    /// Slot_Short_Thumb children by name. It also sets maxHostsToDisplay to the number of slots,
    /// which PollHostList and LobbyUpdate use as the limit.
    /// </summary>
    private void CacheReferencesWifiLocal()
    {
        textServerFullOrDisconnectedFromServer = (TextMesh)serverFullGroup.transform.Find("Text Server Full").GetComponent(typeof(TextMesh));

        hostListHeaders = new TextMesh[hostsListButtonColliders.Length];
        hostListStats = new TextMesh[hostsListButtonColliders.Length];
        hostListThumbTransforms = new Transform[hostsListButtonColliders.Length];
        maxHostsToDisplay = hostsListButtonColliders.Length;

        for (int i = 0; i < maxHostsToDisplay; i++)
        {
            Transform aTrans;
            aTrans = hostsListButtonColliders[i].transform.Find("TextHeader");
            hostListHeaders[i] = (TextMesh)aTrans.GetComponent(typeof(TextMesh));

            aTrans = hostsListButtonColliders[i].transform.Find("TextStats");
            hostListStats[i] = (TextMesh)aTrans.GetComponent(typeof(TextMesh));

            aTrans = hostsListButtonColliders[i].transform.Find("Slot_Short_Thumb");
            hostListThumbTransforms[i] = aTrans;
        }
    }


    /// <summary>
    /// Sent by the server to a surplus client in OnPlayerConnected. The flag set first tells
    /// OnDisconnectedFromServer to keep the server-full text. The client then resets
    /// serverPlayerType, so a later join waits again, and shows the full-screen message, which the
    /// ServerFull state dismisses.
    /// </summary>
    [RPC()]
    public void DisconnectFromServerRPC()
    {
        serverRequestedDisconnection = true;
        textServerFullOrDisconnectedFromServer.text = Text.SERVER_FULL;
        if (Utils.IsNetworkGame)
        {
            Utils.DisconnectFromServer();
            lanBroadcastService.StopBroadCasting();
        }
        serverPlayerType = -1;
        menuState = MenuState.ServerFull;
        serverFullGroup.SetActiveRecursively(true);
        hostsListButtonColliders[0].transform.parent.gameObject.SetActiveRecursively(false);
    }

    #region prefs serverwifi send from prefs server to client

    #region send character preference rpc
    /// <summary>
    /// Server side: stores the client's survival character as player two.
    /// </summary>
    [RPC()]
    public void SendPrefsToServerCharacterSurvivalRPC(int character)
    {
        EPP.SetInt("PPS_Character_P2", character);
    }
    #endregion

    #region campaign prefs rpc
    /// <summary>
    /// Stores a campaign weapon's purchase flag under PPW_ plus the weapon number, so weapon 3
    /// writes PPW_Weapon3; the survival version below uses PPWS_.
    /// </summary>
    [RPC]
    private void SendPrefsToClientPurchasedWeaponsCampaignRPC(int weaponNumber, int weaponIsPurchased)
    {
        EPP.SetInt("PPW_Weapon" + weaponNumber.ToString(), weaponIsPurchased);
    }
    [RPC]
    private void SendPrefsToClientPurchasedWeaponsSurvivalRPC(int weaponNumber, int weaponIsPurchased)
    {
        EPP.SetInt("PPWS_Weapon" + weaponNumber.ToString(), weaponIsPurchased);
    }
    /// <summary>
    /// Copies one level's rank. StartBroadCastingServerInfo reads these PP_RankLevel keys to find
    /// the highest unlocked level.
    /// </summary>
    [RPC]
    private void SendPrefsToClientLevelRankRPC(int levelNumber, int levelRank)
    {
        EPP.SetInt("PP_RankLevel" + levelNumber.ToString(), levelRank);
    }
    /// <summary>
    /// Client side of the campaign prefs push. Besides storing the host's settings, it sets
    /// serverPlayerType from characterServer, which ends WaitUntilClientReceivesServerPlayerType's
    /// wait. characterSelectClickMode follows the host's mode: Arcade, or Mercenary when
    /// mercenaryMode is 1, if this install has the story; DemoArcade otherwise.
    /// </summary>
    [RPC()]
    public void SendPrefsToClientCampaignRPC(int mercenaryMode, int coOpModeInAutosave,
        int difficulty,
        int totalScore, int currentLevel,
        int characterServer, int weaponA_Client, int weaponB_Client, int weaponC_Client, int currentWeapon_Client, int totalMoneyEarned, int playerNotHit)
    {
        EPP.SetInt("PP_Arcade", mercenaryMode);
        EPP.SetInt("PP_COOP", coOpModeInAutosave); // only relevant for singleplayer games
        EPP.SetInt("PP_Difficulty", difficulty);
        EPP.SetInt("PP_TotalScore", totalScore);
        EPP.SetInt("PP_CurrentLevel", currentLevel);
        EPP.SetInt("PP_CurrentWeapon", currentWeapon_Client);
        EPP.SetInt("PP_WeaponA", weaponA_Client);
        EPP.SetInt("PP_WeaponB", weaponB_Client);
        EPP.SetInt("PP_WeaponC", weaponC_Client);
        // The host's character becomes player two on this client.
        EPP.SetInt("PP_Character_P2", characterServer);
        serverPlayerType = characterServer;
        if (Utils.StoryUnlocked)
        {
            characterSelectClickMode = GameMode.Arcade;
            if (mercenaryMode == 1)
            {
                characterSelectClickMode = GameMode.Mercenary;
                EPP.SetInt("PP_TotalMoneyEarned", totalMoneyEarned);
            }
        }
        else
        {
            characterSelectClickMode = GameMode.DemoArcade;
        }
        EPP.SetInt("PPA_PlayerNotHit", playerNotHit);
    }

    [RPC()]
    public void SendPrefsToClientCampaignInLevelRPC(int currentLevel,
        int score, int keepScore, int gameInProgress,
        int currentRespawn, int damageDone, int extraSpawnedEnemies,
        int scoreMultiplier,
        float timeLevel, int powerUpsFound)
    {
    }
    [RPC()]
    public void SendPrefsToClientTempStatsRPC(int temp_weaponA, int temp_weaponB, int temp_weaponC, int temp_currentWeapon, int temp_totalScore)
    {
    }
    #endregion

    #region server sends prefs to client

    /// <summary>
    /// Server side: stores the client's campaign character as player two.
    /// </summary>
    [RPC()]
    public void SendPrefsToServerCharacterCampaignRPC(int character)
    {
        EPP.SetInt("PP_Character_P2", character);
    }
    [RPC()]
    public void SendPrefsToServerWeaponsCampaignRPC(int weaponA, int weaponB, int weaponC, int currentWeapon, int totalScore)
    {
        Debug.LogError("Called empty RPC");
    }

    [RPC()]
    public void ShowLevelBubbleRPC(int j)
    {
    }
    [RPC()]
    public void HideBubbleRPC(int j)
    {
    }
    #endregion

    #region survival
    /// <summary>
    /// Client side of the survival prefs push. As in the campaign version, setting serverPlayerType
    /// at the end ends the client's wait. survivalWaveMode 1 selects wave survival, which also
    /// grants weapon 1 and copies the host's current wave.
    /// </summary>
    [RPC()]
    public void SendPrefsToClientSurvivalRPC(float survivalHealth, int coOpModeAutosave,
        int survivalWeaponAClient, int survivalWeaponBClient, int survivalWeaponCClient, int survivalCurrentWeaponClient,
        int survivalSpawnEnemiesCurrent, float survivalCurrentDifficulty,
        int survivalScore, int survivalInProgress, float survivalTimeLevel,
        int survivalScoreMultiplier, int survivalWaveMode, int survivalCurrentWave, int survivalCharacterServer)
    {
        EPP.SetFloat("PPS_Health", survivalHealth);
        EPP.SetInt("PPS_WeaponA", survivalWeaponAClient);
        EPP.SetInt("PPS_WeaponB", survivalWeaponBClient);
        EPP.SetInt("PPS_WeaponC", survivalWeaponCClient);
        EPP.SetInt("PPS_CurrentWeapon", survivalCurrentWeaponClient);
        EPP.SetInt("PPS_COOP", coOpModeAutosave);
        EPP.SetInt("PPS_SpawnEnemiesCurrent", survivalSpawnEnemiesCurrent);
        EPP.SetFloat("PPS_CurrentDifficulty", survivalCurrentDifficulty);
        EPP.SetInt("PPS_Score", survivalScore);
        EPP.SetInt("PPS_SurvivalInProgress", survivalInProgress);
        EPP.SetFloat("PPS_TimeLevel", survivalTimeLevel);
        EPP.SetInt("PP_ScoreMultiplierNew", survivalScoreMultiplier);

        EPP.SetInt("PPS_Arcade", survivalWaveMode);
        characterSelectClickMode = GameMode.SurvivalClassic;
        if (survivalWaveMode == 1)
        {
            characterSelectClickMode = GameMode.SurvivalWave;
            EPP.SetInt("PPWS_Weapon1", 1);
            EPP.SetInt("PPS_CurrentWave", survivalCurrentWave);
        }
        EPP.SetInt("PPS_Character_P2", survivalCharacterServer);
        serverPlayerType = survivalCharacterServer;
    }
    #endregion

    #endregion
    /// <summary>
    /// Stores the other peer's device name; WaitForClientDetails on the host waits for this value.
    /// </summary>
    [RPC]
    public void SendDeviceNameRPC(string deviceName)
    {
        Utils.otherNetworkDeviceName = deviceName;
    }

    #region read about wifi
    /// <summary>
    /// A remote load request. It clears LevelStatus.otherPlayerFinishedLoading, which
    /// OtherPlayerStartedLevelRPC sets again, then shows the loading screen and loads the named
    /// level.
    /// </summary>
    [RPC()]
    public void CS_LoadLevel(string aLevel)
    {
        LevelStatus.otherPlayerFinishedLoading = false;
        ShowLoadingScreen();
        Utils.LoadApplicationLevel(aLevel);
    }

    [RPC()]
    public void OtherPlayerStartedLevelRPC()
    {
        LevelStatus.otherPlayerFinishedLoading = true;
    }

    /// <summary>
    /// Downloads the about-wifi text once. On success it updates both the on-screen text and the
    /// PP_TextAboutWifi copy. On error it shows the stored copy, or the built-in text if none was
    /// stored.
    /// </summary>
    IEnumerator GetInfoAboutWifiFromSiteAndConstantlyCheckForWifi()
    {
        // get info from site
        WWW www = new WWW("http://www.gamestudio.example/joining_info_android.txt");
        yield return www;
        if (www.error != null)
        {
            print(www.error);
            textMeshAboutWifi.text = EPP.GetString("PP_TextAboutWifi", Text.ABOUT_WIFI);
        }
        else
        {
            textMeshAboutWifi.text = www.text;
            EPP.SetString("PP_TextAboutWifi", www.text);
        }
    }
    #endregion

    /// <summary>
    /// Hides the menu groups, shows the loading screen and its text, narrows the camera's culling
    /// mask, and shows a random tip. The integer form of Random.Range excludes its upper bound, so
    /// the index is 0 to 15.
    /// </summary>
    private void ShowLoadingScreen()
    {
        SelectPlayerOneTwoText.gameObject.active = false;
        JohnGoreLockedImage.gameObject.SetActiveRecursively(false);
        CharacterTextJohnLocked.gameObject.active = false;
        loadingScreen.gameObject.SetActiveRecursively(true);
        MainMenuGroup.gameObject.SetActiveRecursively(false);
        saveGameMenuGroup.gameObject.SetActiveRecursively(false);
        CharacterSelectGroup.gameObject.SetActiveRecursively(false);
        LoadingText.gameObject.active = true;
        mainMenuCamera.cullingMask = 33554432; // layer named MainMenuCullLayer

        int tipIndex = Random.Range(0, 16);
        Utils.ShowTip(tips, tipIndex);
    }
    /// <summary>
    /// The last step before leaving the menu. It records whether the host started a demo, writes
    /// the split-screen and co-op flags for the chosen multiplayer mode, then loads the scene. Both
    /// gameplay targets load 'GamePlay' and differ only in PPS_Survival_Mode. Level select loads
    /// 'LevelSelectMenu' when the story is unlocked and 'GamePlay' otherwise.
    /// </summary>
    private IEnumerator LoadLevel(LevelToLoad levelToLoad)
    {
        if ((levelToLoad == LevelToLoad.GamePlayCampaign) && Network.isServer && (serverCreatedGameMode == GameMode.DemoArcade))
        {
            Utils.ServerStartedDemoLevel = true;
        }
        else
        {
            Utils.ServerStartedDemoLevel = false;
        }

        switch (multiPlayerMode)
        {
            case MultiPlayerMode.SinglePlayer:
                EPP.SetInt("PP_Split_Screen", 0);
                EPP.SetInt("PP_Network_COOP", 0);
                // Co-op is stored separately for survival (PPS_COOP) and campaign (PP_COOP), and
                // only the key for the mode being loaded is written.
                if (levelToLoad == LevelToLoad.GamePlaySurvival)
                {
                    EPP.SetInt("PPS_COOP", 0);
                }
                else
                {
                    EPP.SetInt("PP_COOP", 0);
                }
                break;
            case MultiPlayerMode.SplitScreen:
                EPP.SetInt("PP_Split_Screen", 1);
                if (levelToLoad == LevelToLoad.GamePlaySurvival)
                {
                    EPP.SetInt("PPS_COOP", 1);
                }
                else
                {
                    EPP.SetInt("PP_COOP", 1);
                }
                EPP.SetInt("PP_Network_COOP", 0);
                break;
            case MultiPlayerMode.LocalWifi:
                lanBroadcastService.StopBroadCasting();
                EPP.SetInt("PP_Split_Screen", 0);
                // Cleared before loading so the gameplay scene starts out assuming the other peer
                // has not finished loading.
                LevelStatus.otherPlayerFinishedLoading = false;
                if (levelToLoad == LevelToLoad.GamePlaySurvival)
                {
                    EPP.SetInt("PPS_COOP", 1);
                }
                else
                {
                    EPP.SetInt("PP_COOP", 1);
                }
                EPP.SetInt("PP_Network_COOP", 1);
                break;
        }

        switch (levelToLoad)
        {
            case LevelToLoad.GamePlayCampaign:
                ShowLoadingScreen();
                EPP.SetInt("PPS_Survival_Mode", 0);
                // Lets one frame pass before the load call, so the loading screen can draw first.
                yield return null;
                Utils.LoadApplicationLevel("GamePlay");
                break;
            case LevelToLoad.GamePlaySurvival:
                ShowLoadingScreen();
                EPP.SetInt("PPS_Survival_Mode", 1);
                yield return null;
                Utils.LoadApplicationLevel("GamePlay");
                break;
            case LevelToLoad.LevelSelectMenu:
                EPP.SetInt("PPS_Survival_Mode", 0);
                // Story slides already fill the screen through loadingScreen, so the tip screen is
                // not shown over them.
                if (menuState != MenuState.StorySlides)
                {
                    ShowLoadingScreen();
                }
                if (Utils.StoryUnlocked)
                {
                    Utils.LoadApplicationLevel("LevelSelectMenu");
                }
                else
                {
                    Utils.LoadApplicationLevel("GamePlay");
                }
                yield return null;
                break;

        }
    }

    /// <summary>
    /// Waits one frame, then loads survival. survivalMode is not read, because the mode is already
    /// stored in PPS_Arcade.
    /// </summary>
    private IEnumerator StartSurvivalLevel(GameMode survivalMode)
    {
        yield return null;
        StartCoroutine(LoadLevel(LevelToLoad.GamePlaySurvival));
    }

    #region resume_games
    /// <summary>
    /// Loads the given save slot into the active prefs. For wifi it first hosts a server in the
    /// slot's campaign mode, chosen from PP_Arcade, and waits for it; then it loads level select.
    /// </summary>
    private IEnumerator LoadGamePrefs(int slot)
    {
        SaveManager.LoadFromSlot(slot, (multiPlayerMode == MultiPlayerMode.LocalWifi), (multiPlayerMode == MultiPlayerMode.SplitScreen));
        if (multiPlayerMode == MultiPlayerMode.LocalWifi)
        {
            playerOneCharacter = EPP.GetInt("PP_Character", 0);
            if (EPP.GetInt("PP_Arcade", 0) == 0)
            {
                CreateWifiServer(GameMode.Arcade);
                yield return StartCoroutine(WaitForServerToInitialize());
            }
            else
            {
                CreateWifiServer(GameMode.Mercenary);
                yield return StartCoroutine(WaitForServerToInitialize());
            }
        }
        StartCoroutine(LoadLevel(LevelToLoad.LevelSelectMenu));
        yield return null;
    }

    /// <summary>
    /// Continues the campaign autosave. Wifi hosts a server in the saved mode and goes to level
    /// select. Otherwise a positive PP_TimeLevel means a level was in progress and gameplay loads
    /// directly, while zero goes to level select.
    /// </summary>
    private IEnumerator ResumeGame()
    {
        Destroy(particleSparks.gameObject);

        if (multiPlayerMode == MultiPlayerMode.LocalWifi)
        {
            playerOneCharacter = EPP.GetInt("PP_Character", 0);
            if (EPP.GetInt("PP_Arcade", 0) == 1)
            {
                CreateWifiServer(GameMode.Mercenary);
                yield return StartCoroutine(WaitForServerToInitialize());
            }
            else
            {
                CreateWifiServer(GameMode.Arcade);
                yield return StartCoroutine(WaitForServerToInitialize());
            }
            StartCoroutine(LoadLevel(LevelToLoad.LevelSelectMenu));
        }
        else
        {
            if (timeLevelInProgress > 0.0f)
            {
                saveGameMenuGroup.gameObject.SetActiveRecursively(false);
                yield return null;
                StartCoroutine(LoadLevel(LevelToLoad.GamePlayCampaign));
            }
            else
            {
                StartCoroutine(LoadLevel(LevelToLoad.LevelSelectMenu));
            }
        }
    }

    /// <summary>
    /// Branches on menuNewLoadMode. A wifi resume goes through character select: the saved
    /// character is chosen automatically through BA_CharacterSelected, which creates the server. An
    /// unknown character id uses the label of character 0. Any other mode loads survival gameplay
    /// directly.
    /// </summary>
    private IEnumerator ResumeSurvivalGame()
    {
        if (menuNewLoadMode == MultiPlayerMode.LocalWifi)
        {
            saveGameMenuGroup.gameObject.SetActiveRecursively(false);
            saveGameOverwriteGroupBlack.gameObject.SetActiveRecursively(false);

            ShowCharacterSelectMenu();
            int survivalChar = EPP.GetInt("PPS_Character", 0);
            TextMesh splitScreenPlayerNames = null;
            switch (survivalChar)
            {
                case 0:
                    splitScreenPlayerNames = CharacterTextBob;
                    break;
                case 1:
                    splitScreenPlayerNames = CharacterTextJohn;
                    break;
                case 2:
                    splitScreenPlayerNames = CharacterTextScottish;
                    break;
                case 6:
                    splitScreenPlayerNames = CharacterTextSanta;
                    break;
                default:
                    splitScreenPlayerNames = CharacterTextBob;
                    break;
            }
            characterSelectClickMode = (EPP.GetInt("PPS_Arcade", 0) == 0 ? GameMode.SurvivalClassic : GameMode.SurvivalWave);
            yield return StartCoroutine(BA_CharacterSelected(survivalChar, splitScreenPlayerNames));
        }
        else
        {
            Destroy(particleSparks.gameObject);
            saveGameMenuGroup.gameObject.SetActiveRecursively(false);
            MainMenuParent.SetActiveRecursively(false);
            yield return null;
            StartCoroutine(LoadLevel(LevelToLoad.GamePlaySurvival));
        }
    }

    #endregion
    /// <summary>
    /// Resets the character screen: labels, player one's choice, the lock state of the locked
    /// character, and the prompt for split screen or wifi. It ends by hiding the character the
    /// server already picked, so on a client it is called after serverPlayerType has been set.
    /// </summary>
    private void ShowCharacterSelectMenu()
    {
        if (Utils.PlaystationPhone)
        {
            ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, characterBobNode);
        }
        escapeColliderNode = characterSelectBackButtonNode;

        buttonShowServerInfo.gameObject.SetActiveRecursively(false);

        menuState = MenuState.CharacterSelect;
        Utils.SocialNetworkRefreshAchievements();
        CharacterSelectGroup.SetActiveRecursively(true);
        CharacterTextSanta.text = "Santa\nBob";
        CharacterTextJohn.text = "John\nGore";
        CharacterTextScottish.text = "Rob\nMcBang";
        CharacterTextBob.text = "Guerrilla\nBob";

        // Resetting here makes the split-screen flow in BA_CharacterSelected start again at player
        // one.
        playerOneCharacter = -1; // unselect the character for arcade and mercenary chats
        SelectPlayerOneTwoText.text = Text.SELECT_PLAYER_ONE;

        if (johnGoreLocked)
        {
            JohnGoreLockedImage.SetActiveRecursively(true);
            characterMiniGore.gameObject.active = false;
            CharacterTextJohn.gameObject.active = false;
        }
        else
        {
            JohnGoreLockedImage.SetActiveRecursively(false);
            characterMiniGore.gameObject.active = true;
            CharacterTextJohn.gameObject.active = true;
            CharacterTextJohnLocked.gameObject.active = false;
        }

        if (multiPlayerMode == MultiPlayerMode.SplitScreen)
        {
            SelectPlayerOneTwoText.gameObject.active = true;
            SelectPlayerOneTwoText.text = Text.SELECT_PLAYER_ONE;
            StartCoroutine(GrowSelectPlayerText());
        }
        else
        if (multiPlayerMode == MultiPlayerMode.LocalWifi)
        {
            SelectPlayerOneTwoText.gameObject.active = true;
            if (Network.isServer)
            {
                SelectPlayerOneTwoText.text = Text.WAITING_FOR_CLIENT_TO_CONNECT;
                ShowServerIPInfo();
            }
            else
            if (Network.isClient)
            {
                ShowManualConnectUI(false, false);
                SelectPlayerOneTwoText.text = "Server: " + Utils.otherNetworkDeviceName;
                SelectPlayerOneTwoText.text += "\nChoose Character to Start";
            }
            StartCoroutine(GrowSelectPlayerText());
        }
        DisableServerPickedCharacter();
    }
    /// <summary>
    /// Hides the collider and label of the host's character so the client cannot pick the same one;
    /// -1 leaves all four available.
    /// </summary>
    private void DisableServerPickedCharacter()
    {
        switch (serverPlayerType)
        {
            case 0:
                characterBob.gameObject.SetActiveRecursively(false);
                CharacterTextBob.gameObject.SetActiveRecursively(false);
                break;
            case 1:
                characterMiniGore.gameObject.SetActiveRecursively(false);
                CharacterTextJohn.gameObject.SetActiveRecursively(false);
                break;
            case 2:
                characterScottish.gameObject.SetActiveRecursively(false);
                CharacterTextScottish.gameObject.SetActiveRecursively(false);
                break;
            case 6:
                characterSanta.gameObject.SetActiveRecursively(false);
                CharacterTextSanta.gameObject.SetActiveRecursively(false);
                break;
            case -1:
                break;
        }
    }

    /// <summary>
    /// Pulses the prompt: it scales up to 1.2 times over BUTTON_CLICKED_TIME, then back over the
    /// same time. The first Lerp runs from final to initial because its t falls from 1 to 0;
    /// halfway, t is 0.5 and the scale is 1.1 times. All three axes get the x value.
    /// </summary>
    private IEnumerator GrowSelectPlayerText()
    {
        float initialLocalScale = SelectPlayerOneTwoText.transform.localScale.x;
        float finalLocalScale = initialLocalScale * 1.2f;
        float timerGrow = BUTTON_CLICKED_TIME;

        while (timerGrow > 0)
        {
            SelectPlayerOneTwoText.transform.localScale = Vector3.one * Mathf.Lerp(finalLocalScale, initialLocalScale, timerGrow / BUTTON_CLICKED_TIME);
            timerGrow -= Time.deltaTime;
            yield return null;
        }

        finalLocalScale = SelectPlayerOneTwoText.transform.localScale.x;
        timerGrow = BUTTON_CLICKED_TIME;
        while (timerGrow > 0)
        {
            SelectPlayerOneTwoText.transform.localScale = Vector3.one * Mathf.Lerp(initialLocalScale, finalLocalScale, timerGrow / BUTTON_CLICKED_TIME);
            timerGrow -= Time.deltaTime;
            yield return null;
        }
    }
    /// <summary>
    /// Copies the pending mode into multiPlayerMode before mode select opens.
    /// </summary>
    private IEnumerator BA_SinglePlayer_NewGame()
    {
        yield return StartCoroutine(PlayButtonClickedAnimation(buttonNewGame));
        multiPlayerMode = menuNewLoadMode;
        MainMenuParent.SetActiveRecursively(false);
        ShowArcadeMercenarySelectGroup();
    }
    /// <summary>
    /// Opens mode select and chooses between the full-story signs and the demo signs from
    /// Utils.StoryUnlocked. InAppBilling.IsBillingSuported is called every time the screen opens,
    /// before any purchase button can be pressed.
    /// </summary>
    private void ShowArcadeMercenarySelectGroup()
    {
        InAppBilling.IsBillingSuported();
        if (Utils.PlaystationPhone)
        {
            ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, boundsArcadeNode);
        }
        escapeColliderNode = ArcadeMercenaryBackButtonNode;
        ArcadeMercenarySelectGroup.gameObject.SetActiveRecursively(true);
        if (Utils.StoryUnlocked)
        {
            textArcade.active = true;
            textMercenary.active = true;
            textDemo.active = false;
            textFullStory.active = false;
            textMercenaryBubble.text = Text.MERCENARY_MODE_INFO;
        }
        else
        {
            textArcade.active = false;
            textMercenary.active = false;
            textDemo.active = true;
            textFullStory.active = true;
            textMercenaryBubble.text = Text.UNLOCK_FULL_STORY;
        }
        menuState = MenuState.ModeSelect;
    }

    /// <summary>
    /// With no saves at all, Load Game behaves like New Game and goes to mode select.
    /// </summary>
    private IEnumerator BA_SinglePlayer_LoadGame()
    {
        yield return StartCoroutine(PlayButtonClickedAnimation(buttonLoadGame));
        multiPlayerMode = menuNewLoadMode;
        if (!showLoadMenu)
        {
            MainMenuParent.SetActiveRecursively(false);
            ShowArcadeMercenarySelectGroup();
        }
        else
        {
            menuState = MenuState.LoadMenu;
            MainMenuParent.SetActiveRecursively(false);
            ShowLoadMenu();
        }
    }
    /// <summary>
    /// Enters the wifi lobby. It clears old hosts, listens for broadcasts with OnJoinedServer as
    /// the callback, and starts PollHostList, which runs while mainMenuMode stays WifiLobby. On
    /// key-navigated devices the top row is rewired to point down into the host slots.
    /// </summary>
    private IEnumerator BA_LocalWiFi_JoinGame()
    {
        if (Utils.PlaystationPhone)
        {
            ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, buttonManualConnectNode);
        }
        yield return StartCoroutine(PlayButtonClickedAnimation(buttonJoinGame));
        MainMenuNewLoadGameGroup.SetActiveRecursively(false);
        mainMenuMode = MainMenuMode.WifiLobby;

        // Cleared before listening starts, so no host from an earlier visit is shown.
        hostInfoMessagesReceived.Clear();
        lanBroadcastService.StartSearchBroadCasting(delegateJoinServer);
        serverConnectedTo = null;
        StartCoroutine(PollHostList());
        if (Utils.PlaystationPhone)
        {
            buttonSinglePlayerNode.SetNeighbours(buttonQuitNode, buttonMultiPlayerNode, null, hostsListButtonCollidersNode[1]);
            buttonMultiPlayerNode.SetNeighbours(buttonSinglePlayerNode, buttonOptionsNode, null, hostsListButtonCollidersNode[1]);
            buttonOptionsNode.SetNeighbours(buttonMultiPlayerNode, buttonAchievementsNode, null, hostsListButtonCollidersNode[0]);
            buttonAchievementsNode.SetNeighbours(buttonOptionsNode, buttonQuitNode, null, hostsListButtonCollidersNode[0]);
            buttonQuitNode.SetNeighbours(buttonAchievementsNode, buttonSinglePlayerNode, null, hostsListButtonCollidersNode[0]);
        }
        multiPlayerMode = MultiPlayerMode.LocalWifi;
    }
    /// <summary>
    /// Split-screen entry. Without saves it goes straight to mode select; otherwise it shows the
    /// New and Load buttons, buttonAppearTime apart. multiPlayerMode is set to SplitScreen in both
    /// cases.
    /// </summary>
    private IEnumerator BA_MultiPlayer_SameDevice()
    {
        yield return StartCoroutine(PlayButtonClickedAnimation(buttonSameDevice));
        if (!showLoadMenu)
        {
            MainMenuParent.SetActiveRecursively(false);
            ShowArcadeMercenarySelectGroup();
        }
        else
        {
            MainMenuMultiplayerModeGroup.SetActiveRecursively(false);
            mainMenuMode = MainMenuMode.NewLoadGame;
            menuNewLoadMode = MultiPlayerMode.SplitScreen;
            MainMenuBlackBackground.active = true;

            buttonNewGame.gameObject.SetActiveRecursively(true);
            buttonNewGame.transform.GetChild(0).animation.Play("appear");
            yield return new WaitForSeconds(buttonAppearTime);

            buttonLoadGame.gameObject.SetActiveRecursively(true);
            buttonLoadGame.transform.GetChild(0).animation.Play("appear");
        }
        multiPlayerMode = MultiPlayerMode.SplitScreen;
    }

    /// <summary>
    /// Shows a message in textNetworkNotifications for aTimeAmount seconds. With inWiFiLobby true
    /// it also stops once the menu leaves the wifi lobby; with false only the timer ends it. A call
    /// made while another message is showing does nothing.
    /// </summary>
    private IEnumerator DisplayNetworkRelatedMessageFor(float aTimeAmount, string aMessage, bool inWiFiLobby)
    {
        if (!displayingNetworkMessage)
        {
            displayingNetworkMessage = true;
            textSearchingForServers.gameObject.active = false;
            textNetworkNotifications.gameObject.active = true;
            textNetworkNotifications.text = aMessage;
            // here we can't use a wait for seconds, because then we have input delayed while we are showing the message
            // so use timers and count
            float timerDisplay = aTimeAmount;

            while ((timerDisplay > 0) && ((menuState == MenuState.MainMenu) && (mainMenuMode == MainMenuMode.WifiLobby) || !inWiFiLobby))
            {
                timerDisplay -= Time.deltaTime;
                yield return null;
            }
            textNetworkNotifications.gameObject.active = false;
            displayingNetworkMessage = false;
        }
    }

    /// <summary>
    /// Needs wifi. It shows New, Load (only with saves and the story unlocked) and Join,
    /// buttonAppearTime apart. Without wifi it shows the no-wifi message for 2 s.
    /// </summary>
    private IEnumerator BA_MultiPlayer_LocalWifi()
    {
        yield return StartCoroutine(PlayButtonClickedAnimation(buttonLocalWiFi));

        if (Utils.IsWifiAvailable)
        {
            MainMenuMultiplayerModeGroup.SetActiveRecursively(false);
            mainMenuMode = MainMenuMode.NewLoadGame;
            menuNewLoadMode = MultiPlayerMode.LocalWifi;

            MainMenuBlackBackground.active = true;
            buttonNewGame.gameObject.SetActiveRecursively(true);
            buttonNewGame.transform.GetChild(0).animation.Play("appear");

            yield return new WaitForSeconds(buttonAppearTime);
            if (showLoadMenu && Utils.StoryUnlocked)
            {
                buttonLoadGame.gameObject.SetActiveRecursively(true);
                buttonLoadGame.transform.GetChild(0).animation.Play("appear");
                yield return new WaitForSeconds(buttonAppearTime);
            }

            buttonJoinGame.gameObject.SetActiveRecursively(true);
            buttonJoinGame.transform.GetChild(0).animation.Play("appear");
            multiPlayerMode = MultiPlayerMode.LocalWifi;
        }
        else
        {
            yield return StartCoroutine(DisplayNetworkRelatedMessageFor(2.0f, Text.NO_WIFI, false));
        }
    }
    /// <summary>
    /// Plays the error click and opens the about-wifi panel; the next touch anywhere closes it
    /// through the ReadingAboutWifi state.
    /// </summary>
    private IEnumerator BA_MultiPlayer_Online()
    {
        yield return StartCoroutine(PlayButtonClickedAnimation(buttonOnline, soundClickError));
        textMeshAboutWifi.transform.parent.gameObject.SetActiveRecursively(true);
        menuState = MenuState.ReadingAboutWifi;
    }

    /// <summary>
    /// Without saves it goes straight to mode select. Otherwise it shows New and Load and, on
    /// key-navigated devices, moves focus to New and restores the top row's downward links.
    /// </summary>
    private IEnumerator BA_MainMenu_SinglePlayer()
    {
        yield return StartCoroutine(PlayButtonClickedAnimation(buttonSinglePlayer));

        if (!showLoadMenu)
        {
            MainMenuParent.SetActiveRecursively(false);
            ShowArcadeMercenarySelectGroup();
        }
        else
        {
            MainMenuMultiplayerModeGroup.SetActiveRecursively(false);
            MainMenuNewLoadGameGroup.SetActiveRecursively(false);
            menuNewLoadMode = MultiPlayerMode.SinglePlayer;
            mainMenuMode = MainMenuMode.NewLoadGame;
            MainMenuBlackBackground.active = true;
            buttonNewGame.gameObject.SetActiveRecursively(true);
            if (Utils.PlaystationPhone)
            {
                ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, buttonNewGameNode);
                buttonSinglePlayerNode.SetNeighbours(buttonQuitNode, buttonMultiPlayerNode, null, buttonNewGameNode);
                buttonMultiPlayerNode.SetNeighbours(buttonSinglePlayerNode, buttonOptionsNode, null, buttonLoadGameNode);
                buttonOptionsNode.SetNeighbours(buttonMultiPlayerNode, buttonAchievementsNode, null, buttonJoinGameNode);
                buttonAchievementsNode.SetNeighbours(buttonOptionsNode, buttonQuitNode, null, buttonOnlineNode);
                buttonQuitNode.SetNeighbours(buttonAchievementsNode, buttonSinglePlayerNode, null, buttonOnlineNode);
            }
            buttonNewGame.transform.GetChild(0).animation.Play("appear");

            yield return new WaitForSeconds(buttonAppearTime);
            buttonLoadGame.gameObject.SetActiveRecursively(true);
            buttonLoadGame.transform.GetChild(0).animation.Play("appear");
        }
        multiPlayerMode = MultiPlayerMode.SinglePlayer;
    }
    /// <summary>
    /// Needs wifi. It shows New, Load (only with saves and the story unlocked), Join and Online,
    /// buttonAppearTime apart, and fixes the top row's downward links for key navigation. Without
    /// wifi it shows the no-wifi message for 2 s.
    /// </summary>
    private IEnumerator BA_MainMenu_MultiPlayer()
    {
        yield return StartCoroutine(PlayButtonClickedAnimation(buttonMultiPlayer));

        if (Utils.IsWifiAvailable)
        {
            MainMenuMultiplayerModeGroup.SetActiveRecursively(false);
            mainMenuMode = MainMenuMode.NewLoadGame;
            menuNewLoadMode = MultiPlayerMode.LocalWifi;
            MainMenuBlackBackground.active = true;
            buttonNewGame.gameObject.SetActiveRecursively(true);
            if (Utils.PlaystationPhone)
            {
                ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, buttonNewGameNode);
                buttonSinglePlayerNode.SetNeighbours(buttonQuitNode, buttonMultiPlayerNode, null, buttonNewGameNode);
                buttonMultiPlayerNode.SetNeighbours(buttonSinglePlayerNode, buttonOptionsNode, null, buttonLoadGameNode);
                buttonOptionsNode.SetNeighbours(buttonMultiPlayerNode, buttonAchievementsNode, null, buttonJoinGameNode);
                buttonAchievementsNode.SetNeighbours(buttonOptionsNode, buttonQuitNode, null, buttonOnlineNode);
                buttonQuitNode.SetNeighbours(buttonAchievementsNode, buttonSinglePlayerNode, null, buttonOnlineNode);
            }
            buttonNewGame.transform.GetChild(0).animation.Play("appear");

            yield return new WaitForSeconds(buttonAppearTime);
            if (showLoadMenu && Utils.StoryUnlocked)
            {
                buttonLoadGame.gameObject.SetActiveRecursively(true);
                buttonLoadGame.transform.GetChild(0).animation.Play("appear");
                yield return new WaitForSeconds(buttonAppearTime);
            }

            buttonJoinGame.gameObject.SetActiveRecursively(true);
            buttonJoinGame.transform.GetChild(0).animation.Play("appear");
            multiPlayerMode = MultiPlayerMode.LocalWifi;
            yield return new WaitForSeconds(buttonAppearTime);

            buttonOnline.gameObject.SetActiveRecursively(true);
            buttonOnline.transform.GetChild(0).animation.Play("appear");
        }
        else
        {
            yield return StartCoroutine(DisplayNetworkRelatedMessageFor(2.0f, Text.NO_WIFI, false));
        }
    }
    /// <summary>
    /// UpdateTouch yields on this coroutine, so no touch is handled until the icons are in and the
    /// state is OptionsMenu.
    /// </summary>
    private IEnumerator BA_MainMenu_Options()
    {
        yield return StartCoroutine(PlayButtonClickedAnimation(buttonOptions));
        MainMenuParent.SetActiveRecursively(false);
        OptionsMenuGroup.SetActiveRecursively(true);
        yield return StartCoroutine(ShowOptionsButtons());
        menuState = MenuState.OptionsMenu;
    }
    /// <summary>
    /// Shows achievements when the social service is initialized and the user is logged in;
    /// otherwise it starts initialization and shows a connecting message for 2 s.
    /// </summary>
    private IEnumerator BA_MainMenu_Crystal()
    {
        yield return StartCoroutine(PlayButtonClickedAnimation(buttonCrystal));
        if (OpenFeintFacade.isInitialized())
        {
            if (OpenFeintFacade.isUserLoggedIn())
            {
                Utils.SocialNetworkShowAchievements();
            }
            else
            {
                Utils.SocialNetworkInitialize();
                yield return StartCoroutine(DisplayNetworkRelatedMessageFor(2.0f, Text.OPENFEINT_CONNECTION_IN_PROGRESS, false));
            }
        }
        else
        {
            Utils.SocialNetworkInitialize();
            yield return StartCoroutine(DisplayNetworkRelatedMessageFor(2.0f, Text.OPENFEINT_CONNECTION_IN_PROGRESS, false));
        }
    }
    private IEnumerator BA_MainMenu_Leaderboards()
    {
        yield return StartCoroutine(PlayButtonClickedAnimation(buttonLeaderboards));
        Utils.SocialNetworkShowLeaderboards();
    }

    /// <summary>
    /// Network games, or a pending disconnect, return to the main menu after dropping the
    /// connection and forgetting the server's character. Local games return to mode select. A
    /// pending disconnect also shows the full-screen message afterwards, which the ServerFull state
    /// dismisses.
    /// </summary>
    private IEnumerator BA_CharacterSelect_Back()
    {
        Utils.PlaySoundClip(audio, soundClickBack);
        buttonShowServerInfo.gameObject.SetActiveRecursively(false);
        if (Utils.IsNetworkGame || mustDisconnectFromServer)
        {
            MainMenuGroup.SetActiveRecursively(true);
            MainMenuButtonsGroup.SetActiveRecursively(true);
            CharacterSelectMenuGroup.SetActiveRecursively(false);
            JohnGoreLockedImage.SetActiveRecursively(false);
            menuState = MenuState.MainMenu;
            if (Utils.IsNetworkGame)
            {
                Utils.DisconnectFromServer();
                lanBroadcastService.StopBroadCasting();
            }
            // Reset so a later join waits for fresh prefs from its new server.
            serverPlayerType = -1;
            yield return StartCoroutine(ShowMainMenuButtons());
            if (mustDisconnectFromServer)
            {
                mustDisconnectFromServer = false;
                menuState = MenuState.ServerFull;
                serverFullGroup.SetActiveRecursively(true);
                hostsListButtonColliders[0].transform.parent.gameObject.SetActiveRecursively(false);
            }
        }
        else
        {
            CharacterSelectMenuGroup.SetActiveRecursively(false);
            JohnGoreLockedImage.SetActiveRecursively(false);
            ShowArcadeMercenarySelectGroup();
        }
    }
    /// <summary>
    /// Split screen needs two different picks. The first pick sets player one and asks for player
    /// two; picking the same character again plays the error sound; a different character completes
    /// after 0.5 s. Other modes take a single pick, and a network client first stores its character
    /// under the campaign or survival key and sends it to the server.
    /// </summary>
    private IEnumerator BA_CharacterSelected(int characterSelected, TextMesh splitScreenPlayerNames)
    {
        if (multiPlayerMode == MultiPlayerMode.SplitScreen)
        {
            if (playerOneCharacter == -1) // choose player one
            {
                Utils.PlaySoundClip(audio, soundClick);
                splitScreenPlayerNames.text = Text.P1;
                playerOneCharacter = characterSelected;
                SelectPlayerOneTwoText.text = Text.SELECT_PLAYER_TWO;
                yield return StartCoroutine(GrowSelectPlayerText());
            }
            else if (playerOneCharacter == characterSelected)
            {
                Utils.PlaySoundClip(audio, soundClickError);
            }
            else
            {
                Utils.PlaySoundClip(audio, soundClick);
                playerTwoCharacter = characterSelected;
                splitScreenPlayerNames.text = Text.P2;
                SelectPlayerOneTwoText.gameObject.active = false;
                yield return new WaitForSeconds(0.5f);
                yield return StartCoroutine(CharacterSelectionCompleted());
            }
        }
        else
        {
            playerOneCharacter = characterSelected;
            if (Utils.IsNetworkGame)
            {
                if (Network.isClient)
                {
                    switch (characterSelectClickMode)
                    {
                        case GameMode.Arcade:
                        case GameMode.Mercenary:
                        case GameMode.DemoArcade:
                            EPP.SetInt("PP_Character", playerOneCharacter);
                            Utils.SendPrefsFromClientToServer(networkView, Utils.PrefsMode.CharacterCampaign);
                            break;

                        case GameMode.SurvivalClassic:
                        case GameMode.SurvivalWave:
                            EPP.SetInt("PPS_Character", playerOneCharacter);
                            Utils.SendPrefsFromClientToServer(networkView, Utils.PrefsMode.CharacterSurvival);
                            break;
                    }
                }
            }

            Utils.PlaySoundClip(audio, soundClick);
            yield return StartCoroutine(CharacterSelectionCompleted());
        }
    }

    /// <summary>
    /// Closes mode select and its bubbles, and returns to the main menu with the buttons animating
    /// back in.
    /// </summary>
    private IEnumerator BA_ModeSelect_Back()
    {
        Utils.PlaySoundClip(audio, soundClickBack);

        HideArcadeMercenaryGroup();
        MainMenuGroup.SetActiveRecursively(true);
        MainMenuButtonsGroup.SetActiveRecursively(true);
        menuState = MenuState.MainMenu;
        yield return StartCoroutine(ShowMainMenuButtons());
    }

    /// <summary>
    /// With the story unlocked, the first touch only opens the info bubble and the second touch
    /// acts; in the demo there is no bubble, so the first touch acts. With a campaign in progress
    /// it shows the overwrite prompt and remembers Arcade or DemoArcade for the Yes answer.
    /// </summary>
    private IEnumerator BA_ArcadeModeSelected()
    {
        if (!BubbleArcadeInfo.active && Utils.StoryUnlocked)
        {
            BubbleArcadeInfo.gameObject.SetActiveRecursively(true);
            BubbleMercenaryInfo.gameObject.SetActiveRecursively(false);
            BubbleSurvivalInfo.gameObject.SetActiveRecursively(false);
            Utils.PlaySoundClip(audio, soundPop);
        }
        else
        if (!gameInProgress)
        {
            Utils.PlaySoundClip(audio, soundSlide);
            EPP.SetInt("PP_Arcade", 0);
            if (Utils.StoryUnlocked)
            {
                characterSelectClickMode = GameMode.Arcade;
            }
            else
            {
                characterSelectClickMode = GameMode.DemoArcade;
            }
            HideArcadeMercenaryGroup();
            ShowCharacterSelectMenu();
        }
        else
        {
            Utils.PlaySoundClip(audio, soundClick);
            if (Utils.StoryUnlocked)
            {
                gameInProgressClickMode = GameMode.Arcade;
            }
            else
            {
                gameInProgressClickMode = GameMode.DemoArcade;
            }
            menuState = MenuState.GameInProgressOverWrite;
            GameInProgressButtonsGroup.SetActiveRecursively(true);
            if (Utils.PlaystationPhone)
            {
                ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, GameInProgressYesNode);
            }
            escapeColliderNode = GameInProgressNoNode;
        }
        yield return null;
    }

    /// <summary>
    /// Hides the mode group and all three info bubbles. Because the bubbles are inactive
    /// afterwards, the next mode touch shows a bubble again.
    /// </summary>
    private void HideArcadeMercenaryGroup()
    {
        ArcadeMercenarySelectGroup.gameObject.SetActiveRecursively(false);
        BubbleArcadeInfo.gameObject.SetActiveRecursively(false);
        BubbleMercenaryInfo.gameObject.SetActiveRecursively(false);
        BubbleSurvivalInfo.gameObject.SetActiveRecursively(false);
    }

    /// <summary>
    /// The first touch opens the Mercenary bubble. The second starts Mercenary (or shows the
    /// overwrite prompt) when the story is unlocked; otherwise it starts a purchase with a 6 s
    /// window if billing is supported, or shows a 2 s explanation.
    /// </summary>
    private IEnumerator BA_MercenaryModeSelected()
    {
        if (!BubbleMercenaryInfo.active)
        {
            BubbleArcadeInfo.gameObject.SetActiveRecursively(false);
            BubbleMercenaryInfo.gameObject.SetActiveRecursively(true);
            BubbleSurvivalInfo.gameObject.SetActiveRecursively(false);
            Utils.PlaySoundClip(audio, soundPop);
        }
        else
        {
            if (Utils.StoryUnlocked)
            {
                if (!gameInProgress)
                {
                    Utils.PlaySoundClip(audio, soundSlide);
                    EPP.SetInt("PP_Arcade", 1);
                    HideArcadeMercenaryGroup();
                    characterSelectClickMode = GameMode.Mercenary;
                    ShowCharacterSelectMenu();
                }
                else
                {
                    Utils.PlaySoundClip(audio, soundClick);
                    gameInProgressClickMode = GameMode.Mercenary;
                    menuState = MenuState.GameInProgressOverWrite;
                    GameInProgressButtonsGroup.SetActiveRecursively(true);
                    if (Utils.PlaystationPhone)
                    {
                        ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, GameInProgressYesNode);
                    }
                    escapeColliderNode = GameInProgressNoNode;
                }
            }
            else if (Utils.BillingSupported == Utils.BillingSupportedEnum.SUPPORTED)
            {
                StartCoroutine(ShowWaitingForTransactionWindow(true, 6.0f));
                InAppBilling.BuyStoryMode();
            }
            else
            {
                StartCoroutine(ShowWaitingForTransactionWindow(false, 2.0f));
            }
        }
        yield return null;
    }
    /// <summary>
    /// With survival locked, the first touch opens the bubble and the second starts a purchase or
    /// explains why none is possible. With survival unlocked, it opens the classic/wave choice, or
    /// the overwrite prompt when a survival run is saved.
    /// </summary>
    private IEnumerator BA_ModeSelect_Survival()
    {
        if (!Utils.SurvivalUnlocked)
        {
            if (!BubbleSurvivalInfo.active)
            {
                BubbleArcadeInfo.gameObject.SetActiveRecursively(false);
                BubbleMercenaryInfo.gameObject.SetActiveRecursively(false);
                BubbleSurvivalInfo.gameObject.SetActiveRecursively(true);
                Utils.PlaySoundClip(audio, soundPop);
            }
            else if (Utils.BillingSupported == Utils.BillingSupportedEnum.SUPPORTED)
            {
                StartCoroutine(ShowWaitingForTransactionWindow(true, 6.0f));
                InAppBilling.BuySurvivalMode();
            }
            else
            {
                StartCoroutine(ShowWaitingForTransactionWindow(false, 2.0f));
            }
        }
        else
        {
            BubbleSurvivalInfo.gameObject.SetActiveRecursively(false);
            BubbleArcadeInfo.gameObject.SetActiveRecursively(false);
            BubbleMercenaryInfo.gameObject.SetActiveRecursively(false);
            Utils.PlaySoundClip(audio, soundClick);
            if (!survivalInProgress)
            {
                menuState = MenuState.SurvivalModeSelect;
                SurvivalModeSelectGroup.SetActiveRecursively(true);
                if (Utils.PlaystationPhone)
                {
                    ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, SurvivalButtonClassicNode);
                    ArcadeMercenaryBackButtonNode.SetNeighbours(SurvivalButtonClassicNode, null, null, SurvivalButtonClassicNode); // hack: redirect in back button
                }
                escapeColliderNode = ArcadeMercenaryBackButtonNode;
            }
            else
            {
                gameInProgressClickMode = GameMode.SurvivalClassic;
                menuState = MenuState.GameInProgressOverWrite;
                GameInProgressButtonsGroup.SetActiveRecursively(true);
                if (Utils.PlaystationPhone)
                {
                    ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, GameInProgressYesNode);
                }
                escapeColliderNode = GameInProgressNoNode;
            }
        }
        yield return null;
    }
    /// <summary>
    /// Writes the state of a new survival run: starting health, weapon A only, zero score and
    /// difficulty, and the in-progress flag. Wave mode also clears the purchase flags of weapons 2
    /// up to, but not including, NoWeapon, and starts at wave 1. BA_SurvivalTypeChoosed calls this
    /// after ShowCharacterSelectMenu has reset playerOneCharacter, so the PPS_Character written
    /// here is -1 until CharacterSelectionCompleted writes the real pick.
    /// </summary>
    private void SetPrefsForSurvival(GameMode aGameMode)
    {
        // set prefs for this weapons should be here, and only once, when you select "new game"
        EPP.SetFloat("PPS_Health", 1500.0f);
        EPP.SetInt("PPS_WeaponA", 1);
        EPP.SetInt("PPS_WeaponB", 0);
        EPP.SetInt("PPS_WeaponC", 0);
        if ((multiPlayerMode == MultiPlayerMode.SplitScreen) || (multiPlayerMode == MultiPlayerMode.LocalWifi))
        {
            EPP.SetInt("PPS_WeaponA_P2", 1);
            EPP.SetInt("PPS_WeaponB_P2", 0);
            EPP.SetInt("PPS_WeaponC_P2", 0);
            EPP.SetInt("PPS_CurrentWeapon_P2", 1);
        }
        EPP.SetInt("PPS_CurrentWeapon", 1);
        EPP.SetInt("PPS_SpawnEnemiesCurrent", 0); // spawns no base enemies, as level has not started yet
        EPP.SetFloat("PPS_CurrentDifficulty", 0.0f);
        EPP.SetInt("PPS_Score", 0);
        EPP.SetInt("PPS_SurvivalInProgress", 1); // turns survival in progress flag on
        EPP.SetFloat("PPS_TimeLevel", 0.001f); // setting a very small value here as value is zero and it's considered as no game saved
        EPP.SetInt("PP_ScoreMultiplierNew", 1);
        if (aGameMode == GameMode.SurvivalClassic)
        {
            EPP.SetInt("PPS_Arcade", 0);
        }
        else
            if (aGameMode == GameMode.SurvivalWave)
            {
                // this should be done at the beginning of survival
                EPP.SetInt("PPWS_Weapon1", 1);
                // Starts at 2 because weapon 1 was just granted above.
                for (int i = 2; i < (int)ItemDatabase.weaponID.NoWeapon; i++)
                {
                    EPP.SetInt("PPWS_Weapon" + i, 0);
                }
                EPP.SetInt("PPS_Arcade", 1);
                EPP.SetInt("PPS_CurrentWave", 1);
            }

        EPP.SetInt("PPS_Character", playerOneCharacter);
        if (multiPlayerMode == MultiPlayerMode.SplitScreen)
        {
            EPP.SetInt("PPS_Character_P2", playerTwoCharacter);
        }
    }
    /// <summary>
    /// Opens character select, then resets the survival prefs. UpdateTouch yields on this
    /// coroutine, so the final 0.5 s wait delays the next touch being read.
    /// </summary>
    private IEnumerator BA_SurvivalTypeChoosed(GameMode aGameMode)
    {
        Utils.PlaySoundClip(audio, soundClick);
        SurvivalModeSelectGroup.SetActiveRecursively(false);
        HideArcadeMercenaryGroup();
        characterSelectClickMode = aGameMode;
        ShowCharacterSelectMenu();
        SetPrefsForSurvival(aGameMode);
        yield return new WaitForSeconds(0.2f + 0.3f);
    }

    /// <summary>
    /// Clears serverInitialized first, so WaitForServerToInitialize waits for this server's
    /// OnServerInitialized rather than an earlier one.
    /// </summary>
    private void CreateWifiServer(GameMode serverGameMode)
    {
        serverCreatedGameMode = serverGameMode;
        serverInitialized = false;
        Network.InitializeSecurity();
        Network.InitializeServer(32, listenPort, USE_NAT);
        // broadcasting starts in OnServerInitialized
    }
    /// <summary>
    /// Closes the survival choice and restores the back button's key links, which
    /// BA_ModeSelect_Survival had pointed at the survival buttons.
    /// </summary>
    private IEnumerator BA_Survival_Back()
    {
        if (Utils.PlaystationPhone)
        {
            ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, boundsArcadeNode);
            ArcadeMercenaryBackButtonNode.SetNeighbours(boundsArcadeNode, null, null, ArcadeMercenarySurvivalButtonNode);
        }
        escapeColliderNode = ArcadeMercenaryBackButtonNode;
        Utils.PlaySoundClip(audio, soundClickBack);
        menuState = MenuState.ModeSelect;
        SurvivalModeSelectGroup.SetActiveRecursively(false);
        yield return null;
    }

    // MULTIPLAYER ONLY - WIFI SERVER
    private IEnumerator WaitForServerToInitialize()
    {
        while (!serverInitialized)
        {
            yield return null;
        }

    }
    /// <summary>
    /// The menu's main loop for the rest of the scene. Each frame it polls input, key-based on
    /// Utils.PlaystationPhone devices and touch or mouse otherwise, and then handles the hit
    /// collider for the current menuState. Handlers that are yielded on hold further input until
    /// they finish; handlers started without yield, such as character picks, run alongside the
    /// loop. Hover feedback is updated every frame after the input step.
    /// </summary>
    private IEnumerator UpdateTouch()
    {
        while (true)
        {
            // Reapplied every frame with true, after Awake set it once with false.
            Utils.SetScreenOrientation(true);

            if (Utils.PlaystationPhone)
            {
                InputGUI.CheckForInputActivity(mainMenuCamera, ref currentColliderNode, escapeColliderNode, audio, soundMenuSwitchButton);
            }
            else
            {
                InputGUI.CheckForInputActivity(mainMenuCamera, escapeColliderNode);
            }

            if (mustDisconnectFromServer)
            {
                // Forces an input so a pending disconnect is handled without any touch; in
                // character select this leads to BA_CharacterSelect_Back.
                InputGUI.inputActivity = true;
            }

            if (InputGUI.inputActivity)
            {
                Collider hit = InputGUI.hitCollider;

                switch (menuState)
                {
                    case MenuState.MainMenu:
                        switch (mainMenuMode)
                        {
                            case MainMenuMode.NewLoadGame:
                                if (buttonNewGame == hit)
                                {
                                    yield return StartCoroutine(BA_SinglePlayer_NewGame());
                                }
                                else
                                    if (buttonLoadGame == hit)
                                    {
                                        yield return StartCoroutine(BA_SinglePlayer_LoadGame());
                                    }
                                    else
                                        if (buttonJoinGame == hit)
                                        {
                                            yield return StartCoroutine(BA_LocalWiFi_JoinGame());
                                        }
                                        else
                                            if (buttonOnline == hit)
                                            {
                                                yield return StartCoroutine(BA_MultiPlayer_Online());
                                            }
                                break;
                            case MainMenuMode.MultiplayerMode:
                                if (buttonSameDevice == hit)
                                {
                                    yield return StartCoroutine(BA_MultiPlayer_SameDevice());
                                }
                                else
                                    if (buttonLocalWiFi == hit)
                                    {
                                        yield return StartCoroutine(BA_MultiPlayer_LocalWifi());
                                    }
                                    else
                                        if (buttonOnline == hit)
                                        {
                                            yield return StartCoroutine(BA_MultiPlayer_Online());
                                        }
                                break;
                            case MainMenuMode.WifiLobby:
                                yield return StartCoroutine(LobbyUpdate());
                                break;
                        }
                        // A separate if after the sub-mode switch, so the top-row buttons respond
                        // in every main menu sub-mode.
                        if (buttonSinglePlayer == hit)
                        {
                            yield return StartCoroutine(BA_MainMenu_SinglePlayer());
                        }

                        if (buttonMultiPlayer == hit)
                        {
                            yield return StartCoroutine(BA_MainMenu_MultiPlayer());
                        }
                        else if (buttonOptions == hit)
                        {
                            yield return StartCoroutine(BA_MainMenu_Options());
                        }
                        else if (buttonCrystal == hit)
                        {
                            yield return StartCoroutine(BA_MainMenu_Crystal());
                        }
                        else if (buttonLeaderboards == hit)
                        {
                            // In this menu the leaderboards collider quits: billing is closed and
                            // the application exits once the click animation has played.
                            InAppBilling.Close();
                            yield return StartCoroutine(PlayButtonClickedAnimation(buttonLeaderboards));
                            Application.Quit();
                        }
                        break;

                    case MenuState.OptionsMenu:
                        if (boundsMusic == hit)
                        {
                            yield return StartCoroutine(PlayButtonClickedAnimation(boundsMusic));
                            // Each toggle flips the setting, stores 0 or 1 in prefs, and recolours
                            // the icon green or red to match.
                            if (Utils.musicOn)
                            {
                                EPP.SetInt("PP_MusicOn", 0);
                                Utils.musicOn = false;
                                MusicPlayer.audio.Stop();
                                musicButton.renderer.material.SetColor("_Color", Color.red);
                            }
                            else
                            {
                                EPP.SetInt("PP_MusicOn", 1);
                                Utils.musicOn = true;
                                // Play is skipped when no clip was assigned or loaded from the
                                // bundle.
                                if (MusicPlayer.clip != null)
                                {
                                    MusicPlayer.audio.Play();
                                }
                                musicButton.renderer.material.SetColor("_Color", Color.green);
                            }
                        }
                        else
                            if (boundsSfx == hit)
                            {
                                yield return StartCoroutine(PlayButtonClickedAnimation(boundsSfx));
                                if (Utils.sfxOn)
                                {
                                    EPP.SetInt("PP_SfxOn", 0);
                                    Utils.sfxOn = false;
                                    sfxButton.renderer.material.SetColor("_Color", Color.red);
                                }
                                else
                                {
                                    EPP.SetInt("PP_SfxOn", 1);
                                    Utils.sfxOn = true;
                                    sfxButton.renderer.material.SetColor("_Color", Color.green);
                                }
                            }
                            else
                                if (boundsShowPads == hit)
                                {
                                    yield return StartCoroutine(PlayButtonClickedAnimation(boundsShowPads));
                                    if (showPads)
                                    {
                                        EPP.SetInt("PP_ShowPads", 0);
                                        showPads = false;
                                        showPadsButton.renderer.material.SetColor("_Color", Color.red);
                                    }
                                    else
                                    {
                                        EPP.SetInt("PP_ShowPads", 1);
                                        showPads = true;
                                        showPadsButton.renderer.material.SetColor("_Color", Color.green);
                                    }
                                }
                                else
                                    if (boundsTellFriend == hit)
                                    {
                                        yield return StartCoroutine(PlayButtonClickedAnimation(boundsTellFriend));
                                        // Reloads scene index 0.
                                        Application.LoadLevel(0);
                                    }
                                    else if (boundsOptionsBack == hit)
                                    {
                                        yield return StartCoroutine(PlayButtonClickedAnimation(boundsOptionsBack, soundClickBack));
                                        menuState = MenuState.MainMenu;
                                        MainMenuGroup.SetActiveRecursively(true);
                                        MainMenuButtonsGroup.SetActiveRecursively(true);
                                        OptionsMenuGroup.SetActiveRecursively(false);
                                        yield return StartCoroutine(ShowMainMenuButtons());
                                    }
                                    else
                                        if (boundsCredits == hit)
                                        {
                                            yield return StartCoroutine(PlayButtonClickedAnimation(boundsCredits));
                                            menuState = MenuState.CreditsMenu1;
                                            CreditsMenu1Group.SetActiveRecursively(true);
                                            OptionsMenuGroup.SetActiveRecursively(false);
                                            BGCredits.active = true;
                                        }
                        break;
                    case MenuState.LoadMenu:
                        // An open overwrite prompt takes all input: only that slot's yes and no
                        // buttons act, and other touches do nothing until one of them is chosen.
                        bool overwriteSlotFound = false;
                        for (int i = 1; i <= 4; i++)
                        {
                            if (overwriteSlot[i])
                            {
                                if (saveGameOverwriteNoSlot[i] == hit)
                                {
                                    Utils.PlaySoundClip(audio, soundClickBack);
                                    yield return null;
                                    saveGameOverwriteGroupBlack.gameObject.SetActiveRecursively(false);
                                    saveGameOverwriteGroupSlot[i].gameObject.SetActiveRecursively(false);
                                    if (Utils.PlaystationPhone)
                                    {
                                        ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, saveSlotRectangleNode[i]);
                                    }
                                    escapeColliderNode = saveBackButtonNode;
                                    overwriteSlot[i] = false;
                                }
                                else if (saveGameOverwriteYesSlot[i] == hit)
                                {
                                    Utils.PlaySoundClip(audio, soundClick);
                                    yield return null;

                                    overwriteSlot[i] = false;
                                    saveGameOverwriteGroupBlack.gameObject.SetActiveRecursively(false);
                                    saveGameOverwriteGroupSlot[i].gameObject.SetActiveRecursively(false);
                                    // Yes loads the saved slot in place of the campaign in
                                    // progress.
                                    StartCoroutine(LoadGamePrefs(i));
                                }
                                overwriteSlotFound = true;
                                break;
                            }
                        }
                        if (!overwriteSlotFound)
                        {
                            if (saveBackButton == hit)
                            {
                                Utils.PlaySoundClip(audio, soundClickBack);
                                yield return null;
                                saveGameMenuGroup.gameObject.SetActiveRecursively(false);
                                saveGameOverwriteGroupBlack.gameObject.SetActiveRecursively(false);
                                MainMenuButtonsGroup.SetActiveRecursively(true);
                                MainMenuGroup.SetActiveRecursively(true);
                                yield return StartCoroutine(ShowMainMenuButtons());
                                // Closes any open confirmation for slots 1 to 4, so the load menu
                                // opens clean next time.
                                for (int i = 1; i <= 4; i++)
                                {
                                    saveGameOverwriteGroupSlot[i].gameObject.SetActiveRecursively(false);
                                    overwriteSlot[i] = false;
                                }
                                menuState = MenuState.MainMenu;
                            }
                            else if (autosaveSlotStoryRectangle == hit)
                            {
                                // The story autosave resumes only if a campaign is in progress;
                                // otherwise the error sound plays.
                                if (gameInProgress)
                                {
                                    Utils.PlaySoundClip(audio, soundClick);
                                    yield return null;
                                    yield return StartCoroutine(ResumeGame());
                                }
                                else
                                {
                                    Utils.PlaySoundClip(audio, soundClickError);
                                    yield return null;
                                }
                            }
                            else if (autosaveSlotSurvivalRectangle == hit)
                            {
                                if (survivalInProgress)
                                {
                                    Utils.PlaySoundClip(audio, soundClick);
                                    yield return null;
                                    yield return StartCoroutine(ResumeSurvivalGame());
                                }
                                else
                                {
                                    Utils.PlaySoundClip(audio, soundClickError);
                                    yield return null;
                                }
                            }
                            else
                            {
                                for (int i = 1; i <= 4; i++)
                                {
                                    if (saveSlotRectangle[i] == hit)
                                    {
                                        if (saveSlotActive[i])
                                        {
                                            Utils.PlaySoundClip(audio, soundClick);
                                            yield return null;
                                            // With a campaign in progress, loading a slot would
                                            // replace it, so a confirmation is shown first.
                                            // Without one, the slot loads directly.
                                            if (gameInProgress)
                                            {
                                                overwriteSlot[i] = true;
                                                saveGameOverwriteGroupBlack.gameObject.SetActiveRecursively(true);
                                                saveGameOverwriteGroupSlot[i].gameObject.SetActiveRecursively(true);
                                                if (Utils.PlaystationPhone)
                                                {
                                                    ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, saveGameOverwriteYesSlotNode[i]);
                                                }
                                                escapeColliderNode = saveGameOverwriteNoSlotNode[i];
                                            }
                                            else
                                            {
                                                StartCoroutine(LoadGamePrefs(i));
                                            }
                                        }
                                        else
                                        {
                                            Utils.PlaySoundClip(audio, soundClickError);
                                            yield return null;
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    case MenuState.CharacterSelect:
                        // Also taken when a disconnect is pending, because of the forced input set
                        // above.
                        if ((characterSelectBackButton == hit) || mustDisconnectFromServer) // server wifi lost client etc
                        {
                            yield return StartCoroutine(BA_CharacterSelect_Back());
                        }
                        else if (characterBob == hit)
                        {
                            // Started without yield, so UpdateTouch keeps polling while the
                            // selection runs.
                            StartCoroutine(BA_CharacterSelected(0, CharacterTextBob));
                        }
                        else if (characterSanta == hit)
                        {
                            StartCoroutine(BA_CharacterSelected(6, CharacterTextSanta));
                        }
                        else if (characterMiniGore == hit)
                        {
                            if (johnGoreLocked)
                            {
                                Utils.PlaySoundClip(audio, soundClickError);
                                CharacterTextJohnLocked.gameObject.SetActiveRecursively(true);
                            }
                            else
                            {
                                StartCoroutine(BA_CharacterSelected(1, CharacterTextJohn));
                            }
                        }
                        else if (JohnGoreLockedImage.collider == hit)
                        {
                            if (johnGoreLocked)
                            {
                                Utils.PlaySoundClip(audio, soundClickError);
                                CharacterTextJohnLocked.gameObject.SetActiveRecursively(true);
                            }
                        }
                        else if (characterScottish == hit)
                        {
                            StartCoroutine(BA_CharacterSelected(2, CharacterTextScottish));
                        }
                        break;

                    case MenuState.ModeSelect:
                        if (ArcadeMercenaryBackButton == hit)
                        {
                            yield return StartCoroutine(BA_ModeSelect_Back());
                        }
                        else if (ArcadeMercenarySurvivalButton == hit)
                        {
                            yield return StartCoroutine(BA_ModeSelect_Survival());
                        }
                        else if (boundsArcade == hit)
                        {
                            yield return StartCoroutine(BA_ArcadeModeSelected());
                        }
                        else if (boundsMercenary == hit)
                        {
                            yield return StartCoroutine(BA_MercenaryModeSelected());
                        }
                        break;

                    case MenuState.DifficultySelect:
                        // Back returns to character select. Hard writes PP_Difficulty 1 and
                        // livesHard. Any other touch in this state, including empty space, takes
                        // the final else and starts on easy.
                        if (boundsDiffBack == hit)
                        {
                            yield return StartCoroutine(PlayButtonClickedAnimation(boundsDiffBack, soundClickBack));
                            DifficultySelectMenuGroup.SetActiveRecursively(false);
                            ShowCharacterSelectMenu();
                        }
                        else if (boundsHard == hit)
                        {
                            Utils.PlaySoundClip(audio, soundSlide);
                            EPP.SetInt("PP_Difficulty", 1);
                            EPP.SetInt("PP_Lives", livesHard);
                            EPP.SetFloat("PP_Health", healthBob);
                            EPP.SetFloat("PP_MaxHealth", healthBob);
                            EPP.SetInt("PP_GameInProgress", 0);
                            // The arguments are whether this is wifi, whether PP_Arcade is 0, and
                            // whether this is split screen; demo prefs are then added on top when
                            // the story is locked.
                            SaveManager.ResetPrefsForNewGame((multiPlayerMode == MultiPlayerMode.LocalWifi), EPP.GetInt("PP_Arcade", 0) == 0, (multiPlayerMode == MultiPlayerMode.SplitScreen));
                            if (!Utils.StoryUnlocked)
                            {
                                SetPlayerPrefsForStartingDemoLevel((multiPlayerMode == MultiPlayerMode.LocalWifi));
                            }
                            DifficultySelectMenuGroup.SetActiveRecursively(false);
                            Destroy(particleSparks.gameObject);
                            // A wifi host creates its server here and waits for it before level
                            // select. Character 0 sees the four story slides first; other
                            // characters go straight to level select.
                            if (multiPlayerMode == MultiPlayerMode.LocalWifi)
                            {
                                loadingScreen.gameObject.SetActiveRecursively(true);
                                CreateWifiServer(characterSelectClickMode);
                                yield return StartCoroutine(WaitForServerToInitialize());
                                StartCoroutine(LoadLevel(LevelToLoad.LevelSelectMenu));
                            }
                            else
                                if (playerOneCharacter == 0)
                                {
                                    if (storyTextures[0])
                                    {
                                        loadingScreen.renderer.material.mainTexture = storyTextures[0];
                                    }
                                    menuState = MenuState.StorySlides;
                                    loadingScreen.gameObject.SetActiveRecursively(true);
                                }
                                else
                                {
                                    StartCoroutine(LoadLevel(LevelToLoad.LevelSelectMenu));
                                }
                        }
                        else
                        {
                            Utils.PlaySoundClip(audio, soundSlide);
                            EPP.SetInt("PP_Difficulty", 0);
                            EPP.SetInt("PP_Lives", livesEasy);
                            EPP.SetFloat("PP_Health", healthBob);
                            EPP.SetFloat("PP_MaxHealth", healthBob);
                            EPP.SetInt("PP_GameInProgress", 0);

                            SaveManager.ResetPrefsForNewGame((multiPlayerMode == MultiPlayerMode.LocalWifi), EPP.GetInt("PP_Arcade", 0) == 0, (multiPlayerMode == MultiPlayerMode.SplitScreen));
                            if (!Utils.StoryUnlocked)
                            {
                                SetPlayerPrefsForStartingDemoLevel((multiPlayerMode == MultiPlayerMode.LocalWifi));
                            }

                            DifficultySelectMenuGroup.SetActiveRecursively(false);
                            Destroy(particleSparks.gameObject);
                            if (multiPlayerMode == MultiPlayerMode.LocalWifi)
                            {
                                loadingScreen.gameObject.SetActiveRecursively(true);
                                CreateWifiServer(characterSelectClickMode);
                                yield return StartCoroutine(WaitForServerToInitialize());
                                StartCoroutine(LoadLevel(LevelToLoad.LevelSelectMenu));
                            }
                            else
                                if (playerOneCharacter == 0)
                                {
                                    if (storyTextures[0])
                                    {
                                        loadingScreen.renderer.material.mainTexture = storyTextures[0];
                                    }
                                    else
                                    {
                                        Debug.LogError("story textures not set right");
                                    }
                                    menuState = MenuState.StorySlides;
                                    loadingScreen.gameObject.SetActiveRecursively(true);
                                }
                                else
                                {
                                    StartCoroutine(LoadLevel(LevelToLoad.LevelSelectMenu));
                                }
                        }
                        break;
                    case MenuState.StorySlides:
                        Utils.PlaySoundClip(audio, soundSlide);
                        // Each touch shows the next slide, 1 to 3. The touch that would make the
                        // index 4 loads level select.
                        storySlideIndex++;
                        if (storySlideIndex > 3)
                        {
                            yield return null;
                            StartCoroutine(LoadLevel(LevelToLoad.LevelSelectMenu));
                        }
                        else
                            if (storyTextures[storySlideIndex])
                            {
                                loadingScreen.renderer.material.mainTexture = storyTextures[storySlideIndex];
                            }
                            else
                            {
                                Debug.LogError("story textures not set right");
                            }
                        break;
                    case MenuState.ServerFull:
                        // Only the full-screen message collider dismisses the overlay; touches
                        // elsewhere do nothing.
                        if (fullScreenMessageCollider == hit)
                        {
                            menuState = MenuState.MainMenu;
                            serverFullGroup.SetActiveRecursively(false);
                            MainMenuBlackBackground.active = false;
                            MainMenuGroup.SetActiveRecursively(true);
                            MainMenuButtonsGroup.SetActiveRecursively(true);
                            yield return StartCoroutine(ShowMainMenuButtons());
                        }
                        break;

                    case MenuState.SurvivalModeSelect:
                        if (SurvivalButtonClassic == hit)
                        {
                            yield return StartCoroutine(BA_SurvivalTypeChoosed(GameMode.SurvivalClassic));
                        }
                        else
                            if (SurvivalButtonWave == hit)
                            {
                                yield return StartCoroutine(BA_SurvivalTypeChoosed(GameMode.SurvivalWave));
                            }
                        else if (ArcadeMercenaryBackButton == hit)
                        {
                            yield return StartCoroutine(BA_Survival_Back());
                        }
                        break;

                    case MenuState.GameInProgressOverWrite:
                        if (GameInProgressYes == hit)
                        {
                            // Survival goes back to the classic/wave choice, where
                            // SetPrefsForSurvival resets the run. Campaign modes set PP_Arcade and
                            // open character select in the remembered mode.
                            Utils.PlaySoundClip(audio, soundClick);
                            // deletes game slot, and continues with original GameMode
                            switch (gameInProgressClickMode)
                            {
                                case GameMode.Arcade:
                                case GameMode.DemoArcade:
                                    EPP.SetInt("PP_Arcade", 0);
                                    HideArcadeMercenaryGroup();
                                    characterSelectClickMode = gameInProgressClickMode;
                                    ShowCharacterSelectMenu();
                                    break;
                                case GameMode.Mercenary:
                                    EPP.SetInt("PP_Arcade", 1);
                                    HideArcadeMercenaryGroup();
                                    characterSelectClickMode = GameMode.Mercenary;
                                    ShowCharacterSelectMenu();
                                    break;
                                case GameMode.SurvivalClassic:
                                case GameMode.SurvivalWave:
                                    menuState = MenuState.SurvivalModeSelect;
                                    if (Utils.PlaystationPhone)
                                    {
                                        ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, SurvivalButtonClassicNode);
                                        ArcadeMercenaryBackButtonNode.SetNeighbours(SurvivalButtonClassicNode, null, null, SurvivalButtonClassicNode); // hack: redirect in back button
                                    }
                                    escapeColliderNode = ArcadeMercenaryBackButtonNode;
                                    SurvivalModeSelectGroup.SetActiveRecursively(true);
                                    break;
                            }
                            GameInProgressButtonsGroup.SetActiveRecursively(false);
                        }
                        else
                            if (GameInProgressNo == hit)
                            {
                                if (Utils.PlaystationPhone)
                                {
                                    ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, boundsArcadeNode);
                                }
                                escapeColliderNode = ArcadeMercenaryBackButtonNode;
                                Utils.PlaySoundClip(audio, soundClick);
                                menuState = MenuState.ModeSelect;
                                GameInProgressButtonsGroup.SetActiveRecursively(false);
                            }
                        break;

                    // Any touch moves to the next credits page; the touch on the third page
                    // returns to options.
                    case MenuState.CreditsMenu1:
                        Utils.PlaySoundClip(audio, soundClick);
                        CreditsMenu1Group.SetActiveRecursively(false);
                        CreditsMenu2Group.SetActiveRecursively(true);
                        menuState = MenuState.CreditsMenu2;
                        break;
                    case MenuState.CreditsMenu2:
                        Utils.PlaySoundClip(audio, soundClick);
                        CreditsMenu2Group.SetActiveRecursively(false);
                        CreditsMenu3Group.SetActiveRecursively(true);
                        menuState = MenuState.CreditsMenu3;
                        break;
                    case MenuState.CreditsMenu3:
                        Utils.PlaySoundClip(audio, soundClickBack);
                        CreditsMenu3Group.SetActiveRecursively(false);
                        OptionsMenuGroup.SetActiveRecursively(true);
                        StartCoroutine(ShowOptionsButtons());
                        BGCredits.active = false;
                        menuState = MenuState.OptionsMenu;
                        break;
                    case MenuState.ReadingAboutWifi:
                        textMeshAboutWifi.transform.parent.gameObject.SetActiveRecursively(false);
                        menuState = MenuState.MainMenu;
                        break;
                    // Any touch closes the purchase message and opens mode select.
                    case MenuState.AskingToBuyFullVersion:
                        serverFullGroup.SetActiveRecursively(false);
                        MainMenuParent.SetActiveRecursively(false);
                        ShowArcadeMercenarySelectGroup();
                        break;
                }
            }
            // Runs every frame, whether or not input was seen.
            InputGUI.HandleMouseHoveringEvents(mainMenuCamera, this);
            yield return null;
        }
    }

    /// <summary>
    /// Plays the click sound, starts the child's 'clicked' animation if it has one, and waits
    /// BUTTON_CLICKED_TIME so the animation shows before the caller changes the screen.
    /// </summary>
    private IEnumerator PlayButtonClickedAnimation(Collider button)
    {
        Utils.PlaySoundClip(audio, soundClick);
        Animation animToPlay = button.transform.GetChild(0).animation;
        if (animToPlay)
        {
            animToPlay.Play("clicked");
        }
        yield return new WaitForSeconds(BUTTON_CLICKED_TIME);
    }
    /// <summary>
    /// Same as the version above but with a sound chosen by the caller, used for back and error
    /// clicks.
    /// </summary>
    private IEnumerator PlayButtonClickedAnimation(Collider button, AudioClip soundToPlay)
    {
        Utils.PlaySoundClip(audio, soundToPlay);
        Animation animToPlay = button.transform.GetChild(0).animation;
        animToPlay.Play("clicked");
        yield return new WaitForSeconds(BUTTON_CLICKED_TIME);
    }

    /// <summary>
    /// Immediate-mode GUI: the IP text field is drawn on every GUI event while manual entry is
    /// active in the lobby. TextField returns the edited text, capped at 15 characters, enough for
    /// four three-digit numbers and three dots.
    /// </summary>
    private void OnGUI()
    {
        if (enteringManualIP && (menuState == MenuState.MainMenu)
        && (mainMenuMode == MainMenuMode.WifiLobby)
        )
        {
            GUI.skin = guiSkinConnect;
            manualConnectionServerIP = GUI.TextField(textFieldIPBounds, manualConnectionServerIP, 15);
        }
    }
}
