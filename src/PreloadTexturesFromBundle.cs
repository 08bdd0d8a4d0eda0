/*
 * Runs the texture swap for every listed LoadTextureFromBundle in one place, passing itself as the
 * object that runs their coroutines, and can unload all of their bundles together. Singleton finds
 * the instance in the scene on first use and caches it in the static field.
 */
using UnityEngine;


/// <summary>
/// This is to load all the textures at once for the entire level from the PackageBundles.
/// 
/// 
/// </summary>
[AddComponentMenu("Asset Bundling/Preload Textures from Bundles")]
public class PreloadTexturesFromBundle : MonoBehaviour 
{

	static PreloadTexturesFromBundle singleInstance = null;
	
	public LoadTextureFromBundle[] textureBundleLoaders;
	
	public static PreloadTexturesFromBundle Singleton
	{
		get
		{
			if( singleInstance == null )
			{
				singleInstance = (PreloadTexturesFromBundle)GameObject.FindObjectOfType( typeof( PreloadTexturesFromBundle ) ); 
			}
			return singleInstance;	
		}
	}
	
	void Awake()
	{
		foreach( LoadTextureFromBundle textureBundleLoader in textureBundleLoaders )
		{
			textureBundleLoader.CheckAndUpdateTexture( this );
		}
	}
	
	public void UnloadAllTextureAssetBundles()
	{
		if( textureBundleLoaders != null )
		{
			foreach( LoadTextureFromBundle textureBundleLoader in textureBundleLoaders )
			{
				textureBundleLoader.UnloadAssetBundle();
			}
		}
	}


}
