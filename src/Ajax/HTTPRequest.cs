/*
 * Runs one HTTP GET or form POST as a Unity coroutine, retrying on errors or stalled downloads and
 * handing the result to caller-supplied callbacks. Request builds the form once through
 * CreateRequestFormData. On each attempt it rebuilds the headers, chooses asset-bundle, image or
 * general handling from the URL suffix, and polls the WWW every frame while reporting progress. On
 * success it stores a valid cookie, caches newly downloaded images and delivers raw bytes or a
 * deserialized T. The live WWW sits in the www field, which Abort and ToDestroy dispose, while
 * Status and RequestFileType show the state of the latest attempt.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Ajax
{
	/// <summary>
	/// Http request.
	/// </summary>
	[System.Serializable]
	public class HTTPRequest
	{
		/// <summary>
		/// The status.
		/// </summary>
		public RequestStatus Status;
		
		/// <summary>
		/// The type of the request file.
		/// </summary>
		public RequestType RequestFileType;

		/// <summary>
		/// The www.
		/// </summary>
		public WWW www;
		
		/// <summary>
		/// The error.
		/// </summary>
		public string error;

		/// <summary>
		/// The m timeout.
		/// </summary>
		public float mTimeOut = 5.0f;

		/// <summary>
		/// The m retry count.
		/// </summary>
		public int mRetryCount = 30;
		/// <summary>
		/// Http request.
		/// </summary>
		public HTTPRequest()
		{
		}

		public void SetTimeOut(float timeout)
		{
			mTimeOut = timeout;
		}

		public void Abort()
		{
			www.Dispose ();
		}

		#region request method
	

		/// <summary>
		/// Request the specified URL, retryCount, postData, wwwProgressChanged, wwwResponce, wwwJsonResponce and wwwFailed.
		/// </summary>
		/// <param name="URL">URL.</param>
		/// <param name="retryCount">Retry count.</param>
		/// <param name="postData">Post data.</param>
		/// <param name="wwwProgressChanged">www progress changed.</param>
		/// <param name="wwwResponce">www responce.</param>
		/// <param name="wwwJsonResponce">www json responce.</param>
		/// <param name="wwwFailed">www failed.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public IEnumerator Request<T> (string URL, int retryCount, object postData, WWWProgressChanged wwwProgressChanged, WWWResponce wwwResponce, WWWJSONResponce<T> wwwJsonResponce, WWWFailed wwwFailed,  float time_out_time = 15.0f) where T :new ()
		{
			// Once a cached image is found, URL is rewritten to its file URL, so this flag stays
			// correct on later attempts too.
			bool isCache = false;
			Status = RequestStatus.NONE;
			float time = 0f;
			float progress = 0;
			WWWForm wwwForm = CreateRequestFormData(postData);
			
			
			// Allows up to retryCount + 1 attempts: with retryCount 2, failures at 2 and 1 each
			// wait and retry, and the third failure at 0 ends the request.
			do {
				Status = RequestStatus.CONNECTING;
				progress = 0;
				time = 0f;
				
				// Headers are rebuilt on every attempt so each retry sends the current cookie and
				// a new request token.
				Hashtable requestHeaders = new Hashtable();
				requestHeaders.Add("Cookie", CookieManager.GetCookie());
				requestHeaders.Add("apv", NetworkNative.getNativeVersionName());
				requestHeaders.Add("RequestToken", HTTPRequest2.CreateRequestToken());
                if (Application.systemLanguage == SystemLanguage.Japanese)
                {
                    requestHeaders.Add("Accept-Language", "ja");
                }
                else
				{
                    requestHeaders.Add("Accept-Language", "en");
				}

                //アセットバンドルだったらAssetBundleリクエスト
                if (URL.EndsWith(".unity3d"))
                {
                    // Asset bundles wait for the cache to be ready and never send form data, even
                    // when postData was given.
                    while( Caching.ready == false){
                        yield return null;
                    }
                    www = new WWW(URL,null, requestHeaders);
                    RequestFileType = RequestType.ASSETBUNDLE;
                }
                else
                {
                    if (URL.EndsWith(".jpg") || URL.EndsWith(".png"))
                    {
                        //画像だったら画像リクエスト
                        if (ImageCache.URLisCached(URL))
                        {
                            URL = ImageCache.URLToFileUrl(URL);
                            isCache = true;
                        }
                        RequestFileType = RequestType.IMAGE;
                    }
                    else
                    {
                        //それ以外だったら普通のリクエスト
                        RequestFileType = RequestType.GENERAL;
                    }
                    if (wwwForm == null)
                    {
                        www  = new WWW(URL, null, requestHeaders);
                    }
                    else
                    {
                        www  = new WWW(URL, wwwForm.data, requestHeaders);
                    }
                }

				
                
				if (wwwProgressChanged != null) {
					wwwProgressChanged.Invoke(0.0f);
				}

				// Polling also stops when Status leaves CONNECTING, because Status is a public
				// field that the loop checks each frame.
				while (!www.isDone && www.error == null && Status == RequestStatus.CONNECTING) {
					if (www.progress != progress) {
						// time counts only stalled time: it resets whenever progress moves. With
						// 15 seconds, the request times out after 15 seconds with no progress
						// change, however long the whole download takes.
						time = 0;
						progress = www.progress;
						if (wwwProgressChanged != null) {
							wwwProgressChanged.Invoke(progress);
						}
					} else {
						time += Time.deltaTime;
					}
					
					if (time > time_out_time) {
						Status = RequestStatus.TIMED_OUT;
						Debug.LogError("Time Out!!!! : " + URL);
						break;
					}
					
					yield return new WaitForEndOfFrame();
				}
				
				if (wwwProgressChanged != null) {
					wwwProgressChanged.Invoke(1.0f);
				}
				
				if (!string.IsNullOrEmpty(www.error) || Status == RequestStatus.TIMED_OUT) {
					RequestStatus tmpStatus = RequestStatus.NONE;
					// Host-resolution failures are reported as "timeout" with TIMED_OUT, and any
					// other error keeps the WWW message with ERROR.
					if (!string.IsNullOrEmpty(www.error) && (www.error.Contains("Could not resolve host") || www.error.Contains("Resolving host timed out"))) {
						error = "timeout";
						tmpStatus = RequestStatus.TIMED_OUT;
					} else {
						error = www.error;
						tmpStatus = RequestStatus.ERROR;
					}
					
					// The failed WWW is released before the next attempt replaces it.
					www.Dispose();
					www = null;
					
					// The failure status and wwwFailed are applied only after the last attempt, so
					// callers see a single failure.
					if (retryCount >= 1) {
						yield return new WaitForSeconds(0.5f);
					} else {
						Status = tmpStatus;
						if (wwwFailed != null) {
							wwwFailed.Invoke(error);
						}
						yield break;
					}
				} else {
					Status = RequestStatus.SUCCEEDED;

					if( www.responseHeaders.ContainsKey("SET-COOKIE")){
						// A SET-COOKIE header is stored only if CookieManager accepts its format,
						// and otherwise it is logged and ignored.
						if(Singleton<CookieManager>.I.IsValidCookie(www.responseHeaders["SET-COOKIE"])){
							CookieManager.SetCookie(www.responseHeaders["SET-COOKIE"]);
						}else{
							Debug.LogError( "is invalid cookie format");
						}
					}

                    // Images read from the local cache are not written back into it.
                    if (RequestFileType == RequestType.IMAGE && !isCache)
                    {
                        // 画像キャッシュの内部にキャッシュを書き込む処理
                        Debug.Log(www.bytes);
                        ImageCache.writeCache(URL, www.bytes, null);

                    }
					
					// wwwResponce takes precedence, and the JSON callback runs only when no raw
					// callback was given.
					if (wwwResponce != null) {
						wwwResponce.Invoke(www, www.bytes);
					} else if (wwwJsonResponce != null) {
						string text = www.text;
						Debug.LogWarning("JSONResponce:" + text);
                        if(text == "[]"){
							// An empty JSON array yields a new instance for reference types and
							// default(T) for value types, instead of being deserialized.
							T responceData = default(T) == null ? System.Activator.CreateInstance<T>() : default(T);
							wwwJsonResponce.Invoke(www, responceData);
                        }else{
							T responceData =  JSONSerializer.Deserialize<T> (text);
							wwwJsonResponce.Invoke(www, responceData);
						}
						

					} 
					// Breaking here skips the retryCount decrement and ends the coroutine after a
					// success.
					break;
				}
			} while (retryCount-- > 0);
		}
	
		/// <summary>
		/// Creates the request form data.
		/// </summary>
		/// <returns>The request form data.</returns>
		/// <param name="postData">Post data.</param>
		public WWWForm CreateRequestFormData(object postData)
		{
			
			// A null postData gives no form, so Request sends a GET without a body.
			if (postData == null) {
				return null;
			}
			
			WWWForm wwwForm = new WWWForm();
			if (postData is Hashtable) {
				// Every value is converted with ToString, so each entry needs a non-null value.
				foreach (DictionaryEntry param in postData as Hashtable) {
					string data= param.Value.ToString();
					wwwForm.AddField(param.Key.ToString(), data);
				}
			} else {
				// Objects other than a Hashtable are posted as one field for each public field,
				// named after the field and holding its ToString value.
				FieldInfo[] fields = postData.GetType().GetFields();
				foreach (FieldInfo field in fields) {
					wwwForm.AddField(field.Name, field.GetValue(postData).ToString());
				}
			}
			return wwwForm;
		}
		#endregion
		

		/// <summary>
		/// To destroy.
		/// </summary>
		public void ToDestroy()
		{
			// Disposes the current WWW and clears the reference so it is not reused.
			www.Dispose();
			www = null;
		}
		
		
	}
}
