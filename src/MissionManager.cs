/// <summary>
/// Defines the numbering of the seven missions (1 to 7) and of mission ranks.
/// </summary>
public class MissionManager
{
	// Saved as PP_RankLevel1 to PP_RankLevel7.
	public enum Mission { MissionSheild = 1, MissionCliff, MissionEscape, MissionHospital, MissionFieldBomb, MissionSkybridge, MissionBossCity }

	/// <summary>
	/// Only rank values 0 and 5 are named.
	/// </summary>
	public enum RankObtained { NotEvaluated = 0, Locked = 5 }
}
