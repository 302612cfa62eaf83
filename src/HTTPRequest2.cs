/*
 * Sends game API calls and image downloads through polling WWW coroutines with a per-attempt
 * timeout and retries, and keeps local model and disk image caches. An API call goes RequestAPI →
 * RequestAPIImpl → Request, and the coroutine's callback runs ReqesutAPISuccess, which may decrypt
 * the body, deserialize it to a model, clear or refresh the local caches, and then call the
 * caller's callback. The static m_UserKey is shared state: it is taken from a response's uhkey and
 * used to decrypt later responses flagged X-COMPRESS-ENCRYPT, so such a key must arrive before any
 * encrypted reply can be read. Logged exceptions are buffered and posted back to the server in
 * batches.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;
using System.Collections.Generic;
using System.Linq;
using Message;

public class HTTPRequest2 : Singleton<HTTPRequest2>
{
	public static readonly string LOCALE_TYPE_KEY = "http2locale";
	/// <summary>
	/// Uses the static m_UserKey, which is null until a deserialized response carries a non-empty
	/// uhkey.
	/// </summary>
	public string encrypt(string baseString)
	{
		return AES.Encrypt(baseString, HTTPRequest2.m_UserKey);
	}

	protected override void Initialize()
	{
	}

	/// <summary>
	/// Attempt count for API calls. Request decrements it before each attempt and retries only
	/// while the result is above zero, so 10 gives 10 attempts: 10→9, 9→8, … 1→0.
	/// </summary>
	private const int DEFAULT_REQUEST_NUM = 10;

	/// <summary>
	/// Seconds one attempt may run, counted as the sum of Time.deltaTime across polled frames.
	/// </summary>
	[SerializeField]
	private float REQ_TIMEOUT = 20f;

	[SerializeField]
	private float RETRY_WAIT = 1f;

	/// <summary>
	/// Attempt count for image downloads, counted the same way as DEFAULT_REQUEST_NUM.
	/// </summary>
	[SerializeField]
	private int MAX_RETRY = 10;

	delegate void RequestCompleted(WWW ret, ERROR_TYPE errorType);

	// APIの電文認証キー
	private static string m_UserKey;
	private UnityEngine.Object m_CriticalSection = new UnityEngine.Object();

	private static Dictionary<string, int> reqList;
	private static Dictionary<string, int> ResultCntList;

	/// <summary>
	/// The three host arrays are indexed by the same (int)HTTP.I.HttpHostType, so each environment
	/// needs an entry at the same position in all three.
	/// </summary>
	private readonly string[] API_HOSTS = new string[]
	{
		"http://localhost:8103",
		"http://dev.game.example",
	    "http://stg.game.example",
	    "http://a.game.example",
		"http://localhost:8108",
		"http://stg.game-us.example",
	    "http://a.game-us.example",
	}; 
	private readonly string[] SSL_API_HOSTS = new string[]
	{
		"http://localhost:8103",
		"http://dev.game.example",
	    "http://stg.game.example",
		"https://s-game.example",
		"http://localhost:8108",
		"http://stg.game-us.example",
		"https://s-game-us.example",
	}; 
	private readonly string[] IMG_HOSTS = new string[]
	{
		"http://localhost:8103",
		"http://dev.i.game.example",
	    "http://stg.i.game.example",
	    "http://i.game.example",
		"http://localhost:8108",
		"http://stg.i.game-us.example",
	    "http://i.game-us.example",
	};
	
	/// <summary>
	/// Maps an asset-name prefix to an image subdirectory, e.g. "w_sword" → "weapon". No key is a
	/// prefix of another, so at most one rule matches a name.
	/// </summary>
	readonly Dictionary<string, string> m_RoutingRules = new Dictionary<string, string>() { 
		{ 	"w_", "weapon" },{ 	"b_", "body" },{ 	"h_", "head" },{ 	"ac_", "accessory" },{ 	"i_", "item" },{ 	"ParameterIndex", "ai" }, 
		{ 	"BGM", "sound/bgm" },{ 	"talk_", "talk" },{ 	"re_", "recipe" },{ 	"voice_", "sound/voice" }, 
	};


	/// <summary>
	/// Builds the RequestToken header value from a prefix and the current Unix time. CreateHeader
	/// calls this for every attempt, so retries carry a new timestamp.
	/// </summary>
	public static string CreateRequestToken() {
		return AES.Encrypt("2:" + UnixTime.Now.ToString(), string.Empty);
	}

	public string GetHost(bool use_ssl = false)
	{
		if (use_ssl)
		{
			return SSL_API_HOSTS[(int)HTTP.I.HttpHostType];
		}
		else
		{
			return API_HOSTS [(int)HTTP.I.HttpHostType];
		}
	}

	public string GetImageHost()
	{
		return IMG_HOSTS [(int)HTTP.I.HttpHostType];
	}

	/// <summary>
	/// Picks the cache slot by the type's name string and passes its GetClone result to complete
	/// synchronously. It returns false when the manager is missing, the type is not listed or the
	/// slot is empty, and the caller then goes to the network.
	/// </summary>
	bool CheckAndGetCahceData<T> (APISuccess<T> complete) where T : BaseModel<T>
	{
		LocalCacheManager cacheMgr = LocalCacheManager.I;
		if (cacheMgr == null) {
			return false;
		}

		T model = null;
		Type type = typeof(T);
		switch (type.ToString()) {
		case "UserMyModel":
			if (cacheMgr.My != null) {
				model = cacheMgr.My.GetClone () as T;
			}
			break;
			
		case "UserMyExtModel":
			if (cacheMgr.MyExt != null) {
				model = cacheMgr.MyExt.GetClone () as T;
			}
			break;
			
		case "CharaModels":
			if (cacheMgr.UserChara != null) {
				model = cacheMgr.UserChara.GetClone () as T;
			}
			break;
			
		case "EquipmentsModel":
			if (cacheMgr.Equipments != null) {
				model = cacheMgr.Equipments.GetClone () as T;
			}
			break;
			
		case "ItemModels":
			if (cacheMgr.Items != null) {
				model = cacheMgr.Items.GetClone () as T;
			}
			break;
			
		case "UserSettingModel":
			if (cacheMgr.UserSettings != null) {
				model = cacheMgr.UserSettings.GetClone () as T;
			}
			break;
			
		case "UserHomeModel":
			if (cacheMgr.UserHome != null) {
				model = cacheMgr.UserHome.GetClone () as T;
			}
			break;
			
		case "TipsListModel":
			if (cacheMgr.Tips != null) {
				model = cacheMgr.Tips.GetClone () as T;
			}
			break;
			
		case "RecipeModels":
			if (cacheMgr.Recipes != null) {
				model = cacheMgr.Recipes.GetClone () as T;
			}
			break;
		}

		if (model != null) {
			complete (model);
			return true;
		} else {
			return false;
		}
	}

	/// <summary>
	/// Writes a fresh model into its type's slot, then hands complete a Clone&lt;T&gt;() of it.
	/// Types without a case, such as RecipeModels, return false so the caller delivers the model
	/// itself. A listed type whose inner data is null skips the update but still gets the clone.
	/// </summary>
	bool SetCahceData<T> (T model, APISuccess<T> complete) where T : BaseModel<T>
	{
		LocalCacheManager cacheMgr = LocalCacheManager.I;
		if (cacheMgr == null) {
			return false;
		}

		bool result = true;
		Type type = typeof(T);
		switch (type.ToString()) {
		case "UserMyModel":
			UserMyModel my = model as UserMyModel;
			if (my != null && my.my != null) {
				cacheMgr.My.Update (my);
			}
			break;
			
		case "UserMyExtModel":
			UserMyExtModel myExt = model as UserMyExtModel;
			if (myExt != null && myExt.myExt != null) {
				cacheMgr.MyExt.Update (myExt);
			}
			break;
			
		case "CharaModels":
			CharaModels chara = model as CharaModels;
			if (chara != null && chara.charas != null) {
				cacheMgr.UserChara.Update (chara);
			}
			break;
			
		case "EquipmentsModel":
			EquipmentsModel equipments = model as EquipmentsModel;
			if (equipments != null && equipments.equipments != null) {
				cacheMgr.Equipments.Update (equipments);
			}
			break;
			
		case "ItemModels":
			ItemModels items = model as ItemModels;
			if (items != null && items.items != null) {
				cacheMgr.Items.Update (items);
			}
			break;
			
		case "UserSettingModel":
			UserSettingModel settings = model as UserSettingModel;
			if (settings != null && settings.setting != null) {
				cacheMgr.UserSettings.Update (settings);
			}
			break;
			
		case "UserHomeModel":
			UserHomeModel userHome = model as UserHomeModel;
			if (userHome != null) {
				cacheMgr.UserHome.Update (userHome);
			}
			break;
			
		case "TipsListModel":
			TipsListModel tips = model as TipsListModel;
			if (tips != null && tips.list != null) {
				cacheMgr.Tips.Update (tips);
			}
			break;
		default:
			result = false;
			break;
		}

		if (model != null && result) {
			complete(model.Clone<T>());
			return true;
		} else {
			return false;
		}
	}

	/// <summary>
	/// A cache hit answers synchronously and sends nothing. A null api is only logged and execution
	/// continues. Only the apv form field is posted.
	/// </summary>
	public void RequestAPI<T> (string api, APISuccess<T> oncomplete, string errorMsg = null, bool use_ssl = false) where T : BaseModel<T>, new ()
	{
		if(api == null)
		{
			UnityEngine.Debug.LogError ("api Is NULL このエラーがでたら呼んでください  ");
		}

		if (CheckAndGetCahceData<T>(oncomplete)) {
			return;
		}

		WWWForm form = new WWWForm ();
		form.AddField("apv", NetworkNative.getNativeVersionName ());

		RequestAPIImpl (api, form, oncomplete, use_ssl);
	}

	/// <summary>
	/// Never consults the cache, so every call reaches the server. postData must not be null,
	/// because enumerating its Keys would throw.
	/// </summary>
	public void RequestAPI<T> (string api, Dictionary<string, string> postData, APISuccess<T> oncomplete, string errorMsg = null, bool use_ssl = false) where T : BaseModel<T>, new ()
	{
		if(api == null)
		{
			UnityEngine.Debug.LogError ("api Is NULL このエラーがでたら呼んでください  ");
		}

		WWWForm form = new WWWForm ();
		foreach (string key in postData.Keys) {
			form.AddField (key, postData [key]);
		}

		RequestAPIImpl (api, form, oncomplete, use_ssl);
	}

	/// <summary>
	/// The caller's callback runs exactly once: with an error model at once when offline, or from
	/// the coroutine callback later. For example, api "/errortrace/unityerror" becomes host +
	/// "/ajax/errortrace/unityerror".
	/// </summary>
	void RequestAPIImpl<T> (string api, WWWForm form, APISuccess<T> oncomplete, bool use_ssl = false) where T : BaseModel<T>, new ()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			T newModel = CreateClientErrorResponse<T> (ErrorCode.ERR_UNCONNECTED, Client_error_msg.ERR_UNCONNECTED);
			oncomplete (newModel);
			return;
		}

		string url = GetHost (use_ssl) + "/ajax" + api;

		lock (m_CriticalSection) {
			StartCoroutine (
				Request<T> (REQ_TYPE.API, url, form, (www, errorType) => {
					// Success needs both a finished download and no classified error; anything
					// else becomes a client error model below.
					if (www.isDone && errorType == ERROR_TYPE.NONE) {
						ReqesutAPISuccess<T> (www, oncomplete);
					} else {
						T newModel = null;
						switch (errorType) {
						// Timeouts, including 502, 503 and self timeouts, map to the timeout code.
						// Host-resolution failures map to unconnected. The two Android exceptions
						// get their own codes but the timeout message, and FATAL falls to unknown.
						case ERROR_TYPE.TIME_OUT:
							newModel = CreateClientErrorResponse<T> (ErrorCode.ERR_API_REQUEST_CONNECTION_TIMEOUT, Client_error_msg.ERR_CONNECTION_TIMEOUT);
							break;
						case ERROR_TYPE.CANT_RESOLVE_HOST:
							newModel = CreateClientErrorResponse<T> (ErrorCode.ERR_UNCONNECTED, Client_error_msg.ERR_UNCONNECTED);
							break;
						case ERROR_TYPE.RESOLVING_HOST_TIMEOUT:
							newModel = CreateClientErrorResponse<T> (ErrorCode.ERR_UNCONNECTED, Client_error_msg.ERR_UNCONNECTED);
							break;
						case ERROR_TYPE.CANT_RESOLVE_HOST_ANDROID_EOF:
							newModel = CreateClientErrorResponse<T> (ErrorCode.ERR_UNCONNECTED_ANDROID_EOF_EXCEPTION, Client_error_msg.ERR_CONNECTION_TIMEOUT);
							break;
						case ERROR_TYPE.CANT_RESOLVE_HOST_ANDROID_FILE:
							newModel = CreateClientErrorResponse<T> (ErrorCode.ERR_UNCONNECTED_ANDROID_FILE_NOT_FOUND_EXCEPTION, Client_error_msg.ERR_CONNECTION_TIMEOUT);
							break;
						default:
							newModel = CreateClientErrorResponse<T> (ErrorCode.ERR_UNKNOWN, Client_error_msg.ERR_UNKNOWN);
							break;
						}
						oncomplete (newModel);
					}

					// The WWW is disposed right after the callback, so callbacks must not keep it.
					if (www != null)
					{
						www.Dispose();
						www = null;
					}
                
				}, DEFAULT_REQUEST_NUM));
		}
	}

	/// <summary>
	/// Decision order: a "[]" body becomes an empty model; a transport error with an empty body
	/// becomes an unknown error; otherwise the body is decrypted if flagged, then deserialized.
	/// Every path that reaches the end clears listed caches, and only non-error models refresh the
	/// cache.
	/// </summary>
	void ReqesutAPISuccess<T>(WWW www, APISuccess<T> oncomplete) where T : BaseModel<T>, new ()
	{
		String text = www.text;
		T model;

		// response が空の場合
		if (text == "[]")
		{
			// A default-constructed T skips decryption and uhkey handling but still passes through
			// the clearCache, IsError and cache steps below.
			model = new T();
		}
		else if(www.error != null && String.IsNullOrEmpty(text))
		{
			Debug.LogError("www.error + " + www.error);
			model = CreateClientErrorResponse<T> (ErrorCode.ERR_UNKNOWN, Client_error_msg.ERR_UNKNOWN);
		}
		else
		{
			// Only responses carrying this header are decrypted. Without a stored key the call
			// fails as unknown instead of attempting to decrypt.
			if (www.responseHeaders.ContainsKey("X-COMPRESS-ENCRYPT"))
			{
				if (String.IsNullOrEmpty(m_UserKey))
				{
					model = CreateClientErrorResponse<T> (ErrorCode.ERR_UNKNOWN, Client_error_msg.ERR_UNKNOWN);
					oncomplete(model);
					return;
				}
				try {
					text = AES.Decrypt(text, m_UserKey, true);
				} catch (Exception e) {
					Debug.LogError(e);
					model = CreateClientErrorResponse<T> (ErrorCode.ERR_UNKNOWN, Client_error_msg.ERR_UNKNOWN);
					oncomplete(model);
					return;
				}
			}

			try {
				model = JSONSerializer.Deserialize<T>(text);
			} catch (Exception e) {
				Debug.LogError(e);
				model = CreateClientErrorResponse<T> (ErrorCode.ERR_UNKNOWN, Client_error_msg.ERR_UNKNOWN);
				oncomplete(model);
				return;
			}

			// The new key decrypts later responses and is used by encrypt.
			if (!string.IsNullOrEmpty(model.uhkey))
				HTTPRequest2.m_UserKey = model.uhkey;
		}

		// Runs before the IsError check, so even an error response drops the listed API caches. It
		// also runs before UpdateCache, so fresh data from this response is not wiped.
		if (model.clearCache != null && model.clearCache.Count > 0) {
			foreach (string api in model.clearCache) {
				LocalCacheManager.I.ClearCache(api);
			}
		}
		if (model.IsError())
		{
			oncomplete(model);
			return;
		}
		
		model.UpdateCache ();
		
		// When this returns true, SetCahceData has already called oncomplete with a clone, so
		// returning avoids a second callback.
		if (SetCahceData(model, oncomplete)) {
			return;
		}
		
		oncomplete (model);
	}

	/// <summary>
	/// The URL is the local cache file when one exists, otherwise the remote host. An image that
	/// still fails after MAX_RETRY attempts also clears all local model caches, because Request
	/// does that for every request type.
	/// </summary>
	public void LoadImage (string imagePath, ImageSuccess oncomplete = null, ImageFail onFail = null, float delay = 0)
	{
		string url = GetImageAssetURL(imagePath);

		StartCoroutine (
			Request<DummyModel> (REQ_TYPE.IMG, url, null, (www, errorType) => {
				if (!String.IsNullOrEmpty(www.error))
				{
					if (onFail != null)
						onFail(www);
					return;
				}

				LoadImageSuccess(www, oncomplete, imagePath);
            
			}, MAX_RETRY, delay));
	}

	void LoadImageSuccess(WWW www, ImageSuccess oncomplete, string image_path)
	{
		Texture2D texture = www.textureNonReadable;

		if (texture != null)
		{
			if (www.url.StartsWith ("http"))
			{
				try
				{
					ImageCache.writeCache(www.url, www.bytes, null);
				}catch(Exception)
				{
					ResourceManager.I.DiskError = true;
				}
			}

			if (oncomplete != null)
				oncomplete(texture, image_path);
		}
	}

	/// <summary>
	/// Polls the WWW once per frame. On an error or timeout, a retryable error with attempts left
	/// starts a fresh coroutine after RETRY_WAIT and ends this one. Otherwise the error is reported
	/// once. A null form sends no body.
	/// </summary>
	IEnumerator Request<T> (REQ_TYPE reqType, string url, WWWForm form, RequestCompleted oncomplete, int requestNum = 10, float delay = 0) where T : BaseModel<T>, new ()
	{
		yield return new WaitForSeconds(delay);
		requestNum--;
		
		using (WWW con = new WWW(url, form != null ? form.data : null, CreateHeader(reqType))) {
			// Once apiTime reaches REQ_TIMEOUT, the attempt is labelled "SelfTimeOut", which
			// ParseError classifies as TIME_OUT, so it is retried.
			float apiTime = 0f;
			while (true) {
				string error = con.error;
				if (apiTime >= REQ_TIMEOUT) {
					error = "SelfTimeOut";
				}

				if (error != null) {
					ERROR_TYPE errorType = ParseError(error);
					Debug.LogError ("NetworkError [" + errorType + "][" + error +"] (" + requestNum + ")" + apiTime.ToString("F3") + " " + url);

					if (DoRetry(errorType) && requestNum > 0) {
						yield return new WaitForSeconds(RETRY_WAIT);
						// Delay 0 because RETRY_WAIT has already elapsed; requestNum has already
						// been decremented for this attempt.
						StartCoroutine (Request<T> (reqType, url, form, oncomplete, requestNum, 0));
					}
					else {
						// Final failure clears every local model cache before the callback sees
						// the error.
						LocalCacheManager.I.ClearAllCaches();
						oncomplete (con, errorType);
					}

					yield break;
				} else if (con.isDone) {

					// The cookie is stored only if CookieManager accepts its format; CreateHeader
					// then sends it on later requests.
					if (con.responseHeaders.ContainsKey("SET-COOKIE"))
					{
						if (CookieManager.I.IsValidCookie(con.responseHeaders["SET-COOKIE"]))
						{
							CookieManager.SetCookie (con.responseHeaders["SET-COOKIE"]);
						}else
						{
							Debug.LogError("is invalid cookie format");
						}
					}
					
					oncomplete (con, ERROR_TYPE.NONE);
					yield break;
				}
				apiTime += Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}	
		}
    }

	/// <summary>
	/// Built fresh for each attempt. Accept-Language is "ja" only for a Japanese system language
	/// and "en" otherwise.
	/// </summary>
	Hashtable CreateHeader (REQ_TYPE reqType) {
		Hashtable buf = new Hashtable();

		buf.Add("Access-Control-Request-Method", "POST");
		buf.Add("Cookie", CookieManager.GetCookie());

		// サーバーへのリクエスト時にApp-Versionを添付する
		buf.Add("apv", NetworkNative.getNativeVersionName());

		buf.Add("RequestToken", CreateRequestToken ());
		
		if (Application.systemLanguage == SystemLanguage.Japanese) {
			buf.Add("Accept-Language", "ja");
		} else {
			buf.Add("Accept-Language", "en");
		}
		return buf;
	}

	/// <summary>
	/// Substring checks run in order and the first match wins. For example, "503 Service
	/// Unavailable" → TIME_OUT (retried). Because the bare "host" check precedes the java.io
	/// checks, a message containing both maps to CANT_RESOLVE_HOST. Unmatched text becomes FATAL,
	/// which is not retried.
	/// </summary>
	ERROR_TYPE ParseError (string error) {
		Debug.Log (error);
		if (error.Contains ("502") ||
		    error.Contains ("503") ||
		    error.Contains ("SelfTimeOut")) {
			return ERROR_TYPE.TIME_OUT;
		} else if (error.Contains ("Could not resolve host")) {	//android
			return ERROR_TYPE.CANT_RESOLVE_HOST;
		} else if (error.Contains ("Resolving host timed out")) { //ios
			return ERROR_TYPE.RESOLVING_HOST_TIMEOUT;
		} else if (error.Contains ("Unable to resolve host")) {
			return ERROR_TYPE.CANT_RESOLVE_HOST;
		} else if (error.Contains ("host")) {
			return ERROR_TYPE.CANT_RESOLVE_HOST;
		} else if (error.Contains ("java.io.FileNotFoundException")) {	// Androidでのogg_file not foundエラー対応. 
			return ERROR_TYPE.CANT_RESOLVE_HOST_ANDROID_FILE;
		} else if (error.Contains ("java.io.EOFException")) {	// WIFI切り替え時に、起動したままやられるやつの処理
			return ERROR_TYPE.CANT_RESOLVE_HOST_ANDROID_EOF;
		} else {
			return ERROR_TYPE.FATAL;
		}
	}

	string GetAssetDir(string assetName)
	{
		foreach (string key in m_RoutingRules.Keys)
		{
			if (assetName.StartsWith (key))
			{
				return m_RoutingRules [key];
			}
		}
		// No matching prefix means the image sits directly under /images/.
		return String.Empty;
	}

	string GetImageAssetURL(string imageName)
	{
		string ext = string.Empty;
		if (!(imageName.EndsWith (".png") || imageName.EndsWith (".jpg"))) {
			ext = ".png";
		}

		string dir = GetAssetDir(imageName) + "/";
		if (dir == "/") {
			dir = string.Empty;
		}

		string url = IMG_HOSTS[(int)HTTP.I.HttpHostType] + "/images/" + dir + imageName + ext;

		if (ImageCache.URLisCached (url)) {
			return ImageCache.URLToFileUrl (url);
		}
		
		Debug.Log(url);
		return url;
	}

	/// <summary>
	/// Rebuilds the same URL as GetImageAssetURL, so the two must stay in step or cache lookups
	/// miss.
	/// </summary>
	public bool isImageCache(string imageName)
	{		
		string ext = string.Empty;
		if (!(imageName.EndsWith (".png") || imageName.EndsWith (".jpg"))) {
			ext = ".png";
		}
		
		string dir = GetAssetDir(imageName) + "/";
		if (dir == "/") {
			dir = string.Empty;
		}
		
		string url = IMG_HOSTS[(int)HTTP.I.HttpHostType] + "/images/" + dir + imageName + ext;		
				
		if (ImageCache.URLisCached(url))
			return true;
		
		return false;
	}	
	
	/// <summary>
	/// The error list holds two entries: the numeric code as a string, then the localized message.
	/// </summary>
	public static T CreateClientErrorResponse<T> (ErrorCode errorCode, Client_error_msg errorMessage) where T : BaseModel<T>, new ()
	{
		T newModel = new T ();
		newModel.error = new List<string > ();
		newModel.error.Add ("" + (int)errorCode);
		newModel.error.Add (GameString.GetString(errorMessage));
		return newModel;
	}

	enum REQ_TYPE {
		API,
		IMG,
		ASSET_BUNDLE,
	}

	enum ERROR_TYPE {
		NONE,
		FATAL,
		CANT_RESOLVE_HOST,
		CANT_RESOLVE_HOST_ANDROID_EOF,
		CANT_RESOLVE_HOST_ANDROID_FILE,
		RESOLVING_HOST_TIMEOUT,
		TIME_OUT,
	}

	/// <summary>
	/// Only TIME_OUT is retried, which covers 502, 503 and self timeouts.
	/// </summary>
	bool DoRetry(ERROR_TYPE errorType)
	{
		switch (errorType) {
		case ERROR_TYPE.TIME_OUT:
			return true;
		}
		return false;
	}
	
#region エラーカウント&送信
	bool IsPostErrorCatch {
		get {
			return true;
		}
	}

	/// <summary>
	/// Hooks the log callback so exceptions are buffered and starts the periodic poster.
	/// </summary>
	void OnEnable () {
		if (IsPostErrorCatch) {
			Application.RegisterLogCallback(new Application.LogCallback(HandleLog));
			StartCoroutine(PostErrorMessage());
		}
	}

	void OnDisable () {
		if (IsPostErrorCatch) {
			Application.RegisterLogCallback(null);
			StopCoroutine("PostErrorMessage");
		}
	}
	
	/// <summary>
	/// The buffer is swapped for a new list when posting, so exceptions logged meanwhile wait for
	/// the next round.
	/// </summary>
	List<ErrorCatchModel> m_CatchedErrorModelList = new List<ErrorCatchModel>();
	List<ErrorCatchModel> CatchedErrorModelList {
		set {
			m_CatchedErrorModelList = value;
		}
		get {
			return m_CatchedErrorModelList;
		}
	}

	/// <summary>
	/// Debug.LogError calls are not sent; only LogType.Exception entries are buffered.
	/// </summary>
	public void HandleLog(string condition, string stackTrace, LogType type)
	{		
		// ExceptionのみをPOSTする
		if (IsPostErrorCatch && type == LogType.Exception) {
			CatchedErrorModelList.Add(new ErrorCatchModel(condition, stackTrace));				
		}
	}

	/// <summary>
	/// Every 10 seconds it takes the whole buffer and posts each entry 2 seconds apart, ignoring
	/// replies. It uses the postData overload, so the cache is never consulted.
	/// </summary>
	IEnumerator PostErrorMessage ()
	{
		while (true) {
			yield return new WaitForSeconds(10);
			if (CatchedErrorModelList.Count > 0) {
				List<ErrorCatchModel> posting = CatchedErrorModelList;
				CatchedErrorModelList = new List<ErrorCatchModel>();
				foreach (ErrorCatchModel model in posting) {
					RequestAPI<UnityErrorModel>("/errortrace/unityerror",
					                            HTTP.MakePostParams2("condition", model.Condition, "stackTrace", model.StackTrace),
					                            (res =>
					 {
					}));
					yield return new WaitForSeconds(2);
				}
			}
		}
	}

#endregion		
}

/// <summary>
/// Maps remote URLs to files under temporaryCachePath by path segments only, so the same path on
/// different hosts shares one file.
/// </summary>
public static class ImageCache
{
	public static string CACHE_PATH = Application.temporaryCachePath;

	public static string URLToFileUrl(string url)
	{
		System.Uri uri = new System.Uri(url);
		return string.Format("file://{0}/{1}", CACHE_PATH, string.Join(string.Empty,uri.Segments));
	}

	public static string URLToFilePath(string url)
	{
		if (url.StartsWith ("http"))
		{
			System.Uri uri = new System.Uri(url);
			return CACHE_PATH + string.Join(string.Empty,uri.Segments);
		}else
		{
			return url.Replace("file://", string.Empty);
		}
	}

	public static bool URLisCached(string URL)
	{
		string filenameHashPath = URLToFilePath(URL);
		if (System.IO.File.Exists(filenameHashPath))
			return true;
        return false;
    }
	
    /// <summary>
    /// Returns null when the file is absent.
    /// </summary>
    public static byte[] GetCachedData(string url)
	{
		string filenameHashPath = URLToFilePath(url);
        if (System.IO.File.Exists(filenameHashPath))
		{
			return System.IO.File.ReadAllBytes(filenameHashPath);
        }
        return null;
    }

	/// <summary>
	/// Empty input is skipped, and null bytes throw inside the try and are reported as a disk
	/// error. Missing parent directories are created before the bytes are written to a temporary
	/// file and moved into place.
	/// </summary>
	public static void writeCache(string url, byte[] bytes, Action action)
	{
		try
		{
    		if (bytes.Length <= 0)
    			return;
			
			string filenameHashPath = URLToFilePath(url);
			
			Uri uri = new Uri(filenameHashPath);
			
			string path = string.Empty;
			// Concatenates every segment except the last (the file name), creating each directory
			// level in turn.
			for(int i = 0; i < (uri.Segments.Length -1); i++){
				path += uri.Segments[i];
				if (!System.IO.Directory.Exists(path))
				{
					System.IO.Directory.CreateDirectory(path);
					Debug.LogWarning("Create Directory:" + path);
				}
			}
			
			// The name combines milliseconds of game time with two random numbers, so concurrent
			// writes are unlikely to share a temporary file.
			string tempFileName = Convert.ToString(Time.time * 1000) + "_" +
				UnityEngine.Random.Range (0, 1000) + "_" + UnityEngine.Random.Range (0, 1000);
			string tmpFilePath = CACHE_PATH + "/" + tempFileName;
			
			System.IO.File.WriteAllBytes(tmpFilePath, bytes);
			Debug.Log("moving path from " + tmpFilePath);
			Debug.Log("to path " + filenameHashPath);
			
			// The first completed write wins; later copies of an existing file are discarded.
			if (!System.IO.File.Exists(filenameHashPath))
				System.IO.File.Move(tmpFilePath, filenameHashPath);
			else
				System.IO.File.Delete(tmpFilePath);
			
		}catch(Exception e)
		{
			Debug.LogError(e);
			ResourceManager.I.DiskError = true;
		}		
	}
}
