// Stand-in for the OpenFeint achievements and leaderboards plug-in: a service that never signs in.
public class OpenFeintFacade
{
	public static void Init() { }
	public static bool isInitialized() { return false; }
	public static bool isUserLoggedIn() { return false; }
	public static void OpenAchievements() { }
	public static void OpenLeaderboards() { }
	public static void RefreshAchievements() { }
}
