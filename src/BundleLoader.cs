using UnityEngine;
using System.IO;

// The asset bundles downloaded after install, saved as <name>.assetbundle in the data folder.
public class BundleLoader
{
	public enum Bundle { VoiceFX, Music, TexArenaGround }

	public static string[] assetBundleNames = { "VoiceFX", "Music", "TexArenaGround" };
	public static long[] assetBundleSizes = { 1600, 2000, 1200 };
	public static long[] assetBundleSizesSmall = { 1400, 1800, 1100 };

	// A bundle counts as downloaded when its file has one of its two sizes.
	public static bool BundleAlreadyDownloaded( int bundleIndex )
	{
		FileInfo file = new FileInfo( Application.persistentDataPath + "/" + assetBundleNames[bundleIndex] + ".assetbundle" );
		
		return file.Exists && ( file.Length == assetBundleSizes[bundleIndex] || file.Length == assetBundleSizesSmall[bundleIndex] );
	}

	public static int CheckNumberOfBundlesToDownload()
	{
		int missing = 0;
		
		for( int i = 0; i < assetBundleNames.Length; i++ )
		{
			if( !BundleAlreadyDownloaded( i ) )
			{
				missing++;
			}
		}
		return missing;
	}
}
