/*
 * Drives the MainMenu scene on one device with taps and key presses. It checks what each screen
 * shows through Shows and TextOf, and which EPP prefs the menu writes. Tests set prefs before
 * loading to choose the menu's starting state, such as a game in progress, music off or a saved
 * slot. Sounds, level loads and quitting are read from the heard lines that the base class
 * collects.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The single-device jobs of the main menu.
public class MenuTests : SceneTest
{
    [Fact]
    public void MenuStartsWithItsButtonsOneByOneAndTheSavedSettings()
    {
        // Music off before loading, so the options screen must show it red; the saved wifi text
        // must appear instead of a download.
        EPP.SetInt("PP_MusicOn", 0);
        EPP.SetString("PP_TextAboutWifi", "saved copy");
        Host.LoadScene("MainMenu");
        // Buttons appear one after another: after 0.05 s single player is shown but multiplayer is
        // not yet, and after one more second leaderboards is there.
        Run(0.05f);
        Assert.True(Shows("button buttonSinglePlayer"));
        Assert.False(Shows("button buttonMultiPlayer"));
        Run(1f);
        Assert.True(Shows("button buttonLeaderboards"));
        RunUntil(() => FindText("textMeshAboutWifi") != "");
        Assert.Equal("saved copy", FindText("textMeshAboutWifi"));
        // Join and load game must sit in the same spot.
        GameObject join = Host.SceneObjects.First(go => go.name == "buttonJoinGame"), load = Host.SceneObjects.First(go => go.name == "buttonLoadGame");
        Assert.Equal(load.transform.position, join.transform.position);

        Tap("buttonOptions");
        Assert.True(Shows("button boundsMusic (red)"));
        Assert.True(Shows("button boundsSfx (green)"));
        Assert.True(Shows("button boundsShowPads (green)"));
    }

    /// <summary>
    /// Reads the TextMesh straight from the scene object, so it works whether or not the view lists
    /// the text; First throws if no object has that name.
    /// </summary>
    static string FindText(string name)
    {
        return Host.SceneObjects.First(go => go.name == name).GetComponent<TextMesh>().text;
    }

    [Fact]
    public void NewSinglePlayerGameRunsTheDemoWhileTheStoryIsNotBought()
    {
        Load("MainMenu");
        Tap("buttonSinglePlayer");
        // The story is not bought: the demo and full-story texts show and the arcade text does
        // not.
        Assert.True(Shows("shows textDemo") && Shows("shows textFullStory") && !Shows("shows textArcade"));
        Tap("boundsArcade");
        // A locked character plays the error sound and shows its locked text instead of being
        // chosen.
        Tap("JohnGoreLockedImage");
        Assert.Contains("sound soundClickError", heard);
        Assert.True(Shows("text CharacterTextJohnLocked"));
        Tap("characterBob");
        Tap("boundsEasy");
        // The exact prefs a new demo game on Easy starts with; the defaults passed to GetInt
        // differ from them, so an unwritten pref fails.
        Assert.Equal(9, EPP.GetInt("PP_Lives", 0));
        Assert.Equal(0, EPP.GetInt("PP_Difficulty", -1));
        Assert.Equal(10, EPP.GetInt("PP_CurrentLevel", 0));
        Assert.Equal(0.001f, EPP.GetFloat("PP_TimeLevel", 0));
        Assert.Equal(600f, EPP.GetFloat("PP_Health", 0));
        // Four story slides, each moved on by a tap; the last tap must end in loading GamePlay.
        for (int slide = 1; slide <= 4; slide++)
        {
            Assert.True(Shows("picture loadingScreen: Story" + slide));
            Tap("loadingScreen");
        }
        Assert.Equal("load level GamePlay", heard.Last(l => l.StartsWith("load level")));
    }

    [Fact]
    public void GameInProgressAsksBeforeItIsOverwritten()
    {
        // With a game in progress, choosing a mode asks first. No goes back to the mode screen and
        // Yes goes on to character select.
        EPP.SetInt("PP_GameInProgress", 1);
        Load("MainMenu");
        Tap("buttonSinglePlayer");
        Tap("buttonNewGame");
        Tap("boundsArcade");
        Assert.True(Shows("button GameInProgressYes"));
        Tap("GameInProgressNo");
        Assert.False(Shows("button GameInProgressYes"));
        Assert.True(Shows("button boundsMercenary"));
        Tap("boundsArcade");
        Tap("GameInProgressYes");
        Assert.True(Shows("button characterBob"));
    }

    [Fact]
    public void LockedModesShowTheirBubbleThenTheBillingMessage()
    {
        // The expected refusal depends on whether wifi is available on the test machine.
        string message = Utils.IsWifiAvailable ? "Billing not supported" : "No wifi available";
        Load("MainMenu");
        Tap("buttonSinglePlayer");
        // The first tap on a locked mode only shows its bubble; the second tries to buy and shows
        // the billing message, which is gone after 2 s.
        Tap("boundsMercenary");
        Assert.NotNull(TextOf("textMercenaryBubble"));
        Assert.Null(TextOf("textTransactionInfo"));
        Tap("boundsMercenary");
        Assert.Equal("text textTransactionInfo: " + message, TextOf("textTransactionInfo"));
        Run(2f);
        Assert.Null(TextOf("textTransactionInfo"));
        Tap("ArcadeMercenarySurvivalButton");
        Assert.True(Shows("shows BubbleSurvivalInfo"));
        Tap("ArcadeMercenarySurvivalButton");
        Assert.Equal("text textTransactionInfo: " + message, TextOf("textTransactionInfo"));
        Run(2f);
        // Back leaves the mode screen for the first menu screen, and the mode buttons are hidden.
        Tap("ArcadeMercenaryBackButton");
        Assert.True(Shows("button buttonSinglePlayer"));
        Assert.False(Shows("button boundsArcade"));
    }

    [Fact]
    public void LoadMenuShowsTheSavesAndLoadsASlot()
    {
        // Slot 3 is written from these prefs; its header, thumbnail and the level it later loads
        // come from what SaveOnSlot stored.
        EPP.SetInt("PP_Arcade", 1);
        EPP.SetInt("PP_TotalMoneyEarned", 450);
        SaveManager.ResetPrefsForNewGame(false, false, false);
        EPP.SetInt("PP_RankLevel2", 1);
        SaveManager.SaveOnSlot(3, false, false, false);
        // A game in progress makes loading a slot ask whether to overwrite it.
        EPP.SetInt("PP_GameInProgress", 1);
        Load("MainMenu");
        Tap("buttonSinglePlayer");
        Tap("buttonLoadGame");
        Assert.Equal("text saveSlotHeaderText3: Mercenary", TextOf("saveSlotHeaderText3"));
        Assert.True(Shows("picture saveSlotThumb3: Thumb_L2"));
        Assert.True(Shows("shows emptySlots1"));
        Assert.True(Shows("shows emptySlotSurvival"));
        // Empty slot 1 only plays the error sound.
        Tap("saveSlotRectangle1");
        Assert.Equal("sound soundClickError", heard.Last());
        Tap("saveSlotRectangle3");
        Tap("saveGameOverwriteNoSlot3");
        Assert.False(Shows("button saveGameOverwriteYesSlot3"));
        // Set just before loading, so the 2 asserted below proves that the slot overwrote it.
        EPP.SetInt("PP_CurrentLevel", 7);
        Tap("saveSlotRectangle3");
        Tap("saveGameOverwriteYesSlot3");
        Assert.Equal(2, EPP.GetInt("PP_CurrentLevel", 0));
        Assert.Contains("load level GamePlay", heard);
    }

    [Fact]
    public void AutosavesResumeTheirGame()
    {
        // A story autosave at 30 s and a survival autosave. The story text shows the time as
        // 00:30.
        EPP.SetInt("PP_GameInProgress", 1);
        EPP.SetFloat("PP_TimeLevel", 30f);
        EPP.SetInt("PPS_SurvivalInProgress", 1);
        Load("MainMenu");
        Tap("buttonSinglePlayer");
        Tap("buttonLoadGame");
        Assert.Equal("text autosaveSlotStoryText: Level 1 - 00:30 / score 0", TextOf("autosaveSlotStoryText"));
        Tap("autosaveSlotStoryRectangle");
        Assert.Contains("load level GamePlay", heard);
        // The story autosave sets PPS_Survival_Mode to 0; the survival one, below, sets it to 1.
        Assert.Equal(0, EPP.GetInt("PPS_Survival_Mode", -1));

        // Each resume loaded GamePlay, so the menu is loaded again for the next case.
        Load("MainMenu");
        Tap("buttonSinglePlayer");
        Tap("buttonLoadGame");
        Tap("autosaveSlotSurvivalRectangle");
        Assert.Equal(1, EPP.GetInt("PPS_Survival_Mode", -1));

        Load("MainMenu");
        Tap("buttonSinglePlayer");
        Tap("buttonLoadGame");
        Tap("saveBackButton");
        Assert.True(Shows("button buttonOptions"));
        Assert.False(Shows("button autosaveSlotStoryRectangle"));
    }

    [Fact]
    public void OptionsSwitchAndStaySwitched()
    {
        Load("MainMenu");
        Tap("buttonOptions");
        // Each tap turns a setting red. Reloading the menu shows that the change was kept.
        Tap("boundsMusic");
        Tap("boundsSfx");
        Tap("boundsShowPads");
        Assert.True(Shows("button boundsMusic (red)") && Shows("button boundsSfx (red)") && Shows("button boundsShowPads (red)"));
        Load("MainMenu");
        Tap("buttonOptions");
        Assert.True(Shows("button boundsMusic (red)") && Shows("button boundsSfx (red)") && Shows("button boundsShowPads (red)"));
        // Paging through the three credits screens returns to the options screen.
        Tap("boundsCredits");
        Tap("CreditsMenu1Group");
        Tap("CreditsMenu2Group");
        Tap("CreditsMenu3Group");
        Assert.True(Shows("button boundsCredits"));
        Tap("boundsOptionsBack");
        Assert.True(Shows("button buttonSinglePlayer"));
        Tap("buttonOptions");
        // Tell a friend ends in the LoadAssetBundles level.
        Tap("boundsTellFriend");
        Assert.Equal("LoadAssetBundles", Host.loadedLevel);
    }

    [Fact]
    public void OnlineCrystalAndQuit()
    {
        Load("MainMenu");
        // Waits until the wifi text is filled before opening multiplayer.
        RunUntil(() => FindText("textMeshAboutWifi") != "");
        Tap("buttonMultiPlayer");
        // Online is only tried with wifi. It shows the join help, and tapping AboutWifi hides it.
        if (Utils.IsWifiAvailable)
        {
            Tap("buttonOnline");
            Assert.StartsWith("text textMeshAboutWifi: You can join a game", TextOf("textMeshAboutWifi"));
            Tap("AboutWifi");
            Assert.Null(TextOf("textMeshAboutWifi"));
        }
        Run(2f);
        Tap("buttonCrystal");
        Assert.Equal("text textNetworkNotifications: Openfeint is loading...please wait", TextOf("textNetworkNotifications"));
        Run(2f);
        // Leaderboards ends the app: "quit" is the last output line and Host.quit is set.
        Tap("buttonLeaderboards");
        Assert.Equal("quit", heard.Last());
        Assert.True(Host.quit);
    }

    [Fact]
    public void KeysWalkTheButtonsOnThePhoneWithGameKeys()
    {
        // Set before loading so the menu turns on key navigation for this model; SceneTest puts
        // "PC" back for the next test.
        SystemInfo.deviceModel = "SonyEricssonR800i";
        Load("MainMenu");
        Press(KeyCode.RightArrow);
        Assert.Equal("sound soundMenuSwitchButton", heard.Last());
        Press(KeyCode.LeftArrow);
        // Return on single player opens the mode screen, with arcade selected and enlarged.
        Press(KeyCode.Return);
        Assert.True(Shows("button boundsArcade (x1.1)"));
        Press(KeyCode.Return);
        // Two more Returns pick arcade, then a character, and reach the difficulty screen with
        // Easy lit; Down moves the light to Hard.
        Press(KeyCode.Return);
        Assert.True(Shows("lit DifficultyEasyGradientMesh"));
        Press(KeyCode.DownArrow);
        Assert.True(Shows("lit DifficultyHardGradientMesh") && !Shows("lit DifficultyEasyGradientMesh"));
        // Each Escape goes back one screen.
        Press(KeyCode.Escape);
        Assert.True(Shows("button characterBob"));
        Press(KeyCode.Escape);
        Press(KeyCode.Escape);
        Assert.True(Shows("button buttonSinglePlayer"));
    }

    [Fact]
    public void EscapePressesTheBackButtonOfTheScreenShown()
    {
        Load("MainMenu");
        Tap("buttonOptions");
        // Escape on options acts as its back button.
        Press(KeyCode.Escape);
        Assert.True(Shows("button buttonSinglePlayer"));
        Assert.False(Shows("button boundsMusic (green)"));
    }
}
