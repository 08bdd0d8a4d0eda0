/// <summary>
/// Holds the fixed strings shown in the user interface, such as the download error messages that
/// LoadAssetBundles displays. Most are const, so their values are copied into each caller at
/// compile time, while the few static fields can be reassigned at runtime by any code. Many
/// messages contain "\n" so that a TextMesh breaks them across lines.
/// </summary>
public class Text 
{
	
	// Various text messages
	public const string WAITING_FOR_CLIENT_TO_CONNECT = "Waiting for client to connect";
	/// <summary>
	/// Prompts for character selection; the player-two version is SELECT_PLAYER_TWO further down.
	/// </summary>
	public const string SELECT_PLAYER_ONE = "Select Player One Character";
	public const string CHOOSE_CHARACTER_TO_START = "Choose Character to Start";
	public const string MULTITOUCH_NOT_SUPPORTED = "Warning: Auto-aim is highly recommended\non your device, as it doesn't\nsupport proper multi-touch";
	public const string MULTITOUCH_NOT_SUPPORTED_NEXUS_ONE = "Auto-Aim is recommended on your Nexus One\nYou can also shoot with the TrackBall";
	public const string CONNECTED = "connected";
	public const string DISCONNECTED_FROM_SERVER = "disconnected from server";
	public const string CLIENT_DISCONNECTED = "Client disconnected";
	/// <summary>
	/// ShowErrorMessage shows this when a connection exists but the download failed, and the next
	/// message when no connection is reachable.
	/// </summary>
	public const string INTERNET_ERROR_DOWNLOADING = "Internet connectivity error\nwhen downloading additional assets\n(music, Voice FX, textures)";
	public const string INTERNET_NOT_REACHABLE_TO_DOWNLOAD = "Internet connection required\nto download additional assets\n(music, Voice FX, textures)";
	public const string UNAUTHORIZED_USER = "Unauthorized user!\nPlease download again from\nAndroid Market";
	
	
	
	/// <summary>
	/// These five are static rather than const, so their values can change while the game runs.
	/// </summary>
	public static string MERCENARY_MODE_INFO = "Collect money\nto buy awesome\nweapons";
	
	public static string UNLOCK_FULL_STORY = "Unlock\nFull\nStory";
	
	public static string PLAYER_DROPPED_OUT_OF_THE_GAME = "Client dropped out of the game";
	
	public static string BILLING_NOT_SUPPORTED = "Billing not supported";
	
	public static string TRANSACTION_IN_PROGRESS = "Transaction\nin progress";
	
	
	
	/// <summary>
	/// Short labels and single characters are kept here so callers that build text from pieces
	/// share one value.
	/// </summary>
	public const string DOLLAR_SIGN = "$";
	public const string CLEAR = "clear";
	public const string DAMAGE = "damage";
	public const string TIME = "time";
	public const string POWER_UPS = "Power UPS";
	public const string HEALTH = "Health";
	public const string RANK = "Rank";
	public const string LEVEL = "Level";
	public const string TOTAL = "total";
	public const string SCORE = "score";
	public const string AVAILABLE_MONEY = "Available Money:";
	public const string EARNED = "earned";
	public const string WEAPONS_COLLECTED = "weapons collected: ";
	public const string NEW_HIGH_SCORE = "new high score!";
	public const string STATS_SIGN = "<. ";
	/// <summary>
	/// Same value as string.Empty, but as a const it can be used where a compile-time constant is
	/// required, such as a switch case.
	/// </summary>
	public const string EMPTY = "";
	public const string SP = " ";
	public const string TILDA = "~";
	public const string DOT = ".";
	/// <summary>
	/// Line break used when joining text pieces.
	/// </summary>
	public const string NL = "\n";
	public const string WAITING_FOR_SERVER = "Waiting for server";
	public const string WAITING_FOR_SERVER_CONFIRMATION = "Waiting for server\nconfirmation";
	public const string SERVER = "Server";
	public const string SERVER_DENIED_REQUEST = "Server denied\nrequest";
	public const string CLIENT = "Client";
	public const string READY = "Ready"; 
	public const string NOT = "Not";
	/// <summary>
	/// Starts with " - " so it can be appended directly after another label.
	/// </summary>
	public const string AUTOSAVE = " - AutoSave";
	public const string CLASSIC_SURVIVAL = "Classic Survival";
	public const string PERCENT = "%";
	/// <summary>
	/// Composite format for string.Format; "{0}" prints the first argument with its default
	/// formatting.
	/// </summary>
	public const string NUMBER_FORMAT = "{0}";
	public const string WAVE_ATTACK = "Wave Attack";
	public const string WAVE = "Wave";
	public const string VISIT_SHOP_WITH_SELECT = "Press Select to\nvisit the shop!";
	public const string VISIT_SHOP = "Visit the shop!";
	public const string ARCADE = "Arcade";
	public const string MERCENARY = "Mercenary";
	public const string SERVER_HAS_DISCONNECTED = "Server Has Disconnected" ;
	public const string WAITING_4_CLIENT_2_CHOOSE_CHARACTER = "Waiting For Client To Choose Character";
	public const string WAITING_FOR_CLIENT = "Waiting For Client";
	public const string OPENFEINT_CONNECTION_IN_PROGRESS = "Openfeint is loading...please wait";
	public const string OPENFEINT_NOT_REACHABLE = "Openfeint not reachable";
	public const string NO_WIFI = "No wifi available";
	public const string P1 = "P1";
	public const string P2 = "P2";
	public const string SEARCHING_FOR_HOSTS = "Searching for servers...";
	public const string BAR = "|";
	public const string L = "L";
	/// <summary>
	/// Pads each of two arguments to at least two digits with a colon between them, so
	/// string.Format with 5 and 7 gives "05:07".
	/// </summary>
	public const string TIME_FORMAT = "{0:00}:{1:00}";
	public const string SERVER_FULL = "Server full,\nMaximum 2 players allowed";
	/// <summary>
	/// "\n\n" leaves a blank line between the two paragraphs.
	/// </summary>
	public const string ABOUT_WIFI = "You can join a game using\nan iPad, or a Mac, or even\na PC. \n\nThe server should be created\non an iPad/iPhone/iPod touch\nand be on the same Local Area\nNetwork."; 
	public const string BUY = "Buy";
	public const string UPGRADE = "Upgrade";
	/// <summary>
	/// Spaced dash separator, the same text that begins AUTOSAVE.
	/// </summary>
	public const string LINE = " - ";
	public const string GOAL = "Goal!";
	public const string AUTO_GOAL = "AutoGoal!";
	public const string KICK_HEAD = "Kick The Head!";
	public const string OUT = "Out!";
	public const string DRAW = "Draw!";
	public const string YOU_WIN = "You Win!";
	public const string YOU_LOSE = "You Lose!";
	public const string PLUS = "+";
	public const string BACK_SLASH = "/";
	public const string TOTAL_MONEY_EARNED = "Total Money Earned:";
	public const string AMPERSAND = "&";
	public const string COLON = ":";
	public const string MONEY = "Money";
	public const string CLIENT_NOT_READY = "Client Not Ready";
	public const string SERVER_PICKS_THE_LEVEL = "Server Picks The Level";
	public const string LIVES = "Lives";
	public const string ARCADE_MODE_HIGH_SCORES = "Arcade Mode\nHigh Scores";
	public const string MERCENARY_MODE_HIGH_SCORES = "Mercenary Mode\nHigh Scores";
	public const string SELECT_PLAYER_TWO = "Select Player Two Character";
	public const string DISCONNECTED = "disconnected";
	/// <summary>
	/// Custom numeric format for ToString that zero-pads to five digits, so 42 becomes "00042";
	/// longer numbers print in full.
	/// </summary>
	public const string SCORE_FORMAT = "00000";
	public const string SURVIVED_FOR = "Survived for: ";
	public const string SERVER_SHOULD_UPDATE_GAME_VERSION = "Server should update game";
    public const string CLIENT_SHOULD_UPDATE_GAME_VERSION = "You need to update the game";
	public const string CLIENT_SHOULD_BE_USING_DEMO_VERSION = "The client can't play\nthe demo level.\nIt's exclusive to\nGuerrilla Bob Lite";
	public const string PURCHASE_SURVIVAL_MODE_TO_UNLOCK = "To play CO-OP Survival\nyou need to purchase\nthe survival mode first";
	public const string PURCHASE_STORY_MODE_TO_UNLOCK = "To play the CO-OP Campaign\nyou need to purchase\nthe full story mode first";

	
}
