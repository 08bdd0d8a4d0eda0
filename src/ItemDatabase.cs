public class ItemDatabase
{
	// The same ids as the menu's character buttons: 0 Bob, 1 John Gore, 2 Scottish, 6 Santa.
	public enum Character { Caronte = 0, Cherub = 1, Hammerhead = 2, Tank = 6 }

	// Weapons are numbered 1 to 24; NoWeapon closes the list.
	public enum weaponID { Lightning = 1, NoWeapon = 25 }
}
