public class LevelStatus
{
	// Set when the other wifi player reports that its level has started.
	public static bool otherPlayerFinishedLoading = false;
}
