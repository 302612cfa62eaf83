/*
 * Singleton that builds request URLs and runs request coroutines. Initialize picks the API host
 * and the asset host by using the HttpHostType value as an index into two parallel arrays. Single
 * and JSON requests each create an HTTPRequest, start it as a coroutine, add it to RequestList,
 * and start CheckNodeStatus, which drops finished requests each frame. Asset bundle batches go
 * into MultiRequestList, where CheckMultiRequestStatus polls them, reports progress and success
 * counts, and ends with one completion callback. Static helpers build API, page, asset bundle and
 * image URLs, read query strings back out, and pair arguments into post parameters.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


using Ajax;

/// <summary>
/// HTTPクラス.
/// </summary>
public class HTTP : Singleton<HTTP>
{
	#region constants
	
	public static readonly string HTTP_LOCALE_TYPE_KEY = "httplocale";

    /// <summary>
    /// Initialize reads this array and m_AssetHostList at the same index, so the entries at one
    /// position are always used together and both arrays must follow the order of the HTTP_HOST
    /// values.
    /// </summary>
    private string[] m_HostList = new string[]{ "localhost:8103" ,       "dev.game.example" , "stg.game.example" , "a.game.example" , "localhost:8108", "stg.game-us.example", "a.game-us.example"};

    private string[] m_AssetHostList = new string[]{ "localhost:8103",   "dev.i.game.example" , "stg.i.game.example" , "i.game.example" , "localhost:8108", "stg.i.game-us.example", "i.game-us.example"};

	/// <summary>
	/// Each key is matched against an asset name and its value becomes the directory.
	/// CreateAssetBundleURL matches a key anywhere in the name, while CreateAssetImageURL matches
	/// only at the start. The first matching key found wins, so a name containing two keys, such as
	/// "map_w_1" for the bundle URL, depends on which key is reached first.
	/// </summary>
	Dictionary<string,string> m_RoutingRules = new  Dictionary<string,string>
	{
		{"w_","weapon"},
		{"b_","body"},
		{"h_","head"},
		{"ac_","accessory"},
		{"i_","item" },
		{"ParameterIndex","parameterIndex"},
		{"TalkEvent","talkevent"},
		{"BGM","sound/bgm"},
		{"map_","map"},
		{"re_","recipe"},
		{"monster_","monster"},
		{"voice_","sound/voice"}

	};
	#endregion 
	#region fields
	/// <summary>
	/// Passed as the count argument of HTTPRequest.Request only for asset bundle batches; single
	/// and JSON requests pass a fixed 10.
	/// </summary>
	public int TryCount;

    [SerializeField]
    private HTTP_HOST m_HttpHostType;

	/// <summary>
	/// Copied into each single and JSON request when it is created; batch requests use their own
	/// time_out_time instead.
	/// </summary>
	public float TimeOut = 5f;
	
	public string HostName = string.Empty;
	
	/// <summary>
	/// CreateURL inserts this between the host and the API name; CreateNonAjaxURL leaves it out.
	/// </summary>
	public string Prefix = string.Empty;
	
	
	public string AssetHostName = string.Empty;
	
	/// <summary>
	/// Used only in AssetBundleBasePath; image URLs do not include it.
	/// </summary>
	public string AssetPrefix = "/assets";
	
	public List<HTTPRequest> RequestList = new List<HTTPRequest>();
	
	
	/// <summary>
	/// Every running CheckMultiRequestStatus coroutine reads from and removes from this one shared
	/// list.
	/// </summary>
	public List<HTTPRequest> MultiRequestList = new List<HTTPRequest>();
	#endregion

	#region cache
    /// <summary>
    /// The hosts are fixed here from the serialized m_HttpHostType, so setting HttpHostType later
    /// does not change HostName or AssetHostName.
    /// </summary>
    protected override void Initialize () {
        HostName = m_HostList[(int)HttpHostType];

		AssetHostName = m_AssetHostList[(int)HttpHostType];

		SetTimeOut(TimeOut);
	}
	#endregion
	#region methods
	
	/// <summary>
	/// Sets the timeout.
	/// </summary>
	/// <param name="timeout">Timeout.</param>
	public static void SetTimeOut(float timeout)
	{
		// Only requests created after this call get the new value, because each request receives
		// the timeout when m_Request or m_RequestJson builds it.
		Singleton<HTTP>.I.TimeOut = timeout;
	}

	#region Get
	/// <summary>
	/// Requests the specified URL.
	/// </summary>
	/// <param name="URL">URL.</param>
	/// <param name="wwwProgressChanged">www progress changed.</param>
	/// <param name="wwwResponce">www responce.</param>
	/// <param name="wwwFailed">www failed.</param>
	private void m_Request(string URL, object postData, WWWProgressChanged wwwProgressChanged, WWWResponce wwwResponce, WWWFailed wwwFailed)
	{
		HTTPRequest request = new HTTPRequest();
        request.SetTimeOut(Singleton<HTTP>.I.TimeOut);
		StartCoroutine(request.Request<object>(URL, 10, postData, wwwProgressChanged, wwwResponce, null, wwwFailed));
		RequestList.Add(request);
		// A new pruning coroutine starts on every call, so several may run at once; each one stops
		// when RequestList becomes empty.
		StartCoroutine(CheckNodeStatus());
	}




	/// <summary>
	/// Requests the specified URL.
	/// </summary>
	/// <param name="URL">URL.</param>
	/// <param name="wwwProgressChanged">www progress changed.</param>
	/// <param name="wwwResponce">www responce.</param>
	/// <param name="wwwFailed">www failed.</param>
	public static void Request(string URL, object postData, WWWProgressChanged wwwProgressChanged, WWWResponce wwwResponce, WWWFailed wwwFailed)
	{
		Singleton<HTTP>.I.m_Request(URL, postData, wwwProgressChanged, wwwResponce, wwwFailed);
	}
	#endregion
	
	#region GetJson
	private void m_RequestJson<T>(string apiName, bool isSecure, object postData, WWWProgressChanged wwwProgressChanged, WWWJSONResponce<T> wwwJSONResponce, WWWFailed wwwFailed) where T :new ()
	{
		HTTPRequest request = new HTTPRequest();
        // The API name goes through CreateURL, and the JSON callback takes the slot that m_Request
        // fills with the plain response callback.
        string url = CreateURL(isSecure, apiName);
        request.SetTimeOut(Singleton<HTTP>.I.TimeOut);
		StartCoroutine(request.Request(url,  10, postData, wwwProgressChanged, null, wwwJSONResponce, wwwFailed));
		RequestList.Add(request);
		StartCoroutine(CheckNodeStatus());
	}
	
	/// <summary>
	/// Requests the json.
	/// </summary>
	/// <param name="API_NAME">API_NAME.</param>
	/// <param name="postData">Post data.</param>
	/// <param name="wwwProgressChanged">www progress changed.</param>
	/// <param name="wwwJSONResponce">www JSO nresponce.</param>
	/// <param name="wwwFailed">www failed.</param>
	public static void RequestJson<T>(string URL, bool isSecure, object postData, WWWProgressChanged wwwProgressChanged, WWWJSONResponce<T> wwwJSONResponce, WWWFailed wwwFailed) where T :new ()
	{
		Singleton<HTTP>.I.m_RequestJson<T>(URL, isSecure, postData, wwwProgressChanged, wwwJSONResponce, wwwFailed);
	}
	#endregion
	
	#region GetAssetBundle

    /// <summary>
    /// The individual requests get no callbacks of their own, so progress and results reach the
    /// caller only through CheckMultiRequestStatus. With an empty URLList, no requests are added;
    /// if the shared list is also empty, the checker skips its loop, reports progress 0, and
    /// completes with an empty list and NON_ERROR.
    /// </summary>
    private void m_RequestAssetBundles(List<string> URLList, WWWRequestIndexChanged wwwRequestIndexChanged, WWWMultiRequestProgress wwwMultiRequestProgress, WWWAllRequestCompleted wwwAllRequestCompleted, float time_out_time)
	{
        foreach (var URL in URLList) {
            HTTPRequest request = new HTTPRequest();
            Singleton<HTTP>.I.StartCoroutine(request.Request<object>(URL, Singleton<HTTP>.I.TryCount,null, null, null, null, null, time_out_time));
			MultiRequestList.Add(request);
		}
		
		Singleton<HTTP>.I.StartCoroutine(CheckMultiRequestStatus(wwwRequestIndexChanged, wwwMultiRequestProgress, wwwAllRequestCompleted));
	}
	
	/// <summary>
	/// Requests the asset bundles.
	/// </summary>
	/// <param name="URLList">UR llist.</param>
	/// <param name="wwwRequestIndexChanged">www request index changed.</param>
	/// <param name="wwwMultiRequestProgress">www multi request progress.</param>
	/// <param name="wwwAllRequestCompleted">www all request completed.</param>
    public static void RequestAssetBundles2(List<string> URLList, WWWRequestIndexChanged wwwRequestIndexChanged, WWWMultiRequestProgress wwwMultiRequestProgress, WWWAllRequestCompleted wwwAllRequestCompleted, float time_out_time)
	{
        Singleton<HTTP>.I.m_RequestAssetBundles(URLList, wwwRequestIndexChanged, wwwMultiRequestProgress, wwwAllRequestCompleted, time_out_time);
	}
	
	#endregion
	#endregion
	
	#region private methods
	/// <summary>
	/// Checks the node status.
	/// </summary>
	/// <returns>The node status.</returns>
	private IEnumerator CheckNodeStatus()
	{
		while (RequestList.Count > 0) {
			// A request leaves the list only once it reaches SUCCEEDED, ERROR or TIMED_OUT; every
			// other status keeps it for the next frame.
			RequestList.RemoveAll(r => r.Status == RequestStatus.SUCCEEDED || r.Status == RequestStatus.ERROR || r.Status == RequestStatus.TIMED_OUT);
			yield return new WaitForEndOfFrame();
		}
	}
	
	/// <summary>
	/// Checks the multi request status.
	/// </summary>
	/// <returns>The multi request status.</returns>
	/// <param name="wwwRequestIndexChanged">www request index changed.</param>
	/// <param name="wwwMultiRequestProgress">www multi request progress.</param>
	/// <param name="wwwAllRequestCompleted">www all request completed.</param>
	private IEnumerator CheckMultiRequestStatus(WWWRequestIndexChanged wwwRequestIndexChanged, WWWMultiRequestProgress wwwMultiRequestProgress, WWWAllRequestCompleted wwwAllRequestCompleted)
	{
        int successCount = 0;
        float totalProgress = 0f;
        var wwwList = new List<WWW>();
        var errorRequests = new List<HTTPRequest>();

		while (MultiRequestList.Count > 0) {
			// A single request in the ERROR state aborts the whole batch. Every remaining request
			// is counted as an error, wwwFatalHandler runs, and the completion callback gets
			// ERR_UNKNOWN along with the WWW objects collected so far.
			if (MultiRequestList.Any(r => r.Status == RequestStatus.ERROR)) {
				errorRequests.AddRange(MultiRequestList);
				MultiRequestList.Clear();
				
				if (wwwFatalHandler != null) {
					wwwFatalHandler();
				}
				break;
			}

			// A request with a non-null error that has not reached ERROR is dropped alone, and the
			// rest of the batch continues.
			var errors = MultiRequestList.Where(r => r.error != null).ToArray();
            if (errors.Length >= 1) {
                errorRequests.AddRange(errors);
                foreach (var e in errors) {
                    MultiRequestList.Remove(e);
                }
			}
			
			
			if (wwwMultiRequestProgress != null) {
                // Requests without a WWW count as fully done. For example, remaining progresses of
                // 0.2 and 0.5 plus one null www sum to 1.7, which divided by 3 reports about
                // 0.567.
                totalProgress =  MultiRequestList.Sum(s => s.www != null ? s.www.progress : 1.0f);
                wwwMultiRequestProgress(totalProgress / (float)MultiRequestList.Count);
			}
			
            // At most one success is taken per frame, so three requests finishing together are
            // collected over three frames. wwwList keeps completion order, not URL order, and
            // successCount passed to wwwRequestIndexChanged starts at 1.
            var successRequest = MultiRequestList.FirstOrDefault(r => r.Status == RequestStatus.SUCCEEDED);
            if (successRequest != null) {
                ++successCount;
                wwwList.Add(successRequest.www);
                MultiRequestList.Remove(successRequest);
				if (wwwRequestIndexChanged != null) {
                    wwwRequestIndexChanged(successCount);
				}	
			}
            
			
			yield return new WaitForEndOfFrame();
		}
		
        if (wwwMultiRequestProgress != null) {
            wwwMultiRequestProgress(totalProgress);
		}
		
        if (errorRequests.Count <= 0) {
            wwwAllRequestCompleted(wwwList, ErrorCode.NON_ERROR);
        } else {
            wwwAllRequestCompleted(wwwList, ErrorCode.ERR_UNKNOWN);
        }
	}
	#endregion
	
	#region static methods


    public static string CreateURL(bool isSecure, string apiName)
    {
        if (apiName.StartsWith("file:")) {
            return apiName;
        }
        if (apiName.StartsWith("http:")) {
            return apiName;
        }
        var s = isSecure ? "https://" : "http://";
        var _url = s + Singleton<HTTP>.I.HostName + Singleton<HTTP>.I.Prefix + apiName;

		return _url;
	}

    public static string CreateNonAjaxURL(bool isSecure, string pageName)
    {
        if (pageName.StartsWith("file:")) {
            return pageName;
        }
        if (pageName.StartsWith("http:")) {
            return pageName;
        }
        var s = isSecure ? "https://" : "http://";
        var _url = s + Singleton<HTTP>.I.HostName + pageName;
		
		return _url;
	}

	/// <summary>
	/// Example: "w_sword" with version 3 matches "w_" and gives the base path +
	/// "/weapon/w_sword.android.unity3d?v=3". A name that matches no key sits directly under the
	/// base path.
	/// </summary>
	public static string CreateAssetBundleURL(string assetName , float version){
		string platform = ".android";
		string directory = string.Empty;
		//アセットルーティングルール見なすルールでディレクトリを登録
		foreach(var keyString in Singleton<HTTP>.I.m_RoutingRules.Keys){
			//keyStringの文字列に引っかかった場合は参考にしてgreas
			if(assetName.IndexOf(keyString)>=0){
				directory = Singleton<HTTP>.I.m_RoutingRules[keyString];
				break;
			}
			
		}
		if(string.IsNullOrEmpty(directory)){
			return AssetBundleBasePath + "/" + assetName + platform +".unity3d?v=" + version;
		}else{
			return AssetBundleBasePath + "/" + directory + "/" + assetName + platform +".unity3d?v=" + version;
		}
		
	}

    /// <summary>
    /// Inserted as the last segment of AssetBundleBasePath.
    /// </summary>
    static string Unity_Version
    {
        get
        {
            return "4.3";
        }
    }

	private static string AssetBundleBasePath{
		get{
			if(Singleton<HTTP>.I.HttpHostType == HTTP_HOST.DEV|| Singleton<HTTP>.I.HttpHostType == HTTP_HOST.LOCAL){
				return "http://" + Singleton<HTTP>.I.AssetHostName + Singleton<HTTP>.I.AssetPrefix + "/" + "dev" + "/" + Unity_Version;
			}
			return "http://" + Singleton<HTTP>.I.AssetHostName + Singleton<HTTP>.I.AssetPrefix + "/" + Unity_Version;
		}
	}

	/// <summary>
	/// Builds the URL under AssetHostName/images/directory, without AssetPrefix, a version segment
	/// or a query string.
	/// </summary>
	public static string CreateAssetImageURL(string assetName){
		string directory = string.Empty;
		//アセットルーティングルール見なすルールでディレクトリを登録
		foreach(var keyString in Singleton<HTTP>.I.m_RoutingRules.Keys){
			//keyStringの文字列に引っかかった場合は参考にしてgreas
			if(assetName.StartsWith(keyString)){
				directory = Singleton<HTTP>.I.m_RoutingRules[keyString];
				break;
			}
		}
		return "http://" + Singleton<HTTP>.I.AssetHostName + "/"+  "images" + "/" + directory  +"/" + assetName + ".png";
	}
	
	public static string URLToAssetBundleName(string assetURL){
		string platform = ".android";
		var uriString = new System.Uri(assetURL);
		// Reverses CreateAssetBundleURL for the name part:
		// ".../weapon/w_sword.android.unity3d?v=3" gives "w_sword", and the directory is dropped.
		string assetName = uriString.Segments[uriString.Segments.Length-1].Replace( platform + ".unity3d",string.Empty).Split('?')[0];
		return assetName;
	}

	/// <summary>
	/// Returns null when there is no "v" parameter; otherwise it returns the raw string without
	/// parsing it.
	/// </summary>
	public static string GetVersionFromUrl(string url){
		Dictionary<string,string> paramDict = GetParameterFromUrl(url);
		if(!paramDict.ContainsKey("v")){
		 	return null;
		}
		string versionString = paramDict["v"];
		return versionString;
					
	}

	public static Dictionary<string,string> GetParameterFromUrl(string url){
		//はじめのハテナをデータを返す辞書の作成
		var paramDict = new Dictionary<string,string>();
		// Callers must pass a URL that contains '?'. Only the text between the first and the
		// second '?' is read, and each '&'-separated pair must contain '='. For example,
		// "a?v=3&x=y" gives v=3 and x=y, and a repeated name makes Add throw.
		string pramsString = url.Split('?')[1];
		if(string.IsNullOrEmpty(pramsString)){
			return paramDict;
		}
		string[] AndSplitSetString = pramsString.Split('&');
		for(int i = 0;i<AndSplitSetString.Length;i++){
			string[] paramSet = AndSplitSetString[i].Split('=');
			paramDict.Add(paramSet[0],paramSet[1]);
		}		
		return paramDict;
	}

    public static string GetHost()
    {
        return Singleton<HTTP>.I.HostName;
    }
	#endregion
	
	#region util
	/// <summary>
	/// Makes the post params.
	/// </summary>
	/// <returns>The post params.</returns>
	/// <param name="args">Arguments.</param>
	public static Hashtable MakePostParams(params object[] args)
	{
		// Arguments alternate key, value: ("id", 5, "name", "a") gives id→5 and name→"a". An odd
		// count logs an error and returns null, and a repeated key makes Add throw.
		Hashtable h = new Hashtable (args.Length / 2);
		if (args.Length % 2 != 0) {
			Debug.LogError("Error: Hash requires an even number of arguments!");
			return null;
		}
		
		for (int i = 0; i < args.Length - 1; i += 2) {
			h.Add(args[i], args[i + 1]);
		}
		
		return h;
	}
	
	/// <summary>
	/// Makes the post params2.
	/// </summary>
	/// <returns>The post params2.</returns>
	/// <param name="args">Arguments.</param>
	public static Dictionary<string, string> MakePostParams2(params string[] args)
	{
		Dictionary<string, string> h = new Dictionary<string, string>();
				
		if (args.Length % 2 != 0) {
			Debug.LogError("Error: Hash requires an even number of arguments!");
			return null;
		}
		
		for (int i = 0; i < args.Length - 1; i += 2) {
			// Null values become empty strings, so every key in the result maps to a non-null
			// string.
			h.Add(args[i], args[i + 1] ?? string.Empty);
		}
		
		return h;
	}
	
	#endregion

    /// <summary>
    /// Setting this after initialization changes the DEV/LOCAL check in AssetBundleBasePath, but
    /// the hosts already chosen in Initialize stay the same.
    /// </summary>
    public HTTP_HOST HttpHostType{
        set{
            m_HttpHostType = value;
        }

        get{
            return m_HttpHostType;
        }
    }

	/// <summary>
	/// CheckMultiRequestStatus calls this when any batch request reaches ERROR; leaving it null
	/// skips that notification.
	/// </summary>
	public WWWFatalHandler wwwFatalHandler;
}
