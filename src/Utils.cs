/*
 * Holds the menu-wide flags and small helpers that scenes call directly. The save-slot helpers
 * read autosave and slot prefs through EPP. They fill each tile's header, text and thumbnail, or
 * show the tile's empty version instead. The wifi helpers send prefs between host and client as
 * RPCs on a given NetworkView, so the order of arguments is part of each RPC's contract. The
 * social-network helpers only forward their calls.
 */
using UnityEngine;

// State and helpers that the scenes share.
public class Utils
{
	public enum BillingSupportedEnum { NOTSET, SUPPORTED }
	public enum PrefsMode { CampaignSaveSlot, CampaignLevelInProgress, Survival, CharacterCampaign, CharacterSurvival }

	public static bool musicOn = true;
	public static bool sfxOn = true;
	public static string otherNetworkDeviceName = string.Empty;
	public static bool ServerStartedDemoLevel = false;
	public static BillingSupportedEnum BillingSupported = BillingSupportedEnum.NOTSET;

	// The phone with game keys (arrows, Return, and Escape as its back key).
	public static bool PlaystationPhone
	{
		// Matches by substring, so any model name containing R800 counts.
		get { return SystemInfo.deviceModel.Contains( "R800" ); }
	}

	public static bool IsWifiAvailable
	{
		// Only a local-network connection counts as wifi; a carrier data connection does not.
		get { return Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork; }
	}

	public static bool IsNetworkGame
	{
		get { return Network.isServer || Network.isClient; }
	}

	public static bool StoryUnlocked
	{
		get { return InAppBilling.StoryModePurchased(); }
	}

	public static bool SurvivalUnlocked
	{
		get { return InAppBilling.SurvivalModePurchased(); }
	}

	public static string DeviceName
	{
		get { return SystemInfo.deviceName; }
	}

	public static bool NetConnectionAvailable()
	{
		return Application.internetReachability != NetworkReachability.NotReachable;
	}

	public static void LoadApplicationLevel( string levelName )
	{
		// When a texture preloader exists, its bundles are unloaded before the level changes.
		if( PreloadTexturesFromBundle.Singleton )
		{
			PreloadTexturesFromBundle.Singleton.UnloadAllTextureAssetBundles();
		}
		Application.LoadLevel( levelName );
	}

	public static void PlaySoundClip( AudioSource source, AudioClip clip )
	{
		// Plays nothing when sound effects are off or the clip is missing.
		if( sfxOn && clip )
		{
			source.PlayOneShot( clip );
		}
	}

	public static string CharacterName( int character )
	{
		// Ids 1, 2 and 6 match the Character enum's values; any other id, 0 included, gives Bob.
		switch( character )
		{
			case 1: return "John Gore";
			case 2: return "Rob McBang";
			case 6: return "Santa Bob";
			default: return "Bob";
		}
	}

	public static void SetScreenOrientation( bool allowRotation )
	{
		Screen.orientation = allowRotation ? ScreenOrientation.AutoRotation : ScreenOrientation.LandscapeLeft;
	}

	// A dotted IPv4 address: four numbers from 0 to 255.
	public static bool IsValidIP( string ip )
	{
		string[] parts = ip.Split( '.' );
		
		if( parts.Length != 4 )
		{
			return false;
		}
		foreach( string part in parts )
		{
			byte number;
			if( part.Length == 0 || part.Length > 3 || !char.IsDigit( part[0] ) || !byte.TryParse( part, out number ) )
			{
				return false;
			}
		}
		return true;
	}

	public static bool CompatibleMultiplayerVersion( int myVersion, int otherVersion )
	{
		return myVersion == otherVersion;
	}

	public static void ShowTip( Transform[] tips, int tipIndex )
	{
		// Only the tip at tipIndex is shown; an index outside the array hides every tip.
		for( int i = 0; i < tips.Length; i++ )
		{
			tips[i].gameObject.SetActiveRecursively( i == tipIndex );
		}
	}

	#region save slots
	/// <summary>
	/// Opens the save menu with the overwrite prompts hidden. It fills the story autosave tile, the
	/// survival autosave tile and numbered slots 1 to saveSlotActive.Length - 1. Index 0 of the
	/// slot arrays is never read, matching Fill's arrays, which leave it empty. saveSlotActive is
	/// filled here from each slot's PP_SaveSlot pref.
	/// </summary>
	public static void ShowSavedGames( Transform saveGameMenuGroup, GameObject emptySlotStory, float timeLevelInProgress,
		TextMesh autosaveSlotStoryHeaderText, TextMesh autosaveSlotStoryText, GameObject autosaveSlotStoryThumb,
		GameObject emptySlotSurvival, TextMesh autosaveSlotSurvivalHeaderText, TextMesh autosaveSlotSurvivalText,
		float timeSurvivalLevelInProgress, GameObject autosaveSlotSurvivalThumb, ref bool[] saveSlotActive,
		TextMesh[] saveSlotHeaderText, TextMesh[] saveSlotText, GameObject[] saveSlotThumb, GameObject[] emptySlots,
		Transform[] saveGameOverwriteGroupSlot, Transform saveGameOverwriteGroupBlack )
	{
		saveGameMenuGroup.gameObject.SetActiveRecursively( true );
		saveGameOverwriteGroupBlack.gameObject.SetActiveRecursively( false );
		
		int level = EPP.GetInt( "PP_CurrentLevel", 1 );
		// The story autosave uses the unsuffixed PP_ keys and the run time passed in; its
		// thumbnail follows the current level.
		ShowSaveTile( EPP.GetInt( "PP_GameInProgress", 0 ) == 1, emptySlotStory,
			autosaveSlotStoryHeaderText, ModeName( EPP.GetInt( "PP_Arcade", 0 ) ) + Text.AUTOSAVE,
			autosaveSlotStoryText, Text.LEVEL + Text.SP + level + Text.LINE + TimeText( timeLevelInProgress ) + Text.NL + ScoreText( "" ),
			autosaveSlotStoryThumb, Text.L + level );
		
		// Wave mode shows the wave number and shows PPS_Score as money; classic mode shows
		// PPS_Score as a score. The survival thumbnail name always ends in 9.
		bool waveMode = EPP.GetInt( "PPS_Arcade", 0 ) == 1;
		ShowSaveTile( EPP.GetInt( "PPS_SurvivalInProgress", 0 ) == 1, emptySlotSurvival,
			autosaveSlotSurvivalHeaderText, ( waveMode ? Text.WAVE_ATTACK : Text.CLASSIC_SURVIVAL ) + Text.AUTOSAVE,
			autosaveSlotSurvivalText, TimeText( timeSurvivalLevelInProgress ) + Text.NL
				+ ( waveMode ? Text.WAVE + Text.SP + EPP.GetInt( "PPS_CurrentWave", 1 ) + Text.LINE + Text.DOLLAR_SIGN : Text.SCORE + Text.SP ) + EPP.GetInt( "PPS_Score", 0 ),
			autosaveSlotSurvivalThumb, Text.L + 9 );
		
		for( int i = 1; i < saveSlotActive.Length; i++ )
		{
			// Slot i reads its prefs with i appended, such as PP_SaveSlot2 and PP_CurrentLevel2.
			// Difficulty prints EASY for 0 and HARD for any other value.
			saveSlotActive[i] = EPP.GetInt( "PP_SaveSlot" + i, 0 ) == 1;
			level = EPP.GetInt( "PP_CurrentLevel" + i, 1 );
			
			ShowSaveTile( saveSlotActive[i], emptySlots[i],
				saveSlotHeaderText[i], ModeName( EPP.GetInt( "PP_Arcade" + i, 0 ) ),
				saveSlotText[i], Text.LEVEL + Text.SP + level + Text.LINE + ( EPP.GetInt( "PP_Difficulty" + i, 0 ) == 0 ? "EASY" : "HARD" ) + Text.NL + ScoreText( i.ToString() ),
				saveSlotThumb[i], Text.L + level );
			
			saveGameOverwriteGroupSlot[i].gameObject.SetActiveRecursively( false );
		}
	}

	static void ShowSaveTile( bool saved, GameObject emptyTile, TextMesh header, string headerText, TextMesh text, string textText, GameObject thumb, string thumbLevel )
	{
		// A saved tile shows its header, text and thumbnail and hides the empty tile; an unsaved
		// tile does the reverse and keeps its old texts.
		emptyTile.SetActiveRecursively( !saved );
		// The header and text objects are switched without their children, unlike the empty tile
		// and the thumbnail.
		header.gameObject.active = saved;
		text.gameObject.active = saved;
		thumb.SetActiveRecursively( saved );
		
		if( saved )
		{
			header.text = headerText;
			text.text = textText;
			// The thumbnail texture is loaded from Resources under "Thumb_" followed by
			// thumbLevel.
			thumb.renderer.material.mainTexture = (Texture)Resources.Load( "Thumb_" + thumbLevel, typeof(Texture) );
		}
	}

	static string ModeName( int arcadePref )
	{
		return arcadePref == 1 ? Text.MERCENARY : Text.ARCADE;
	}

	// Mercenary games count money, arcade games score.
	static string ScoreText( string slot )
	{
		// slot is "" for the autosave and the slot number otherwise, which selects keys such as
		// PP_Arcade or PP_Arcade3.
		if( EPP.GetInt( "PP_Arcade" + slot, 0 ) == 1 )
		{
			return Text.MONEY + Text.SP + Text.DOLLAR_SIGN + EPP.GetInt( "PP_TotalMoneyEarned" + slot, 0 );
		}
		return Text.SCORE + Text.SP + EPP.GetInt( "PP_TotalScore" + slot, 0 );
	}

	static string TimeText( float seconds )
	{
		// Whole seconds split into minutes and seconds; 125.7 gives 2 and 5, which
		// Text.TIME_FORMAT then formats.
		return string.Format( Text.TIME_FORMAT, (int)seconds / 60, (int)seconds % 60 );
	}
	#endregion

	#region wifi
	public static void DisconnectFromServer()
	{
		Network.Disconnect();
	}

	// Each argument is the sender's pref that the receiving RPC writes; the client's own values are the host's _P2 prefs.
	public static void SendPrefsFromServerToClient( NetworkView view, PrefsMode mode )
	{
		// The character modes are not handled here, so they send nothing.
		switch( mode )
		{
			case PrefsMode.CampaignSaveSlot:
				// The campaign send is one RPC with twelve values, followed by one RPC per mission
				// rank and one per weapon id.
				view.RPC( "SendPrefsToClientCampaignRPC", RPCMode.Others,
					EPP.GetInt( "PP_Arcade", 0 ), EPP.GetInt( "PP_COOP", 0 ), EPP.GetInt( "PP_Difficulty", 0 ),
					EPP.GetInt( "PP_TotalScore", 0 ), EPP.GetInt( "PP_CurrentLevel", 1 ), EPP.GetInt( "PP_Character", 0 ),
					EPP.GetInt( "PP_WeaponA_P2", 0 ), EPP.GetInt( "PP_WeaponB_P2", 0 ), EPP.GetInt( "PP_WeaponC_P2", 0 ),
					EPP.GetInt( "PP_CurrentWeapon_P2", 1 ), EPP.GetInt( "PP_TotalMoneyEarned", 0 ), EPP.GetInt( "PPA_PlayerNotHit", 1 ) );
				
				// One rank RPC per mission, from MissionSheild to MissionBossCity inclusive, each
				// keyed PP_RankLevel plus the mission's number.
				for( int i = (int)MissionManager.Mission.MissionSheild; i <= (int)MissionManager.Mission.MissionBossCity; i++ )
				{
					view.RPC( "SendPrefsToClientLevelRankRPC", RPCMode.Others, i, EPP.GetInt( "PP_RankLevel" + i, 0 ) );
				}
				// Weapon ids run from 1 up to, but not including, NoWeapon (25), so 24 RPCs
				// follow.
				for( int i = 1; i < (int)ItemDatabase.weaponID.NoWeapon; i++ )
				{
					view.RPC( "SendPrefsToClientPurchasedWeaponsCampaignRPC", RPCMode.Others, i, EPP.GetInt( "PPW_Weapon_P2" + i, 0 ) );
				}
				break;
			
			case PrefsMode.CampaignLevelInProgress:
				// The mid-level send carries ten values; the level time is the only float among
				// them.
				view.RPC( "SendPrefsToClientCampaignInLevelRPC", RPCMode.Others,
					EPP.GetInt( "PP_CurrentLevel", 1 ), EPP.GetInt( "PP_Score", 0 ), EPP.GetInt( "PP_KeepScore", 1 ),
					EPP.GetInt( "PP_GameInProgress", 0 ), EPP.GetInt( "PP_CurrentRespawn", 0 ), EPP.GetInt( "PP_DamageDone", 0 ),
					EPP.GetInt( "PP_ExtraSpawnedEnemies", 0 ), EPP.GetInt( "PP_ScoreMultiplierNew", 1 ),
					EPP.GetFloat( "PP_TimeLevel", 0f ), EPP.GetInt( "PP_PowerUpsNumberPicked", 0 ) );
				break;
			
			case PrefsMode.Survival:
				// The survival send carries fifteen values: health defaults to 1500, and
				// PP_ScoreMultiplierNew is shared with the campaign. The 24 weapon RPCs that
				// follow read PPWS_Weapon keys, which have no _P2 suffix.
				view.RPC( "SendPrefsToClientSurvivalRPC", RPCMode.Others,
					EPP.GetFloat( "PPS_Health", 1500f ), EPP.GetInt( "PPS_COOP", 0 ),
					EPP.GetInt( "PPS_WeaponA_P2", 1 ), EPP.GetInt( "PPS_WeaponB_P2", 0 ), EPP.GetInt( "PPS_WeaponC_P2", 0 ),
					EPP.GetInt( "PPS_CurrentWeapon_P2", 1 ), EPP.GetInt( "PPS_SpawnEnemiesCurrent", 0 ),
					EPP.GetFloat( "PPS_CurrentDifficulty", 0f ), EPP.GetInt( "PPS_Score", 0 ), EPP.GetInt( "PPS_SurvivalInProgress", 0 ),
					EPP.GetFloat( "PPS_TimeLevel", 0f ), EPP.GetInt( "PP_ScoreMultiplierNew", 1 ), EPP.GetInt( "PPS_Arcade", 0 ),
					EPP.GetInt( "PPS_CurrentWave", 1 ), EPP.GetInt( "PPS_Character", 0 ) );
				
				for( int i = 1; i < (int)ItemDatabase.weaponID.NoWeapon; i++ )
				{
					view.RPC( "SendPrefsToClientPurchasedWeaponsSurvivalRPC", RPCMode.Others, i, EPP.GetInt( "PPWS_Weapon" + i, 0 ) );
				}
				break;
		}
	}

	public static void SendPrefsFromClientToServer( NetworkView view, PrefsMode mode )
	{
		// Only the two character modes send anything: the client reports its chosen character to
		// the server alone.
		if( mode == PrefsMode.CharacterCampaign )
		{
			view.RPC( "SendPrefsToServerCharacterCampaignRPC", RPCMode.Server, EPP.GetInt( "PP_Character", 0 ) );
		}
		else if( mode == PrefsMode.CharacterSurvival )
		{
			view.RPC( "SendPrefsToServerCharacterSurvivalRPC", RPCMode.Server, EPP.GetInt( "PPS_Character", 0 ) );
		}
	}

	public static void SendDeviceNameToConnectedDevice( NetworkView view )
	{
		// Under the example program, the device name sent is the name of the data folder.
		view.RPC( "SendDeviceNameRPC", RPCMode.Others, DeviceName );
	}
	#endregion

	#region social network
	public static void SocialNetworkInitialize()
	{
		// These helpers forward to the social-network facade and add no checks of their own.
		OpenFeintFacade.Init();
	}

	public static void SocialNetworkShowAchievements()
	{
		OpenFeintFacade.OpenAchievements();
	}

	public static void SocialNetworkShowLeaderboards()
	{
		OpenFeintFacade.OpenLeaderboards();
	}

	public static void SocialNetworkRefreshAchievements()
	{
		OpenFeintFacade.RefreshAchievements();
	}
	#endregion
}
