/*
 * Swaps a material's placeholder texture for the full texture stored in an already downloaded
 * asset bundle. The swap is tried only when the shared material has no main texture or one named
 * "BlackPixel". loadingInProgress stops a second call from starting another load while one is
 * running. The coroutine can run on another MonoBehaviour, as PreloadTexturesFromBundle does.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Asset Bundling/Load Higher Res Texture")]
public class LoadTextureFromBundle : MonoBehaviour 
{

	
	/// <summary>
	/// Use this to reference the asset bundle that contains this texture
	/// </summary>
    public BundleLoader.Bundle textureBundle = BundleLoader.Bundle.TexArenaGround;

	
	string textureName = string.Empty;
	bool loadingInProgress = false;
	
	AssetBundle assetBundleUsed;
	
	void Awake()
	{
		CheckAndUpdateTexture( this );
	}
	
	public void UnloadAssetBundle()
	{
		// Unload(false) frees the bundle but leaves the texture already assigned to the material
		// in place.
		if( assetBundleUsed )
			assetBundleUsed.Unload( false );
	}
	
	
	public void CheckAndUpdateTexture( MonoBehaviour coroutineRunner )
	{
		if( !loadingInProgress )
		{
		    if( renderer.sharedMaterial.mainTexture != null )
		    {
			    	textureName = renderer.sharedMaterial.mainTexture.name;
							
					if( textureName.Equals( "BlackPixel" ) )
					{
					 
					  UpdateWithLargerTexture( coroutineRunner ); 
					}
			}
		    else
		    {
			  		textureName = string.Empty;
			    	UpdateWithLargerTexture( coroutineRunner );
		  	  }
		}
	}
	
	
	private void UpdateWithLargerTexture( MonoBehaviour coroutineRunner )
	{
	
		if( BundleLoader.BundleAlreadyDownloaded( (int)textureBundle  ) )
		{
		   	
			coroutineRunner.StartCoroutine( 
			
				LoadLocalTextureBundle( "file://" + Application.persistentDataPath + "/" + 
						BundleLoader.assetBundleNames[ (int)textureBundle ] + ".assetbundle" ) );
		}
	}
	
	
	IEnumerator LoadLocalTextureBundle( string fPath )
	{
		loadingInProgress = true;
		
		WWW www = new WWW( fPath );
		
		yield return www;
			
	 	if( www.error == null )
		{
			// Bundle files of 1000 bytes or less are left unused, so the material keeps its
			// placeholder.
			if( www.size > 1000 ) //that's when we know something was downloaded it not 0 bytes
			{
				if( www.assetBundle )
				{
					assetBundleUsed = www.assetBundle;
				
					renderer.sharedMaterial.mainTexture =	(Texture)assetBundleUsed.mainAsset;
				}
			}
		}
		
		
		loadingInProgress = false;
	}

	
}
