/*
 * Downloads any missing asset bundles and then opens the main menu. TryToDownloadAssets first gets
 * a base URL through GetWebPath, then RetrieveBundle downloads each bundle not yet on disk into
 * the persistent data folder. The static webPath doubles as a signal between them: it is empty
 * while the lookup runs, "notfound" on failure, and otherwise the URL prefix. Request errors and
 * stalls lead to ShowErrorMessage, whose UpdateTouch loop lets the player retry the whole sequence
 * or quit.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class LoadAssetBundles : MonoBehaviour 
{

	static string webPath = string.Empty;
	string localPath = string.Empty;	
	
	private const float networkIdleTimeout = 5f; //five seconds of no progress is too long
		
	public Collider ButtonRetry;
	public Collider ButtonLater;
	public TextMesh TextMessage;
	public TextMesh TextDownloading;
	public GameObject BackgroundMultiply;
	
	public AudioClip soundClick;
	public AudioSource audioSource;
	

	float downloadProgress = 0f;
	float totalDownloadProgress = 0f;
	int totalAssetBundlesToDownload = 0;
	
	void Start ()
	{
		StartCoroutine( TryToDownloadAssets() );
	}
	
	
	#region Checking For WebPath
	
	IEnumerator GetWebPath()
	{
		// The response body becomes the prefix for every bundle URL; setting "notfound" on error
		// lets TryToDownloadAssets stop waiting before its timeout.
		WWW www = new WWW( "http://www.example-games.example/link_info_lite.txt" );
		yield return www;
		
		if( www.error != null )
		{
			print( www.error ); 
			webPath = "notfound";
		}
		else
		{
			webPath = www.text; 
		}
	}
	
	
	void ShowErrorMessage()
	{
		if( Utils.NetConnectionAvailable() )
		{
			TextMessage.text = Text.INTERNET_ERROR_DOWNLOADING;
		}
		else
		{
			TextMessage.text = Text.INTERNET_NOT_REACHABLE_TO_DOWNLOAD;
		}
		
		BackgroundMultiply.active = true;
		TextMessage.gameObject.active = true;
		TextDownloading.gameObject.active = false;
		
		ButtonLater.gameObject.SetActiveRecursively( true );
		ButtonRetry.gameObject.SetActiveRecursively( true );
		
		// UpdateTouch keeps polling input only while BackgroundMultiply stays active.
		StartCoroutine(	UpdateTouch() );
	}
	

	
	IEnumerator TryToDownloadAssets()
	{
		totalAssetBundlesToDownload = BundleLoader.CheckNumberOfBundlesToDownload();
		
		yield return new WaitForSeconds( 0.3f ); // Wait for the text upadtes
		
		if( totalAssetBundlesToDownload > 0 )
		{
			webPath = string.Empty;
			StartCoroutine( GetWebPath() );
			float timer = 0f;
			
			// Wait until we either find the correct webpath, not found, or timeout
			while( webPath.Equals(string.Empty) && timer < LoadAssetBundles.networkIdleTimeout )
			{
				timer += Time.deltaTime;
				yield return null;	
			}

			
			// Empty here means five seconds passed without an answer from GetWebPath.
			if( webPath.Equals("notfound") || webPath.Equals(string.Empty) )
			{
				ShowErrorMessage();
			}else
			{
				StartCoroutine(  RetrieveBundle( BundleLoader.assetBundleNames, BundleLoader.assetBundleSizes,BundleLoader.assetBundleSizesSmall ) );
			}
		}
		else
		{
			Utils.LoadApplicationLevel( "MainMenu" );
		}
	}
	
	
	IEnumerator UpdateTouch()
	{
		while ( BackgroundMultiply.active  ) 
		{
			InputGUI.CheckForInputActivity( Camera.main  );
			
			if ( InputGUI.inputActivity ) 
			{
				
				Collider hitCollider = InputGUI.hitCollider;
				
				if ( ButtonRetry == hitCollider  ) 
				{
					Utils.PlaySoundClip( audioSource, soundClick );
					
					yield return null;

					
					// Hiding the overlay ends this loop at its next check, before the retry starts
					// a new download.
					BackgroundMultiply.active = false;
					
					TextMessage.gameObject.active = false;
		
					ButtonLater.gameObject.SetActiveRecursively( false );
					ButtonRetry.gameObject.SetActiveRecursively( false );
					
					StartCoroutine( TryToDownloadAssets() );
			    }
				else if ( ButtonLater == hitCollider ) //<< this has to be the last else
				{
					Utils.PlaySoundClip( audioSource, soundClick );
					
					yield return null;
					
					Application.Quit();
					
				}
			}
			
			yield return null;
		}
		
	}
	
	
	
	/// <summary>
	/// This watchdog is started by name so that RetrieveBundle can restart it with
	/// StopCoroutine("NetworkIdleTooLongCheck"), which only stops coroutines started with that same
	/// string. If it survives five seconds, StopAllCoroutines ends the download and this
	/// component's other coroutines before the error prompt appears.
	/// </summary>
	IEnumerator NetworkIdleTooLongCheck()
	{
		yield return new WaitForSeconds( LoadAssetBundles.networkIdleTimeout );
		
		//timeout: stops the download too
		StopAllCoroutines();
		ShowErrorMessage();
	}
	
	
	IEnumerator RetrieveBundle( string[] assetBundleNames, long[] assetBundleSizes, long[] assetBundleSizesSmall )
	{
		bool noError = true;
		
		
		for( int i = 0; i < assetBundleNames.Length; i ++ )
		{
			if( !BundleLoader.BundleAlreadyDownloaded( i ) )
			{
				//we need a new timeout counter for each file download
				StopCoroutine( "NetworkIdleTooLongCheck" );
				StartCoroutine( "NetworkIdleTooLongCheck" );
				
				
				WWW www = new WWW( webPath + assetBundleNames[i] + ".assetbundle" );
				
				while( !www.isDone )
				{
					if( www.error == null )
					{
						// Any change in progress counts as activity and restarts the five second
						// watchdog.
						if( downloadProgress != www.progress )
						{
							//good its a progress
							StopCoroutine( "NetworkIdleTooLongCheck" );
							StartCoroutine( "NetworkIdleTooLongCheck" );
						}
						
						downloadProgress = www.progress;
						
						float currentProgress = Mathf.Clamp( totalDownloadProgress + downloadProgress*100/totalAssetBundlesToDownload, 0f, 100f );

						TextDownloading.gameObject.active = true;
						TextDownloading.text = "Downloading " + assetBundleNames[i] + ": " + (int)currentProgress  +"%";
					}
					
					yield return new WaitForSeconds(0.1f);
				}
				
				StopCoroutine( "NetworkIdleTooLongCheck" );


				if( www.error == null )
				{
					totalDownloadProgress += 100f/totalAssetBundlesToDownload;
					
					// localPath is the last '/'-separated part of the URL, so the saved file keeps
					// the bundle's own name.
					string[] splitter = ( webPath + assetBundleNames[i] + ".assetbundle" ).Split( new char[]{"/"[0]} );
					localPath = splitter[splitter.Length -1]; 
					
					// Only a download whose length matches one of the two expected sizes is
					// written; any other length is logged and not saved, yet the loop goes on to
					// the next bundle.
					if( www.bytes.Length == assetBundleSizes[i] || www.bytes.Length == assetBundleSizesSmall[i] )
					{
						SaveBytesAsFile( Application.persistentDataPath + "/" + localPath, www.bytes );
					}
					else
					{
						// somehow the file didn't match, corrupted download
						
						print ("Tried to save:  " + localPath + " of size ::  " + www.bytes.Length );
					}
				}
				else
				{
					//good its an error
					print ( www.error );
					// Leaving noError false keeps the main menu from loading, so the retry prompt
					// stays up.
					noError = false;
	
					ShowErrorMessage();
					// Abort download
					break;
				}

			}
		}
		
		yield return null;
		
		if( noError )
		{
			Utils.LoadApplicationLevel( "MainMenu" );
		}
	}
	
	
	void SaveBytesAsFile( string fPath, byte[] arr )
	{
		print ("Saving to:  " + fPath + "  ::  " + arr.Length );

		File.WriteAllBytes( fPath, arr);
	}
	
	#endregion
	

	
}
