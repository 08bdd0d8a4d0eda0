/*
 * Calls SaveManager, Utils, PersonalRNG and BundleLoader directly, without loading a scene. It
 * checks the prefs a new game writes, slot save and load round trips, the IP check, PersonalRNG's
 * repeatability and range, and the bundle size check. The assembly attribute turns off parallel
 * runs for every test class in the assembly, since they share static state such as EPP,
 * Application.persistentDataPath and Host.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The jobs that need no scene: saves, new-game prefs, the RNG and the bundle check.
public class SaveTests
{
    public SaveTests()
    {
        // A new folder per test, so bundle files and saves from earlier tests do not carry over.
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
    }

    [Fact]
    public void CampaignSlotRoundTrip()
    {
        SaveManager.ResetPrefsForNewGame(false, false, false);
        EPP.SetInt("PP_Arcade", 1);
        EPP.SetInt("PP_Difficulty", 1);
        EPP.SetInt("PP_Lives", 4);
        EPP.SetInt("PP_Character", 2);
        EPP.SetInt("PP_RankLevel2", 1);
        EPP.SetInt("PP_RankLevel3", 2);
        EPP.SetInt("PP_TotalMoneyEarned", 900);
        EPP.SetInt("PPW_Weapon3", 1);
        SaveManager.SaveOnSlot(2, false, false, false);

        // Resets with other flags and changes arcade and character, so the load below must restore
        // them.
        SaveManager.ResetPrefsForNewGame(false, true, false);
        EPP.SetInt("PP_Arcade", 0);
        EPP.SetInt("PP_Character", 6);
        SaveManager.LoadFromSlot(2, false, false);

        Assert.Equal(1, EPP.GetInt("PP_GameInProgress", 0));
        Assert.Equal(1, EPP.GetInt("PP_Arcade", 0));
        Assert.Equal(1, EPP.GetInt("PP_Difficulty", 0));
        Assert.Equal(4, EPP.GetInt("PP_Lives", 0));
        Assert.Equal(2, EPP.GetInt("PP_Character", 0));
        // The current level and the rank of level 4 are not set above; they come from what the
        // save and load store.
        Assert.Equal(3, EPP.GetInt("PP_CurrentLevel", 0));
        Assert.Equal(2, EPP.GetInt("PP_RankLevel3", 0));
        Assert.Equal(5, EPP.GetInt("PP_RankLevel4", 0));
        Assert.Equal(900, EPP.GetInt("PP_TotalMoneyEarned", 0));
        Assert.Equal(1, EPP.GetInt("PPW_Weapon3", 0));
        // A slot saved without co-op loads with PP_COOP at 0.
        Assert.Equal(0, EPP.GetInt("PP_COOP", -1));
    }

    [Fact]
    public void OnlyDottedAddressesOfFourBytesAreValid()
    {
        // Only four dot-separated parts of plain digits, each at most 255, pass.
        Assert.True(Utils.IsValidIP("127.0.0.1"));
        Assert.False(Utils.IsValidIP("127.0.0"));
        Assert.False(Utils.IsValidIP("127.0.0.256"));
        Assert.False(Utils.IsValidIP("127.0..1"));
        Assert.False(Utils.IsValidIP("127.0.0.+1"));
    }

    [Fact]
    public void CoopSlotKeepsPlayerTwo()
    {
        // The first flag true makes the reset write player two's prefs as well.
        SaveManager.ResetPrefsForNewGame(true, false, false);
        EPP.SetInt("PP_Arcade", 1);
        EPP.SetInt("PP_Character", 0);
        EPP.SetInt("PP_Character_P2", 6);
        EPP.SetInt("PP_WeaponA_P2", 4);
        EPP.SetInt("PP_CurrentWeapon_P2", 4);
        EPP.SetInt("PPW_Weapon_P24", 1);
        EPP.SetInt("PP_TotalScore_P2", 77);
        SaveManager.SaveOnSlot(1, true, false, false);

        SaveManager.ResetPrefsForNewGame(true, false, false);
        // Changed after saving, so the load must bring back 6.
        EPP.SetInt("PP_Character_P2", 2);
        SaveManager.LoadFromSlot(1, true, false);

        Assert.Equal(1, EPP.GetInt("PP_COOP", 0));
        Assert.Equal(6, EPP.GetInt("PP_Character_P2", 0));
        Assert.Equal(4, EPP.GetInt("PP_WeaponA_P2", 0));
        Assert.Equal(4, EPP.GetInt("PP_CurrentWeapon_P2", 0));
        Assert.Equal(1, EPP.GetInt("PPW_Weapon_P24", 0));
        Assert.Equal(77, EPP.GetInt("PP_TotalScore_P2", 0));
    }

    [Fact]
    public void SplitScreenLoadOfASingleSlotGivesPlayerTwoAnotherCharacter()
    {
        // For each character the split-screen load must give player two a different one. The
        // GetInt default equals the character, so a missing pref fails too.
        foreach (int character in new[] { 0, 1, 2, 6 })
        {
            EPP.SetInt("PP_Character", character);
            SaveManager.SaveOnSlot(3, false, true, false);
            SaveManager.LoadFromSlot(3, false, true);
            Assert.NotEqual(character, EPP.GetInt("PP_Character_P2", character));
        }
    }

    [Fact]
    public void NewGameArcadeAgainstMercenary()
    {
        // With the second flag true: weapon A is 0, current weapon 1, level 1 ranked 0 and level 7
        // ranked 5.
        SaveManager.ResetPrefsForNewGame(false, true, false);
        Assert.Equal(0, EPP.GetInt("PP_WeaponA", -1));
        Assert.Equal(1, EPP.GetInt("PP_CurrentWeapon", -1));
        Assert.Equal(0, EPP.GetInt("PP_RankLevel1", -1));
        Assert.Equal(5, EPP.GetInt("PP_RankLevel7", -1));

        // Set before the reset, which must clear it, while weapon A and weapon 1 become 1.
        EPP.SetInt("PPW_Weapon24", 1);
        SaveManager.ResetPrefsForNewGame(false, false, false);
        Assert.Equal(1, EPP.GetInt("PP_WeaponA", -1));
        Assert.Equal(1, EPP.GetInt("PPW_Weapon1", -1));
        Assert.Equal(0, EPP.GetInt("PPW_Weapon24", -1));
    }

    [Fact]
    public void NewGameSingleAgainstWifi()
    {
        SaveManager.ResetPrefsForNewGame(true, false, false);
        Assert.Equal(1, EPP.GetInt("PP_WeaponA_P2", -1));
        Assert.Equal(1, EPP.GetInt("PPW_Weapon_P21", -1));
        Assert.Equal(0, EPP.GetInt("PPW_Weapon_P224", -1));
        Assert.Equal(0, EPP.GetInt("PP_TotalScore_P2", -1));

        // A reset with the first flag false removes player two's keys, so GetInt falls back to -1.
        SaveManager.ResetPrefsForNewGame(false, false, false);
        Assert.Equal(-1, EPP.GetInt("PP_WeaponA_P2", -1));
        Assert.Equal(-1, EPP.GetInt("PPW_Weapon_P21", -1));
        Assert.Equal(-1, EPP.GetInt("PP_TotalScore_P2", -1));
    }

    [Fact]
    public void PersonalRNGRepeatsItsSequenceAndStaysInRange()
    {
        PersonalRNG first = new PersonalRNG(4711), second = new PersonalRNG(4711);
        // Starts above every possible result; ending at 0 shows the low end is reached while 10
        // never is.
        int lowest = 10;
        for (int i = 0; i < 1000; i++)
        {
            int a = first.Range(0, 10);
            Assert.Equal(a, second.Range(0, 10));
            Assert.InRange(a, 0, 9);
            lowest = Math.Min(lowest, a);
            float f = first.Range(-2f, 2f);
            Assert.Equal(f, second.Range(-2f, 2f));
            Assert.InRange(f, -2f, 2f);
        }
        Assert.Equal(0, lowest);
        // The default seed's first step, without overflowing int.
        Assert.Equal((43690L * 2323435 + 1) % 131071 / 131071f, new PersonalRNG().value);
    }

    [Fact]
    public void BundleCountsAsDownloadedOnlyAtOneOfItsSizes()
    {
        // Builds the path from persistentDataPath and the bundle name.
        string Path(int i) => Application.persistentDataPath + "/" + BundleLoader.assetBundleNames[i] + ".assetbundle";
        // Bundle 0 at its full size, bundle 1 at its small size, and bundle 2 one byte short.
        File.WriteAllBytes(Path(0), new byte[BundleLoader.assetBundleSizes[0]]);
        File.WriteAllBytes(Path(1), new byte[BundleLoader.assetBundleSizesSmall[1]]);
        File.WriteAllBytes(Path(2), new byte[BundleLoader.assetBundleSizes[2] - 1]);

        Assert.True(BundleLoader.BundleAlreadyDownloaded(0));
        Assert.True(BundleLoader.BundleAlreadyDownloaded(1));
        Assert.False(BundleLoader.BundleAlreadyDownloaded(2));
        Assert.Equal(1, BundleLoader.CheckNumberOfBundlesToDownload());
        // Deleting bundle 0 raises the count from 1 to 2, so the count follows the files on disk.
        File.Delete(Path(0));
        Assert.False(BundleLoader.BundleAlreadyDownloaded(0));
        Assert.Equal(2, BundleLoader.CheckNumberOfBundlesToDownload());
    }
}
