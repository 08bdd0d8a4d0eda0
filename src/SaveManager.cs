/*
 * Copies the current game's stored values to and from numbered save slots, all through EPP keys. A
 * slot key is the live key with the slot number appended, so slot 2 stores "PP_Lives" as
 * "PP_Lives2"; mission ranks append the slot and then the mission index, and weapon ownership
 * appends the slot, "_" and the weapon index. SaveOnSlot writes live values into a slot,
 * LoadFromSlot writes a slot back into the live keys, and ResetPrefsForNewGame sets the live keys
 * up for a fresh game. Second player keys are written only for co-op modes and deleted otherwise.
 */
using UnityEngine;

class SaveManager 
{

	public static void SaveOnSlot( int slot, bool isWifiNetworkGame, bool arcadeMode, bool splitScreen )
	{
		// Marks the slot as used.
		EPP.SetInt("PP_SaveSlot" + slot, 1 );	
		EPP.SetInt("PP_Difficulty" + slot, EPP.GetInt("PP_Difficulty",0) ); 
		EPP.SetInt("PP_Lives" + slot, EPP.GetInt("PP_Lives",0) );
		EPP.SetInt("PP_TotalScore" + slot, EPP.GetInt("PP_TotalScore",0) );
		EPP.SetInt("PP_CurrentWeapon" + slot, EPP.GetInt("PP_CurrentWeapon",0) );
		
		if( isWifiNetworkGame || splitScreen )
		{
			EPP.SetInt("PP_CurrentWeapon_P2" + slot, EPP.GetInt("PP_CurrentWeapon_P2",0) );
			EPP.SetInt("PP_COOP" + slot, 1);
			
			// The second player's weapons fall back to player one's live values when the second
			// player has no key of its own yet.
			EPP.SetInt("PP_WeaponA_P2" + slot, EPP.GetInt("PP_WeaponA_P2", EPP.GetInt("PP_WeaponA",1) ) );
			EPP.SetInt("PP_WeaponB_P2" + slot, EPP.GetInt("PP_WeaponB_P2", EPP.GetInt("PP_WeaponB",1) ) );
			EPP.SetInt("PP_WeaponC_P2" + slot, EPP.GetInt("PP_WeaponC_P2", EPP.GetInt("PP_WeaponC",1) ) );
			EPP.SetInt("PP_Character_P2" + slot, EPP.GetInt("PP_Character_P2",(int)ItemDatabase.Character.Caronte ) );
			
			if( isWifiNetworkGame && !arcadeMode )
			{
				EPP.SetInt("PP_TotalScore_P2" + slot, EPP.GetInt("PP_TotalScore_P2",0) );
				
				
				// Weapon indices run from 1 up to, but not including, NoWeapon.
				for( int i = 1; i < (int)ItemDatabase.weaponID.NoWeapon; i++ )
				{
					EPP.SetInt("PPW_Weapon_P2" + slot + "_" + i, 
							   EPP.GetInt( "PPW_Weapon_P2" + i, 0 ) );
				}
			}
		}
		else
		{
			EPP.SetInt("PP_COOP" + slot, 0);
		}
		
		EPP.SetInt("PP_WeaponA" + slot,	EPP.GetInt("PP_WeaponA",0) );
		EPP.SetInt("PP_WeaponB" + slot,	EPP.GetInt("PP_WeaponB",0) );
		EPP.SetInt("PP_WeaponC" + slot,	EPP.GetInt("PP_WeaponC",0) );
		EPP.SetInt("PP_Arcade" + slot, EPP.GetInt("PP_Arcade",0) );
		EPP.SetInt("PP_Character" + slot, EPP.GetInt("PP_Character",(int)ItemDatabase.Character.Caronte ) );
		
		
		int last_level = 0;
		int current_rank_level = 0;

		// last_level ends as the highest mission index whose rank is not Locked, or 0 if all are
		// locked; for example, if only the first three missions are unlocked, it is the third
		// mission's index. Each rank is also copied into the slot.
		for( int i = (int)MissionManager.Mission.MissionSheild; i <= (int)MissionManager.Mission.MissionBossCity; i++)
		{
			
			current_rank_level = EPP.GetInt( "PP_RankLevel" + i.ToString(), 0 );
			
			if( current_rank_level != (int)MissionManager.RankObtained.Locked )
			{
				last_level = i;
			}
			
			EPP.SetInt( "PP_RankLevel" + slot + i.ToString(), current_rank_level );
		}
		
		
		// The slot's current level is last_level, not the live PP_CurrentLevel value.
		EPP.SetInt( "PP_CurrentLevel" + slot, last_level );
			

		if( !arcadeMode )
		{
			EPP.SetInt("PP_TotalMoneyEarned" + slot, EPP.GetInt("PP_TotalMoneyEarned",0) );
		

			for( int i = 1; i < (int)ItemDatabase.weaponID.NoWeapon; i++)
			{
				EPP.SetInt("PPW_Weapon" + slot + "_" + i, EPP.GetInt( "PPW_Weapon" + i, 0 ) );
			}	
		}
		
		
		// Removes second-player score and weapon ownership that an earlier save in this slot may
		// have left, when this save has none.
		if( !isWifiNetworkGame ||  arcadeMode )
		{
			EPP.DeleteKey("PP_TotalScore_P2" + slot);
			
			for( int i = 1; i < (int)ItemDatabase.weaponID.NoWeapon; i++)
			{ 
				EPP.DeleteKey("PPW_Weapon_P2" + slot + "_" + i);
			}
		}
		
		// Does the same cleanup for the second player's loadout and character when the game had no
		// second player.
		if( !isWifiNetworkGame && !splitScreen )
		{
				EPP.DeleteKey("PP_CurrentWeapon_P2" + slot);
				EPP.DeleteKey("PP_WeaponA_P2" + slot);
				EPP.DeleteKey("PP_WeaponB_P2" + slot);
				EPP.DeleteKey("PP_WeaponC_P2" + slot);
				EPP.DeleteKey("PP_Character_P2" + slot);
		}
		
		
	}
	
	
	public static void LoadFromSlot( int slot, bool isWifiNetworkGame , bool splitScreen)
	{
		// arcade is true when the slot's PP_Arcade value is 0; money and weapon ownership are
		// restored only when it is false.
		bool arcade = ( EPP.GetInt("PP_Arcade" + slot,0) == 0 );
		bool coopmode = EPP.GetInt("PP_COOP" + slot,0) == 1;

		// Flags that a game is underway; ResetPrefsForNewGame sets it back to 0.
		EPP.SetInt("PP_GameInProgress", 1);
		
		EPP.SetInt("PP_Difficulty", EPP.GetInt("PP_Difficulty" + slot, 0 ) );
		EPP.SetInt("PP_Lives", EPP.GetInt("PP_Lives" + slot, 0 ) );
		EPP.SetInt("PP_TotalScore", EPP.GetInt("PP_TotalScore" + slot, 0 ) );
		
		// Missing keys fall back to level 1 and the Lightning weapon rather than 0.
		EPP.SetInt("PP_CurrentLevel", EPP.GetInt("PP_CurrentLevel" + slot, 1 ) );
		EPP.SetInt("PP_CurrentWeapon", EPP.GetInt("PP_CurrentWeapon" + slot, (int)ItemDatabase.weaponID.Lightning ) );
		
		EPP.SetInt("PP_WeaponA", EPP.GetInt("PP_WeaponA" + slot, 0) );
		EPP.SetInt("PP_WeaponB", EPP.GetInt("PP_WeaponB" + slot, 0) );
		EPP.SetInt("PP_WeaponC", EPP.GetInt("PP_WeaponC" + slot, 0) );
		EPP.SetInt("PP_Arcade", EPP.GetInt("PP_Arcade" + slot, 0) );
		EPP.SetInt("PP_Character", EPP.GetInt("PP_Character" + slot, (int)ItemDatabase.Character.Caronte ) );
		
		
		
		// A slot saved in co-op restores the second player from that player's own saved keys.
		if( coopmode )
		{
			EPP.SetInt("PP_WeaponA_P2", EPP.GetInt("PP_WeaponA_P2" + slot, (int)ItemDatabase.weaponID.Lightning ) );
			EPP.SetInt("PP_WeaponB_P2", EPP.GetInt("PP_WeaponB_P2" + slot, 0) );
			EPP.SetInt("PP_WeaponC_P2", EPP.GetInt("PP_WeaponC_P2" + slot, 0) );
			EPP.SetInt("PP_CurrentWeapon_P2", EPP.GetInt("PP_CurrentWeapon_P2" + slot, (int)ItemDatabase.weaponID.Lightning ) );
			EPP.SetInt("PP_Character_P2", EPP.GetInt("PP_Character_P2" + slot, (int)ItemDatabase.Character.Caronte ) );
			
			
			if( isWifiNetworkGame && !arcade  )
			{
				for( int i = 1; i < (int)ItemDatabase.weaponID.NoWeapon; i++)
				{
					EPP.SetInt("PPW_Weapon_P2" + i, EPP.GetInt( "PPW_Weapon_P2" + slot + "_" + i, 0 ) );
				} 
			
				EPP.SetInt("PP_TotalScore_P2", EPP.GetInt("PP_TotalScore_P2" + slot, 0 ) );
			}
		}
		else if( isWifiNetworkGame ||  splitScreen )
		{
			// The slot was saved without a second player but one is now joining, so the second
			// player starts with player one's saved loadout.
			EPP.SetInt("PP_WeaponA_P2", EPP.GetInt("PP_WeaponA" + slot, (int)ItemDatabase.weaponID.Lightning ) );
			EPP.SetInt("PP_WeaponB_P2", EPP.GetInt("PP_WeaponB" + slot, 0) );
			EPP.SetInt("PP_WeaponC_P2", EPP.GetInt("PP_WeaponC" + slot, 0) );
			EPP.SetInt("PP_CurrentWeapon_P2", EPP.GetInt("PP_CurrentWeapon" + slot, (int)ItemDatabase.weaponID.Lightning ) );
			
			
			int tmpCharacter = EPP.GetInt("PP_Character" + slot, (int)ItemDatabase.Character.Caronte );
			
			// The second player gets a character different from player one: Hammerhead for
			// Caronte, Cherub and Tank, and Caronte for Hammerhead; any other value leaves
			// PP_Character_P2 as it was.
			switch( tmpCharacter )
			{
				case (int)ItemDatabase.Character.Caronte:
					EPP.SetInt("PP_Character_P2", (int)ItemDatabase.Character.Hammerhead);
				break;
			
				case (int)ItemDatabase.Character.Cherub:
					EPP.SetInt("PP_Character_P2", (int)ItemDatabase.Character.Hammerhead);
				break;
				
				case (int)ItemDatabase.Character.Hammerhead:
					EPP.SetInt("PP_Character_P2", (int)ItemDatabase.Character.Caronte);
				break;
				

				case (int)ItemDatabase.Character.Tank:
					EPP.SetInt("PP_Character_P2", (int)ItemDatabase.Character.Hammerhead);
				break;
			}
			

			
			
			if( isWifiNetworkGame && !arcade  )
			{
				for( int i = 1; i < (int)ItemDatabase.weaponID.NoWeapon; i++)
				{
					// Player one's saved weapon ownership and score become the second player's
					// starting values.
					EPP.SetInt("PPW_Weapon_P2" + i, EPP.GetInt( "PPW_Weapon" + slot + "_" + i, 0 ) );
				} 
			
				EPP.SetInt("PP_TotalScore_P2", EPP.GetInt("PP_TotalScore" + slot, 0 ) );
			}
		}
		
		// The co-op flag comes from the slot, not from the mode passed in.
		EPP.SetInt("PP_COOP", EPP.GetInt("PP_COOP" + slot, 0) );
		
		for( int i = (int)MissionManager.Mission.MissionSheild; i <= (int)MissionManager.Mission.MissionBossCity; i++ )
		{
			EPP.SetInt( "PP_RankLevel" + i.ToString(), 
					    EPP.GetInt( "PP_RankLevel" + slot + i.ToString(), 0 ) );
		}
		
		if( !arcade  )
		{
			EPP.SetInt("PP_TotalMoneyEarned", EPP.GetInt("PP_TotalMoneyEarned" + slot, 0 ) );
		
			for( int i = 1; i < (int)ItemDatabase.weaponID.NoWeapon; i++)
			{
				EPP.SetInt("PPW_Weapon" + i, EPP.GetInt( "PPW_Weapon" + slot + "_" + i, 0 ) );
			} 
		}
		
		
	}
	
	//This is for when you roll back to the main menu without finishing your last game
	public static void ResetPrefsForNewGame( bool isWifiNetworkGame, bool arcadeMode, bool splitScreenMode )
	{
		// Only the first mission starts playable; all the others are Locked.
		EPP.SetInt("PP_RankLevel" + (int)MissionManager.Mission.MissionSheild, 	   (int)MissionManager.RankObtained.NotEvaluated ); //Shield
		EPP.SetInt("PP_RankLevel" + (int)MissionManager.Mission.MissionCliff,      (int)MissionManager.RankObtained.Locked );	
		EPP.SetInt("PP_RankLevel" + (int)MissionManager.Mission.MissionEscape,     (int)MissionManager.RankObtained.Locked );	
		EPP.SetInt("PP_RankLevel" + (int)MissionManager.Mission.MissionHospital,   (int)MissionManager.RankObtained.Locked );	
		EPP.SetInt("PP_RankLevel" + (int)MissionManager.Mission.MissionFieldBomb,  (int)MissionManager.RankObtained.Locked );	
		EPP.SetInt("PP_RankLevel" + (int)MissionManager.Mission.MissionSkybridge,  (int)MissionManager.RankObtained.Locked );	
		EPP.SetInt("PP_RankLevel" + (int)MissionManager.Mission.MissionBossCity,   (int)MissionManager.RankObtained.Locked );	
		
		EPP.SetInt("PPA_PlayerNotHit", 1 );
		EPP.SetInt("PPA_AllPowerUpsFound", 1);
		EPP.SetInt("PPA_LostALife", 0);
		
		EPP.SetInt("PP_CurrentLevel", 1 );
		EPP.SetInt("PP_Score", 0 );
		EPP.SetInt("PP_TotalScore", 0 );
		EPP.SetInt("PP_TotalMoneyEarned", 0 );
		EPP.SetInt("PP_KeepScore", 1);
		EPP.SetInt("PP_GameInProgress", 0);
		
		
		EPP.SetInt("PP_CurrentWeapon", (int)ItemDatabase.weaponID.Lightning );
		
		if( splitScreenMode || isWifiNetworkGame )
		{
			EPP.SetInt("PP_CurrentWeapon_P2", (int)ItemDatabase.weaponID.Lightning  );
		}
		
		
		// In arcade mode the first weapon slot starts empty; otherwise it holds Lightning and
		// Lightning is marked as owned.
		if( arcadeMode  )
		{
				EPP.SetInt("PP_WeaponA", 0 );
				
				if( splitScreenMode || isWifiNetworkGame )
				{
					EPP.SetInt("PP_WeaponA_P2", 0 );
				}
		}
		else
		{
				EPP.SetInt("PP_WeaponA", (int)ItemDatabase.weaponID.Lightning );
				EPP.SetInt("PPW_Weapon" + (int)ItemDatabase.weaponID.Lightning, 1);
				
				if( splitScreenMode || isWifiNetworkGame )
				{
					EPP.SetInt("PP_WeaponA_P2", (int)ItemDatabase.weaponID.Lightning );	
				}
				
				if( isWifiNetworkGame )
				{
					EPP.SetInt("PPW_Weapon_P2" + (int)ItemDatabase.weaponID.Lightning, 1);
					
					
					// Clears second-player ownership of every weapon after Lightning.
					for( int w = (int)ItemDatabase.weaponID.Lightning+1; w < (int)ItemDatabase.weaponID.NoWeapon; w++)
					{ 
						EPP.SetInt("PPW_Weapon_P2" + w, 0 );
					}
					
					EPP.SetInt("PP_TotalScore_P2", 0 );
				}
		}
		
		EPP.SetInt("PP_WeaponB", 0 );
		EPP.SetInt("PP_WeaponC", 0 );
		
		if( splitScreenMode || isWifiNetworkGame )
		{
			EPP.SetInt("PP_WeaponB_P2", 0 );
			EPP.SetInt("PP_WeaponC_P2", 0 );
		}
		
		
		// Player one loses ownership of every weapon after Lightning; Lightning's own entry is not
		// touched here.
		for( int w = (int)ItemDatabase.weaponID.Lightning+1; w < (int)ItemDatabase.weaponID.NoWeapon; w++)
		{
			EPP.SetInt("PPW_Weapon" + w, 0 );
		}


		EPP.SetInt("PP_CurrentRespawn", 0 );
		
		EPP.SetFloat("PP_TimeLevel", 0);
		
		
		EPP.SetInt("PP_DamageDone", 0);
		EPP.SetInt("PP_ExtraSpawnedEnemies", 0 );
		EPP.SetInt("PP_ScoreMultiplierNew", 1 ); 
		
		
		// Deletes second-player keys so a single-player game starts without leftover co-op data.
		if( !isWifiNetworkGame && !splitScreenMode )
		{
				EPP.DeleteKey("PP_CurrentWeapon_P2");
				EPP.DeleteKey("PP_WeaponA_P2");
				EPP.DeleteKey("PP_WeaponB_P2");
				EPP.DeleteKey("PP_WeaponC_P2");
				EPP.DeleteKey("PP_Character_P2");
		}
		
		
		if( !isWifiNetworkGame ||  arcadeMode )
		{
			for( int w = 1; w < (int)ItemDatabase.weaponID.NoWeapon; w++)
			{
				EPP.DeleteKey("PPW_Weapon_P2" + w );
			} 
			
			EPP.DeleteKey("PP_TotalScore_P2");
		}
		

		
	}
	
	
	
	//V1.01 to V1.2
	public static void LoadOldPlayerPrefsV101toV12() 
	{
	}
	
	
	//V1.1 to V1.2
	public static void LoadOldPlayerPrefsV11toV12()
	{
	}
	
	public static void LoadOldPlayerPrefsV12toV13(){}
	

}
