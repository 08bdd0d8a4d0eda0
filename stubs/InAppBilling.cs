// Stand-in for the Android in-app billing plug-in: this device does not support billing,
// so it never answers the game's callback, and nothing has been bought.
public class InAppBilling
{
	public static void Init( string callbackObjectName, string callbackMethodName ) { }
	public static void IsBillingSuported() { }
	public static void BuyStoryMode() { }
	public static void BuySurvivalMode() { }
	public static void Close() { }
	public static bool StoryModePurchased() { return false; }
	public static bool SurvivalModePurchased() { return false; }
}
