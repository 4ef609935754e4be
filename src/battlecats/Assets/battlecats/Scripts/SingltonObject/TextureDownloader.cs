/*
 * Downloads a server-provided list of texture asset bundles into a local file cache and records
 * versions in PlayerPrefs keyed by asset path. The expected order is GetDownLoadList to fill
 * m_DownloadList, then PrePareDownload to turn each entry into a DownLoadTask with a URL, then the
 * _StartDownload coroutine. That coroutine runs the tasks with at most six in flight, writes each
 * bundle through CreateCacheFile and records finished paths in m_CompleteDownloadList. Progress
 * and IsDone compare the sizes of the two dictionaries. Any failure sets one shared error flag,
 * which stops new downloads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using DynamicAtlas;

public class TextureDownloader : Singleton<TextureDownloader>
{
	/// <summary>
	/// Pairs the bundle URL built in PrePareDownload with the LoadCommand that carries the asset
	/// path and version.
	/// </summary>
	public class DownLoadTask
	{
		public LoadCommand  command;
		public bool         hasStarted;
		
		public string		assetBundlePath = string.Empty;
		
		public DownLoadTask( string assetBundlePath, LoadCommand command )
		{
			this.assetBundlePath = assetBundlePath;

            this.command = command;
            this.hasStarted = false;
		}
	}

	List<DownLoadTask> m_DownLoadTasks = new List<DownLoadTask>();
	
	const float TIMEOUT_TIME = 10.0f;
	/// <summary>
	/// The number of requests that may be in flight at once, counted by donloadCounter in
	/// _StartDownload.
	/// </summary>
	const int MAX_DOWNLOAD_LINE = 6;

	const string DOWNLOAD_ASSET_LIST_PREFSNAME = "DownloadAssetList";

    // Use this for initialization
    protected override void Initialize()
    {
		
    }

    float saveWaitTime = 0f;
	
	private Dictionary<string, ReferenceCountingAsset> cached_resource = new Dictionary<string, ReferenceCountingAsset>();


    /// <summary>
    /// m_DownloadList maps each wanted asset path to its version. m_CompleteDownloadList maps each
    /// path that was found in the cache or downloaded to its version.
    /// </summary>
    public Dictionary<string, int>  m_DownloadList          = new Dictionary<string, int>();
    public Dictionary<string, int>  m_CompleteDownloadList  = new Dictionary<string, int>();
    public bool m_HasDownloadErrorOccured = false;

	public float Progress()
	{
		float completeCount = (float)m_CompleteDownloadList.Count;
		float listCount		= (float)m_DownloadList.Count;
		
		// For example, 3 complete out of 12 gives 0.25. With an empty list this is 0/0, which
		// yields NaN.
		return completeCount / listCount;
	}
	
	public bool IsDone()
	{
		// Compares counts only, so an empty list reports done.
		return (m_CompleteDownloadList.Count == m_DownloadList.Count);
	}

    public bool HasErrorOccured()
    {
        return m_HasDownloadErrorOccured;
    }


    public void PrePareDownload()
    {
		foreach( KeyValuePair<string, int> list in m_DownloadList )
		{
			string name		= list.Key;
			int    version	= list.Value;
			
			System.Action<ResourceHolder>   loaded  = delegate( ResourceHolder holder ) { };
			System.Action<bool>             failed  = delegate( bool _ ) { };
			
			ResourceLoader.PRIORITY    priority        = ResourceLoader.PRIORITY.HIGH;
			
			bool                    remote_cache    = true;
			
			
			/// ✨✨✨自動でdownloadするので、プリセット判定は基本不要。
			if( PlayerPrefs.HasKey( name ) )
			{
				// Takes the higher of the listed version and the locally stored one. For example,
				// a server value of 3 and a stored value of 5 give 5.
				version = System.Math.Max(version, PlayerPrefs.GetInt(name));
			}
			bool preSetFlag = false;
			// A version of zero or less sets preSetFlag. In CreateCacheFile, that flag keeps an
			// existing cache file instead of overwriting it.
			if( version <= 0 )
			{
				preSetFlag = true;
			}
			
			LoadCommand command = new LoadCommand( name, loaded, failed, priority, preSetFlag, remote_cache, version );
			string url = HTTP.CreateAssetBundleURL(command.Path, command.Version, command.isStoreLocal);

			DownLoadTask task = new DownLoadTask(url, command);

			m_DownLoadTasks.Add( task );
		}
    }




    public bool HasAllTextureDownloaded() 
    {
        foreach (DownLoadTask task in m_DownLoadTasks) 
        {
            string path = CreateCachePath(task.command.Path);
            if (!System.IO.File.Exists(path))
            {
                return false;
            }
        }

        return true;
    }

	public IEnumerator _StartDownload()
	{
		// Recreated on each run, so completions from an earlier run do not count toward IsDone.
		m_CompleteDownloadList = new Dictionary<string, int>(m_DownLoadTasks.Count);
		
		m_HasDownloadErrorOccured = false;
		
		int donloadCounter		= 0;
		
		// Only actual downloads are added here, not cache hits, so only those get their
		// PlayerPrefs version rewritten afterwards.
		List< kvp > versionList = new List<kvp>();
		
		int i = 0;
		while( i < m_DownLoadTasks.Count )
		{
			if( m_HasDownloadErrorOccured ) break;

			if( donloadCounter < MAX_DOWNLOAD_LINE )
			{
				donloadCounter++;
				
				/// すでにキャッシュファイルにあるかどうかを判定。もうすいたので弾く
				string cachePath = CreateCachePath(m_DownLoadTasks[i].command.Path);
				// This is a cache hit only when the file exists and the stored version is at least
				// the task's version. For example, stored 4 and task 4 skips the download, while
				// stored 3 and task 4 downloads it.
				if (System.IO.File.Exists(cachePath) && PlayerPrefs.GetInt(m_DownLoadTasks[i].command.Path, 0) >= m_DownLoadTasks[i].command.Version)
				{
					AddCompleteList(m_DownLoadTasks[i].command);
					// A cache hit frees its slot at once, since no request was made.
					donloadCounter--;
				}
				else
				{
					//ダウンロード開始
					HTTP.RequestAssetBundles2(m_DownLoadTasks[i].assetBundlePath, m_DownLoadTasks[i].command, 
						delegate(int index) 
					{
					},
			
					delegate(float progress)
					{
					},
			
					delegate(List<WWW> wwwList, ErrorCode error_code, LoadCommand command)
					{
						// This callback runs later, while the loop keeps issuing requests. It
						// shares donloadCounter, versionList and the error flag with the loop.
						if( command != null )
						{
							if( error_code != ErrorCode.NONE || wwwList == null || wwwList.Count <= 0 )
							{
								Debug.LogError("Texture Download error occured. ");
								
								m_HasDownloadErrorOccured = true;
							}
							else
							{
								StartCoroutine(CreateCacheFile(wwwList[0], command, 
									(LoadCommand c)=>	//Success
									{
										kvp item = new kvp();
										item.name       = c.Path;
										item.version    = c.Version;
										
										// Once an error is flagged, a late success is not counted,
										// and the loop and the wait below stop on the flag.
										if( !m_HasDownloadErrorOccured ) 
										{
											versionList.Add( item );
											
											//complete じゃないけど0になるので･･･。
											donloadCounter--;
											AddCompleteList(c);
										}
									},
									(LoadCommand c)=>	//Failed
									{
										m_HasDownloadErrorOccured = true;
									}
								));
							}
						}
					}, TIMEOUT_TIME);
					
					// Yields one frame after each request it starts.
					yield return null;	//ダウンロード開始させるなら入れる
				}
				
				++i;
				// Yields an extra frame after every tenth task, whether it was a cache hit or a
				// download.
				if( (i % 10) == 0 )
				{
					yield return null;
				}
			}
			else
			{
				// At capacity, i does not advance, so the same task is retried on the next frame.
				yield return null;	//最大ダウンロード数がキューに入ってるなら待つ
			}
		}
		
		if( !m_HasDownloadErrorOccured )
		{
			//ダウンロードキューが全部失くなるまで待機
			while( !IsDone() && !m_HasDownloadErrorOccured )
			{
				yield return null;
			}
		}
		else
		{
			// Stops the coroutines started on this component, including any CreateCacheFile writes
			// still pending.
			StopAllCoroutines();
			yield return null;
		}
		
		
		
		
		/// ✨✨✨進行管理用
		int counter = 0;
		//all compele
		foreach( var file in versionList )
		{
			// The default of version-1 makes a missing key differ from the stored value, so new
			// assets are always written.
			if( PlayerPrefs.GetInt( file.name, file.version-1 ) != file.version )
			{
				PlayerPrefs.SetInt( file.name, file.version );
				
				counter++;
			}
			
			// The check is also true while counter is still 0, so the loop yields once per entry
			// until the first write, and after that on every fifth write.
			if( (counter % 5) == 0 )
			{
				yield return null;
			}
		}
	}
	
	void AddCompleteList(LoadCommand command) 
	{
		// Guards against counting the same path twice, which would let the complete count reach
		// the list count too early.
		if (m_CompleteDownloadList.ContainsKey(command.Path))
		{
			Debug.LogWarning("Already added to complete list. " + command.Path);
			return;
		}
		m_CompleteDownloadList.Add(command.Path, command.Version);
	}
	
	IEnumerator CreateCacheFile(WWW www, LoadCommand command, System.Action<LoadCommand> onSuccess, System.Action<LoadCommand> onFailed)
	{
		bool hasDiskError = false;
		try
		{
			if (!www.url.StartsWith("jar:file://") && !www.url.StartsWith("file://") || command.preSetFlag )
			{
				string cacheDir = Singleton<ResourceManager>.I.GetCacheDirectory();
				if (!System.IO.Directory.Exists(cacheDir))
				{
					System.IO.Directory.CreateDirectory(cacheDir);
				}
				
				// A time- and random-based name used only to build tmpPath, whose directory prefix
				// is reused on the next lines.
				string tmpName = System.Convert.ToString(Time.time * 1000.0f) + "_" + Random.Range(0, 1000) + "_" + Random.Range(0, 1000);
				string tmpPath = CreateCachePath(tmpName);
				
				/// アセットのフルパス名をチェックして、フォルダがなければ自動で作る。
				if( command.Path.IndexOf("/") >= 0 )
				{
					// Creates only the first folder segment of the asset path. For example,
					// "chara/a" creates "<cache>/chara".
					System.IO.Directory.CreateDirectory( tmpPath.Substring( 0, tmpPath.LastIndexOf("/")+1 ) + command.Path.Substring(0, command.Path.IndexOf("/")));
				}
				
				
				string cachePath = CreateCachePath(command.Path);
				// Overwrites unless preSetFlag is set and a file already exists.
				if ( !command.preSetFlag || !System.IO.File.Exists(cachePath))
				{
					// remove the old one
					if ( System.IO.File.Exists(cachePath) )
					{
						Debug.Log("BB 3");
						System.IO.File.Delete(cachePath);
					}
					System.IO.File.WriteAllBytes(cachePath, www.bytes);

					Debug.Log("A-7 " + tmpPath + " " + cachePath);
				}
			}
        }
		catch (System.Exception e)
		{
			Debug.LogError("[ResourceManager] failed to write a downloaded asset to file cache. : " + www.url + " error:" + e);
			hasDiskError = true;
		}
		finally
		{
			// Runs after a disk error as well, so the bundle and the WWW are released in every
			// case.
			if (www.assetBundle != null )
			{
				www.assetBundle.Unload(true);
			}
			www.Dispose();
			www = null;
		}
		// Exactly one of the two callbacks fires, and it fires synchronously, before the coroutine
		// ends in its single step.
		if (onSuccess != null && !hasDiskError)
		{
			onSuccess(command);
		}
		if (onFailed != null && hasDiskError)
		{
			onFailed(command);
		}

		yield break;
	}
	
	
	
	
	
	private struct kvp 
	{
		public string   name;
		public int      version;
	}





    /// <summary>
    /// On a response, the list is rebuilt from the API data and stored as JSON. On an error
    /// response the list stays empty, but onSuccess is still called. If the request fails, the JSON
    /// saved from the last good response is used, and onFailed runs when none is saved or it cannot
    /// be read.
    /// </summary>
    public void GetDownLoadList( System.Action onSuccess, System.Action onFailed )
    {
        m_DownloadList = new Dictionary<string, int>();

        Singleton<HTTPRequest2>.I.RequestAPI<UserAssetListModel2>( "/user/assettexturelist",
            (UserAssetListModel2 userAssetList) =>
            {
                if (userAssetList.IsError() == false)
                {
                    var textureList = userAssetList.downloadTextureList;
                    for (int i=0; i<textureList.Count; ++i)
                    {
                        // Dictionary.Add throws if the response lists the same name twice.
                        m_DownloadList.Add(textureList[i].name, textureList[i].version);
                    }

                    PlayerPrefs.SetString(DOWNLOAD_ASSET_LIST_PREFSNAME, Nyanko.JSONSerializer.Serialize<List<AssetBundleModel>>(textureList));
                }

                onSuccess();
            },

            () =>
            {
                bool hasData = false;

                try
                {
                    var cacheString = PlayerPrefs.GetString(DOWNLOAD_ASSET_LIST_PREFSNAME);
                    List<AssetBundleModel> cacheList = new List<AssetBundleModel>();
                    if (!string.IsNullOrEmpty(cacheString))
                    {
                        cacheList = Nyanko.JSONSerializer.Deserialize<List<AssetBundleModel>>(cacheString);
                        
                        for (int i = 0; i < cacheList.Count; ++i)
                        {
                            m_DownloadList.Add(cacheList[i].name, cacheList[i].version);
                        }
                        
                        hasData = true;
                    }

                }
                catch (System.Exception)
                {
                }
                
                if( hasData )
                {
                    onSuccess();
                }
                else
                {
                    onFailed();
                }
            },
            
            null, false);


    }

	
	
	string GetCacheDirectory()
	{
		return System.IO.Path.Combine(ImageCache.CACHE_PATH, "assets");
	}
	
	/// <summary>
	/// Every cache file path lies under ImageCache.CACHE_PATH/assets and is keyed by the asset
	/// path.
	/// </summary>
	string CreateCachePath( string name )
	{
		return System.IO.Path.Combine(GetCacheDirectory(), name);
	}
}
