/*
 * Loads the game's resources and script data and drives the startup update flow, as a singleton
 * component. Startup runs Run, then Init: it compares a version JSON kept in persistent storage
 * with the server's, downloads numbered zip packages in order into persistent storage, then loads
 * an AssetBundleManifest and serves assets from bundles named "type~name" through _LoadBundle and
 * _LoadAssetRes, preferring files listed in _resInfoObj over the packaged copies. A second path
 * classifies named resources against two version lists, queues them with PreLoadRes, and drains
 * the queues one item at a time in Load, with finish callbacks moved to _dFinishQueue by EndLoad
 * and run by Update. When GameData.usingLocalRes is set, most lookups read from Resources instead.
 * Loaded static tables and scripts are handed to StaticDataManager, WebManager and the shared
 * Scorpio script in Launch.Script.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Beebyte.Obfuscator;
using UnityEngine;

[Skip]
public class ResManager : Singleton<ResManager>
{
	public SimpleJson.JsonObject info;

	/// <summary>
	/// Packaged-asset URL in jar:file form, built by Run from Application.dataPath;
	/// LoadBaseResVersion reads from it, and in local-resource mode webResUrl is replaced by it.
	/// </summary>
	public string localResUrl;

	/// <summary>
	/// Prefix for the server requests other than the hotfix ones: version.txt, resVersion.unity3d,
	/// packageVer.txt, the numbered zip packages and the bundle paths taken from the p entries of
	/// the version lists.
	/// </summary>
	public string webResUrl;

	/// <summary>
	/// Prefix for hotfix.txt and HotfixScript.txt, the two requests made during _CheckHotfix; this
	/// class reads it but does not assign it.
	/// </summary>
	public string hotfixUrl;

	/// <summary>
	/// Names classified by PreLoadRes or SetDownLoadList as remote and not yet in Unity's cache,
	/// mapped to how Load should fetch them. Load turns to this map only once _loadList is empty.
	/// </summary>
	public Dictionary<string, ResType> _downLoadList = new Dictionary<string, ResType>();

	/// <summary>
	/// Names that can be loaded without a fresh download: packaged resources, resources already
	/// cached at the wanted version, and VERSION entries. Load drains this map before
	/// _downLoadList.
	/// </summary>
	public Dictionary<string, ResType> _loadList = new Dictionary<string, ResType>();

	/// <summary>
	/// Finish callbacks collected by PreLoadRes for the current batch; EndLoad copies them to
	/// _dFinishQueue in the order added and clears this list. SwitchScene, SwitchLogin and Reset
	/// drop them unrun.
	/// </summary>
	public List<ResManager.voidDelegate> _dFinishStack = new List<ResManager.voidDelegate>();

	/// <summary>
	/// Callbacks ready to run; Update dequeues and calls them until the queue is empty, so they
	/// execute from Update rather than from inside the load chain that finished.
	/// </summary>
	public Queue<ResManager.voidDelegate> _dFinishQueue = new Queue<ResManager.voidDelegate>();

	public int stackIndex;

	/// <summary>
	/// Server version list, parsed from the resVersion bundle by ParseResVersion. Lookups go
	/// category, then name, then one of v, p or s, read here as an integer version, a path appended
	/// to webResUrl, and an integer size that feeds loadSize.
	/// </summary>
	public SimpleJson.JsonObject _resVersionList = new SimpleJson.JsonObject();

	/// <summary>
	/// Packaged version list with the same shape, parsed from baseResVersion.txt; a name whose
	/// server v is greater than its v here is treated as remote.
	/// </summary>
	public SimpleJson.JsonObject _baseResVersionList = new SimpleJson.JsonObject();

	/// <summary>
	/// UI prefabs by name, filled by GetLocalUIObj and GetLocalUIObjSync; GetUIObj reads it only in
	/// local-resource mode.
	/// </summary>
	public Dictionary<string, GameObject> _uiObjs = new Dictionary<string, GameObject>();

	public Dictionary<string, SimpleJson.JsonObject> _uiSettings = new Dictionary<string, SimpleJson.JsonObject>();

	public Dictionary<string, UIAtlas> _uiAtlases = new Dictionary<string, UIAtlas>();

	public Dictionary<string, Texture> _uiTextures = new Dictionary<string, Texture>();

	/// <summary>
	/// The single bundle holding the UI, set by DownloadUIObj. Once set, later DownloadUIObj calls
	/// finish at once and BeginLoad shows ResLoadingUI instead of calling Load directly. Reset
	/// unloads it.
	/// </summary>
	public AssetBundle _uiAssets;

	public AssetBundle _scriptAssets;

	/// <summary>
	/// Static scripts by asset name, each also attached to this object as a component;
	/// GetStaticScript reads it and _CheckPackageVersion uses its ScriptCalculation entry.
	/// </summary>
	public Dictionary<string, Scorpio.ScriptTable> staticScriptList = new Dictionary<string, Scorpio.ScriptTable>();

	/// <summary>
	/// Only the url table is stored here by this class; PreLoadStaticData treats an empty object as
	/// not yet loaded.
	/// </summary>
	public SimpleJson.JsonObject staticData = new SimpleJson.JsonObject();

	/// <summary>
	/// Static-data bundle stored by DownloadStaticData; Reset unloads it.
	/// </summary>
	public AssetBundle _sdAssets;

	/// <summary>
	/// Set after a script list has been cached; PreLoadScript skips _CacheScript when it is true.
	/// Nothing in this class sets it back to false.
	/// </summary>
	public bool scriptLoaded;

	public Dictionary<string, GameObject> _units = new Dictionary<string, GameObject>();

	public Dictionary<string, Texture> _icons = new Dictionary<string, Texture>();

	public Dictionary<string, AudioClip> _sounds = new Dictionary<string, AudioClip>();

	/// <summary>
	/// Video names that PlayVideo resolves without checking that the file exists.
	/// </summary>
	public List<string> _streamVideo = new List<string>();

	/// <summary>
	/// Request whose progress Update and GetCurWWWProgress report. Download coroutines set it
	/// before yielding and clear it afterwards, so only the most recently started request is
	/// tracked.
	/// </summary>
	public WWW curWWW;

	public string curWWWName = string.Empty;

	public Queue<string> _preLoadScripts = new Queue<string>();

	/// <summary>
	/// Object activated by ShowNetErrorUI when none of the login, game or choose screens is open;
	/// it must be assigned before a network error can occur.
	/// </summary>
	public GameObject netLintk;

	public UIButton onRestart;

	public float _preLoadScriptTime;

	public float _loadScriptStrTime;

	/// <summary>
	/// Count of entries queued for download by PreLoadRes and SetDownLoadList; Load resets it to
	/// zero when both lists run out, and CanelLoad resets it too.
	/// </summary>
	public int loadMaxCnt;

	/// <summary>
	/// Running total of queued download sizes from the s entries. ShowUpdateTips overwrites it with
	/// the zip-package total, and Update divides by it, so it must be nonzero while a request
	/// reports progress.
	/// </summary>
	public int loadSize;

	/// <summary>
	/// Index into downloadSize of the zip package now downloading; DownloadVersionPackage advances
	/// it after each finished zip.
	/// </summary>
	public int curDowloadCnt;

	/// <summary>
	/// Sizes of pending zip packages in version order, appended by ShowUpdateTips.
	/// </summary>
	public List<int> downloadSize = new List<int>();

	/// <summary>
	/// Names whose load Load has started in network mode; an entry set to true makes a repeated
	/// Load call return without starting a second coroutine, and the completion callback removes
	/// it.
	/// </summary>
	public Dictionary<string, bool> _isLoadList = new Dictionary<string, bool>();

	/// <summary>
	/// Set by UpdateByType and cleared when Load finds both lists empty or CanelLoad runs;
	/// CanelLoad does nothing unless it is set.
	/// </summary>
	public bool isUpdate;

	/// <summary>
	/// UpdateMethod found under UI Root/HotUpdateUI in Init; it supplies the update prompt objects
	/// and receives download percentages from Update.
	/// </summary>
	public UpdateMethod UpdateScript;

	/// <summary>
	/// Continuation held while the update prompt shown by UpdateData or ShowUpdateTips is open;
	/// this class stores it but leaves calling it to whoever handles the prompt.
	/// </summary>
	public ResManager.voidDelegate UpdateStorage;

	/// <summary>
	/// Last value passed to Progress; DownloadUIObj maps its request progress onto it only while it
	/// lies in [8, 13).
	/// </summary>
	public float progress;

	public UIProgressBar progressBar;

	public APaymentHelperDemo APay;

	public int downloadCnt
	{
		get
		{
			return (this._downLoadList != null) ? this._downLoadList.Count : 0;
		}
	}

	public int loadCnt
	{
		get
		{
			return (this._loadList != null) ? this._loadList.Count : 0;
		}
	}

	/// <summary>
	/// A sleep timeout of -1 is SleepTimeout.NeverSleep, so the screen stays on while the game
	/// runs.
	/// </summary>
	private void Awake()
	{
		Screen.sleepTimeout = -1;
	}

    private void IL2CPPFix()
    {
        GameData.Log("TimeScale:" + Time.timeScale);
        GameData.Log("deviceModel:" + SystemInfo.deviceModel);
        GameData.Log("operatingSystem:" + SystemInfo.operatingSystem);
        GameData.Log("deviceType:" + SystemInfo.deviceType);
        GameData.Log("systemLanguage:" + Application.systemLanguage);
        GameData.Log("color:" + Color.black);
        GameData.Log("color:" + Color.blue);
        GameData.Log("color:" + Color.cyan);
        GameData.Log("color:" + Color.gray);
        GameData.Log("color:" + Color.green);
        GameData.Log("color:" + Color.grey);
        GameData.Log("color:" + Color.red);
        GameData.Log("color:" + Color.white);
        GameData.Log("color:" + Color.yellow);
        transform.GetComponentsInChildren<Transform>();
        transform.GetComponentsInChildren(typeof(Transform));
        DateTime min = new DateTime();
        min.Subtract(min);
        Application.OpenURL(string.Empty);
        transform.GetComponentsInChildren<Transform>();
        transform.GetComponentsInChildren(typeof(Transform));
        UnityEngine.Object.Instantiate((UnityEngine.Object)null);
        LineRenderer lineRenderer = new LineRenderer();
        lineRenderer.SetVertexCount(0);
    }

	/// <summary>
	/// Entry point: builds the URLs before Init, because Init's first-run check reads
	/// _persistentUrl, which _InitUrl sets.
	/// </summary>
	public void Run()
	{
		this.localResUrl = "jar:file://" + Application.dataPath + "!/assets/";
		this.webResUrl = "http://cdn.game.example/android/";
		// In local-resource mode server requests go to the packaged asset URL instead.
		if (GameData.usingLocalRes)
		{
			this.webResUrl = this.localResUrl;
		}
		GameData.Log("URL: " + this.localResUrl);
		this._InitUrl();
		this.Init();
	}

	/// <summary>
	/// Runs queued finish callbacks first, then reports overall zip-download progress. The figure
	/// adds the finished packages' sizes to the current package's size times its progress: with
	/// downloadSize [2000, 3000, 5000], curDowloadCnt 1, progress 0.5 and loadSize 10000, it
	/// reports (2000 + 1500) / 10000 = 0.35.
	/// </summary>
	public void Update()
	{
		// A callback that enqueues more callbacks has them run in this same pass, since the loop
		// rechecks Count.
		while (this._dFinishQueue.Count > 0)
		{
			ResManager.voidDelegate voidDelegate = this._dFinishQueue.Dequeue();
			voidDelegate();
		}
		// Skipped while no request is tracked or it reports 0, and once the index has passed the
		// last known package size.
		if (this.GetCurWWWProgress() != 0f && this.curDowloadCnt < this.downloadSize.Count)
		{
			int currentSize = this.downloadSize[this.curDowloadCnt];
			float downloaded = this.GetCurWWWProgress() * currentSize;
			for (int i = 0; i < this.curDowloadCnt; i++)
			{
				downloaded += this.downloadSize[i];
			}
			this.UpdateScript.PercentageMethod(downloaded / this.loadSize, this.loadSize);
		}
	}

	public void RegisterManagers()
	{
		this.APay = base.gameObject.AddComponent<APaymentHelperDemo>();
		this.APay.LoginYiJie();
	}

	public void SetUserData(string funName)
	{
		if (this.APay != null)
		{
			this.APay.SetUserData(funName);
		}
	}

	public void LoginYiJie()
	{
		if (this.APay != null)
		{
			this.APay.LoginYiJie();
		}
	}

	public void YiJiePay(string name, string productId, int num)
	{
		if (this.APay != null)
		{
			this.APay.Pay(name, productId, num);
		}
	}

	/// <summary>
	/// Returns a comDelegate as is, wraps a Scorpio.ScriptFunction so that calling the delegate
	/// calls the script function with the GameObject and component, and returns null for anything
	/// else, including null. The checks compare exact runtime types, so subclasses fall through to
	/// null.
	/// </summary>
	public ResManager.comDelegate ToComDelegate(object func)
	{
		if (func == null)
		{
			return null;
		}
		if (func.GetType() == typeof(ResManager.comDelegate))
		{
			return (ResManager.comDelegate)func;
		}
		if (func.GetType() == typeof(Scorpio.ScriptFunction))
		{
			return delegate(GameObject go, Scorpio.ScriptObject com)
			{
				((Scorpio.ScriptFunction)func).call(new object[]
				{
					go,
					com
				});
			};
		}
		return null;
	}

	public ResManager.stringDelegate ToStringDelegate(object func)
	{
		return null;
	}

	public void Progress(float pCnt)
	{
		this.progress = pCnt;
		if (this.progressBar != null)
		{
		}
	}

	/// <summary>
	/// Resets caches, then chooses one of three starts: local-resource mode loads the manifest and
	/// starts GameStart at once; a first run, detected by no version.txt in persistent storage,
	/// copies the packaged version.txt there before InitRes; otherwise InitRes runs directly.
	/// </summary>
	public void Init()
	{
		this.Reset();
		// GameObject.Find returns null when the path is absent, so the scene must contain UI
		// Root/HotUpdateUI before Init runs.
		this.UpdateScript = GameObject.Find("UI Root/HotUpdateUI").transform.GetComponent<UpdateMethod>();
		Singleton<SDKManager>.Instance.Init();
		if (GameData.usingLocalRes)
		{
			this._LoadManifest();
			Singleton<GameStart>.Instance.Init();
		}
		else if (!File.Exists(this._persistentUrl + "version.txt"))
		{
			base.StartCoroutine(this._FirstStart(delegate
			{
				this.InitRes();
			}));
		}
		else
		{
			this.InitRes();
		}
	}

	/// <summary>
	/// Reads the persisted local version, then fetches the server version. When the local version
	/// is behind, the prompt from ShowUpdateTips holds the continuation, which downloads the zip
	/// packages in order before loading the manifest; otherwise the manifest loads straight away.
	/// In both cases GameStart.Init runs after the manifest is loaded and before BeginLoad.
	/// </summary>
	public void InitRes()
	{
		this.GetLocalVersion();
		base.StartCoroutine(this.DownloadVersion(delegate
		{
			// DownloadVersion calls back even after a failed request, in which case
			// GameData.version keeps whatever value it had.
			if (GameData.localVersion < GameData.version)
			{
				this.ShowUpdateTips(delegate
				{
					base.StartCoroutine(this.DownloadVersionPackage(delegate
					{
						this._LoadManifest();
						Singleton<GameStart>.Instance.Init();
						this.BeginLoad(true);
					}));
				});
			}
			else
			{
				this._LoadManifest();
				Singleton<GameStart>.Instance.Init();
				this.BeginLoad(true);
			}
		}));
	}

	/// <summary>
	/// Clears the name-keyed caches and queues and unloads the UI, static-data and script bundles
	/// together with their loaded objects. It leaves _abMap, _objMap, the manifest and
	/// _dFinishQueue as they are. An exception during unloading is swallowed and skips the
	/// remaining unloads and the nulling of the three references.
	/// </summary>
	public void Reset()
	{
		this._downLoadList.Clear();
		this._loadList.Clear();
		this._dFinishStack.Clear();
		this._resVersionList.Clear();
		this._baseResVersionList.Clear();
		this._uiObjs.Clear();
		this._uiSettings.Clear();
		this._uiAtlases.Clear();
		this._uiTextures.Clear();
		this._units.Clear();
		this._icons.Clear();
		this._sounds.Clear();
		this._streamVideo.Clear();
		try
		{
			if (this._uiAssets != null)
			{
				this._uiAssets.Unload(true);
			}
			if (this._sdAssets != null)
			{
				this._sdAssets.Unload(true);
			}
			if (this._scriptAssets != null)
			{
				this._scriptAssets.Unload(true);
			}
			this._uiAssets = null;
			this._sdAssets = null;
			this._scriptAssets = null;
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// Decides whether any of six whole categories, each stored under its own name as the entry key
	/// (for example Icon/Icon), needs a download, and asks the user if so. A category counts when
	/// its server v exceeds its packaged v, or when it has no packaged entry at all; it is then
	/// added only if Unity's cache lacks that version of the bundle at webResUrl plus p.
	/// </summary>
	public void UpdateData(ResManager.voidDelegate DFinish = null)
	{
		string[] array = new string[]
		{
			"Icon",
			"Unit",
			"Sound",
			"UI",
			"TxtScript",
			"StaticData"
		};
		bool needUpdate = false;
		int totalSize = 0;
		// The loop bound matches the six names above; adding a category means changing both.
		for (int i = 0; i < 6; i++)
		{
			bool isNewer = false;
			bool needDownload = false;
			if (this._baseResVersionList.TryGet(new object[]
			{
				array[i],
				array[i],
				"v"
			}) != null)
			{
				if (this._resVersionList.TryGet(new object[]
				{
					array[i],
					array[i],
					"v"
				}) != null && int.Parse(this._resVersionList.TryGet(new object[]
				{
					array[i],
					array[i],
					"v"
				}).ToString()) > int.Parse(this._baseResVersionList.TryGet(new object[]
				{
					array[i],
					array[i],
					"v"
				}).ToString()))
				{
					string absoluteUri = this.webResUrl + this._resVersionList.TryGet(new object[]
					{
						array[i],
						array[i],
						"p"
					}).ToString();
					needDownload = !Caching.IsVersionCached(absoluteUri, int.Parse(this._resVersionList.TryGet(new object[]
					{
						array[i],
						array[i],
						"v"
					}).ToString()));
					isNewer = true;
				}
				else
				{
					needDownload = false;
				}
			}
			else
			{
				// No packaged entry: the category is treated as newer whatever the server lists,
				// and needDownload alone decides.
				if (this._resVersionList.TryGet(new object[]
				{
					array[i],
					array[i],
					"v"
				}) != null)
				{
					string absoluteUri = this.webResUrl + this._resVersionList.TryGet(new object[]
					{
						array[i],
						array[i],
						"p"
					}).ToString();
					needDownload = !Caching.IsVersionCached(absoluteUri, int.Parse(this._resVersionList.TryGet(new object[]
					{
						array[i],
						array[i],
						"v"
					}).ToString()));
				}
				else
				{
					needDownload = false;
				}
				isNewer = true;
			}
			if (isNewer && needDownload)
			{
				needUpdate = true;
				// A missing s entry adds nothing to the size but still marks an update.
				if (this._resVersionList.TryGet(new object[]
				{
					array[i],
					array[i],
					"s"
				}) != null)
				{
					totalSize += int.Parse(this._resVersionList.TryGet(new object[]
					{
						array[i],
						array[i],
						"s"
					}).ToString());
				}
			}
		}
		if (needUpdate)
		{
			this.UpdateScript.UpdateObj.SetActive(true);
			// The total is shown in MB as size / 1000 / 1024 with two decimals: 5,120,000 becomes
			// 5.00.
			this.UpdateScript.UpdateLabel.text = "檢測到有更新檔案大小為" + (totalSize / 1000f / 1024f).ToString("f2") + "MB(3G/LTE使用時會產生額外的費用，建議在穩定的WI-FI環境中進行下載), 現在就進行更新嗎 ?";
			// When the prompt is shown, DFinish is stored for the prompt's handler instead of
			// being called here.
			this.UpdateStorage = DFinish;
		}
		else if (DFinish != null)
		{
			DFinish();
		}
	}

	/// <summary>
	/// Keeps UI Root and the two finger objects across the scene load, drops queued loads and their
	/// callbacks, stops music and clears the world and castle references. Entering World, or
	/// entering a castle scene from a NewWorldS scene, goes through the cloud cover; other scenes
	/// go through LoadLevel and its LoadingUI.
	/// </summary>
	public void SwitchScene(string sceneName, ResManager.voidDelegate affterSwitch)
	{
		GameObject mainCamera = GameObject.Find("Main Camera");
		mainCamera.GetComponent<Camera>().enabled = true;
		GameObject uiRoot = GameObject.Find("UI Root");
		GameObject fingerGestures = GameObject.Find("FingerGestures");
		GameObject fingerDebug = GameObject.Find("FingerDebug");
		UnityEngine.Object.DontDestroyOnLoad(uiRoot);
		UnityEngine.Object.DontDestroyOnLoad(fingerGestures);
		UnityEngine.Object.DontDestroyOnLoad(fingerDebug);
		this._downLoadList.Clear();
		this._loadList.Clear();
		this._dFinishStack.Clear();
		GameData.myCastleScript = null;
		GameData.worldMap = null;
		Singleton<MusicManager>.Instance.StopAll();
		// For the cloud path, the CloudCoverUI script receives this object, the method name
		// StartLoadLevel_Simple and its argument array, and is relied on to invoke it once the
		// cover is shown.
		if (sceneName == "World" || (Application.loadedLevelName.Contains("NewWorldS") && sceneName.Contains("Castle")))
		{
			Singleton<UIManager>.Instance.ShowUI("CloudCoverUI", new ResManager.comDelegate(delegate(GameObject go, Scorpio.ScriptObject com)
			{
				ScriptComponent component = go.GetComponent<ScriptComponent>();
				component.CallScorpioScriptFunction(new object[]
				{
					"ShowCloud",
					base.gameObject,
					"StartLoadLevel_Simple",
					new object[]
					{
						sceneName,
						affterSwitch
					}
				});
			}));
		}
		else if (sceneName.Contains("NewWorldS"))
		{
			this.LoadLevel(sceneName, affterSwitch);
		}
		else
		{
			this.LoadLevel(sceneName, affterSwitch);
		}
	}

	/// <summary>
	/// Shows the cloud cover without loading a scene; the cover script is given DoAffterSwitch and
	/// the callback, so the switch itself is whatever the callback does.
	/// </summary>
	public void SwitchWorld(ResManager.voidDelegate affterSwitch)
	{
		Singleton<UIManager>.Instance.ShowUI("CloudCoverUI", new ResManager.comDelegate(delegate(GameObject go, Scorpio.ScriptObject com)
		{
			ScriptComponent component = go.GetComponent<ScriptComponent>();
			component.CallScorpioScriptFunction(new object[]
			{
				"ShowCloud",
				base.gameObject,
				"DoAffterSwitch",
				new object[]
				{
					affterSwitch
				}
			});
		}));
	}

	/// <summary>
	/// Same as SwitchWorld; the two differ only in name.
	/// </summary>
	public void SwitchCastle(ResManager.voidDelegate affterSwitch)
	{
		Singleton<UIManager>.Instance.ShowUI("CloudCoverUI", new ResManager.comDelegate(delegate(GameObject go, Scorpio.ScriptObject com)
		{
			ScriptComponent component = go.GetComponent<ScriptComponent>();
			component.CallScorpioScriptFunction(new object[]
			{
				"ShowCloud",
				base.gameObject,
				"DoAffterSwitch",
				new object[]
				{
					affterSwitch
				}
			});
		}));
	}

	/// <summary>
	/// Receives the argument array built by SwitchWorld or SwitchCastle; element 0 must be a
	/// voidDelegate, or the cast throws.
	/// </summary>
	public void DoAffterSwitch(object[] paramArray)
	{
		ResManager.voidDelegate voidDelegate = (ResManager.voidDelegate)paramArray[0];
		voidDelegate();
	}

	/// <summary>
	/// Destroys the camera, UI root and finger objects rather than keeping them, clears loaded
	/// units, icons and sounds with the load queues, tells UIManager to destroy its views, then
	/// loads LoginScene without a cover.
	/// </summary>
	public void SwitchLogin(ResManager.voidDelegate affterSwitch)
	{
		GameObject mainCamera = GameObject.Find("Main Camera");
		GameObject uiRoot = GameObject.Find("UI Root");
		GameObject fingerGestures = GameObject.Find("FingerGestures");
		GameObject fingerDebug = GameObject.Find("FingerDebug");
		UnityEngine.Object.Destroy(mainCamera);
		UnityEngine.Object.Destroy(uiRoot);
		UnityEngine.Object.Destroy(fingerGestures);
		UnityEngine.Object.Destroy(fingerDebug);
		this._downLoadList.Clear();
		this._loadList.Clear();
		this._dFinishStack.Clear();
		this._units.Clear();
		this._icons.Clear();
		this._sounds.Clear();
		GameData.myCastleScript = null;
		GameData.worldMap = null;
		Singleton<UIManager>.Instance.Push("destroyall");
		object[] paramArray = new object[]
		{
			"LoginScene",
			affterSwitch
		};
		this.StartLoadLevel_Simple(paramArray);
	}

	/// <summary>
	/// Object-array wrappers let scripts call these by name with [sceneName, callback]; element 1
	/// must be a voidDelegate or null.
	/// </summary>
	public void StartLoadLevel(object[] paramArray)
	{
		string levelName = (string)paramArray[0];
		ResManager.voidDelegate affterLoadLevel = (ResManager.voidDelegate)paramArray[1];
		this.LoadLevel(levelName, affterLoadLevel);
	}

	public void StartLoadLevel_Simple(object[] paramArray)
	{
		string sceneName = (string)paramArray[0];
		ResManager.voidDelegate affterSwitch = (ResManager.voidDelegate)paramArray[1];
		base.StartCoroutine(this.LoadLevel_Simple(sceneName, affterSwitch));
	}

	/// <summary>
	/// Resets UIManager's view, collects garbage, pops all UI and hands the scene name and callback
	/// to the Loading component of a new LoadingUI; nothing happens if CreateUI returns null.
	/// </summary>
	public void LoadLevel(string sceneName, ResManager.voidDelegate affterSwitch)
	{
		Singleton<UIManager>.Instance.InitView();
		GC.Collect();
		Singleton<UIManager>.Instance.Push("popall");
		GameObject gameObject = Singleton<UIManager>.Instance.CreateUI("LoadingUI");
		if (gameObject != null)
		{
			gameObject.transform.GetComponent<Loading>().Init(sceneName, affterSwitch);
		}
	}

	/// <summary>
	/// Loads the scene asynchronously; UIManager is reinitialized and the callback run only when a
	/// callback was given, so a null callback also skips the UI setup.
	/// </summary>
	private IEnumerator LoadLevel_Simple(string sceneName, ResManager.voidDelegate affterSwitch)
	{
		AsyncOperation sync = Application.LoadLevelAsync(sceneName);
		yield return sync;
		if (sync.isDone && affterSwitch != null)
		{
			Singleton<UIManager>.Instance.Init_Simple();
			Singleton<UIManager>.Instance.InitView();
			affterSwitch();
		}
		yield break;
	}

	public void PreLoadVersionList(ResManager.voidDelegate dFinish = null)
	{
		if (dFinish != null)
		{
			dFinish();
		}
	}

	/// <summary>
	/// Loads static data once, while staticData is empty. In local-resource mode it only queues a
	/// STATIC_DATA entry, so the callback waits for a later Load and EndLoad; otherwise the tables
	/// load synchronously from the manifest bundles, and the callback then depends on the package
	/// version check.
	/// </summary>
	public void PreLoadStaticData(ResManager.voidDelegate dFinish = null)
	{
		if (this.staticData.Count == 0)
		{
			if (GameData.usingLocalRes)
			{
				this.PreLoadRes("staticData", (int)ResType.STATIC_DATA, dFinish);
			}
			else
			{
				this._LoadStaticData();
				// _CheckPackageVersion withholds dFinish when the server package is newer and
				// opens the script's update message instead.
				this._CheckPackageVersion(dFinish);
			}
		}
		else if (dFinish != null)
		{
			dFinish();
		}
	}

	/// <summary>
	/// The callback runs in both branches; _CacheScript is synchronous, so scripts are cached
	/// before it is called.
	/// </summary>
	public void PreLoadScript(ResManager.voidDelegate dFinish = null)
	{
		if (!this.scriptLoaded)
		{
			this._CacheScript();
			if (dFinish != null)
			{
				dFinish();
			}
		}
		else if (dFinish != null)
		{
			dFinish();
		}
	}

	public void PreLoadUI(ResManager.voidDelegate dFinish = null, bool force = false)
	{
		if (dFinish != null)
		{
			dFinish();
		}
	}

	/// <summary>
	/// Empty names and "0" return at once without calling dFinish. Outside local-resource mode only
	/// the last path segment names the bundle, so "Unit/Hero/Knight" loads unit~knight.
	/// </summary>
	public void PreLoadUnit(string name, ResManager.voidDelegate dFinish = null)
	{
		if (name == "0" || name == string.Empty)
		{
			return;
		}
		string[] array = name.Split(new char[]
		{
			'/'
		});
		if (GameData.usingLocalRes)
		{
			this.PreLoadRes(name, (int)ResType.UNIT, dFinish);
		}
		else
		{
			this._LoadAssetResAsync("unit", array[array.Length - 1], dFinish);
		}
	}

	public void PreLoadSound(string name, ResManager.voidDelegate dFinish = null)
	{
		if (name == "0" || name == string.Empty)
		{
			return;
		}
		string[] array = name.Split(new char[]
		{
			'/'
		});
		if (GameData.usingLocalRes)
		{
			this.PreLoadRes(name, (int)ResType.SOUND, dFinish);
		}
		else
		{
			this._LoadAssetResAsync("sound", array[array.Length - 1], dFinish);
		}
	}

	/// <summary>
	/// Unlike units and sounds, icons have no check for empty or "0" names.
	/// </summary>
	public void PreLoadIcon(string name, ResManager.voidDelegate dFinish = null)
	{
		if (GameData.usingLocalRes)
		{
			this.PreLoadRes(name, (int)ResType.ICON, dFinish);
		}
		else
		{
			string[] array = name.Split(new char[]
			{
				'/'
			});
			this._LoadAssetResAsync("icon", array[array.Length - 1], dFinish);
		}
	}

	public void PreLoadVideo(string name, ResManager.voidDelegate dFinish = null)
	{
		if (dFinish != null)
		{
			dFinish();
		}
	}

	/// <summary>
	/// Loads the .data asset, then the .png asset, from char bundles; dFinish runs after the second
	/// load completes.
	/// </summary>
	public void PreLoadCharacter(string name, ResManager.voidDelegate dFinish = null)
	{
		this._LoadAssetResAsync("char", name + ".data", delegate
		{
			this._LoadAssetResAsync("char", name + ".png", dFinish);
		});
	}

	/// <summary>
	/// Marks an update so that CanelLoad may cancel it, then expands type through SetDownLoadList;
	/// the callback runs at EndLoad.
	/// </summary>
	public void UpdateByType(string type, ResManager.voidDelegate dFinish = null)
	{
		this.isUpdate = true;
		this.PreLoadRes(type, (int)ResType.UPDATE, dFinish);
	}

	/// <summary>
	/// Resolves the video path in persistent storage, taking names in _streamVideo without a file
	/// check and others only if the .mp4 exists; a missing file logs and returns.
	/// </summary>
	public void PlayVideo(string name)
	{
		string str = Application.persistentDataPath + "/";
		string text = string.Empty;
		if (this._streamVideo.Contains(name))
		{
			text = str + name + ".mp4";
			Debug.Log("Play Local: " + text);
		}
		else if (File.Exists(str + name + ".mp4"))
		{
			text = str + name + ".mp4";
			Debug.Log("Play Download: " + text);
		}
		else
		{
			Debug.Log("file not exist!!");
			return;
		}
		Debug.Log("Play");
	}

	/// <summary>
	/// In local-resource mode path is a Resources path; otherwise only its last segment is used, as
	/// proto~segment in lowercase. Returns null when nothing is found.
	/// </summary>
	public byte[] GetPB(string path)
	{
		if (GameData.usingLocalRes)
		{
			TextAsset textAsset = Resources.Load<TextAsset>(path);
			if (textAsset == null)
			{
				return null;
			}
			return textAsset.bytes;
		}
		else
		{
			string[] array = path.Split(new char[]
			{
				'/'
			});
			TextAsset textAsset = (TextAsset)this._LoadAssetRes("Proto", array[array.Length - 1]);
			if (textAsset == null)
			{
				return null;
			}
			return textAsset.bytes;
		}
	}

	public byte[] GetCharData(string path)
	{
		TextAsset textAsset = (TextAsset)this._LoadAssetRes("Char", path + ".data");
		if (textAsset == null)
		{
			return null;
		}
		return textAsset.bytes;
	}

	/// <summary>
	/// The PNG is stored as a TextAsset so its raw bytes can be returned; both char lookups return
	/// null while no manifest is loaded.
	/// </summary>
	public byte[] GetCharPNG(string path)
	{
		TextAsset textAsset = (TextAsset)this._LoadAssetRes("Char", path + ".png");
		if (textAsset == null)
		{
			return null;
		}
		return textAsset.bytes;
	}

	/// <summary>
	/// Script paths use dots as separators. In local-resource mode "ui.login" becomes the Resources
	/// path TxtScript/ui/login.lua; from bundles both dots and slashes become '!', giving
	/// txtscript~ui!login.
	/// </summary>
	public TextAsset GetScript(string filepath)
	{
		if (GameData.usingLocalRes)
		{
			TextAsset textAsset = Resources.Load("TxtScript/" + filepath.Replace('.', '/') + ".lua", typeof(TextAsset)) as TextAsset;
			if (textAsset == null)
			{
				return null;
			}
			return textAsset;
		}
		else
		{
			return (TextAsset)this._LoadAssetRes("TxtScript", filepath.Replace('.', '!').Replace('/', '!'));
		}
	}

	/// <summary>
	/// As GetScript, but only dots are replaced in the bundle name, so "a/b.c" becomes
	/// staticdata~a/b!c.
	/// </summary>
	public TextAsset GetCSV(string filepath)
	{
		if (GameData.usingLocalRes)
		{
			TextAsset textAsset = Resources.Load("StaticData/" + filepath, typeof(TextAsset)) as TextAsset;
			if (textAsset == null)
			{
				return null;
			}
			return textAsset;
		}
		else
		{
			return (TextAsset)this._LoadAssetRes("StaticData", filepath.Replace('.', '!'));
		}
	}

	/// <summary>
	/// In local-resource mode the unit is reloaded from Resources on each call and replaces the
	/// cached one. Otherwise the text after the last '/' names the bundle; with no '/', LastIndexOf
	/// gives -1 and the whole name is used.
	/// </summary>
	public GameObject GetUnit(string name)
	{
		if (GameData.usingLocalRes)
		{
			this.GetLocalUnit(name);
			return this._units[name];
		}
		return (GameObject)this._LoadAssetRes("unit", name.Substring(name.LastIndexOf('/') + 1));
	}

	/// <summary>
	/// Local mode reads only the cache filled by GetLocalSound or InitSound and returns null for
	/// sounds not yet loaded; bundle mode lowercases the last segment, which _LoadAssetRes would do
	/// anyway.
	/// </summary>
	public AudioClip GetSound(string name)
	{
		if (GameData.usingLocalRes)
		{
			if (this._sounds.ContainsKey(name))
			{
				return this._sounds[name];
			}
			return null;
		}
		else
		{
			string[] array = name.Split(new char[]
			{
				'/'
			});
			string text = array[array.Length - 1].ToLower();
			return (AudioClip)this._LoadAssetRes("sound", text);
		}
	}

	/// <summary>
	/// Local mode loads on a cache miss; a failed load is cached as null, so later calls return
	/// null without retrying.
	/// </summary>
	public GameObject GetUIObj(string name)
	{
		if (GameData.usingLocalRes)
		{
			if (this._uiObjs.ContainsKey(name))
			{
				return this._uiObjs[name];
			}
			this.GetLocalUIObj(name);
			if (this._uiObjs.ContainsKey(name))
			{
				return this._uiObjs[name];
			}
			return null;
		}
		else
		{
			return (GameObject)this._LoadAssetRes("ui", name);
		}
	}

	/// <summary>
	/// Coroutine form: the callback runs at once for a cached local UI object, after an
	/// asynchronous Resources load otherwise, or when the bundle asset finishes loading in bundle
	/// mode.
	/// </summary>
	public IEnumerator GetUIObjSync(string name, ResManager.voidDelegate callback)
	{
		if (GameData.usingLocalRes)
		{
			if (GameData.usingLocalRes)
			{
				if (this._uiObjs != null && this._uiObjs.ContainsKey(name))
				{
					callback();
				}
				else
				{
					yield return base.StartCoroutine(this.GetLocalUIObjSync(name, callback));
				}
			}
		}
		else
		{
			this._LoadAssetResAsync("ui", name, callback);
		}
		yield break;
	}

	public SimpleJson.JsonObject GetUISetting(string name)
	{
		if (this._uiSettings.ContainsKey(name))
		{
			return this._uiSettings[name];
		}
		return null;
	}

	/// <summary>
	/// As GetSound: local mode reads only the icon cache, bundle mode uses the last path segment.
	/// </summary>
	public Texture GetIcon(string name)
	{
		if (GameData.usingLocalRes)
		{
			if (this._icons.ContainsKey(name))
			{
				return this._icons[name];
			}
			return null;
		}
		else
		{
			string[] array = name.Split(new char[]
			{
				'/'
			});
			return (Texture)this._LoadAssetRes("icon", array[array.Length - 1]);
		}
	}

	/// <summary>
	/// Classifies one named resource and queues it without loading anything; BeginLoad or Load has
	/// to run afterwards. Typed entries go to _downLoadList, adding one to loadMaxCnt and the s
	/// size to loadSize, when the resource is remote and its version is not cached; they go to
	/// _loadList when remote but cached or when packaged. A name already in the target map is not
	/// added twice.
	/// </summary>
	public void PreLoadRes(string name, int resType, ResManager.voidDelegate dFinish = null)
	{
		bool isLocal = true;
		int version = 0;
		bool needDownload = false;
		switch (resType)
		{
		case (int)ResType.VERSION:
			if (!this._loadList.ContainsKey(name))
			{
				this._loadList.Add(name, (ResType)resType);
			}
			break;
		// Static data and scripts are single bundles, so their sizes come from the entry keyed by
		// the category name itself; the version list must carry an s entry or ToString on the
		// missing value throws.
		case (int)ResType.STATIC_DATA:
			isLocal = this.IsStaticDataLocal(out version, out needDownload);
			if (!isLocal && needDownload && !this._downLoadList.ContainsKey(name))
			{
				this._downLoadList.Add(name, (ResType)resType);
				this.loadMaxCnt++;
				this.loadSize += int.Parse(this._resVersionList.TryGet(new object[]
				{
					"StaticData",
					"StaticData",
					"s"
				}).ToString());
			}
			else if (!isLocal && !needDownload && !this._loadList.ContainsKey(name))
			{
				this._loadList.Add(name, (ResType)resType);
			}
			if (isLocal && !this._loadList.ContainsKey(name))
			{
				this._loadList.Add(name, (ResType)resType);
			}
			break;
		case (int)ResType.UI_OBJ:
			isLocal = this.IsUIObjLocal(name, out version, out needDownload);
			if (!isLocal && needDownload && !this._downLoadList.ContainsKey(name))
			{
				this._downLoadList.Add(name, (ResType)resType);
				this.loadMaxCnt++;
				this.loadSize += int.Parse(this._resVersionList.TryGet(new object[]
				{
					"UI",
					name,
					"s"
				}).ToString());
			}
			else if (!isLocal && !needDownload && !this._loadList.ContainsKey(name))
			{
				this._loadList.Add(name, (ResType)resType);
			}
			if (isLocal && !this._loadList.ContainsKey(name))
			{
				this._loadList.Add(name, (ResType)resType);
			}
			break;
		// Atlas and texture entries share the UI version entries and size lookup; Load later
		// removes them without loading anything.
		case (int)ResType.UI_ATLAS:
			isLocal = this.IsUIObjLocal(name, out version, out needDownload);
			if (!isLocal && needDownload && !this._downLoadList.ContainsKey(name))
			{
				this._downLoadList.Add(name, (ResType)resType);
				this.loadMaxCnt++;
				this.loadSize += int.Parse(this._resVersionList.TryGet(new object[]
				{
					"UI",
					name,
					"s"
				}).ToString());
			}
			else if (!isLocal && !needDownload && !this._loadList.ContainsKey(name))
			{
				this._loadList.Add(name, (ResType)resType);
			}
			if (isLocal && !this._loadList.ContainsKey(name))
			{
				this._loadList.Add(name, (ResType)resType);
			}
			break;
		case (int)ResType.UI_TEXTURE:
			isLocal = this.IsUIObjLocal(name, out version, out needDownload);
			if (!isLocal && needDownload && !this._downLoadList.ContainsKey(name))
			{
				this._downLoadList.Add(name, (ResType)resType);
				this.loadMaxCnt++;
				this.loadSize += int.Parse(this._resVersionList.TryGet(new object[]
				{
					"UI",
					name,
					"s"
				}).ToString());
			}
			else if (!isLocal && !needDownload && !this._loadList.ContainsKey(name))
			{
				this._loadList.Add(name, (ResType)resType);
			}
			if (isLocal && !this._loadList.ContainsKey(name))
			{
				this._loadList.Add(name, (ResType)resType);
			}
			break;
		case (int)ResType.UNIT:
			isLocal = this.IsUnitLocal(name, out version, out needDownload);
			if (!isLocal && needDownload && !this._downLoadList.ContainsKey(name))
			{
				this._downLoadList.Add(name, (ResType)resType);
				this.loadMaxCnt++;
				this.loadSize += int.Parse(this._resVersionList.TryGet(new object[]
				{
					"Unit",
					name,
					"s"
				}).ToString());
			}
			else if (!isLocal && !needDownload && !this._loadList.ContainsKey(name))
			{
				this._loadList.Add(name, (ResType)resType);
			}
			if (isLocal && !this._loadList.ContainsKey(name))
			{
				this._loadList.Add(name, (ResType)resType);
			}
			break;
		case (int)ResType.ICON:
			isLocal = this.IsIconLocal(name, out version, out needDownload);
			if (!isLocal && needDownload && !this._downLoadList.ContainsKey(name))
			{
				this._downLoadList.Add(name, (ResType)resType);
				this.loadMaxCnt++;
				this.loadSize += int.Parse(this._resVersionList.TryGet(new object[]
				{
					"Icon",
					name,
					"s"
				}).ToString());
			}
			else if (!isLocal && !needDownload && !this._loadList.ContainsKey(name))
			{
				this._loadList.Add(name, (ResType)resType);
			}
			if (isLocal && !this._loadList.ContainsKey(name))
			{
				this._loadList.Add(name, (ResType)resType);
			}
			break;
		case (int)ResType.SCORPIO_SCRIPT:
			isLocal = this.IsScriptDataLocal(out version, out needDownload);
			if (!isLocal && needDownload && !this._downLoadList.ContainsKey(name))
			{
				this._downLoadList.Add(name, (ResType)resType);
				this.loadMaxCnt++;
				this.loadSize += int.Parse(this._resVersionList.TryGet(new object[]
				{
					"TxtScript",
					"TxtScript",
					"s"
				}).ToString());
			}
			else if (!isLocal && !needDownload && !this._loadList.ContainsKey(name))
			{
				this._loadList.Add(name, (ResType)resType);
			}
			if (isLocal && !this._loadList.ContainsKey(name))
			{
				this._loadList.Add(name, (ResType)resType);
			}
			break;
		case (int)ResType.SOUND:
			isLocal = this.IsSoundLocal(name, out version, out needDownload);
			if (!isLocal && needDownload && !this._downLoadList.ContainsKey(name))
			{
				this._downLoadList.Add(name, (ResType)resType);
				this.loadMaxCnt++;
				this.loadSize += int.Parse(this._resVersionList.TryGet(new object[]
				{
					"Sound",
					name,
					"s"
				}).ToString());
			}
			else if (!isLocal && !needDownload && !this._loadList.ContainsKey(name))
			{
				this._loadList.Add(name, (ResType)resType);
			}
			if (isLocal && !this._loadList.ContainsKey(name))
			{
				this._loadList.Add(name, (ResType)resType);
			}
			break;
		// Video entries are added without a duplicate check, so Add throws for a name already
		// queued, and each counts a fixed 4000000 toward loadSize.
		case (int)ResType.VIDEO:
			this._downLoadList.Add(name, (ResType)resType);
			this.loadMaxCnt++;
			this.loadSize += 4000000;
			break;
		// UPDATE expands a category name into many Category/name entries via SetDownLoadList.
		case (int)ResType.UPDATE:
			this.SetDownLoadList(name);
			break;
		default:
			GameData.LogError(new object[]
			{
				"---------资源类型错误:" + resType
			});
			break;
		}
		GameData.Log("Size: " + this.loadSize + ", Cnt: " + this.loadMaxCnt);
		// The callback is kept for EndLoad whatever the type, including after an unknown type was
		// logged.
		if (dFinish != null)
		{
			this._dFinishStack.Add(dFinish);
		}
	}

	/// <summary>
	/// Without the UI bundle, loading starts directly; with it, ResLoadingUI is shown and its
	/// script's Init receives forceDownload, leaving the start of loading to that script.
	/// </summary>
	public void BeginLoad(bool forceDownload)
	{
		if (this._uiAssets == null)
		{
			this.Load();
			return;
		}
		Singleton<UIManager>.Instance.ShowUI("ResLoadingUI", new ResManager.comDelegate(delegate(GameObject go, Scorpio.ScriptObject com)
		{
			if (go.GetComponent<ScriptComponent>() != null)
			{
				go.GetComponent<ScriptComponent>().CallScorpioScriptFunction(new object[]
				{
					"Init",
					forceDownload
				});
			}
		}));
		GameData.Log("BeginLoad!!");
	}

	/// <summary>
	/// Processes the first entry of _loadList, or of _downLoadList once _loadList is empty, and
	/// calls itself again after the entry is removed, so one call drains both maps in sequence.
	/// When both are empty it resets loadMaxCnt and isUpdate and calls EndLoad.
	/// </summary>
	public void Load()
	{
		// The chosen map and key array are captured by the completion callbacks below, so they
		// remove the entry from the map it came from.
		Dictionary<string, ResType> dictionary = this._loadList;
		if (this._loadList.Count == 0)
		{
			dictionary = this._downLoadList;
		}
		string[] array = new string[dictionary.Count];
		dictionary.Keys.CopyTo(array, 0);
		if (array.Length == 0)
		{
			bool doRestart = false;
			if (this.loadMaxCnt != 0)
			{
				doRestart = true;
			}
			this.loadMaxCnt = 0;
			if (!this.isUpdate)
			{
				doRestart = false;
			}
			this.isUpdate = false;
			this.EndLoad(this.stackIndex);
			if (doRestart)
			{
			}
			return;
		}
		// Local-resource mode loads synchronously from Resources and recurses straight away, so
		// the call depth grows with the number of queued entries; only VIDEO waits on a coroutine.
		if (GameData.usingLocalRes)
		{
			switch (dictionary[array[0]])
			{
			case ResType.VERSION:
			case ResType.UI_ATLAS:
			case ResType.UI_TEXTURE:
			case ResType.UPDATE:
			{
				// These types need no work from Resources and are just removed.
				dictionary.Remove(array[0]);
				this.Load();
				return;
			}
			case ResType.STATIC_DATA:
			{
				this.GetLocalStaticData();
				dictionary.Remove(array[0]);
				this.Load();
				return;
			}
			case ResType.SCORPIO_SCRIPT:
			{
				this.GetLocalScriptData();
				dictionary.Remove(array[0]);
				this.Load();
				return;
			}
			case ResType.UI_OBJ:
			{
				this.GetLocalUIObj(array[0]);
				dictionary.Remove(array[0]);
				this.Load();
				return;
			}
			case ResType.UNIT:
			{
				this.GetLocalUnit(array[0]);
				dictionary.Remove(array[0]);
				this.Load();
				return;
			}
			case ResType.SOUND:
			{
				this.GetLocalSound(array[0]);
				dictionary.Remove(array[0]);
				this.Load();
				return;
			}
			case ResType.ICON:
			{
				this.GetLocalIcon(array[0]);
				dictionary.Remove(array[0]);
				this.Load();
				return;
			}
			case ResType.VIDEO:
			{
				base.StartCoroutine(this.DownloadVideo(array[0], delegate
				{
					dictionary.Remove(array[0]);
					this.Load();
				}));
				return;
			}
			}
			GameData.LogError(new object[]
			{
				"---------资源类型错误:" + dictionary[array[0]]
			});
			dictionary.Remove(array[0]);
			this.Load();
			return;
		}
		// Network mode: a name already started returns, which keeps a second Load call during a
		// running download from starting it again.
		string name = array[0];
		if (this._isLoadList.ContainsKey(name) && this._isLoadList[name])
		{
			return;
		}
		this._isLoadList.Add(array[0], true);
		int version = 0;
		bool needDownload = false;
		switch (dictionary[array[0]])
		{
		// These coroutines call back only when their load succeeds or is skipped; after a failed
		// request the entry stays in the map and in _isLoadList, and this chain processes no
		// further entries.
		case ResType.VERSION:
		{
			base.StartCoroutine(this.DownloadResVersion(delegate
			{
				dictionary.Remove(array[0]);
				this._isLoadList.Remove(array[0]);
				this.Load();
			}));
			return;
		}
		case ResType.STATIC_DATA:
		{
			// Local or remote and the version are worked out again here from the two version
			// lists, not carried over from PreLoadRes.
			base.StartCoroutine(this.DownloadStaticData(this.IsStaticDataLocal(out version, out needDownload), version, delegate
			{
				dictionary.Remove(array[0]);
				this._isLoadList.Remove(array[0]);
				this.Load();
			}));
			return;
		}
		case ResType.SCORPIO_SCRIPT:
		{
			base.StartCoroutine(this.DownloadScriptData(this.IsScriptDataLocal(out version, out needDownload), version, delegate
			{
				dictionary.Remove(array[0]);
				this._isLoadList.Remove(array[0]);
				this.Load();
			}));
			return;
		}
		case ResType.UI_OBJ:
		{
			base.StartCoroutine(this.DownloadUIObj(this.IsUIObjLocal(array[0], out version, out needDownload), version, delegate
			{
				dictionary.Remove(array[0]);
				this._isLoadList.Remove(array[0]);
				this.Load();
			}));
			return;
		}
		// Atlas and texture entries have no loader in network mode and are dropped.
		case ResType.UI_ATLAS:
		{
			dictionary.Remove(array[0]);
			this._isLoadList.Remove(array[0]);
			this.Load();
			return;
		}
		case ResType.UI_TEXTURE:
		{
			dictionary.Remove(array[0]);
			this._isLoadList.Remove(array[0]);
			this.Load();
			return;
		}
		case ResType.UNIT:
		{
			base.StartCoroutine(this.DownloadUnit(array[0], this.IsUnitLocal(array[0], out version, out needDownload), version, delegate
			{
				dictionary.Remove(array[0]);
				this._isLoadList.Remove(array[0]);
				this.Load();
			}));
			return;
		}
		case ResType.SOUND:
		{
			base.StartCoroutine(this.DownloadSound(array[0], this.IsSoundLocal(array[0], out version, out needDownload), version, delegate
			{
				dictionary.Remove(array[0]);
				this._isLoadList.Remove(array[0]);
				this.Load();
			}));
			return;
		}
		case ResType.ICON:
		{
			base.StartCoroutine(this.DownloadIcon(array[0], this.IsIconLocal(array[0], out version, out needDownload), version, delegate
			{
				dictionary.Remove(array[0]);
				this._isLoadList.Remove(array[0]);
				this.Load();
			}));
			return;
		}
		case ResType.VIDEO:
		{
			base.StartCoroutine(this.DownloadVideo(array[0], delegate
			{
				dictionary.Remove(array[0]);
				this._isLoadList.Remove(array[0]);
				this.Load();
			}));
			return;
		}
		case ResType.UPDATE:
		{
			base.StartCoroutine(this.DownloadUpdate(array[0], delegate
			{
				dictionary.Remove(array[0]);
				this._isLoadList.Remove(array[0]);
				this.Load();
			}));
			return;
		}
		}
		GameData.LogError(new object[]
		{
			"---------资源类型错误:" + dictionary[array[0]]
		});
		dictionary.Remove(array[0]);
		this._isLoadList.Remove(array[0]);
		this.Load();
	}

	/// <summary>
	/// Moves this batch's callbacks to _dFinishQueue so Update runs them, then closes ResLoadingUI,
	/// or, when GameData.m_resLoad was set, first shows a ConfirmUI whose callback closes it; the
	/// flag is cleared here. The index argument is not read.
	/// </summary>
	public void EndLoad(int index)
	{
		for (int i = 0; i < this._dFinishStack.Count; i++)
		{
			this._dFinishQueue.Enqueue(this._dFinishStack[i]);
		}
		this._dFinishStack.Clear();
		if (GameData.m_resLoad)
		{
			GameData.m_resLoad = false;
			Singleton<UIManager>.Instance.ShowUI("ConfirmUI", new ResManager.comDelegate(delegate(GameObject go, Scorpio.ScriptObject com)
			{
				ScriptComponent component = go.GetComponent<ScriptComponent>();
				if (component != null)
				{
					component.CallScorpioScriptFunction(new object[]
					{
						"Init",
						"162511",
						"162512",
						null,
						"162491",
						new ResManager.voidDelegate(delegate
						{
							Singleton<UIManager>.Instance.CloseUI("ResLoadingUI", true);
						}),
						null,
						null
					});
				}
			}));
		}
		else
		{
			Singleton<UIManager>.Instance.CloseUI("ResLoadingUI", true);
		}
	}

	/// <summary>
	/// Cancels only a load started by UpdateByType. It empties both lists and calls EndLoad, so the
	/// batch's callbacks still run through Update even though their resources were not loaded.
	/// </summary>
	public void CanelLoad()
	{
		if (!this.isUpdate)
		{
			return;
		}
		bool doRestart = false;
		if (this.loadMaxCnt > this._downLoadList.Count + this._loadList.Count)
		{
			doRestart = true;
		}
		this.loadMaxCnt = 0;
		this._downLoadList.Clear();
		this._loadList.Clear();
		this.EndLoad(this.stackIndex);
		this.isUpdate = false;
		if (doRestart)
		{
		}
	}

	/// <summary>
	/// Asks for confirmation through ConfirmUI and calls Restart from the confirm callback; the
	/// numeric strings are passed to the script unchanged.
	/// </summary>
	public void RestartGame()
	{
		Singleton<UIManager>.Instance.ShowUI("ConfirmUI", new ResManager.comDelegate(delegate(GameObject go, Scorpio.ScriptObject com)
		{
			ScriptComponent component = go.GetComponent<ScriptComponent>();
			if (component != null)
			{
				component.CallScorpioScriptFunction(new object[]
				{
					"Init",
					"160022",
					"160021",
					null,
					"160022",
					new ResManager.voidDelegate(delegate
					{
						this.Restart();
					}),
					null,
					null
				});
			}
		}));
	}

	/// <summary>
	/// Clears caches and bundles, keeps the finger objects, destroys the camera and UI root, frees
	/// unused assets and loads LoginScene synchronously; this object itself is not destroyed here.
	/// </summary>
	public void Restart()
	{
		this.Reset();
		GameObject mainCamera = GameObject.Find("Main Camera");
		GameObject uiRoot = GameObject.Find("UI Root");
		GameObject fingerGestures = GameObject.Find("FingerGestures");
		GameObject fingerDebug = GameObject.Find("FingerDebug");
		UnityEngine.Object.DontDestroyOnLoad(fingerGestures);
		UnityEngine.Object.DontDestroyOnLoad(fingerDebug);
		UnityEngine.Object.Destroy(mainCamera);
		UnityEngine.Object.Destroy(uiRoot);
		Resources.UnloadUnusedAssets();
		GC.Collect();
		Application.LoadLevel("LoginScene");
	}

	/// <summary>
	/// Returns 0 when no request is tracked, which Update treats as nothing to report.
	/// </summary>
	public float GetCurWWWProgress()
	{
		if (this.curWWW == null)
		{
			return 0f;
		}
		return this.curWWW.progress;
	}

	public string GetCurWWWName()
	{
		return this.curWWWName;
	}

	/// <summary>
	/// Queues every remote, uncached resource of a category as an UPDATE entry keyed Category/name,
	/// adding each size to loadSize. "UI" also covers Icon, and "All" covers StaticData, UI, Icon
	/// when a UI category exists, Unit and Sound; other names, null included, queue nothing.
	/// </summary>
	public void SetDownLoadList(string name)
	{
		string text = name;
		if (text != null)
		{
			if (!(text == "All"))
			{
				if (!(text == "StaticData"))
				{
					if (!(text == "UI"))
					{
						if (!(text == "Icon"))
						{
							if (!(text == "Unit"))
							{
								if (text == "Sound")
								{
									if (this._resVersionList.ContainsKey("Sound"))
									{
										SimpleJson.JsonObject soundList = (SimpleJson.JsonObject)this._resVersionList.TryGet("Sound");
										int version = 0;
										bool needDownload = false;
										for (int i = 0; i < soundList.Count; i++)
										{
											if (!this.IsSoundLocal(soundList.KeysArray[i], out version, out needDownload))
											{
												if (needDownload)
												{
													// Dictionary.Add throws if the same key is already
													// queued, so two expansions of overlapping
													// categories without clearing _downLoadList in
													// between fail.
													this._downLoadList.Add("Sound/" + soundList.KeysArray[i], ResType.UPDATE);
													this.loadMaxCnt++;
													this.loadSize += int.Parse(this._resVersionList.TryGet(new object[]
													{
														"Sound",
														soundList.KeysArray[i],
														"s"
													}).ToString());
												}
											}
										}
									}
								}
							}
							else if (this._resVersionList.ContainsKey("Unit"))
							{
								SimpleJson.JsonObject unitList = (SimpleJson.JsonObject)this._resVersionList.TryGet("Unit");
								int version = 0;
								bool needDownload = false;
								for (int j = 0; j < unitList.Count; j++)
								{
									if (!this.IsUnitLocal(unitList.KeysArray[j], out version, out needDownload))
									{
										if (needDownload)
										{
											this._downLoadList.Add("Unit/" + unitList.KeysArray[j], ResType.UPDATE);
											this.loadMaxCnt++;
											this.loadSize += int.Parse(this._resVersionList.TryGet(new object[]
											{
												"Unit",
												unitList.KeysArray[j],
												"s"
											}).ToString());
										}
									}
								}
							}
						}
						else if (this._resVersionList.ContainsKey("Icon"))
						{
							SimpleJson.JsonObject iconList = (SimpleJson.JsonObject)this._resVersionList.TryGet("Icon");
							int version = 0;
							bool needDownload = false;
							for (int k = 0; k < iconList.Count; k++)
							{
								if (!this.IsIconLocal(iconList.KeysArray[k], out version, out needDownload))
								{
									if (needDownload)
									{
										this._downLoadList.Add("Icon/" + iconList.KeysArray[k], ResType.UPDATE);
										this.loadMaxCnt++;
										this.loadSize += int.Parse(this._resVersionList.TryGet(new object[]
										{
											"Icon",
											iconList.KeysArray[k],
											"s"
										}).ToString());
									}
								}
							}
						}
					}
					else
					{
						// UI expands to its UI entries, then the Icon entries.
						if (this._resVersionList.ContainsKey("UI"))
						{
							SimpleJson.JsonObject uiList = (SimpleJson.JsonObject)this._resVersionList.TryGet("UI");
							int version = 0;
							bool needDownload = false;
							for (int l = 0; l < uiList.Count; l++)
							{
								if (!this.IsUIObjLocal(uiList.KeysArray[l], out version, out needDownload))
								{
									if (needDownload)
									{
										this._downLoadList.Add("UI/" + uiList.KeysArray[l], ResType.UPDATE);
										this.loadMaxCnt++;
										this.loadSize += int.Parse(this._resVersionList.TryGet(new object[]
										{
											"UI",
											uiList.KeysArray[l],
											"s"
										}).ToString());
									}
								}
							}
						}
						if (this._resVersionList.ContainsKey("Icon"))
						{
							SimpleJson.JsonObject iconList = (SimpleJson.JsonObject)this._resVersionList.TryGet("Icon");
							int version = 0;
							bool needDownload = false;
							for (int m = 0; m < iconList.Count; m++)
							{
								if (!this.IsIconLocal(iconList.KeysArray[m], out version, out needDownload))
								{
									if (needDownload)
									{
										this._downLoadList.Add("Icon/" + iconList.KeysArray[m], ResType.UPDATE);
										this.loadMaxCnt++;
										this.loadSize += int.Parse(this._resVersionList.TryGet(new object[]
										{
											"Icon",
											iconList.KeysArray[m],
											"s"
										}).ToString());
									}
								}
							}
						}
					}
				}
				else if (this._resVersionList.ContainsKey("StaticData"))
				{
					int version = 0;
					bool needDownload = false;
					if (!this.IsStaticDataLocal(out version, out needDownload) && needDownload)
					{
						// Static data is one bundle, so its key is StaticData/StaticData.
						this._downLoadList.Add("StaticData/StaticData", ResType.UPDATE);
						this.loadMaxCnt++;
						this.loadSize += int.Parse(this._resVersionList.TryGet(new object[]
						{
							"StaticData",
							"StaticData",
							"s"
						}).ToString());
					}
				}
			}
			else
			{
				if (this._resVersionList.ContainsKey("StaticData"))
				{
					int version = 0;
					bool needDownload = false;
					if (!this.IsStaticDataLocal(out version, out needDownload) && needDownload)
					{
						this._downLoadList.Add("StaticData/StaticData", ResType.UPDATE);
						this.loadMaxCnt++;
						this.loadSize += int.Parse(this._resVersionList.TryGet(new object[]
						{
							"StaticData",
							"StaticData",
							"s"
						}).ToString());
					}
				}
				if (this._resVersionList.ContainsKey("UI"))
				{
					SimpleJson.JsonObject resList = (SimpleJson.JsonObject)this._resVersionList.TryGet("UI");
					int version = 0;
					bool needDownload = false;
					for (int n = 0; n < resList.Count; n++)
					{
						if (!this.IsUIObjLocal(resList.KeysArray[n], out version, out needDownload))
						{
							if (needDownload)
							{
								this._downLoadList.Add("UI/" + resList.KeysArray[n], ResType.UPDATE);
								this.loadMaxCnt++;
								this.loadSize += int.Parse(this._resVersionList.TryGet(new object[]
								{
									"UI",
									resList.KeysArray[n],
									"s"
								}).ToString());
							}
						}
					}
					// Within All, icons are read only when a UI category exists, and a missing
					// Icon category is tolerated by the null check.
					resList = (SimpleJson.JsonObject)this._resVersionList.TryGet("Icon");
					for (int i = 0; resList != null && i < resList.Count; i++)
					{
						if (!this.IsIconLocal(resList.KeysArray[i], out version, out needDownload))
						{
							if (needDownload)
							{
								this._downLoadList.Add("Icon/" + resList.KeysArray[i], ResType.UPDATE);
								this.loadMaxCnt++;
								this.loadSize += int.Parse(this._resVersionList.TryGet(new object[]
								{
									"Icon",
									resList.KeysArray[i],
									"s"
								}).ToString());
							}
						}
					}
				}
				if (this._resVersionList.ContainsKey("Unit"))
				{
					SimpleJson.JsonObject unitList = (SimpleJson.JsonObject)this._resVersionList.TryGet("Unit");
					int version = 0;
					bool needDownload = false;
					for (int i = 0; i < unitList.Count; i++)
					{
						if (!this.IsUnitLocal(unitList.KeysArray[i], out version, out needDownload))
						{
							if (needDownload)
							{
								this._downLoadList.Add("Unit/" + unitList.KeysArray[i], ResType.UPDATE);
								this.loadMaxCnt++;
								this.loadSize += int.Parse(this._resVersionList.TryGet(new object[]
								{
									"Unit",
									unitList.KeysArray[i],
									"s"
								}).ToString());
							}
						}
					}
				}
				if (this._resVersionList.ContainsKey("Sound"))
				{
					SimpleJson.JsonObject soundList = (SimpleJson.JsonObject)this._resVersionList.TryGet("Sound");
					int version = 0;
					bool needDownload = false;
					for (int i = 0; i < soundList.Count; i++)
					{
						if (!this.IsSoundLocal(soundList.KeysArray[i], out version, out needDownload))
						{
							if (needDownload)
							{
								this._downLoadList.Add("Sound/" + soundList.KeysArray[i], ResType.UPDATE);
								this.loadMaxCnt++;
								this.loadSize += int.Parse(this._resVersionList.TryGet(new object[]
								{
									"Sound",
									soundList.KeysArray[i],
									"s"
								}).ToString());
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Mirrors the All expansion without queuing: returns true at the first remote resource whose
	/// version is not cached, checking static data, UI with icons, units and sounds in that order.
	/// </summary>
	public bool HasUpdate()
	{
		if (this._resVersionList.ContainsKey("StaticData"))
		{
			int version = 0;
			bool needDownload = false;
			if (!this.IsStaticDataLocal(out version, out needDownload) && needDownload)
			{
				return true;
			}
		}
		if (this._resVersionList.ContainsKey("UI"))
		{
			SimpleJson.JsonObject resList = (SimpleJson.JsonObject)this._resVersionList.TryGet("UI");
			int version = 0;
			bool needDownload = false;
			for (int i = 0; i < resList.Count; i++)
			{
				if (!this.IsUIObjLocal(resList.KeysArray[i], out version, out needDownload) && needDownload)
				{
					return true;
				}
			}
			resList = (SimpleJson.JsonObject)this._resVersionList.TryGet("Icon");
			for (int j = 0; resList != null && j < resList.Count; j++)
			{
				if (!this.IsIconLocal(resList.KeysArray[j], out version, out needDownload) && needDownload)
				{
					return true;
				}
			}
		}
		if (this._resVersionList.ContainsKey("Unit"))
		{
			SimpleJson.JsonObject unitList = (SimpleJson.JsonObject)this._resVersionList.TryGet("Unit");
			int version = 0;
			bool needDownload = false;
			for (int k = 0; k < unitList.Count; k++)
			{
				if (!this.IsUnitLocal(unitList.KeysArray[k], out version, out needDownload) && needDownload)
				{
					return true;
				}
			}
		}
		if (this._resVersionList.ContainsKey("Sound"))
		{
			SimpleJson.JsonObject soundList = (SimpleJson.JsonObject)this._resVersionList.TryGet("Sound");
			int version = 0;
			bool needDownload = false;
			for (int l = 0; l < soundList.Count; l++)
			{
				if (!this.IsSoundLocal(soundList.KeysArray[l], out version, out needDownload) && needDownload)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Fetches one UPDATE entry into Unity's cache. The key splits at '/': "Sound/a/b" gives
	/// category Sound and resource a/b, whose p and v are read from the server list. The loaded
	/// bundle is unloaded without destroying objects and not kept; DFinish runs only on success.
	/// </summary>
	private IEnumerator DownloadUpdate(string name, ResManager.voidDelegate DFinish = null)
	{
		string[] nameParts = name.Split(new char[]
		{
			'/'
		});
		string resName = string.Empty;
		for (int index = 1; index < nameParts.Length; index++)
		{
			resName = resName + nameParts[index] + "/";
		}
		// Drops the trailing '/' added by the loop; a key without '/' leaves resName empty and
		// Remove throws.
		resName = resName.Remove(resName.Length - 1, 1);
		string path = this._resVersionList.TryGet(new object[]
		{
			nameParts[0],
			resName,
			"p"
		}).ToString();
		int version = int.Parse(this._resVersionList.TryGet(new object[]
		{
			nameParts[0],
			resName,
			"v"
		}).ToString());
		string url = this.webResUrl + path + this.GeneratePostfix();
		GameData.Log(url);
		WWW www = WWW.LoadFromCacheOrDownload(url, version);
		this.curWWW = www;
		// The progress name is the segment after the category, which for a nested name is not the
		// full resource name.
		this.curWWWName = nameParts[1];
		yield return www;
		if (www.error == null && www.isDone)
		{
			DFinish();
			www.assetBundle.Unload(false);
		}
		else if (www.error != null)
		{
			GameData.LogError(new object[]
			{
				"WWW Error:" + www.error
			});
			this.ShowNetErrorUI(www.error);
		}
		this.curWWW = null;
		www.Dispose();
		yield break;
	}

	/// <summary>
	/// Returns true when the packaged copy is current and false when the server copy must be used,
	/// setting version to the version to load and needDownload to whether Unity's cache lacks it.
	/// Packaged v 3 and server v 5 give version 5, false, and needDownload true unless cached;
	/// server v 3 or absent gives version 3, true. With no packaged entry a server entry gives
	/// false; with neither, an error is logged and version 0 returned.
	/// </summary>
	public bool IsUnitLocal(string name, out int version, out bool needDownload)
	{
		if (GameData.usingLocalRes)
		{
			version = 0;
			needDownload = false;
			return true;
		}
		if (this._baseResVersionList.TryGet(new object[]
		{
			"Unit",
			name,
			"v"
		}) != null)
		{
			if (this._resVersionList.TryGet(new object[]
			{
				"Unit",
				name,
				"v"
			}) != null && int.Parse(this._resVersionList.TryGet(new object[]
			{
				"Unit",
				name,
				"v"
			}).ToString()) > int.Parse(this._baseResVersionList.TryGet(new object[]
			{
				"Unit",
				name,
				"v"
			}).ToString()))
			{
				version = int.Parse(this._resVersionList.TryGet(new object[]
				{
					"Unit",
					name,
					"v"
				}).ToString());
				string absoluteUri = this.webResUrl + this._resVersionList.TryGet(new object[]
				{
					"Unit",
					name,
					"p"
				}).ToString();
				needDownload = !Caching.IsVersionCached(absoluteUri, version);
				return false;
			}
			version = int.Parse(this._baseResVersionList.TryGet(new object[]
			{
				"Unit",
				name,
				"v"
			}).ToString());
			needDownload = false;
			return true;
		}
		else
		{
			if (this._resVersionList.TryGet(new object[]
			{
				"Unit",
				name,
				"v"
			}) != null)
			{
				version = int.Parse(this._resVersionList.TryGet(new object[]
				{
					"Unit",
					name,
					"v"
				}).ToString());
				string absoluteUri = this.webResUrl + this._resVersionList.TryGet(new object[]
				{
					"Unit",
					name,
					"p"
				}).ToString();
				needDownload = !Caching.IsVersionCached(absoluteUri, version);
				return false;
			}
			GameData.LogError(new object[]
			{
				"****资源数据异常**** (name)" + name
			});
			version = 0;
			needDownload = false;
			return false;
		}
	}

	/// <summary>
	/// Loads one unit bundle either from the packaged assets by its packaged p path or from
	/// webResUrl through Unity's cache at the given version, stores the main asset through
	/// InitUnit, then unloads the bundle but keeps the object. Version 0, an empty name or "0"
	/// complete at once.
	/// </summary>
	private IEnumerator DownloadUnit(string name, bool islocal, int version, ResManager.voidDelegate DFinish = null)
	{
		if (name == string.Empty || name == "0" || version == 0)
		{
			if (DFinish != null)
			{
				DFinish();
			}
		}
		else
		{
			string url = string.Empty;
			if (islocal)
			{
				url = this._baseResVersionList.TryGet(new object[]
				{
					"Unit",
					name,
					"p"
				}).ToString();
				this.curWWWName = name;
				// Application.dataPath plus "!assets/" addresses the assets folder inside the
				// Android package for LoadFromFileAsync; if the bundle cannot be opened, DFinish
				// is not called.
				AssetBundleCreateRequest ab = AssetBundle.LoadFromFileAsync(Application.dataPath + "!assets/" + url);
				yield return ab;
				if (ab != null && ab.assetBundle != null)
				{
					this.InitUnit(ab.assetBundle, name);
					ab.assetBundle.Unload(false);
					if (DFinish != null)
					{
						DFinish();
					}
					this.curWWW = null;
				}
			}
			else
			{
				url = this.webResUrl + this._resVersionList.TryGet(new object[]
				{
					"Unit",
					name,
					"p"
				}).ToString() + this.GeneratePostfix();
				WWW www = WWW.LoadFromCacheOrDownload(url, version);
				if (!islocal)
				{
					this.curWWW = www;
				}
				this.curWWWName = name;
				yield return www;
				// On failure the error is logged and routed to ShowNetErrorUI and DFinish is not
				// called; a request that ended without an error and without isDone does neither.
				if (www.error == null && www.isDone)
				{
					this.InitUnit(www.assetBundle, name);
					www.assetBundle.Unload(false);
					if (DFinish != null)
					{
						DFinish();
					}
				}
				else if (www.error != null)
				{
					GameData.LogError(new object[]
					{
						"WWW Error:" + www.error
					});
					this.ShowNetErrorUI(www.error);
				}
				this.curWWW = null;
				www.Dispose();
			}
		}
		yield break;
	}

	/// <summary>
	/// Stores the bundle's main asset under the full unit name, replacing an earlier entry.
	/// </summary>
	public void InitUnit(AssetBundle bundle, string unitName)
	{
		GameObject gameObject = (GameObject)bundle.mainAsset;
		if (this._units.ContainsKey(unitName))
		{
			this._units.Remove(unitName);
		}
		this._units.Add(unitName, gameObject);
		GameData.Log("------------------------InitUnit:" + unitName);
	}

	/// <summary>
	/// Stores whatever Resources returns, null included, so GetUnit then returns null for a missing
	/// unit.
	/// </summary>
	public void GetLocalUnit(string unitName)
	{
		GameObject gameObject = Resources.Load("Unit/" + unitName) as GameObject;
		if (this._units.ContainsKey(unitName))
		{
			this._units.Remove(unitName);
		}
		this._units.Add(unitName, gameObject);
		GameData.Log("------------------------InitUnit(local):" + unitName);
	}

	/// <summary>
	/// Same decision as IsUnitLocal, over the Sound category.
	/// </summary>
	public bool IsSoundLocal(string name, out int version, out bool needDownload)
	{
		if (GameData.usingLocalRes)
		{
			version = 0;
			needDownload = false;
			return true;
		}
		if (this._baseResVersionList.TryGet(new object[]
		{
			"Sound",
			name,
			"v"
		}) != null)
		{
			if (this._resVersionList.TryGet(new object[]
			{
				"Sound",
				name,
				"v"
			}) != null && int.Parse(this._resVersionList.TryGet(new object[]
			{
				"Sound",
				name,
				"v"
			}).ToString()) > int.Parse(this._baseResVersionList.TryGet(new object[]
			{
				"Sound",
				name,
				"v"
			}).ToString()))
			{
				version = int.Parse(this._resVersionList.TryGet(new object[]
				{
					"Sound",
					name,
					"v"
				}).ToString());
				string absoluteUri = this.webResUrl + this._resVersionList.TryGet(new object[]
				{
					"Sound",
					name,
					"p"
				}).ToString();
				needDownload = !Caching.IsVersionCached(absoluteUri, version);
				return false;
			}
			version = int.Parse(this._baseResVersionList.TryGet(new object[]
			{
				"Sound",
				name,
				"v"
			}).ToString());
			needDownload = false;
			return true;
		}
		else
		{
			if (this._resVersionList.TryGet(new object[]
			{
				"Sound",
				name,
				"v"
			}) != null)
			{
				version = int.Parse(this._resVersionList.TryGet(new object[]
				{
					"Sound",
					name,
					"v"
				}).ToString());
				string absoluteUri = this.webResUrl + this._resVersionList.TryGet(new object[]
				{
					"Sound",
					name,
					"p"
				}).ToString();
				needDownload = !Caching.IsVersionCached(absoluteUri, version);
				return false;
			}
			GameData.LogError(new object[]
			{
				"****资源数据异常**** (name)" + name
			});
			version = 0;
			needDownload = false;
			return false;
		}
	}

	/// <summary>
	/// Forgets the cached object and unloads, with its loaded objects, the bundle for type~last
	/// segment, using the same lowercase key as _LoadAssetRes. Dependency bundles loaded by
	/// _LoadBundle stay loaded.
	/// </summary>
	public void DestroyObj(string type, string name)
	{
		string[] array = name.Split(new char[]
		{
			'/'
		});
		string text = type + "~" + array[array.Length - 1];
		text = text.ToLower();
		if (this._manifest == null)
		{
			return;
		}
		if (this._objMap.ContainsKey(text))
		{
			this._objMap.Remove(text);
		}
		if (this._abMap.ContainsKey(text))
		{
			this._abMap[text].Unload(true);
			UnityEngine.Object.Destroy(this._abMap[text]);
			this._abMap.Remove(text);
		}
	}

	/// <summary>
	/// Same flow as DownloadUnit, storing the clip through InitSound.
	/// </summary>
	private IEnumerator DownloadSound(string name, bool islocal, int version, ResManager.voidDelegate DFinish = null)
	{
		if (name == string.Empty || name == "0" || version == 0)
		{
			if (DFinish != null)
			{
				DFinish();
			}
		}
		else
		{
			string url = string.Empty;
			if (islocal)
			{
				url = this._baseResVersionList.TryGet(new object[]
				{
					"Sound",
					name,
					"p"
				}).ToString();
				this.curWWWName = name;
				AssetBundleCreateRequest ab = AssetBundle.LoadFromFileAsync(Application.dataPath + "!assets/" + url);
				yield return ab;
				if (ab != null && ab.assetBundle != null)
				{
					this.InitSound(ab.assetBundle, name);
					ab.assetBundle.Unload(false);
					if (DFinish != null)
					{
						DFinish();
					}
					this.curWWW = null;
				}
			}
			else
			{
				url = this.webResUrl + this._resVersionList.TryGet(new object[]
				{
					"Sound",
					name,
					"p"
				}).ToString() + this.GeneratePostfix();
				WWW www = WWW.LoadFromCacheOrDownload(url, version);
				if (!islocal)
				{
					this.curWWW = www;
				}
				this.curWWWName = name;
				yield return www;
				if (www.error == null && www.isDone)
				{
					this.InitSound(www.assetBundle, name);
					www.assetBundle.Unload(false);
					if (DFinish != null)
					{
						DFinish();
					}
				}
				else if (www.error != null)
				{
					GameData.LogError(new object[]
					{
						"WWW Error:" + www.error
					});
					this.ShowNetErrorUI(www.error);
				}
				this.curWWW = null;
				www.Dispose();
			}
		}
		yield break;
	}

	/// <summary>
	/// The clip asset is named by the last segment of soundName, while the cache key is the full
	/// name.
	/// </summary>
	public void InitSound(AssetBundle bundle, string soundName)
	{
		string[] array = soundName.Split(new char[]
		{
			'/'
		});
		AudioClip audioClip = bundle.LoadAsset(array[array.Length - 1]) as AudioClip;
		if (this._sounds.ContainsKey(soundName))
		{
			this._sounds.Remove(soundName);
		}
		this._sounds.Add(soundName, audioClip);
		GameData.Log("------------------------InitSound:" + soundName);
	}

	public void GetLocalSound(string soundName)
	{
		AudioClip audioClip = Resources.Load<AudioClip>("Sound/" + soundName);
		if (this._sounds.ContainsKey(soundName))
		{
			this._sounds.Remove(soundName);
		}
		this._sounds.Add(soundName, audioClip);
		GameData.Log("------------------------InitSound(local):" + soundName);
	}

	private IEnumerator DownloadVideo(string name, ResManager.voidDelegate DFinish = null)
	{
		if (DFinish != null)
		{
			DFinish();
		}
		yield break;
	}

	/// <summary>
	/// Combines path and file name, creates or truncates the file and writes the text; IO errors
	/// are logged rather than thrown.
	/// </summary>
	public void writeFile(string path, string fileName, string str)
	{
		path = Path.Combine(path, fileName);
		try
		{
			using (FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
			{
				StreamWriter streamWriter = new StreamWriter(fileStream);
				streamWriter.Write(str);
				streamWriter.Close();
				streamWriter.Dispose();
			}
		}
		catch (IOException ex)
		{
			Debug.LogError("Script Error: " + ex.Message);
		}
	}

	/// <summary>
	/// Creates or truncates the file and writes all bytes; unlike writeFile, exceptions propagate.
	/// </summary>
	public void WriteFile(string fullPath, byte[] bytes)
	{
		FileStream fileStream = new FileStream(fullPath, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
		fileStream.Write(bytes, 0, bytes.Length);
		fileStream.Close();
	}

	/// <summary>
	/// Same decision as IsUnitLocal, over the Icon category.
	/// </summary>
	public bool IsIconLocal(string name, out int version, out bool needDownload)
	{
		if (GameData.usingLocalRes)
		{
			version = 0;
			needDownload = false;
			return true;
		}
		if (this._baseResVersionList.TryGet(new object[]
		{
			"Icon",
			name,
			"v"
		}) != null)
		{
			if (this._resVersionList.TryGet(new object[]
			{
				"Icon",
				name,
				"v"
			}) != null && int.Parse(this._resVersionList.TryGet(new object[]
			{
				"Icon",
				name,
				"v"
			}).ToString()) > int.Parse(this._baseResVersionList.TryGet(new object[]
			{
				"Icon",
				name,
				"v"
			}).ToString()))
			{
				version = int.Parse(this._resVersionList.TryGet(new object[]
				{
					"Icon",
					name,
					"v"
				}).ToString());
				string absoluteUri = this.webResUrl + this._resVersionList.TryGet(new object[]
				{
					"Icon",
					name,
					"p"
				}).ToString();
				needDownload = !Caching.IsVersionCached(absoluteUri, version);
				return false;
			}
			version = int.Parse(this._baseResVersionList.TryGet(new object[]
			{
				"Icon",
				name,
				"v"
			}).ToString());
			needDownload = false;
			return true;
		}
		else
		{
			if (this._resVersionList.TryGet(new object[]
			{
				"Icon",
				name,
				"v"
			}) != null)
			{
				version = int.Parse(this._resVersionList.TryGet(new object[]
				{
					"Icon",
					name,
					"v"
				}).ToString());
				string absoluteUri = this.webResUrl + this._resVersionList.TryGet(new object[]
				{
					"Icon",
					name,
					"p"
				}).ToString();
				needDownload = !Caching.IsVersionCached(absoluteUri, version);
				return false;
			}
			GameData.LogError(new object[]
			{
				"****资源数据异常**** (name)" + name
			});
			version = 0;
			needDownload = false;
			return false;
		}
	}

	/// <summary>
	/// Same flow as DownloadUnit, except that an icon already in _icons completes at once.
	/// </summary>
	private IEnumerator DownloadIcon(string name, bool islocal, int version, ResManager.voidDelegate DFinish = null)
	{
		if (name == string.Empty || name == "0" || version == 0 || this._icons.ContainsKey(name))
		{
			if (DFinish != null)
			{
				DFinish();
			}
		}
		else
		{
			string url = string.Empty;
			if (islocal)
			{
				url = this._baseResVersionList.TryGet(new object[]
				{
					"Icon",
					name,
					"p"
				}).ToString();
				this.curWWWName = name;
				AssetBundleCreateRequest ab = AssetBundle.LoadFromFileAsync(Application.dataPath + "!assets/" + url);
				yield return ab;
				if (ab != null && ab.assetBundle != null)
				{
					this.InitIcon(ab.assetBundle, name);
					ab.assetBundle.Unload(false);
					if (DFinish != null)
					{
						DFinish();
					}
					this.curWWW = null;
				}
			}
			else
			{
				url = this.webResUrl + this._resVersionList.TryGet(new object[]
				{
					"Icon",
					name,
					"p"
				}).ToString() + this.GeneratePostfix();
				WWW www = WWW.LoadFromCacheOrDownload(url, version);
				if (!islocal)
				{
					this.curWWW = www;
				}
				this.curWWWName = name;
				yield return www;
				if (www.error == null && www.isDone)
				{
					this.InitIcon(www.assetBundle, name);
					www.assetBundle.Unload(false);
					if (DFinish != null)
					{
						DFinish();
					}
				}
				else if (www.error != null)
				{
					GameData.LogError(new object[]
					{
						"WWW Error:" + www.error
					});
					this.ShowNetErrorUI(www.error);
				}
				this.curWWW = null;
				www.Dispose();
			}
		}
		yield break;
	}

	/// <summary>
	/// Keeps the first texture stored for a name; a repeat call leaves it unchanged. The asset is
	/// looked up by the full icon name.
	/// </summary>
	private void InitIcon(AssetBundle bundle, string iconName)
	{
		if (this._icons.ContainsKey(iconName))
		{
			return;
		}
		Texture texture = bundle.LoadAsset(iconName, typeof(Texture)) as Texture;
		GameData.Log(texture);
		this._icons.Add(iconName, texture);
		GameData.Log("------------------------InitIcon:" + iconName);
	}

	/// <summary>
	/// Falls back from Icon/ to Icon/CN/ and then Icon/JP/; a name found in none of them is cached
	/// as null.
	/// </summary>
	private void GetLocalIcon(string iconName)
	{
		Texture texture = Resources.Load("Icon/" + iconName, typeof(Texture)) as Texture;
		if (texture == null)
		{
			texture = (Resources.Load("Icon/CN/" + iconName, typeof(Texture)) as Texture);
		}
		if (texture == null)
		{
			texture = (Resources.Load("Icon/JP/" + iconName, typeof(Texture)) as Texture);
		}
		if (this._icons.ContainsKey(iconName))
		{
			this._icons.Remove(iconName);
		}
		this._icons.Add(iconName, texture);
		GameData.Log("------------------------InitIcon(local):" + iconName);
	}

	/// <summary>
	/// Same decision as IsUnitLocal, over the UI category.
	/// </summary>
	public bool IsUIObjLocal(string name, out int version, out bool needDownload)
	{
		if (GameData.usingLocalRes)
		{
			version = 0;
			needDownload = false;
			return true;
		}
		if (this._baseResVersionList.TryGet(new object[]
		{
			"UI",
			name,
			"v"
		}) != null)
		{
			if (this._resVersionList.TryGet(new object[]
			{
				"UI",
				name,
				"v"
			}) != null && int.Parse(this._resVersionList.TryGet(new object[]
			{
				"UI",
				name,
				"v"
			}).ToString()) > int.Parse(this._baseResVersionList.TryGet(new object[]
			{
				"UI",
				name,
				"v"
			}).ToString()))
			{
				version = int.Parse(this._resVersionList.TryGet(new object[]
				{
					"UI",
					name,
					"v"
				}).ToString());
				string absoluteUri = this.webResUrl + this._resVersionList.TryGet(new object[]
				{
					"UI",
					name,
					"p"
				}).ToString();
				needDownload = !Caching.IsVersionCached(absoluteUri, version);
				return false;
			}
			version = int.Parse(this._baseResVersionList.TryGet(new object[]
			{
				"UI",
				name,
				"v"
			}).ToString());
			needDownload = false;
			return true;
		}
		else
		{
			if (this._resVersionList.TryGet(new object[]
			{
				"UI",
				name,
				"v"
			}) != null)
			{
				version = int.Parse(this._resVersionList.TryGet(new object[]
				{
					"UI",
					name,
					"v"
				}).ToString());
				string absoluteUri = this.webResUrl + this._resVersionList.TryGet(new object[]
				{
					"UI",
					name,
					"p"
				}).ToString();
				needDownload = !Caching.IsVersionCached(absoluteUri, version);
				return false;
			}
			GameData.LogError(new object[]
			{
				"****资源数据异常**** (name)" + name
			});
			version = 0;
			needDownload = false;
			return false;
		}
	}

	/// <summary>
	/// Loads the single UI bundle, whose p path comes from the UI/UI entry whichever UI name was
	/// queued, while the version passed in comes from that name's entry; the bundle is kept in
	/// _uiAssets. Once it is set, later calls complete at once.
	/// </summary>
	private IEnumerator DownloadUIObj(bool islocal, int version, ResManager.voidDelegate DFinish = null)
	{
		if (this._uiAssets != null)
		{
			if (DFinish != null)
			{
				DFinish();
			}
		}
		else
		{
			string url = string.Empty;
			if (islocal)
			{
				url = this._baseResVersionList.TryGet(new object[]
				{
					"UI",
					"UI",
					"p"
				}).ToString();
				this.curWWWName = "UI";
				AssetBundleCreateRequest ab = AssetBundle.LoadFromFileAsync(Application.dataPath + "!assets/" + url);
				yield return ab;
				if (ab != null && ab.assetBundle != null)
				{
					this._uiAssets = ab.assetBundle;
					if (DFinish != null)
					{
						DFinish();
					}
					this.curWWW = null;
				}
			}
			else
			{
				url = this.webResUrl + this._resVersionList.TryGet(new object[]
				{
					"UI",
					"UI",
					"p"
				}).ToString() + this.GeneratePostfix();
				GameData.Log("LoadUI WWW:" + Time.realtimeSinceStartup);
				WWW www = WWW.LoadFromCacheOrDownload(url, version);
				if (!islocal)
				{
					this.curWWW = www;
				}
				this.curWWWName = "UI";
				// Polls instead of yielding the request so its progress can be mapped into the 8
				// to 12 band: request progress 0.5 gives 8 + 0.5 * 4 = 10.
				while (!www.isDone && www.error == null)
				{
					if (this.progress >= 8f && this.progress < 13f)
					{
						this.Progress(8f + www.progress * 4f);
					}
					yield return new WaitForSeconds(Time.deltaTime);
				}
				if (www.error == null && www.isDone)
				{
					this._uiAssets = www.assetBundle;
					GameData.Log("LoadUI Start:" + Time.realtimeSinceStartup);
					if (DFinish != null)
					{
						DFinish();
					}
				}
				else if (www.error != null)
				{
					GameData.LogError(new object[]
					{
						"WWW Error:" + www.error
					});
					this.ShowNetErrorUI(www.error);
				}
				this.curWWW = null;
				www.Dispose();
			}
		}
		yield break;
	}

	/// <summary>
	/// Tries UI/ then UI/FX/, caching null when neither exists.
	/// </summary>
	public void GetLocalUIObj(string uiName)
	{
		GameObject gameObject = Resources.Load("UI/" + uiName) as GameObject;
		if (gameObject == null)
		{
			gameObject = (Resources.Load("UI/FX/" + uiName) as GameObject);
		}
		if (this._uiObjs.ContainsKey(uiName))
		{
			this._uiObjs.Remove(uiName);
		}
		this._uiObjs.Add(uiName, gameObject);
		GameData.Log("------------------------InitUI(local):" + uiName);
	}

	/// <summary>
	/// The asynchronous form looks only under UI/ and casts the result to GameObject; the callback
	/// runs after the cache is updated.
	/// </summary>
	private IEnumerator GetLocalUIObjSync(string uiName, ResManager.voidDelegate callback)
	{
		ResourceRequest sync = Resources.LoadAsync("UI/" + uiName);
		yield return sync;
		if (sync.isDone)
		{
			if (this._uiObjs.ContainsKey(uiName))
			{
				this._uiObjs.Remove(uiName);
			}
			this._uiObjs.Add(uiName, (GameObject)sync.asset);
			if (callback != null)
			{
				callback();
			}
		}
		yield break;
	}

	/// <summary>
	/// Exposed to scripts as print: logs each argument with ToString, so a null argument throws,
	/// and returns null to the script.
	/// </summary>
	private object Print(object[] args)
	{
		for (int i = 0; i < args.Length; i++)
		{
			GameData.Log(args[i].ToString());
		}
		return null;
	}

	/// <summary>
	/// Same decision as IsUnitLocal for the one script bundle stored under TxtScript/TxtScript; the
	/// cache check uses the fixed name TxtScript.unity3d under webResUrl rather than the p path.
	/// </summary>
	public bool IsScriptDataLocal(out int version, out bool needDownload)
	{
		if (GameData.usingLocalRes)
		{
			version = 0;
			needDownload = false;
			return true;
		}
		if (this._baseResVersionList.TryGet(new object[]
		{
			"TxtScript",
			"TxtScript",
			"v"
		}) != null)
		{
			if (this._resVersionList.TryGet(new object[]
			{
				"TxtScript",
				"TxtScript",
				"v"
			}) != null && int.Parse(this._resVersionList.TryGet(new object[]
			{
				"TxtScript",
				"TxtScript",
				"v"
			}).ToString()) > int.Parse(this._baseResVersionList.TryGet(new object[]
			{
				"TxtScript",
				"TxtScript",
				"v"
			}).ToString()))
			{
				version = int.Parse(this._resVersionList.TryGet(new object[]
				{
					"TxtScript",
					"TxtScript",
					"v"
				}).ToString());
				string absoluteUri = this.webResUrl + "TxtScript.unity3d";
				needDownload = !Caching.IsVersionCached(absoluteUri, version);
				return false;
			}
			version = int.Parse(this._baseResVersionList.TryGet(new object[]
			{
				"TxtScript",
				"TxtScript",
				"v"
			}).ToString());
			needDownload = false;
			return true;
		}
		else
		{
			if (this._resVersionList.TryGet(new object[]
			{
				"TxtScript",
				"TxtScript",
				"v"
			}) != null)
			{
				version = int.Parse(this._resVersionList.TryGet(new object[]
				{
					"TxtScript",
					"TxtScript",
					"v"
				}).ToString());
				string absoluteUri = this.webResUrl + "TxtScript.unity3d";
				needDownload = !Caching.IsVersionCached(absoluteUri, version);
				return false;
			}
			GameData.LogError(new object[]
			{
				"****资源数据异常**** (TxtScript)"
			});
			version = 0;
			needDownload = false;
			return false;
		}
	}

	/// <summary>
	/// Loads the script bundle from the package or through the cache, then caches its scripts.
	/// LoadLoginScript must come first because it clears the script cache before adding the three
	/// loading-screen scripts; LoadScriptBundle then adds the listed scripts and unloads the
	/// bundle.
	/// </summary>
	private IEnumerator DownloadScriptData(bool islocal, int version, ResManager.voidDelegate DFinish = null)
	{
		string url = string.Empty;
		if (islocal)
		{
			url = this._baseResVersionList.TryGet(new object[]
			{
				"TxtScript",
				"TxtScript",
				"p"
			}).ToString();
			this.curWWWName = "TxtScript";
			AssetBundleCreateRequest ab = AssetBundle.LoadFromFileAsync(Application.dataPath + "!assets/" + url);
			yield return ab;
			if (ab != null && ab.assetBundle != null)
			{
				this.LoadLoginScript(ab.assetBundle);
				this.LoadScriptBundle(ab.assetBundle);
				if (DFinish != null)
				{
					DFinish();
				}
				this.curWWW = null;
			}
		}
		else
		{
			url = this.webResUrl + this._resVersionList.TryGet(new object[]
			{
				"TxtScript",
				"TxtScript",
				"p"
			}).ToString() + this.GeneratePostfix();
			WWW www = WWW.LoadFromCacheOrDownload(url, version);
			if (!islocal)
			{
				this.curWWW = www;
			}
			this.curWWWName = "TxtScript";
			yield return www;
			if (www.error == null && www.isDone)
			{
				this.LoadLoginScript(www.assetBundle);
				this.LoadScriptBundle(www.assetBundle);
				if (DFinish != null)
				{
					DFinish();
				}
			}
			else if (www.error != null)
			{
				GameData.LogError(new object[]
				{
					"WWW Error:" + www.error
				});
				this.ShowNetErrorUI(www.error);
			}
			this.curWWW = null;
			www.Dispose();
		}
		yield break;
	}

	/// <summary>
	/// Clears Scorpio's script cache and caches LoginUIScript, ResLoadingUIScript and
	/// LoadingUIScript from the bundle; a missing asset is skipped and a failing one is logged
	/// without stopping the others.
	/// </summary>
	public void LoadLoginScript(AssetBundle scriptBundle)
	{
		Scorpio.ScriptCache.Clear();
		TextAsset textAsset = scriptBundle.LoadAsset("LoginUIScript", typeof(TextAsset)) as TextAsset;
		if (textAsset != null)
		{
			try
			{
				Scorpio.ScriptCache.CacheScript(textAsset.name, textAsset.text);
			}
			catch (Exception ex)
			{
				GameData.LogError(new object[]
				{
					"Script Error: ",
					ex,
					textAsset.name
				});
			}
		}
		textAsset = (scriptBundle.LoadAsset("ResLoadingUIScript", typeof(TextAsset)) as TextAsset);
		if (textAsset != null)
		{
			try
			{
				Scorpio.ScriptCache.CacheScript(textAsset.name, textAsset.text);
			}
			catch (Exception ex)
			{
				GameData.LogError(new object[]
				{
					"Script Error: " + textAsset.name,
					ex
				});
			}
		}
		textAsset = (scriptBundle.LoadAsset("LoadingUIScript", typeof(TextAsset)) as TextAsset);
		if (textAsset != null)
		{
			try
			{
				Scorpio.ScriptCache.CacheScript(textAsset.name, textAsset.text);
			}
			catch (Exception ex)
			{
				GameData.LogError(new object[]
				{
					"Script Error: " + textAsset.name,
					ex
				});
			}
		}
	}

    /// <summary>
    /// Reads TxtScriptList, one asset name per line with carriage returns removed, and caches each
    /// named script. The first failure logs and returns, leaving the bundle loaded and scriptLoaded
    /// unchanged; otherwise the bundle and its objects are unloaded.
    /// </summary>
    public void LoadScriptBundle(AssetBundle scriptBundle)
	{
		TextAsset textAsset = scriptBundle.LoadAsset("TxtScriptList", typeof(TextAsset)) as TextAsset;
		string text = textAsset.text;
		text = text.Replace("\r", string.Empty);
		string[] array = text.Split(new char[]
		{
			'\n'
		});
		for (int i = 0; i < array.Length; i++)
		{
			TextAsset scriptAsset = scriptBundle.LoadAsset(array[i], typeof(TextAsset)) as TextAsset;
			if (scriptAsset != null)
			{
				try
				{
					Scorpio.ScriptCache.CacheScriptStr(scriptAsset.name, scriptAsset.text);
				}
				catch (Exception ex)
				{
					GameData.LogError(new object[]
					{
						"Script Error: " + scriptAsset.name,
						ex
					});
					return;
				}
			}
		}
		scriptBundle.Unload(true);
		this.scriptLoaded = true;
	}

    /// <summary>
    /// Local-resource form of LoadScriptBundle, reading the list and scripts from Resources under
    /// TxtScript/UI; a missing list asset throws at textAsset.text.
    /// </summary>
    public void GetLocalScriptData()
	{
		TextAsset textAsset = Resources.Load("TxtScript/UI/TxtScriptList", typeof(TextAsset)) as TextAsset;
		string text = textAsset.text;
		string[] array = text.Split(new char[]
		{
			'\n'
		});
		for (int i = 0; i < array.Length; i++)
		{
			string path = array[i].Replace("\r", string.Empty);
			TextAsset scriptAsset = Resources.Load("TxtScript/UI/" + path, typeof(TextAsset)) as TextAsset;
			if (scriptAsset != null)
			{
				try
				{
					Scorpio.ScriptCache.CacheScriptStr(scriptAsset.name, scriptAsset.text);
				}
				catch (Exception)
				{
					GameData.LogError(new object[]
					{
						"Script Error: " + scriptAsset.name
					});
					return;
				}
			}
		}
		this.scriptLoaded = true;
	}

    /// <summary>
    /// Same decision as IsScriptDataLocal for the StaticData/StaticData entry, checked against
    /// StaticData.unity3d.
    /// </summary>
    public bool IsStaticDataLocal(out int version, out bool needDownload)
	{
		if (GameData.usingLocalRes)
		{
			version = 0;
			needDownload = false;
			return true;
		}
		if (this._baseResVersionList.TryGet(new object[]
		{
			"StaticData",
			"StaticData",
			"v"
		}) != null)
		{
			if (this._resVersionList.TryGet(new object[]
			{
				"StaticData",
				"StaticData",
				"v"
			}) != null && int.Parse(this._resVersionList.TryGet(new object[]
			{
				"StaticData",
				"StaticData",
				"v"
			}).ToString()) > int.Parse(this._baseResVersionList.TryGet(new object[]
			{
				"StaticData",
				"StaticData",
				"v"
			}).ToString()))
			{
				version = int.Parse(this._resVersionList.TryGet(new object[]
				{
					"StaticData",
					"StaticData",
					"v"
				}).ToString());
				string absoluteUri = this.webResUrl + "StaticData.unity3d";
				needDownload = !Caching.IsVersionCached(absoluteUri, version);
				return false;
			}
			version = int.Parse(this._baseResVersionList.TryGet(new object[]
			{
				"StaticData",
				"StaticData",
				"v"
			}).ToString());
			needDownload = false;
			return true;
		}
		else
		{
			if (this._resVersionList.TryGet(new object[]
			{
				"StaticData",
				"StaticData",
				"v"
			}) != null)
			{
				version = int.Parse(this._resVersionList.TryGet(new object[]
				{
					"StaticData",
					"StaticData",
					"v"
				}).ToString());
				string absoluteUri = this.webResUrl + "StaticData.unity3d";
				needDownload = !Caching.IsVersionCached(absoluteUri, version);
				return false;
			}
			GameData.LogError(new object[]
			{
				"****资源数据异常**** (StaticData)"
			});
			version = 0;
			needDownload = false;
			return false;
		}
	}

	/// <summary>
	/// Loads the static-data bundle and passes it to StaticDataToJson; the flow matches
	/// DownloadScriptData.
	/// </summary>
	private IEnumerator DownloadStaticData(bool islocal, int version, ResManager.voidDelegate DFinish = null)
	{
		string url = string.Empty;
		if (islocal)
		{
			url = this._baseResVersionList.TryGet(new object[]
			{
				"StaticData",
				"StaticData",
				"p"
			}).ToString();
			this.curWWWName = "StaticData";
			AssetBundleCreateRequest ab = AssetBundle.LoadFromFileAsync(Application.dataPath + "!assets/" + url);
			yield return ab;
			if (ab != null && ab.assetBundle != null)
			{
				this._sdAssets = ab.assetBundle;
				this.StaticDataToJson(ab.assetBundle);
				if (DFinish != null)
				{
					DFinish();
				}
				this.curWWW = null;
			}
		}
		else
		{
			url = this.webResUrl + this._resVersionList.TryGet(new object[]
			{
				"StaticData",
				"StaticData",
				"p"
			}).ToString() + this.GeneratePostfix();
			WWW www = WWW.LoadFromCacheOrDownload(url, version);
			if (!islocal)
			{
				this.curWWW = www;
			}
			this.curWWWName = "StaticData";
			yield return www;
			if (www.error == null && www.isDone)
			{
				this._sdAssets = www.assetBundle;
				this.StaticDataToJson(www.assetBundle);
				if (DFinish != null)
				{
					DFinish();
				}
			}
			else if (www.error != null)
			{
				GameData.LogError(new object[]
				{
					"WWW Error:" + www.error
				});
				this.ShowNetErrorUI(www.error);
			}
			this.curWWW = null;
			www.Dispose();
		}
		yield break;
	}

    /// <summary>
    /// Loads static data from Resources: messageJson sets up WebManager's protocol, staticDataList
    /// gives comma-separated table names under sd and script names under ss, and each table is
    /// passed under the part of its name before the first '_', so item_1 and item_2 are both passed
    /// as item. The url CSV goes into staticData, then the scripts run.
    /// </summary>
    public void GetLocalStaticData()
	{
		TextAsset textAsset = Resources.Load("StaticData/staticDataList", typeof(TextAsset)) as TextAsset;
		string jsonStr = textAsset.text;
		SimpleJson.JsonObject json = GameData.StrToJson(jsonStr);
		TextAsset messageAsset = Resources.Load<TextAsset>("StaticData/messageJson");
		Singleton<WebManager>.Instance.InitProtocolByJson(messageAsset.text);
		string[] dataNames = json.TryGet("sd").ToString().Split(new char[]
		{
			','
		});
		this.staticData = new SimpleJson.JsonObject();
		for (int i = 0; i < dataNames.Length; i++)
		{
			TextAsset dataAsset = Resources.Load<TextAsset>("StaticData/" + dataNames[i]);
			string[] nameParts = dataNames[i].Split(new char[]
			{
				'_'
			});
			Singleton<StaticDataManager>.Instance.ReadStaticData(nameParts[0], dataAsset.text);
		}
		CSV csv = new CSV();
		csv.Load("url");
		SimpleJson.JsonObject urlJson = csv.ToJson();
		this.staticData.TrySet(new object[]
		{
			"url",
			urlJson
		});
		string[] scriptNames = json.TryGet("ss").ToString().Split(new char[]
		{
			','
		});
		this.staticScriptList.Clear();
		// The shared script engine is created on first need with its library, the core,
		// UnityEngine, Unity UI and this assembly, and print bound to Print; each script is
		// attached to this object as a component and recorded by name. The first failure logs the
		// script stack and stops the remaining scripts.
		for (int j = 0; j < scriptNames.Length; j++)
		{
			TextAsset scriptAsset = Resources.Load("StaticData/" + scriptNames[j], typeof(TextAsset)) as TextAsset;
			if (scriptAsset != null)
			{
				if (Launch.Script == null)
				{
					Launch.Script = new Scorpio.Script();
					Launch.Script.LoadLibrary();
					Launch.Script.PushAssembly(typeof(int).Assembly);
					Launch.Script.PushAssembly(typeof(GameObject).Assembly);
					Launch.Script.PushAssembly(typeof(UnityEngine.UI.Text).Assembly);
					Launch.Script.PushAssembly(base.GetType().Assembly);
					Launch.Script.SetObject("print", new Scorpio.ScorpioFunction(this.Print));
				}
				try
				{
					Launch.Script.LoadStringFromCache(scriptAsset.name, scriptAsset.text, false);
					Util.AddComponent(base.transform.gameObject, (Scorpio.ScriptTable)Launch.Script.GetValue(scriptAsset.name));
					this.staticScriptList.Add(scriptAsset.name, (Scorpio.ScriptTable)Launch.Script.GetValue(scriptAsset.name));
				}
				catch (Exception ex)
				{
					GameData.LogError(new object[]
					{
						"Stack : " + Launch.Script.GetStackInfo()
					});
					GameData.LogError(new object[]
					{
						"Start is error " + ex
					});
					break;
				}
			}
		}
	}

	public Scorpio.ScriptTable GetStaticScript(string name)
	{
		if (this.staticScriptList.ContainsKey(name))
		{
			return this.staticScriptList[name];
		}
		return null;
	}

	/// <summary>
	/// Bundle form of GetLocalStaticData: messageJson, one table asset, the url CSV, then the ss
	/// scripts from staticDataList. The bundle and its objects are unloaded at the end, but a
	/// script failure returns first and leaves it loaded. A null bundle returns without changes.
	/// </summary>
	public void StaticDataToJson(AssetBundle staticDataBundle)
	{
		if (staticDataBundle == null)
		{
			return;
		}
		TextAsset messageAsset = staticDataBundle.LoadAsset<TextAsset>("messageJson");
		Singleton<WebManager>.Instance.InitProtocolByJson(messageAsset.text);
		this.staticData = new SimpleJson.JsonObject();
		TextAsset tableAsset = staticDataBundle.LoadAsset<TextAsset>("table");
		Singleton<StaticDataManager>.Instance.ReadStaticData(tableAsset.text);
		CSV csv = new CSV();
		csv.Load("url", staticDataBundle);
		SimpleJson.JsonObject json = csv.ToJson();
		this.staticData.TrySet(new object[]
		{
			"url",
			json
		});
		string[] scriptNames = this.StaticScriptListToArray(staticDataBundle);
		this.staticScriptList.Clear();
		for (int i = 0; i < scriptNames.Length; i++)
		{
			TextAsset scriptAsset = staticDataBundle.LoadAsset(scriptNames[i], typeof(TextAsset)) as TextAsset;
			if (scriptAsset != null)
			{
				if (Launch.Script == null)
				{
					Launch.Script = new Scorpio.Script();
					Launch.Script.LoadLibrary();
					Launch.Script.PushAssembly(typeof(int).Assembly);
					Launch.Script.PushAssembly(typeof(GameObject).Assembly);
					Launch.Script.PushAssembly(typeof(UnityEngine.UI.Text).Assembly);
					Launch.Script.PushAssembly(base.GetType().Assembly);
					Launch.Script.SetObject("print", new Scorpio.ScorpioFunction(this.Print));
				}
				try
				{
					Launch.Script.LoadStringFromCache(scriptAsset.name, scriptAsset.text, false);
					Util.AddComponent(base.transform.gameObject, (Scorpio.ScriptTable)Launch.Script.GetValue(scriptAsset.name));
					this.staticScriptList.Add(scriptAsset.name, (Scorpio.ScriptTable)Launch.Script.GetValue(scriptAsset.name));
				}
				catch (Exception ex)
				{
					GameData.LogError(new object[]
					{
						"Stack : " + Launch.Script.GetStackInfo()
					});
					GameData.LogError(new object[]
					{
						"Start is error " + ex
					});
					return;
				}
			}
		}
		staticDataBundle.Unload(true);
	}

	/// <summary>
	/// Returns the sd list from the bundle's staticDataList: "a,b" gives ["a", "b"], and an empty
	/// value gives one empty string.
	/// </summary>
	public string[] StaticDataListToArray(AssetBundle staticDataBundle)
	{
		TextAsset textAsset = staticDataBundle.LoadAsset("staticDataList", typeof(TextAsset)) as TextAsset;
		string jsonStr = textAsset.text;
		SimpleJson.JsonObject jsonObject = GameData.StrToJson(jsonStr);
		return jsonObject.TryGet("sd").ToString().Split(new char[]
		{
			','
		});
	}

	/// <summary>
	/// Same, for the ss script names.
	/// </summary>
	public string[] StaticScriptListToArray(AssetBundle staticDataBundle)
	{
		TextAsset textAsset = staticDataBundle.LoadAsset("staticDataList", typeof(TextAsset)) as TextAsset;
		string jsonStr = textAsset.text;
		SimpleJson.JsonObject jsonObject = GameData.StrToJson(jsonStr);
		return jsonObject.TryGet("ss").ToString().Split(new char[]
		{
			','
		});
	}

	/// <summary>
	/// Loads a UI script into the shared engine, creating the engine if needed. Local mode passes
	/// the text from TxtScript/UI and skips silently when the asset is missing; bundle mode passes
	/// the name with an empty text, so what runs depends on what the engine already holds under
	/// that name. Failures are logged, not thrown.
	/// </summary>
	public void LoadUIScript(string name)
	{
		if (GameData.usingLocalRes)
		{
			TextAsset textAsset = Resources.Load("TxtScript/UI/" + name, typeof(TextAsset)) as TextAsset;
			if (textAsset != null)
			{
				if (Launch.Script == null)
				{
					Launch.Script = new Scorpio.Script();
					Launch.Script.LoadLibrary();
					Launch.Script.PushAssembly(typeof(int).Assembly);
					Launch.Script.PushAssembly(typeof(GameObject).Assembly);
					Launch.Script.PushAssembly(typeof(UnityEngine.UI.Text).Assembly);
					Launch.Script.PushAssembly(base.GetType().Assembly);
					Launch.Script.SetObject("print", new Scorpio.ScorpioFunction(this.Print));
				}
				try
				{
					Launch.Script.LoadStringFromCache(textAsset.name, textAsset.text, true);
				}
				catch (Exception ex)
				{
					GameData.LogError(new object[]
					{
						"Stack : " + Launch.Script.GetStackInfo()
					});
					GameData.LogError(new object[]
					{
						"Start is error " + ex
					});
				}
			}
		}
		else
		{
			if (Launch.Script == null)
			{
				Launch.Script = new Scorpio.Script();
				Launch.Script.LoadLibrary();
				Launch.Script.PushAssembly(typeof(int).Assembly);
				Launch.Script.PushAssembly(typeof(GameObject).Assembly);
				Launch.Script.PushAssembly(typeof(UnityEngine.UI.Text).Assembly);
				Launch.Script.PushAssembly(base.GetType().Assembly);
				Launch.Script.SetObject("print", new Scorpio.ScorpioFunction(this.Print));
			}
			try
			{
				Launch.Script.LoadStringFromCache(name, string.Empty, true);
			}
			catch (Exception ex)
			{
				GameData.LogError(new object[]
				{
					"Stack : " + Launch.Script.GetStackInfo()
				});
				GameData.LogError(new object[]
				{
					"Start is error " + ex
				});
			}
		}
	}

	/// <summary>
	/// Records name plus "Script" in _preLoadScripts and starts loading the UI object
	/// asynchronously with an empty callback.
	/// </summary>
	public void PreLoadUIScript(string name)
	{
		this._preLoadScripts.Enqueue(name + "Script");
		base.StartCoroutine(Singleton<ResManager>.Instance.GetUIObjSync(name, delegate
		{
		}));
	}

	/// <summary>
	/// Reads baseResVersion.txt from the packaged assets into _baseResVersionList; DFinish runs
	/// only on success.
	/// </summary>
	private IEnumerator LoadBaseResVersion(ResManager.voidDelegate DFinish = null)
	{
		string url = this.localResUrl + "baseResVersion.txt";
		WWW www = new WWW(url);
		yield return www;
		if (www.error == null && www.isDone)
		{
			this.ParseResVersion(www.text, true);
			if (DFinish != null)
			{
				DFinish();
			}
		}
		else if (www.error != null)
		{
			GameData.LogError(new object[]
			{
				"WWW Error:" + www.error
			});
			this.ShowNetErrorUI(www.error);
		}
		www.Dispose();
		yield break;
	}

	/// <summary>
	/// Reads the server version.txt as a plain integer, then uses it as the cache version for
	/// resVersion.unity3d, whose main asset is parsed into _resVersionList. If the first request
	/// fails, ver stays 1. DFinish runs only when the list bundle loads.
	/// </summary>
	private IEnumerator DownloadResVersion(ResManager.voidDelegate DFinish = null)
	{
		string versionUrl = this.webResUrl + "version.txt" + this.GeneratePostfix();
		int ver = 1;
		WWW www = new WWW(versionUrl);
		this.curWWW = www;
		this.curWWWName = "Ver";
		yield return www;
		if (www.error == null && www.isDone)
		{
			ver = int.Parse(www.text);
			GameData.version = ver;
		}
		else if (www.error != null)
		{
			GameData.LogError(new object[]
			{
				"WWW Error:" + www.error
			});
			this.ShowNetErrorUI(www.error);
		}
		this.curWWW = null;
		www.Dispose();
		GameData.Log("resVersion.txt Ver." + ver);
		string url = this.webResUrl + "resVersion.unity3d" + this.GeneratePostfix();
		www = WWW.LoadFromCacheOrDownload(url, ver);
		this.curWWW = www;
		this.curWWWName = "Version";
		yield return www;
		if (www.error == null && www.isDone)
		{
			TextAsset textAsset = (TextAsset)www.assetBundle.mainAsset;
			this.ParseResVersion(textAsset.text, false);
			if (DFinish != null)
			{
				DFinish();
			}
			www.assetBundle.Unload(true);
		}
		else if (www.error != null)
		{
			GameData.LogError(new object[]
			{
				"WWW Error:" + www.error
			});
			this.ShowNetErrorUI(www.error);
		}
		this.curWWW = null;
		www.Dispose();
		yield break;
	}

	/// <summary>
	/// Replaces the whole packaged or server list with the parsed JSON; a top-level value that is
	/// not an object makes the cast throw.
	/// </summary>
	public void ParseResVersion(string str, bool isLocal = false)
	{
		GameData.Log("------------------VersionList------------------isloacl:" + isLocal);
		if (isLocal)
		{
			this._baseResVersionList = (SimpleJson.JsonObject)SimpleJson.SimpleJson.DeserializeObject(str);
			GameData.Log("baseResVersionList: " + this._baseResVersionList);
		}
		else
		{
			this._resVersionList = (SimpleJson.JsonObject)SimpleJson.SimpleJson.DeserializeObject(str);
			GameData.Log("resVersionList: " + this._resVersionList);
		}
		GameData.Log("---------------------------------------------------");
	}

	/// <summary>
	/// Ignores errors about cached bundles that cannot be loaded. While the login, game or choose
	/// UI is open, it clears the resource-load flag, cancels an update load and shows the reconnect
	/// prompt; otherwise it activates netLintk.
	/// </summary>
	public void ShowNetErrorUI(string str)
	{
		if (str.Contains("Cannot load cached AssetBundle"))
		{
			return;
		}
		if (Singleton<UIManager>.Instance != null && (Singleton<UIManager>.Instance.IsOpen("LoginUI") || Singleton<UIManager>.Instance.IsOpen("GameUI") || Singleton<UIManager>.Instance.IsOpen("ChooseUI")))
		{
			GameData.m_resLoad = false;
			this.CanelLoad();
			this.ShowReConnectConfirm();
		}
		else
		{
			this.netLintk.SetActive(true);
		}
	}

	public void OnRestartBtn(GameObject on)
	{
		this.Restart();
	}

	public void ShowReConfirm(ResManager.voidDelegate ok, ResManager.voidDelegate cancel)
	{
	}

	public void ShowReConnectConfirm()
	{
		Debug.Log("ShowReConnectConfirm");
	}

	public void ShowBackToLoginConfirm()
	{
	}

	/// <summary>
	/// Appends a random query value such as ?p=0.42 outside local-resource mode, so repeated
	/// requests use different URLs.
	/// </summary>
	public string GeneratePostfix()
	{
		if (GameData.usingLocalRes)
		{
			return string.Empty;
		}
		return "?p=" + UnityEngine.Random.Range(0f, 1f);
	}

	/// <summary>
	/// Drops cached references only; bundles in _abMap and the other maps are left loaded.
	/// </summary>
	public void ClearCache()
	{
		this._uiObjs.Clear();
		this._uiTextures.Clear();
		this._units.Clear();
		this._icons.Clear();
	}

	/// <summary>
	/// Bundle named StreamingAssets that carries the manifest, loaded by _LoadManifest.
	/// </summary>
	public AssetBundle _manifestBundle;

	/// <summary>
	/// Dependency map for _LoadBundle; while it is null, _LoadAssetRes, _LoadBundle and DestroyObj
	/// return without loading.
	/// </summary>
	public AssetBundleManifest _manifest;

	/// <summary>
	/// File path into the packaged assets, for AssetBundle.LoadFromFile.
	/// </summary>
	public string _sAssetsUrl;

	/// <summary>
	/// jar:file URL to the same assets, for WWW requests.
	/// </summary>
	public string _wwwSTUrl;

	/// <summary>
	/// Writable directory, with a trailing slash, holding version.txt, resinfo.txt, the hotfix
	/// files and unpacked packages.
	/// </summary>
	public string _persistentUrl;

	/// <summary>
	/// File names unpacked from update packages; _GetResUrl loads a name from persistent storage
	/// when it is a key here and from the package otherwise.
	/// </summary>
	public SimpleJson.JsonObject _resInfoObj = new SimpleJson.JsonObject();

	/// <summary>
	/// Contents of the persisted version.txt; its version key is the locally installed package
	/// number.
	/// </summary>
	public SimpleJson.JsonObject _localVersionObj;

	/// <summary>
	/// Server version JSON: version holds the latest package number, and keys "1", "2" and so on
	/// hold each package's size, read by ShowUpdateTips.
	/// </summary>
	public SimpleJson.JsonObject _webVersionObj;

	/// <summary>
	/// Package number compared with packageVer_server by _CheckPackageVersion.
	/// </summary>
	public int packageVer = 1;

	public int packageVer_server;

	public GameObject _messageBox;

	public UILabel _messageTitle;

	public UILabel _messageContent;

	public UIButton _messageYesBtn;

	public UIButton _messageNoBtn;

	public GameObject _messageBSprite;

	/// <summary>
	/// Loaded bundles by lowercase type~name key, dependencies included, kept until _UnLoadAsset or
	/// DestroyObj removes them.
	/// </summary>
	public Dictionary<string, AssetBundle> _abMap = new Dictionary<string, AssetBundle>();

	/// <summary>
	/// First asset of each loaded bundle, by the same key.
	/// </summary>
	public Dictionary<string, UnityEngine.Object> _objMap = new Dictionary<string, UnityEngine.Object>();

	/// <summary>
	/// Callbacks waiting on an asynchronous asset load, by bundle key; a key being present means a
	/// load for it is already running.
	/// </summary>
	public Dictionary<string, Queue<ResManager.voidDelegate>> _loadFinishFunMap = new Dictionary<string, Queue<ResManager.voidDelegate>>();

	/// <summary>
	/// Closes the hot-update UI and loads the manifest, from persistent storage if an update
	/// package supplied StreamingAssets and from the package otherwise. It has to run before bundle
	/// lookups, which return null without a manifest; a manifest bundle that cannot be opened
	/// throws at LoadAsset.
	/// </summary>
	public void _LoadManifest()
	{
		this.UpdateScript.Close();
		this._manifestBundle = AssetBundle.LoadFromFile(this._GetResUrl("StreamingAssets"));
		this._manifest = (AssetBundleManifest)this._manifestBundle.LoadAsset("AssetBundleManifest");
	}

	/// <summary>
	/// Returns a cached bundle; otherwise loads each of its dependencies through itself first, then
	/// the bundle. Dependencies already loaded come from the cache, so shared ones open once. A
	/// bundle that fails to open is logged, not cached, and returns null, so the next call tries
	/// again.
	/// </summary>
	public AssetBundle _LoadBundle(string abName)
	{
		if (this._abMap.ContainsKey(abName))
		{
			return this._abMap[abName];
		}
		if (this._manifest == null)
		{
			return null;
		}
		string[] allDependencies = this._manifest.GetAllDependencies(abName);
		for (int i = 0; i < allDependencies.Length; i++)
		{
			this._LoadBundle(allDependencies[i]);
		}
		AssetBundle assetBundle = AssetBundle.LoadFromFile(this._GetResUrl(abName));
		if (assetBundle != null)
		{
			this._abMap.Add(abName, assetBundle);
		}
		else
		{
			Debug.LogError("load " + abName + " error!!!");
		}
		return assetBundle;
	}

	/// <summary>
	/// Builds the key type~name in lowercase, so ("Proto", "Login") gives proto~login, and returns
	/// the first asset of that bundle, caching it in _objMap. Only the first asset name is used, so
	/// a bundle should hold the one asset wanted. Returns null without a manifest or when the
	/// bundle cannot be loaded.
	/// </summary>
	public UnityEngine.Object _LoadAssetRes(string type, string name)
	{
		string text = type + "~" + name;
		text = text.ToLower();
		if (this._manifest == null)
		{
			return null;
		}
		if (this._objMap.ContainsKey(text))
		{
			return this._objMap[text];
		}
		AssetBundle assetBundle = this._LoadBundle(text);
		if (assetBundle != null)
		{
			UnityEngine.Object asset = assetBundle.LoadAsset(assetBundle.GetAllAssetNames()[0]);
			this._objMap.Add(text, asset);
			return asset;
		}
		return null;
	}

	/// <summary>
	/// Asynchronous form of _LoadAssetRes. The callback runs immediately when the object is cached
	/// or the bundle cannot be loaded; otherwise it joins the queue for that key, and only the
	/// first request starts LoadAssetAsyncCoroutine, so simultaneous requests share one load.
	/// </summary>
	public void _LoadAssetResAsync(string type, string name, ResManager.voidDelegate fun)
	{
		string text = type + "~" + name;
		text = text.ToLower();
		if (this._objMap.ContainsKey(text))
		{
			if (fun != null)
			{
				fun();
			}
			return;
		}
		AssetBundle assetBundle = this._LoadBundle(text);
		if (assetBundle == null)
		{
			if (fun != null)
			{
				fun();
			}
			return;
		}
		if (this._objMap.ContainsKey(text))
		{
			if (fun != null)
			{
				fun();
			}
		}
		else if (this._loadFinishFunMap.ContainsKey(text))
		{
			this._loadFinishFunMap[text].Enqueue(fun);
		}
		else
		{
			Queue<ResManager.voidDelegate> queue = new Queue<ResManager.voidDelegate>();
			queue.Enqueue(fun);
			this._loadFinishFunMap.Add(text, queue);
			base.StartCoroutine(this.LoadAssetAsyncCoroutine(text, assetBundle));
		}
	}

	/// <summary>
	/// Loads the bundle's first asset asynchronously, caches it, then runs the queued callbacks in
	/// request order, skipping nulls, and removes the queue so a later request starts fresh.
	/// </summary>
	private IEnumerator LoadAssetAsyncCoroutine(string abName, AssetBundle ab)
	{
		AssetBundleRequest request = ab.LoadAssetAsync(ab.GetAllAssetNames()[0]);
		yield return request;
		this._objMap.Add(abName, request.asset);
		if (this._loadFinishFunMap.ContainsKey(abName))
		{
			while (this._loadFinishFunMap[abName].Count != 0)
			{
				ResManager.voidDelegate voidDelegate = this._loadFinishFunMap[abName].Dequeue();
				if (voidDelegate != null)
				{
					voidDelegate();
				}
			}
			this._loadFinishFunMap.Remove(abName);
		}
		yield break;
	}

	/// <summary>
	/// Unloads the bundle for type~name; with unloadAllLoadedObjects true its objects are destroyed
	/// and the cached object is forgotten, with false the cached object stays in _objMap.
	/// </summary>
	public void _UnLoadAsset(string type, string name, bool unloadAllLoadedObjects)
	{
		string text = type + "~" + name;
		text = text.ToLower();
		if (this._abMap.ContainsKey(text))
		{
			this._abMap[text].Unload(unloadAllLoadedObjects);
			this._abMap.Remove(text);
			if (unloadAllLoadedObjects)
			{
				this._objMap.Remove(text);
			}
		}
	}

    /// <summary>
    /// Manifest-bundle form of static-data loading, in a fixed order: messageJson sets up
    /// WebManager's protocol, the url CSV fills staticData, staticDataList gives the table and
    /// script names, then the tables and scripts load. Each bundle is unloaded with its objects
    /// right after its text has been read, so the TextAssets must not be used afterwards.
    /// </summary>
    public void _LoadStaticData()
	{
		TextAsset messageAsset = (TextAsset)this._LoadAssetRes("staticdata", "messageJson");
		Singleton<WebManager>.Instance.InitProtocolByJson(messageAsset.text);
		this._UnLoadAsset("staticdata", "messageJson", true);
		this.staticData = new SimpleJson.JsonObject();
		CSV csv = new CSV();
		TextAsset urlAsset = (TextAsset)this._LoadAssetRes("staticdata", "url");
		csv.Load("url", urlAsset.text);
		SimpleJson.JsonObject json = csv.ToJson();
		this.staticData.TrySet(new object[]
		{
			"url",
			json
		});
		this._UnLoadAsset("staticdata", "url", true);
		TextAsset listAsset = (TextAsset)this._LoadAssetRes("staticdata", "staticDataList");
		SimpleJson.JsonObject jsonObject = GameData.StrToJson(listAsset.text);
		string[] scriptNames = jsonObject.TryGet("ss").ToString().Split(new char[]
		{
			','
		});
		string[] dataNames = jsonObject.TryGet("sd").ToString().Split(new char[]
		{
			','
		});
		this._UnLoadAsset("staticdata", "staticDataList", true);
		// Each table goes to StaticDataManager under the part of its name before the first '_'.
		for (int i = 0; i < dataNames.Length; i++)
		{
			TextAsset dataAsset = (TextAsset)this._LoadAssetRes("staticdata", dataNames[i]);
			string[] nameParts = dataNames[i].Split(new char[]
			{
				'_'
			});
			Singleton<StaticDataManager>.Instance.ReadStaticData(nameParts[0], dataAsset.text);
			this._UnLoadAsset("staticdata", dataNames[i], true);
		}
		this.staticScriptList.Clear();
		// On a script failure the loop stops before that script's bundle is unloaded, and later
		// scripts are not loaded.
		for (int j = 0; j < scriptNames.Length; j++)
		{
			TextAsset scriptAsset = (TextAsset)this._LoadAssetRes("staticdata", scriptNames[j]);
			if (scriptAsset != null)
			{
				if (Launch.Script == null)
				{
					Launch.Script = new Scorpio.Script();
					Launch.Script.LoadLibrary();
					Launch.Script.PushAssembly(typeof(int).Assembly);
					Launch.Script.PushAssembly(typeof(GameObject).Assembly);
					Launch.Script.PushAssembly(typeof(UnityEngine.UI.Text).Assembly);
					Launch.Script.PushAssembly(base.GetType().Assembly);
					Launch.Script.SetObject("print", new Scorpio.ScorpioFunction(this.Print));
				}
				try
				{
					Launch.Script.LoadStringFromCache(scriptAsset.name, scriptAsset.text, false);
					Util.AddComponent(base.transform.gameObject, (Scorpio.ScriptTable)Launch.Script.GetValue(scriptAsset.name));
					this.staticScriptList.Add(scriptAsset.name, (Scorpio.ScriptTable)Launch.Script.GetValue(scriptAsset.name));
				}
				catch (Exception ex)
				{
					GameData.LogError(new object[]
					{
						"Stack : " + Launch.Script.GetStackInfo()
					});
					GameData.LogError(new object[]
					{
						"Start is error " + ex
					});
					break;
				}
				this._UnLoadAsset("staticdata", scriptNames[j], true);
			}
		}
	}

    /// <summary>
    /// Caches scripts from bundles: first the three loading-screen scripts from uiscript bundles,
    /// then each name in TxtScriptList from textscript bundles, unloading each bundle after it is
    /// cached. It does not clear Scorpio's cache first. The first failing listed script stops the
    /// loop, and scriptLoaded is set to true in either case.
    /// </summary>
    public void _CacheScript()
	{
		TextAsset textAsset = (TextAsset)this._LoadAssetRes("textscript", "TxtScriptList");
		string text = textAsset.text;
		// Carriage returns are removed before splitting, and again per line below.
		text = text.Replace("\r", string.Empty);
		string[] array = text.Split(new char[]
		{
			'\n'
		});
		this._UnLoadAsset("textscript", "TxtScriptList", true);
		TextAsset scriptAsset = (TextAsset)this._LoadAssetRes("uiscript", "LoginUIScript");
		if (scriptAsset != null)
		{
			try
			{
				Scorpio.ScriptCache.CacheScript(scriptAsset.name, scriptAsset.text);
				this._UnLoadAsset("uiscript", "LoginUIScript", true);
			}
			catch (Exception ex)
			{
				GameData.LogError(new object[]
				{
					"Script Error: ",
					ex,
					scriptAsset.name
				});
			}
		}
		scriptAsset = (TextAsset)this._LoadAssetRes("uiscript", "ResLoadingUIScript");
		if (scriptAsset != null)
		{
			try
			{
				Scorpio.ScriptCache.CacheScript(scriptAsset.name, scriptAsset.text);
				this._UnLoadAsset("uiscript", "ResLoadingUIScript", true);
			}
			catch (Exception)
			{
				GameData.LogError(new object[]
				{
					"Script Error: " + scriptAsset.name
				});
			}
		}
		scriptAsset = (TextAsset)this._LoadAssetRes("uiscript", "LoadingUIScript");
		if (scriptAsset != null)
		{
			try
			{
				Scorpio.ScriptCache.CacheScript(scriptAsset.name, scriptAsset.text);
				this._UnLoadAsset("uiscript", "LoadingUIScript", true);
			}
			catch (Exception ex)
			{
				GameData.LogError(new object[]
				{
					"Script Error: " + scriptAsset.name,
					ex
				});
			}
		}
		for (int i = 0; i < array.Length; i++)
		{
			string name = array[i].Replace("\r", string.Empty);
			scriptAsset = (TextAsset)this._LoadAssetRes("textscript", name);
			if (scriptAsset != null)
			{
				try
				{
					Scorpio.ScriptCache.CacheScript(scriptAsset.name, scriptAsset.text);
				}
				catch (Exception ex)
				{
					GameData.LogError(new object[]
					{
						"Script Error: " + scriptAsset.name,
						ex
					});
					break;
				}
				this._UnLoadAsset("textscript", name, true);
			}
		}
		this.scriptLoaded = true;
	}

	/// <summary>
	/// Returns the file text, or "{}" when the file does not exist so that ReadJson yields an empty
	/// object; other IO errors, such as a missing directory, propagate.
	/// </summary>
	public static string ReadTextFile(string file_path)
	{
		string result;
		try
		{
			StreamReader streamReader = new StreamReader(file_path);
			string text = streamReader.ReadToEnd();
			streamReader.Close();
			result = text;
		}
		catch (FileNotFoundException)
		{
			result = "{}";
		}
		return result;
	}

	/// <summary>
	/// Writes content plus a line break to path + name, so path must end with a separator;
	/// int.Parse later accepts the trailing newline as whitespace.
	/// </summary>
	public static void CreateFile(string name, string path, string content)
	{
		StreamWriter streamWriter = File.CreateText(path + name);
		streamWriter.WriteLine(content);
		streamWriter.Close();
		streamWriter.Dispose();
	}

	/// <summary>
	/// Parses the file as a JSON object; a missing file gives an empty object.
	/// </summary>
	public static SimpleJson.JsonObject ReadJson(string path)
	{
		string json = ResManager.ReadTextFile(path);
		return (SimpleJson.JsonObject)SimpleJson.SimpleJson.DeserializeObject(json);
	}

	/// <summary>
	/// Builds the packaged WWW URL, the packaged file path and the persistent path, and logs the
	/// latter two at error level.
	/// </summary>
	public void _InitUrl()
	{
		this._wwwSTUrl = "jar:file://" + Application.dataPath + "!/assets/";
		this._sAssetsUrl = Application.dataPath + "!assets/";
		this._persistentUrl = Application.persistentDataPath + "/";
		Debug.LogError(this._sAssetsUrl);
		Debug.LogError(this._persistentUrl);
	}

	/// <summary>
	/// First-run setup: copies the packaged version.txt into persistent storage and creates an
	/// empty resinfo.txt, so GetLocalVersion starts from the packaged version. On a failed read
	/// DFinish is not called and startup stops at the error UI.
	/// </summary>
	private IEnumerator _FirstStart(ResManager.voidDelegate DFinish = null)
	{
		Debug.LogError(this._wwwSTUrl + "version.txt");
		WWW www = new WWW(this._wwwSTUrl + "version.txt");
        yield return www;
		if (www.error == null && www.isDone)
		{
			ResManager.CreateFile("version.txt", this._persistentUrl, www.text);
			ResManager.CreateFile("resinfo.txt", this._persistentUrl, "{}");
			if (DFinish != null)
			{
				DFinish();
			}
		}
		else if (www.error != null)
		{
			GameData.LogError(new object[]
			{
				"WWW Error:" + www.error
			});
			this.ShowNetErrorUI(www.error);
		}
		www.Dispose();
		yield break;
	}

	/// <summary>
	/// Reads the persisted version number and the list of unpacked files; a version.txt without a
	/// version key throws.
	/// </summary>
	public void GetLocalVersion()
	{
		this._localVersionObj = ResManager.ReadJson(this._persistentUrl + "version.txt");
		GameData.localVersion = int.Parse(this._localVersionObj.TryGet("version").ToString());
		this._resInfoObj = ResManager.ReadJson(this._persistentUrl + "resinfo.txt");
	}

	/// <summary>
	/// Sums the sizes of packages localVersion + 1 through version from the server JSON, records
	/// each in downloadSize for progress, shows the total in MB and stores DFinish for the prompt.
	/// With local 3 and server 5 it reads keys "4" and "5"; a missing key throws.
	/// </summary>
	public void ShowUpdateTips(ResManager.voidDelegate DFinish = null)
	{
		int totalSize = 0;
		for (int i = GameData.localVersion + 1; i <= GameData.version; i++)
		{
			int size = int.Parse(this._webVersionObj.TryGet(i.ToString()).ToString());
			totalSize += size;
			this.downloadSize.Add(size);
		}
		this.UpdateScript.UpdateObj.SetActive(true);
		this.UpdateScript.UpdateLabel.text = "檢測到有更新檔案大小為" + (totalSize / 1000f / 1024f).ToString("f2") + "MB(3G/LTE使用時會產生額外的費用，建議在穩定的WI-FI環境中進行下載), 現在就進行更新嗎 ?";
		this.loadSize = totalSize;
		this.curDowloadCnt = 0;
		this.UpdateStorage = DFinish;
	}

	/// <summary>
	/// Fetches the server version JSON into _webVersionObj and GameData.version. DFinish runs even
	/// after a failed request, with the old version left in place.
	/// </summary>
	private IEnumerator DownloadVersion(ResManager.voidDelegate DFinish = null)
	{
		string url = this.webResUrl + "version.txt" + this.GeneratePostfix();
		WWW www = new WWW(url);
		this.curWWW = www;
		this.curWWWName = "Ver";
		yield return www;
		if (www.error == null && www.isDone)
		{
			this._webVersionObj = (SimpleJson.JsonObject)SimpleJson.SimpleJson.DeserializeObject(www.text);
			GameData.version = int.Parse(this._webVersionObj.TryGet("version").ToString());
		}
		else if (www.error != null)
		{
			GameData.LogError(new object[]
			{
				"WWW Error:" + www.error
			});
			this.ShowNetErrorUI(www.error);
		}
		this.curWWW = null;
		www.Dispose();
		if (DFinish != null)
		{
			DFinish();
		}
		yield break;
	}

	/// <summary>
	/// Installs update packages one at a time: downloads localVersion + 1 as a zip, saves it,
	/// unpacks it into persistent storage, records the unpacked names in resinfo.txt, writes the
	/// new version to version.txt and starts itself again. With local 3 and server 5 it installs
	/// 4.zip, then 5.zip, then calls DFinish.
	/// </summary>
	private IEnumerator DownloadVersionPackage(ResManager.voidDelegate DFinish = null)
	{
		if (GameData.localVersion >= GameData.version)
		{
			if (DFinish != null)
			{
				DFinish();
			}
		}
		else
		{
			int version = GameData.localVersion + 1;
			this.curWWW = new WWW(this.webResUrl + version + ".zip");
			yield return this.curWWW;
			// A failed download stops the chain without calling DFinish, leaving the installed
			// version at the last completed package.
			if (this.curWWW.error != null)
			{
				this.ShowNetErrorUI(this.curWWW.error);
				this.curWWW.Dispose();
				this.curWWW = null;
				yield break;
			}
			// Advances the progress index before unpacking, so Update counts this package as
			// finished.
			this.curDowloadCnt++;
			File.WriteAllBytes(this._persistentUrl + version + ".zip", this.curWWW.bytes);
			this.curWWW.Dispose();
			this.curWWW = null;
			ArrayList fileNames = Zip.UnpackFiles(this._persistentUrl + version + ".zip", this._persistentUrl);
			this._localVersionObj.TrySet(new object[]
			{
				"version",
				version
			});
			for (int i = 0; i < fileNames.Count; i++)
			{
				// Names are recorded once with value 1; only the key matters to _GetResUrl.
				if (!this._resInfoObj.ContainsKey(fileNames[i].ToString()))
				{
					this._resInfoObj.Add(fileNames[i].ToString(), 1);
				}
			}
			// Both files are written before GameData.localVersion changes, so the next start reads
			// the new version and file list from disk.
			ResManager.CreateFile("version.txt", this._persistentUrl, this._localVersionObj.ToString());
			ResManager.CreateFile("resinfo.txt", this._persistentUrl, this._resInfoObj.ToString());
			GameData.localVersion = version;
			base.StartCoroutine(this.DownloadVersionPackage(DFinish));
		}
		yield break;
	}

	/// <summary>
	/// A name listed in _resInfoObj comes from persistent storage, otherwise from the packaged
	/// assets: after an update supplies unit~knight, that bundle loads from the persistent path.
	/// </summary>
	public string _GetResUrl(string resName)
	{
		if (this._resInfoObj.ContainsKey(resName))
		{
			return this._persistentUrl + resName;
		}
		return this._sAssetsUrl + resName;
	}

	/// <summary>
	/// Fetches the server package number; if it is higher than packageVer, runs OpenUpdateMsg on
	/// the ScriptCalculation static script and does not call DFinish. That script must already be
	/// in staticScriptList, or GetStaticScript returns null and the call throws.
	/// </summary>
	public void _CheckPackageVersion(ResManager.voidDelegate DFinish = null)
	{
		base.StartCoroutine(this.DownloadPackageVersion(delegate
		{
			if (this.packageVer < this.packageVer_server)
			{
				this.GetStaticScript("ScriptCalculation").GetValue("OpenUpdateMsg").Call();
			}
			else if (DFinish != null)
			{
				DFinish();
			}
		}));
	}

	/// <summary>
	/// Parses packageVer.txt as an integer; DFinish runs after a failure too, with
	/// packageVer_server unchanged.
	/// </summary>
	private IEnumerator DownloadPackageVersion(ResManager.voidDelegate DFinish = null)
	{
		string url = this.webResUrl + "packageVer.txt" + this.GeneratePostfix();
		WWW www = new WWW(url);
		this.curWWW = www;
		this.curWWWName = "Ver";
		yield return www;
		if (www.error == null && www.isDone)
		{
			this.packageVer_server = int.Parse(www.text);
		}
		else if (www.error != null)
		{
			GameData.LogError(new object[]
			{
				"WWW Error:" + www.error
			});
			this.ShowNetErrorUI(www.error);
		}
		this.curWWW = null;
		www.Dispose();
		if (DFinish != null)
		{
			DFinish();
		}
		yield break;
	}

	/// <summary>
	/// Finds the LinkAgain dialog parts once; the title label comes from IntroLabel and the content
	/// label from TitleLabel. The box is hidden on every call.
	/// </summary>
	public void _InitMessageBox()
	{
		if (this._messageBox == null)
		{
			this._messageBox = GameObject.Find("UI Root/LinkAgain");
			this._messageTitle = GameObject.Find("UI Root/LinkAgain/IntroLabel").transform.GetComponent<UILabel>();
			this._messageContent = GameObject.Find("UI Root/LinkAgain/TitleLabel").transform.GetComponent<UILabel>();
			this._messageYesBtn = GameObject.Find("UI Root/LinkAgain/YesBtn").transform.GetComponent<UIButton>();
			this._messageNoBtn = GameObject.Find("UI Root/LinkAgain/NoBtn").transform.GetComponent<UIButton>();
			this._messageBSprite = GameObject.Find("UI Root/LinkAgain/BSprite");
		}
		this._messageBox.SetActive(false);
	}

	/// <summary>
	/// Fills and shows the dialog. Click handlers are assigned, not added, so each call replaces
	/// the previous ones, and the handlers do not hide the box. Two buttons are placed at world x
	/// of plus and minus 150; a lone Yes button is centred through its local position.
	/// </summary>
	public void ShowMessageBox(string title, string content, ResManager.voidDelegate yesFun, ResManager.voidDelegate noFun = null)
	{
		this._messageTitle.text = title;
		this._messageContent.text = content;
		UIEventListener.VoidDelegate onYesClick = delegate(GameObject go)
		{
			if (yesFun != null)
			{
				yesFun();
			}
		};
		UIEventListener.Get(this._messageYesBtn.gameObject).onClick = onYesClick;
		if (noFun != null)
		{
			UIEventListener.VoidDelegate onNoClick = delegate(GameObject go)
			{
				if (noFun != null)
				{
					noFun();
				}
			};
			UIEventListener.Get(this._messageNoBtn.gameObject).onClick = onNoClick;
			this._messageYesBtn.gameObject.transform.position = new Vector3(150f, -144f, 0f);
			this._messageYesBtn.gameObject.SetActive(true);
			this._messageNoBtn.gameObject.transform.position = new Vector3(-150f, -144f, 0f);
			this._messageNoBtn.gameObject.SetActive(true);
		}
		else
		{
			this._messageYesBtn.transform.localPosition = new Vector3(0f, -144f, 0f);
			this._messageYesBtn.gameObject.SetActive(true);
			this._messageNoBtn.gameObject.SetActive(false);
		}
		this._messageTitle.gameObject.SetActive(true);
		this._messageContent.gameObject.SetActive(true);
		this._messageBSprite.SetActive(true);
		this._messageBox.SetActive(true);
	}

	public Scorpio.ScriptTable hotfixScript;

	public int hotfixVer;

	public int hotfixVer_server;

	/// <summary>
	/// Reads the installed hotfix number from hotfix.txt, creating it as 0 when absent, fetches the
	/// server number, downloads HotfixScript.txt when the server's is higher, then loads the hotfix
	/// script either way.
	/// </summary>
	public void _CheckHotfix()
	{
		this.hotfixVer = 0;
		if (!File.Exists(this._persistentUrl + "hotfix.txt"))
		{
			ResManager.CreateFile("hotfix.txt", this._persistentUrl, "0");
		}
		else
		{
			this.hotfixVer = int.Parse(ResManager.ReadTextFile(this._persistentUrl + "hotfix.txt"));
		}
		base.StartCoroutine(this.DownloadHotfixVersion(delegate
		{
			if (this.hotfixVer < this.hotfixVer_server)
			{
				base.StartCoroutine(this.DownloadHotfix(delegate
				{
					this._LoadHotfix();
				}));
			}
			else
			{
				this._LoadHotfix();
			}
		}));
	}

	/// <summary>
	/// Parses hotfix.txt as an integer; DFinish runs after a failure too, with hotfixVer_server
	/// unchanged.
	/// </summary>
	private IEnumerator DownloadHotfixVersion(ResManager.voidDelegate DFinish = null)
	{
		string url = this.hotfixUrl + "hotfix.txt" + this.GeneratePostfix();
		WWW www = new WWW(url);
		this.curWWW = www;
		this.curWWWName = "Ver";
		yield return www;
		if (www.error == null && www.isDone)
		{
			this.hotfixVer_server = int.Parse(www.text);
		}
		else if (www.error != null)
		{
			GameData.LogError(new object[]
			{
				"WWW Error:" + www.error
			});
			this.ShowNetErrorUI(www.error);
		}
		this.curWWW = null;
		www.Dispose();
		if (DFinish != null)
		{
			DFinish();
		}
		yield break;
	}

	/// <summary>
	/// Saves the server hotfix script to persistent storage; DFinish runs even on failure, so
	/// _LoadHotfix then reads the previous file, or "{}" if none exists.
	/// </summary>
	private IEnumerator DownloadHotfix(ResManager.voidDelegate DFinish = null)
	{
		this.curWWW = new WWW(this.hotfixUrl + "HotfixScript.txt" + this.GeneratePostfix());
		yield return this.curWWW;
		if (this.curWWW.error == null && this.curWWW.isDone)
		{
			ResManager.CreateFile("HotfixScript.txt", this._persistentUrl, this.curWWW.text);
		}
		else if (this.curWWW.error != null)
		{
			GameData.LogError(new object[]
			{
				"WWW Error:" + this.curWWW.error
			});
			this.ShowNetErrorUI(this.curWWW.error);
		}
		this.curWWW.Dispose();
		this.curWWW = null;
		if (DFinish != null)
		{
			DFinish();
		}
		yield break;
	}

	/// <summary>
	/// Runs the persisted hotfix script in the shared engine, attaches it to this object and calls
	/// its Init, then shows two splash images two seconds apart and after two more seconds hides
	/// them, calls Init and sets inited.
	/// </summary>
	public void _LoadHotfix()
	{
		if (Launch.Script == null)
		{
			Launch.Script = new Scorpio.Script();
			Launch.Script.LoadLibrary();
			Launch.Script.PushAssembly(typeof(int).Assembly);
			Launch.Script.PushAssembly(typeof(GameObject).Assembly);
			Launch.Script.PushAssembly(typeof(UnityEngine.UI.Text).Assembly);
			Launch.Script.PushAssembly(base.GetType().Assembly);
			Launch.Script.SetObject("print", new Scorpio.ScorpioFunction(this.Print));
		}
		Launch.Script.LoadStringFromCache("HotfixScript", ResManager.ReadTextFile(this._persistentUrl + "HotfixScript.txt"), false);
		Util.AddComponent(base.transform.gameObject, (Scorpio.ScriptTable)Launch.Script.GetValue("HotfixScript"));
		this.hotfixScript = (Scorpio.ScriptTable)Launch.Script.GetValue("HotfixScript");
		this.hotfixScript.GetValue("Init").Call();
		GameObject splash0 = GameObject.Find("UI Root/Splash/Splash0").gameObject;
		GameObject splash1 = GameObject.Find("UI Root/Splash/Splash1").gameObject;
		splash0.SetActive(true);
		Singleton<UIManager>.Instance.DelayFunc(new ResManager.voidDelegate(delegate
		{
			splash1.SetActive(true);
			Singleton<UIManager>.Instance.DelayFunc(new ResManager.voidDelegate(delegate
			{
				splash0.SetActive(false);
				splash1.SetActive(false);
				this.Init();
				this.inited = true;
			}), 2f);
		}), 2f);
	}

	public bool inited;

	public delegate void goDelegate(GameObject go);

	public delegate void tableDelegate(Scorpio.ScriptTable tab);

	public delegate void jsonDelegate(SimpleJson.JsonObject json);

	public delegate void stringDelegate(string str);

	/// <summary>
	/// Callback shape for UI creation: the created GameObject and its script object.
	/// </summary>
	public delegate void comDelegate(GameObject go, Scorpio.ScriptObject com);

	public delegate void dateDelegate(DateTime date);

	public delegate void longDelegate(long l);

	/// <summary>
	/// Parameterless callback used for the finish and continuation callbacks in this class.
	/// </summary>
	public delegate void voidDelegate();
}
