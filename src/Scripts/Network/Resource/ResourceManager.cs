/*
 * Loads asset bundles by path through a priority queue, a disk cache and a reference-counted
 * memory cache, and runs a small state machine that fetches the user's asset list from a server
 * API. Callers queue LoadCommands through Load or RequestLoad. The LoadUpdate coroutine keeps
 * stepping the asset-list state machine and calling DownloadRequest, which picks up to five queued
 * commands, serves each from memory, the disk cache, a preset streaming file or the server, and
 * starts the requests. Finished requests go through LoadAssetBundle, which decrypts when the
 * command has a cipher key, stores the bundle in cached_resource, writes server downloads to disk
 * and records their version in PlayerPrefs. Update drops finished tasks every third frame, unloads
 * assets whose reference count reached zero and makes a delayed PlayerPrefs save.
 */
using UnityEngine;
using DynamicAtlas;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PRIORITY = DynamicAtlas.ResourceLoader.PRIORITY;

/// <summary>
/// The static methods reach the instance through ResourceManager.I, so they need the singleton to
/// exist. The static flags below are shared by all callers.
/// </summary>
public class ResourceManager : Singleton<ResourceManager>
{
    #region デバッグ関連
    /// <summary>
    /// When false, the Debug.Log calls guarded by this flag are skipped; unguarded logs still run.
    /// </summary>
    public static readonly bool IsLogEnable = false;
    #endregion

    //ストアごとのアセットファイル名用文字列
    public static readonly string GOOGLE_PLAY	= "google/";
    public static readonly string APP_STORE     = "appstore/";
    public static readonly string AMAZON        = "amazon/";
    public static readonly string AU            = "au/";

    public ItemListParam ItemListData;
    public ItemListParam ItemListData2;

    /// <summary>
    /// Fraction from 0 to 1 of the completed commands in the current CheckAndDownloadAssetBundle
    /// batch, reset to 0 when a batch starts; for example 3 of 4 complete gives 0.75.
    /// </summary>
    public float DownloadAssetBundlePer = 0.0f;

    #region ゲッター・セッター

    /// <summary>
    /// ストアごとのアセットファイル名用文字列の取得
    /// </summary>
    public static string GetStore()
    {
        // Returns the Google Play folder whatever platform the build runs on; the other store
        // strings are not chosen here.
        return GOOGLE_PLAY;
    }

    public bool DiskError
    {
        get { return disk_error_flag; }
        set { disk_error_flag = value; }
    }

    /// <summary>
    /// Drives ExecAssetBundleDownload; the asset-list flow moves from READY to ASSET_LIST_EXEC,
    /// then ASSET_LIST_WAIT, then FINISH.
    /// </summary>
    ResourceManager.ASSET_STATE m_AssetState = ResourceManager.ASSET_STATE.READY;
    List<AssetBundleModel>   m_DownloadAssetList                 = new List<AssetBundleModel>();

    public List<AssetBundleModel> DownloadAssetList
    {
        get { return this.m_DownloadAssetList; }
        set { this.m_DownloadAssetList = value; }
    }

    List<AssetBundleModel>  m_DownloadIndispensableAssetList     = new List<AssetBundleModel>();

    public List<AssetBundleModel> DownloadIndispensableAssetist
    {
        get { return this.m_DownloadIndispensableAssetList; }
        set { this.m_DownloadIndispensableAssetList = value; }
    }

    /// <summary>
    /// Keyed by asset path; RequestLoad takes the version from a matching entry in place of the
    /// caller's version.
    /// </summary>
    Dictionary<string, AssetBundleModel>  m_DownloadUndispensableAssetList     = new Dictionary<string, AssetBundleModel>();

    public Dictionary<string, AssetBundleModel> DownloadUndispensableAssetist
    {
        get { return this.m_DownloadUndispensableAssetList; }
        set { this.m_DownloadUndispensableAssetList = value; }
    }

    /// <summary>
    /// Filled with name-to-version pairs from the server asset list and handed to
    /// DynamicSpriteManager by IEnumDownloadVersionDic. It is static, so entries from list
    /// downloads build up.
    /// </summary>
    public static Dictionary<string, int> DownloadVersionDic = new Dictionary<string, int>();
    public static bool UndispensableAsyncLoadFinish = false;

    /// <summary>
    /// Static completion flags polled by the coroutines below: m_DownLoadList marks the asset-list
    /// request as ended and m_DownLoadListFailed marks its error callback. DownLoadList resets
    /// both.
    /// </summary>
    private static bool m_CheckAndDownloadAssetBundle   = false;
    private static bool m_DownLoadUndispensableList     = false;
    private static bool m_DownLoadList                  = false;
    private static bool m_DownLoadListFailed            = false;

    /// <summary>
    /// One in-flight request in urlList. start is set when the HTTP request is issued, download
    /// marks a server fetch that counts toward the concurrency limit, and urlList holds the
    /// resolved URL, which is also kept in urlHaseSet.
    /// </summary>
    [System.Serializable]
    public class downLoadTask
    {
        public LoadCommand command = null;
        public bool start;
        public bool download;
        public string urlList = string.Empty;
    }

    #endregion

    // アセットバンドルごとのキー情報と進捗の有無をチェックする際の現在のチェック状態リスト.
    public enum ASSET_STATE
    {
        READY = 0,                  // 待機状態.

        ASSET_LIST_EXEC,

        ASSET_LIST_WAIT,

        SOUND_EXEC,

        SOUND_WAIT,                 // サウンドアセットチェック待ち.

        UNDISPENSABLE_EXEC,

        UNDISPENSABLE_WAIT,

        MIX_EXEC,

        MIX_WAIT,                   // 末尾アセットチェック待ち.

        // 完了.
        FINISH,

        NUM,
    }

    /// <summary>
    /// Memory cache keyed by asset path; Update unloads and removes an entry once its reference
    /// count is zero.
    /// </summary>
    Dictionary<string, ReferenceCountingAsset> cached_resource = new Dictionary<string, ReferenceCountingAsset>();
    /// <summary>
    /// Commands waiting to be dispatched, keyed by path so that a path is queued only once;
    /// DownloadRequest removes a command when it starts or serves it.
    /// </summary>
    Dictionary<string, LoadCommand> download_queue = new Dictionary<string, LoadCommand>();

    /// <summary>
    /// Seconds allowed per HTTP request, and per command in the batch timeout of CheckLoadStatus.
    /// </summary>
    private const float TIMEOUT_TIME = 30f;

    /// <summary>
    /// Countdown to a deferred PlayerPrefs.Save; it is positive only while a save is pending.
    /// </summary>
    private float saveWaitTime;
    private bool disk_error_flag = false;

    //========================================
    protected override void Initialize()
    {
        // Keeping the object across scene loads keeps the caches and the LoadUpdate loop alive for
        // the object's lifetime.
        DontDestroyOnLoad(this.gameObject);
        StartCoroutine(LoadUpdate());
    }

    //========================================
    public bool CheckResource(string path)
    {
        if (!this.cached_resource.ContainsKey(path))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// A path missing from the memory cache falls back to Resources.Load. The wrapper made for it
    /// is not added to cached_resource, so the next call loads and wraps it again. Returns null
    /// when neither source has the path.
    /// </summary>
    public ResourceHolder GetResource(string path)
    {
        if (!this.cached_resource.ContainsKey(path))
        {
            Object obj = Resources.Load(path);
            if (obj != null)
            {
                ReferenceCountingAsset asset = new ReferenceCountingAsset();
                asset.SetResource(obj);

                return new ResourceHolder(asset);
            }
            else
            {
                return null;
            }
        }

        return new ResourceHolder(this.cached_resource[path]);
    }

    public bool CheckFileExists(string path)
    {
        return File.Exists(CreateCachePath(path));
    }

    public bool CheckFileExists(string path, int version)
    {
        // True only when the disk file exists and PlayerPrefs doesn't record an older version than
        // the one asked for; with no record, the file alone decides.
        return File.Exists(CreateCachePath(path)) && !IsNewVersion(path, version);
    }

    public bool CheckMemoryCacheExists(string path)
    {
        return this.cached_resource.ContainsKey(path);
    }

    public bool IsNewVersion(string path, int version)
    {
        // Compares with the version that LoadAssetBundle saved under the path as key; a path never
        // saved gives false. Example: stored 3 and asked 4 gives true; stored 4 and asked 4 gives
        // false.
        return (PlayerPrefs.HasKey(path) && PlayerPrefs.GetInt(path) < version);
    }

    //========================================
    public YieldInstruction Load(List<LoadCommand> commands, System.Action<Dictionary<string, ResourceHolder>> oncomplete, System.Action<int> load_progress = null, System.Action<float> file_progress = null)
    {
        // A path already queued replaces the caller's command in the list with the queued one, so
        // both callers watch the same command and it is fetched once; new paths are queued.
        for (int i = 0; i < commands.Count; i++)
        {
            LoadCommand queued;
            if (this.download_queue.TryGetValue(commands[i].Path, out queued)) commands[i] = queued;
            else this.download_queue.Add(commands[i].Path, commands[i]);
        }
        return StartCoroutine(CheckLoadStatus(commands, oncomplete, load_progress, file_progress));
    }

    public void Load(LoadCommand command)
    {
        // Dictionary.Add throws if the path is already queued, so callers check the queue first,
        // as RequestLoad does.
        this.download_queue.Add(command.Path, command);
    }

    /// <summary>
    /// Polls once per frame with a limit of 30 seconds per command, so four commands get 120
    /// seconds. When all are COMPLETE it maps path to ResourceHolder, keeping the first command per
    /// path, and calls oncomplete; on timeout oncomplete gets null. Failed commands count as
    /// complete, since the error path also sets COMPLETE.
    /// </summary>
    IEnumerator CheckLoadStatus(List<LoadCommand> commands, System.Action<Dictionary<string, ResourceHolder>> oncomplete, System.Action<int> load_progress = null, System.Action<float> file_progress = null)
    {
        float timer = 0.0f;
        float time_out_time = TIMEOUT_TIME * commands.Count;
        while (timer <= time_out_time)
        {
            int complete_num = commands.Where(c => c.Status == LoadCommand.LoadStatus.COMPLETE).Count();
            if (load_progress != null) load_progress(complete_num);
            if (complete_num == commands.Count)
            {
                Dictionary<string, ResourceHolder> holder = new Dictionary<string, ResourceHolder>();
                foreach (LoadCommand command in commands)
                {
                    if (!holder.ContainsKey(command.Path)) holder.Add(command.Path, command.ResourceHolder);
                }
                if (oncomplete != null) oncomplete(holder);
                yield break;
            }
            yield return null;
            timer += Time.deltaTime;
        }
        oncomplete(null);
    }

    /// <summary>
    /// Waits with no time limit for one command to reach COMPLETE, then reports its path.
    /// </summary>
    IEnumerator CheckLoadStatus(LoadCommand command, System.Action<string> oncomplete)
    {
        while (true)
        {
            if (command.Status == LoadCommand.LoadStatus.COMPLETE)
            {
                if (oncomplete != null) oncomplete(command.Path);
                yield break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Scans the whole queue for the smallest priority value, which is picked first; on ties the
    /// first one enumerated stays. With release set, the chosen entry is removed.
    /// </summary>
    LoadCommand GetHighPriorityCommand(bool release=false)
    {
        LoadCommand command = null;
        string key = string.Empty;
        if (download_queue.Count <= 0)
        {
            return null;
        }

        foreach (System.Collections.Generic.KeyValuePair<string, LoadCommand> obj in download_queue)
        {
            if (command == null)
            {
                command = obj.Value;
                key = obj.Key;
            }
            else
            {
                if (obj.Value.priority < command.priority)
                {
                    command = obj.Value;
                    key = obj.Key;
                }
            }
        }

        if (release) download_queue.Remove(key);
        return command;
    }

	/// <summary>
	/// Same selection, but it skips commands already stamped with this token and stamps the chosen
	/// one. DownloadRequest passes the frame count and release false, so successive calls in one
	/// pass return different commands even though none has been removed yet.
	/// </summary>
	LoadCommand GetHighPriorityCommand(bool release,int token){
		LoadCommand command = null;
		string key = string.Empty;
		if (download_queue.Count <= 0)
		{
			return null;
		}		

		foreach (System.Collections.Generic.KeyValuePair<string, LoadCommand> obj in download_queue)
		{
			if(obj.Value.token == token){
				continue;
			}
			else if (command == null)
			{
				command = obj.Value;
				key = obj.Key;
			}
			else
			{
				if (obj.Value.priority < command.priority)
				{
					command = obj.Value;
					key = obj.Key;
				}
			}
		}

		if (release) download_queue.Remove(key);
		if(command != null) command.token = token;
		return command;
	}


	/// <summary>
	/// Active requests; a task stays here until CheckLoadStatus sees that its command is COMPLETE.
	/// </summary>
	public List<downLoadTask> urlList = new List<downLoadTask>();
	/// <summary>
	/// URLs of the tasks in urlList; a command whose resolved URL is already here is skipped and
	/// stays queued.
	/// </summary>
	public HashSet<string> urlHaseSet = new HashSet<string>();
	/// <summary>
	/// Dispatches at most five commands per pass and picks a source for each in this order: the
	/// memory cache, the disk cache, a preset streaming file, then the server.
	/// </summary>
	void DownloadRequest()
	{
		List<string> release_queue = new List<string>();

		// Also caps server downloads at desiredRequestNum - 1, so at most four tasks with download
		// set are allowed to run.
		int desiredRequestNum = 5;

        // Counts server downloads still in urlList from earlier passes, so the cap covers old and
        // new tasks together.
        int downLoadCounter = this.urlList.FindAll(u => u.download).Count();

		// The token tells GetHighPriorityCommand which commands this pass has already taken.
		int ownToken = Time.frameCount;


		for (int i = 0; i < desiredRequestNum; ++i)
        {
			LoadCommand loading_command = GetHighPriorityCommand(false, ownToken);


			// An empty queue, or a queue where every command is already stamped this pass, ends
			// the pass early.
			if (loading_command == null) break;

            //	先に作られていた同パス違いバージョンキャッシュを削除
            ReferenceCountingAsset r_asset = this.GetReferenceCountingAsset(loading_command.Path);
            // Already in memory: an older cached version only causes the disk file to be deleted.
            // The command is still completed with the cached asset and released without a request.
            if (r_asset != null)
            {
                if (r_asset.Version < loading_command.Version)
                {
                    string path = CreateCachePath(loading_command.Path);
                    if (System.IO.File.Exists(path) == true)
                    {
                        System.IO.File.Delete(path);
                    }
                }
                loading_command.ResourceHolder = new ResourceHolder(r_asset);
                loading_command.Complete(false);
                release_queue.Add(loading_command.Path);

                r_asset = null;
                loading_command = null;

                continue;
            }

            // ロード処理.
            string url = loading_command.Path;
			string cachePath = CreateCachePath(url);

            // A PlayerPrefs version older than the one requested makes the disk copy stale, so the
            // copy is deleted before the file check below and the asset falls through to the other
            // sources.
            if (IsNewVersion(url, loading_command.Version) && System.IO.File.Exists(cachePath) == true)
            {
                System.IO.File.Delete(cachePath);
            }

            downLoadTask newTask = new downLoadTask();

            // A cached file of the recorded version is loaded through a file URL, which
            // LoadAssetBundle does not write back to disk.
            if (System.IO.File.Exists(cachePath))
            {
                url = "file://" + CreateCachePath(url);
                if (IsLogEnable) Debug.Log("[ResourceManager] Cache Same Version : " + url);
            }
            else
            {
                string path = HTTP.CreateStreamURL(url, loading_command.Version, loading_command.isStoreLocal);

                // The preset file is used only when it exists and the command allows presets.
                if ( Native.FileExists( path ) && loading_command.preSetFlag )
                {
                    url = path;
                    Debug.Log("[ResourceManager] Preset Loading : " + path);
                }
                else if (downLoadCounter < desiredRequestNum-1)
                {
                    // A server fetch is allowed while fewer than four downloads are counted; with
                    // four counted, the next command falls to the deferral branch.
                    url = HTTP.CreateAssetBundleURL(loading_command.Path, loading_command.Version, loading_command.isStoreLocal);

                    if (IsLogEnable) Debug.Log("[ResourceManager] New Version Server Downloading : " + url + " preStreamingPath " + path);

                    newTask.download = true;
                }
                else
                {
                    // Deferral: the command stays queued and its priority value drops by one,
                    // capped at LOW_4 by Mathf.Min. Since smaller values are picked first, it
                    // moves ahead in later passes; for example a value of 3 becomes 2.
                    int priority = (int)loading_command.priority - 1;
                    loading_command.priority = (PRIORITY)Mathf.Min((int)priority, (int)PRIORITY.LOW_4);

                    continue;
                }
            }

			// The same URL is already in flight: the command is skipped without release and stays
			// queued until the earlier task finishes.
			if(this.urlHaseSet.Contains(url)){
				continue;
			}


			// Released paths are removed after the loop; until then the token keeps them from
			// being chosen again.
			release_queue.Add(loading_command.Path);

            if (newTask.download)
            {
                // Keeps the counter current so the cap also holds within this pass.
                downLoadCounter++;
            }

            loading_command.Status = LoadCommand.LoadStatus.DOWNLOADING;
            if (IsLogEnable) Debug.Log("[ResourceManager] Start DownLoad from server : " + url + " downloading_command.Version " + loading_command.Version);

            newTask.urlList = url;
            newTask.command = loading_command;
            this.urlList.Add(newTask);

			this.urlHaseSet.Add(url);
        }

        foreach (string key in release_queue)
        {
            download_queue.Remove(key);
        }

        // Starts every task not yet started, including any left from earlier passes; the start
        // flag makes sure each task sends one request.
        for (int i = 0; i < urlList.Count; i++)
        {
            if (!urlList[i].start)
            {
                urlList[i].start = true;

                // The index and progress callbacks are empty, so no per-file progress is reported
                // from here.
                HTTP.RequestAssetBundles2(
                    urlList[i].urlList,
                    urlList[i].command,
                    (int index) =>
                    {
                    },

                    (float progress) =>
                    {
                    },
                    
                    (List<WWW> www_list, ErrorCode error_code, LoadCommand command) =>
                    {
                        if (command != null)
                        {
                            // An error code, no WWW or an empty list fails the command.
                            // Complete(true) plus COMPLETE status let both the batch poll and
                            // CheckLoadStatus treat it as finished.
                            if (error_code != ErrorCode.NONE || www_list == null || www_list.Count <= 0)
                            {
                                command.errorMessage = error_code.ToString();
                                command.Complete(true);
                                command.Status = LoadCommand.LoadStatus.COMPLETE;
                                command = null;
                                return;
                            }
                        }

                        // Only the first WWW is turned into a bundle.
                        StartCoroutine(LoadAssetBundle(www_list[0], command));
                    },
                    TIMEOUT_TIME);
            }
        }
    }

    void CheckLoadStatus()
	{
        // Runs every third frame and prunes finished tasks. It also frees their URLs so the same
        // URL can be requested again.
        if((UnityEngine.Time.frameCount % 3) != 0){
            return;
        }

        for (int i = 0; i < this.urlList.Count; i++ )
        {
            if (this.urlList[i].start == true && this.urlList[i].command.Status == LoadCommand.LoadStatus.COMPLETE)
            {
				string hash_url = this.urlList[i].urlList;
                if (this.urlList.Remove(this.urlList[i]) == true)
                {
					this.urlHaseSet.Remove(hash_url);
                    // Steps the index back after a removal so the element shifted into this slot
                    // isn't skipped.
                    i--;
                }
            }
        }
	}

    IEnumerator LoadUpdate()
    {
        // Each loop is one frame, one asset-list state step, another frame, one dispatch pass,
        // then 0.2 seconds, so dispatch runs at most about five times a second.
        WaitForSeconds wait = new WaitForSeconds(0.2f);

        while (true)
        {
            yield return null;



            ExecAssetBundleDownload();
            yield return null;

            DownloadRequest();

            yield return wait;
        }
    }

    //========================================
    void Update()
    {
        CheckLoadStatus();

        // 参照カウント0のリソースの解放処理.
        List<string> remove_list = new List<string>();
        // Keys are collected first because removing from a Dictionary during its foreach would
        // throw.
        foreach (System.Collections.Generic.KeyValuePair<string, ReferenceCountingAsset> obj in this.cached_resource)
        {
            if (obj.Value.IsZeroRefCount())
            {
                remove_list.Add(obj.Key);
            }
        }
        foreach (string key in remove_list)
        {
            this.cached_resource[key].Unload();
            this.cached_resource.Remove(key);
        }

        // Counts down the delay set in LoadAssetBundle and saves once when it reaches zero, which
        // batches version writes from several downloads into one save.
        if (this.saveWaitTime > 0.0f)
        {
            this.saveWaitTime -= Time.deltaTime;
            if (this.saveWaitTime <= 0.0f) PlayerPrefs.Save();
        }
    }

    //========================================
    IEnumerator LoadAssetBundle(WWW www, LoadCommand command)
    {
        // Builds a reference-counted asset for the finished request, caches it and completes the
        // command; server downloads are also written to the disk cache.
        ReferenceCountingAsset counting_asset = new ReferenceCountingAsset();
        counting_asset.Version = command.Version;
        // Without a cipher key the downloaded bundle is used directly.
        if (string.IsNullOrEmpty(command.CipherKey))
        {
            counting_asset.SetResource(www.assetBundle);
        }
        else
        {
            //暗号化されているアセットは復号化して処理する.
            TextAsset textAsset = www.assetBundle.mainAsset as TextAsset;
            // An encrypted bundle holds the ciphertext as its main TextAsset and the true byte
            // length as a separate text asset whose name comes from the command.
            TextAsset bytesLengthTextAsset = www.assetBundle.Load(command.GetBytesLengthAssetName()) as TextAsset;
            // Unloading the outer bundle with false keeps the TextAssets already loaded usable
            // while freeing the bundle itself.
            www.assetBundle.Unload(false);

            byte[] decryptedData = AES.Decrypt(textAsset.bytes, command.CipherKey);
            // The decrypted buffer can be longer than the real bundle, so only the first
            // bytesLength bytes are copied; a length text of 1000 copies bytes 0 to 999. The
            // length must not exceed the decrypted data.
            int bytesLength = int.Parse(bytesLengthTextAsset.text);
            byte[] tmpBytes  = new byte[bytesLength];
            System.Array.Copy(decryptedData,tmpBytes,bytesLength);


            AssetBundleCreateRequest asRequest = AssetBundle.CreateFromMemory(tmpBytes);
            // The plain bytes are turned into a bundle asynchronously, so this coroutine resumes
            // on a later frame.
            yield return asRequest;
            counting_asset.SetResource(asRequest.assetBundle);
        }

        if (this.cached_resource.ContainsKey(command.Path))
        {
            Debug.LogError("command.Path " + command.Path);
        }

        // If the path was cached while this request ran, the new asset goes to the command but is
        // not cached, and nothing is written to disk.
        if (this.cached_resource.ContainsKey(command.Path) == false)
        {
            this.cached_resource.Add(command.Path, counting_asset);
        }
        else
        {
            // すでにロードされている

            command.ResourceHolder = new ResourceHolder(counting_asset);
            command.Complete(false);
            command = null;

            yield break;
        }

        try
        {
            // Writes only for non-file URLs, meaning server downloads, or for preset commands;
            // loads from the cache file are skipped because the file is already there.
            if (www.url.StartsWith("jar:file://") == false && www.url.StartsWith("file://") == false || command.preSetFlag)
            {
                // キャッシュのディレクトリがないならばここで作る.
                string cacheDir = GetCacheDirectory();

                if (System.IO.Directory.Exists(cacheDir) == false)
                {
                    System.IO.Directory.CreateDirectory(cacheDir);
                }

                // A time and random name whose path serves only to locate the cache folder for the
                // directory created below, and for logs.
                string tmpName = System.Convert.ToString(Time.time * 1000f) + "_" + UnityEngine.Random.Range(0, 1000) + "_" + UnityEngine.Random.Range(0, 1000);
                string tmpPath = CreateCachePath(tmpName);
				// For a path with a folder, the first folder segment is created next to tmpPath,
				// inside the cache directory, so WriteAllBytes has somewhere to write; "ui/icons"
				// creates "ui". Only the first segment is created.
				if(command.Path.IndexOf("/") >= 0){
					System.IO.Directory.CreateDirectory( tmpPath.Substring(0, tmpPath.LastIndexOf("/")+1) + command.Path.Substring(0, command.Path.IndexOf("/")) );
				}

                string cachePath = CreateCachePath(command.Path);
                bool flag = true;
                // A preset asset already on disk is left as it is.
                if (command.preSetFlag && System.IO.File.Exists(cachePath))
                {
                    flag = false;
                }

                if ( flag )
                {
                    if (IsLogEnable) Debug.Log("A-5 " + cachePath + " " + tmpPath );
                    if (System.IO.File.Exists(cachePath))
                    {
                        Debug.Log("BB 3");
                        System.IO.File.Delete(cachePath);
                    }

                    // Writes the bytes as received, so an encrypted bundle is stored encrypted and
                    // decrypted again on its next load.
                    System.IO.File.WriteAllBytes(cachePath, www.bytes);
                    Debug.Log("A-7 " + tmpPath + " " + cachePath);
                }

                if (IsLogEnable) Debug.Log("A-9 " + command.Version);
                // Records the version under the path key; IsNewVersion and RequestLoad read it
                // later.
                if (!PlayerPrefs.HasKey(command.Path) || PlayerPrefs.GetInt(command.Path) != command.Version)
                {
                    PlayerPrefs.SetInt(command.Path, command.Version);

                    // A countdown already running is not restarted, so a steady stream of
                    // downloads still saves about a second after the first one.
                    if (this.saveWaitTime <= 0.0f)
                    {
                        // 次のUpdateでセーブするようにセットしてどさくさにプチフリを紛らわす.
                        this.saveWaitTime = 1.0f;
                    }
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("[ResourceManager] failed to write a downloaded asset to file cache. : " + www.url + " error:" + e.ToString());
            // A disk failure doesn't fail the load: the flag is set and the command still
            // completes in finally with the loaded asset.
            this.disk_error_flag = true;
        }
        finally
        {
            // Disposes the request and completes the command with the new holder.
            if (command != null)
            {
                www.Dispose();

                command.ResourceHolder = new ResourceHolder(counting_asset);
                command.Complete(false);
                command = null;
            }
        }
    }

    public ReferenceCountingAsset GetReferenceCountingAsset(string path)
    {
        // Checks the memory cache only; it returns null rather than loading.
        if (this.cached_resource.ContainsKey(path) == false)
        {
            return null;
        }
        return this.cached_resource[path];
    }

    public string GetCacheDirectory()
    {
        // The disk cache root is an assets folder under the image cache path; CreateCachePath
        // appends the asset path.
        return Path.Combine(ImageCache.CACHE_PATH, "assets");
    }

    public string CreateStreamingPath(string name)
    {
        return Path.Combine(GetStreamingDirectory(), name);
    }

    public static string GetStreamingDirectory()
    {
        return Application.streamingAssetsPath + "/";
    }

    private string CreateCachePath(string name)
    {
        return Path.Combine(GetCacheDirectory(), name);
    }

    public void CheckAndDownloadAssetBundle(PRIORITY priority, List<AssetBundleModel> list, System.Action complete, bool showProgressDialog)
    {
        DownloadAssetBundlePer = 0;

        // A null or empty list completes at once.
        if (list == null || list.Count <= 0)
        {
            if (complete != null) complete();
            return;
        }

        List<LoadCommand> load_commands = new List<LoadCommand>();

        foreach (AssetBundleModel obj in list)
        {
            if (showProgressDialog)
            {
                // With showProgressDialog set, only bundles missing both from disk at the listed
                // version and from memory are queued. Without it, every bundle is queued and
                // DownloadRequest serves cached ones without a request.
                if (!CheckFileExists(obj.name, obj.version) && !CheckMemoryCacheExists(obj.name))
                {
                    load_commands.Add(new LoadCommand(obj.name, null, priority, obj.version));
                }
            }
            else
            {
                load_commands.Add(new LoadCommand(obj.name, null, priority, obj.version));
            }
        }

        if (load_commands.Count == 0)
        {
            if (complete != null) complete();
            return;
        }

        // complete also runs after a timeout, since CheckLoadStatus calls the completion callback
        // with null then.
        Load(load_commands,
                                 (Dictionary<string, ResourceHolder> resources) =>   // 正常終了時
                                 {
                                     if (complete != null) complete();
                                 },
                                 (int load_progress) =>
                                 {
                                     if (load_progress == 0 || load_commands.Count == 0)
                                     {
                                         DownloadAssetBundlePer = 0;
                                     }
                                     else
                                     {
                                         // Progress is the completed commands over the batch size.
                                         DownloadAssetBundlePer = (float)((float)load_progress / (float)load_commands.Count);
                                     }
                                 }
                               );
    }

    /// <summary>
    /// Queues a load for one path and always returns true. The version comes from the undispensable
    /// list when that list has the path; otherwise it is raised to any higher version recorded in
    /// PlayerPrefs.
    /// </summary>
    public bool RequestLoad(string path, System.Action<ResourceHolder> oncomplete, System.Action<bool> onfailed, int version, PRIORITY priority, bool isStoreLocal = false)
    {
        AssetBundleModel assetBundle = null;
        if (DownloadUndispensableAssetist != null && DownloadUndispensableAssetist.TryGetValue(path, out assetBundle))
        {
            version = assetBundle.version;
        }

        if (download_queue != null)
        {
            // A path already queued keeps the higher of the two priorities (the smaller value) and
            // gains the new callbacks, so one download serves every caller.
            for (int i = 0; i < download_queue.Count; i++)
            {
                System.Collections.Generic.KeyValuePair<string, LoadCommand> commandItem = download_queue.ElementAt(i);
                if (commandItem.Value.Path.Equals(path) == true)
                {
                    commandItem.Value.priority = (PRIORITY)Mathf.Min((int)priority, (int)commandItem.Value.priority); // Descの方が高優先度らしい.
                    commandItem.Value.AddCallbacks(oncomplete,onfailed);
                    return true;
                }
            }
        }

        LoadCommand command = null;
        
        // バージョン補完.
        bool baseFlag = false;
        if (PlayerPrefs.HasKey (path) && version < PlayerPrefs.GetInt (path)) {
			version = PlayerPrefs.GetInt (path);
		}

        // A version of zero or less, with nothing higher recorded, sets baseFlag on the command.
        if (version <= 0)
        {
            baseFlag = true;
        }

        if (ResourceManager.I.CheckFileExists(path))
        {
            command = new LoadCommand(path, oncomplete, onfailed, priority, baseFlag, isStoreLocal, version);

        }
        else
        {   
            command = new LoadCommand(path, oncomplete, onfailed, priority, baseFlag, isStoreLocal, version);
        }

        Load(command);

        return true;
    }

    private void ExecAssetBundleDownload()
    {
        // Advances the asset-list flow one step per LoadUpdate iteration; FINISH and the other
        // states have no case and leave the state unchanged.
        switch (m_AssetState)
        {
            // 待機状態.

            case ASSET_STATE.READY:
            {
            }
            break;

            // アセットバンドルリスト選定・取得.

            case ASSET_STATE.ASSET_LIST_EXEC:
            {
                // The coroutine starts once and the state moves to WAIT at the same time, so the
                // next iteration doesn't start it again.
                StartCoroutine(DownloadAssetListExec());
                m_AssetState = ASSET_STATE.ASSET_LIST_WAIT;
            }
            break;

            case ASSET_STATE.ASSET_LIST_WAIT:
            {
                if (m_DownLoadList == true || m_DownLoadListFailed == true)
                {
                    m_AssetState = ASSET_STATE.FINISH;
                }
            }
            break;   
        }
    }

    /// <summary>
    /// Sends the asset-list request and waits until either callback has set its flag.
    /// </summary>
    public static IEnumerator DownloadAssetListExec()
    {
        ResourceManager.DownLoadList();

        do
        {
            yield return null;
        }
        while (m_DownLoadList == false && m_DownLoadListFailed == false);
    }

    /// <summary>
    /// Returns true once the request has ended; m_DownLoadList is checked first, and success is set
    /// from whichever flag is found.
    /// </summary>
    public static bool CheckDownLoadList(out bool success)
    {
        success = false;

        if (m_DownLoadList == true)
        {
            success = true;
            return true;
        }
        if (m_DownLoadListFailed)
        {
            success = false;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Only affects commands still in the queue; dispatched or unknown paths return false.
    /// </summary>
    public bool SetPriority(string key, PRIORITY priority)
    {
        LoadCommand command = null;
        if (this.download_queue.TryGetValue(key, out command) == false)
        {
            return false;
        }
        command.priority = priority;

        return true;
    }

    public void ExecAssetBundle()
    {
        // The asset-list flow starts on the next LoadUpdate iteration.
        m_AssetState = ASSET_STATE.ASSET_LIST_EXEC;
    }

    /// <summary>
    /// Waits until m_DownLoadUndispensableList is set, then sets UndispensableAsyncLoadFinish.
    /// </summary>
    public static IEnumerator UndispensableAsyncLoadExec()
	{
		Debug.LogWarning("UndispensableAsyncLoadExec");
		UndispensableAsyncLoadFinish = false;
		
        do
        {
            yield return null;
        }
        while (m_DownLoadUndispensableList == false);

		UndispensableAsyncLoadFinish = true;
		Debug.LogWarning("UndispensableAsyncLoadExec Finish");
	}

    public static AssetBundleModel TestCreateAssetBundle(string name)
    {
        AssetBundleModel asset = new AssetBundleModel();
        asset.version = 0;
        asset.name = name;
        return asset;
    }

    /// <summary>
    /// Queues every bundle at NORMAL_1 without the cache filter and sets
    /// m_CheckAndDownloadAssetBundle when the batch completes or times out.
    /// </summary>
    public static void CheckAndDownloadAssetBundle(List<AssetBundleModel> list)
    {
        m_CheckAndDownloadAssetBundle = false;

        ResourceManager.I.CheckAndDownloadAssetBundle(PRIORITY.NORMAL_1, list
                                                            , () => { m_CheckAndDownloadAssetBundle = true; },
                                                             false);
    }

    /// <summary>
    /// Sets the flag to true at once, so UndispensableAsyncLoadExec ends after its first frame.
    /// </summary>
    public static void DownLoadUndispensableList()
    {
        m_DownLoadUndispensableList = false;
                                                                          
        m_DownLoadUndispensableList = true;
    }

    /// <summary>
    /// Queues one version-0 command per name at NORMAL_1 and calls oncomplete when the batch ends;
    /// an empty name list completes at once.
    /// </summary>
    public void PrepareIndispensable(bool firstFlag, bool isStoreLocal, ref List<string> list, System.Action oncomplete = null)
    {
        // アセットバンドルのダウンロードリストを製作.
        List<LoadCommand> commands = new List<LoadCommand>();
        this.LoadCommandSet(firstFlag, isStoreLocal, PRIORITY.NORMAL_1, ref commands, ref list);

        if (commands.Count == 0)
        {
            if (oncomplete != null) oncomplete();
            return;
        }

        Load(commands,
            (Dictionary<string, ResourceHolder> holders) =>
            {
                if (oncomplete != null) 
                {
                    Debug.LogError("BBBBBB " + holders);
                    oncomplete();
                }
            }
            );

    }

    /// <summary>
    /// 必要なアセットバンドルのロード予約を保持する命令群を作成して返す.
    /// </summary>
    public void LoadCommandSet(bool firstFlag, bool isStoreLocal, PRIORITY priority, ref List<LoadCommand> commands, ref List<string> list)
    {
        // Appends rather than replacing, so commands already in the list stay; each new command
        // has no callbacks and version 0.
        foreach (string name in list)
        {
            commands.Add(new LoadCommand(name, null, null, priority, firstFlag, isStoreLocal,0));
        }
    }

    public void DownloadVersionDicStart()
    {
        StartCoroutine(IEnumDownloadVersionDic());
    }

    /// <summary>
    /// Runs the asset-list flow and hands the result to DynamicSpriteManager. It does nothing
    /// unless the state is READY, and nothing here sets the state back to READY, so once the flow
    /// has run, later calls return at once.
    /// </summary>
    IEnumerator IEnumDownloadVersionDic()
    {
        bool success = false;
        if (m_AssetState != ASSET_STATE.READY)
        {
            yield break;
        }

        this.ExecAssetBundle();
        do
        {
            yield return null;
        }
        while (!CheckDownLoadList(out success));
        // When the request does not succeed, an empty dictionary is passed in place of the shared
        // one.
        if (success)
        {
            DynamicAtlas.DynamicSpriteManager.SetVersionDic(DownloadVersionDic);
        }
        else
        {
            DynamicAtlas.DynamicSpriteManager.SetVersionDic(new Dictionary<string, int>());
        }
    }

    /// <summary>
    /// Resets both flags and clears DownloadAssetList before requesting the list from the
    /// /user/assettexturelist endpoint.
    /// </summary>
    public static void DownLoadList()
    {
        m_DownLoadList = false;
        m_DownLoadListFailed = false;

        Debug.LogWarning("ResourceManager.I.DownloadAssetList " + ResourceManager.I.DownloadAssetList);
        if (ResourceManager.I.DownloadAssetList != null)
        {
            Debug.LogWarning("ResourceManager.I.DownloadAssetList " + ResourceManager.I.DownloadAssetList.Count);
        }

        ResourceManager.I.DownloadAssetList = null;

        HTTPRequest2.I.RequestAPI<UserAssetListModel2>("/user/assettexturelist",
                                                        ( UserAssetListModel2 userAssetList ) =>   // 正常終了時
                                                        {
                                                            // A response flagged as an error still marks the
                                                            // list as ended and not failed, and leaves
                                                            // DownloadAssetList null.
                                                            if (!userAssetList.IsError())
                                                            {
                                                                ResourceManager.I.DownloadAssetList = userAssetList.downloadTextureList;

                                                                for (int i = 0; i < ResourceManager.I.DownloadAssetList.Count; i++)
                                                                {
                                                                    // Entries are added to the static dictionary, which
                                                                    // is not cleared here; Dictionary.Add throws for a
                                                                    // name that is already present.
                                                                    DownloadVersionDic.Add(ResourceManager.I.DownloadAssetList[i].name, ResourceManager.I.DownloadAssetList[i].version);
                                                                }
                                                            }

                                                            m_DownLoadList = true;
                                                            m_DownLoadListFailed = false;
                                                        },
                                                        () =>   // エラー発生時
                                                        {
                                                            // The error callback sets both flags, which ends the
                                                            // waits in DownloadAssetListExec and
                                                            // ExecAssetBundleDownload.
                                                            m_DownLoadList = true;
                                                            m_DownLoadListFailed = true;
                                                        });        
    }

}
