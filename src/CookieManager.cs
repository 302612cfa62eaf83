/*
 * Keeps the session cookie string on the singleton, persists it under one PlayerPrefs key and
 * parses it into a static key-value dictionary for lookups. SetCookie stores, parses and saves in
 * one step. GetCookie reloads the saved string whenever the in-memory one is empty. GetCookieValue
 * builds the dictionary on first use. IsValidCookie parses a candidate into its own dictionary and
 * checks its domain and expiry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CookieManager : Singleton<CookieManager>
{
    private const string COOKIE_KEY_DOMAIN = "domain";
    private const string COOKIE_KEY_EXPIRES = "expires";
    private const string COOKIE_KEY_PATH = "path";
    private const string COOKIE_KEY_PT = "slingshotpt";

    // Cookie文字列
    string m_Cookie = string.Empty;
    // Cookieの文字列
    public string Cookie
    {
        get { return m_Cookie; }
        private set { m_Cookie = value; }
    }

    protected override void Initialize()
    {
        GetCookie();
    }

    public bool IsValidCookie(string rawCookie)
    {
        Dictionary<string,string> dic = new Dictionary<string,string>();
        GenerateCookieDictionary(rawCookie, dic);

        // A cookie with no domain attribute is rejected; the domain must equal the one chosen for
        // the current host type.
        if (!dic.ContainsKey(COOKIE_KEY_DOMAIN))
        {
            Debug.LogError("CookieManager IsValidCookie Error domain is null");
            return false;
        }

        if (!Singleton<CookieManager>.I.GetCookieDomain().Equals(dic[COOKIE_KEY_DOMAIN]))
        {
            Debug.LogError("CookieManager IsValidCookie Error domain is inValid\trowCookieDomain=" + dic[COOKIE_KEY_DOMAIN] + "\tcorrectCookie=" + Singleton<CookieManager>.I.GetCookieDomain() );
            return false;
        }

        DateTime rowCookieExpired;

        // Expiry is optional: a missing or unparseable expires value passes, and only a parsed
        // time earlier than local now rejects.
        if (dic.ContainsKey(COOKIE_KEY_EXPIRES) && DateTime.TryParse(dic[COOKIE_KEY_EXPIRES],out rowCookieExpired ) && DateTime.Now > rowCookieExpired)
        {
            Debug.LogError("CookieManager Error expires over rowCookieExpired="+rowCookieExpired.ToString()+"\tcurrentDateTime="+DateTime.Now.ToString());
            return false;
        }

        return true;
    }

    /// <summary>
    /// DictionaryにCookieを格納
    /// </summary>
    /// <param name="rawCookie"></param>
    /// <param name="dic"></param>
    private static void GenerateCookieDictionary(string rawCookie, Dictionary<string, string> dic)
    {
        // Splits on ';' and then at the first '=', so "a=b=c" gives key a with value b=c, a bare
        // token gets an empty value, and a repeated key keeps its last value. Attributes such as
        // path and domain land in the same dictionary as the cookie pairs.
        string[] cookieValues = rawCookie.Split( new char[]{';'} );

        foreach (string cookieVal in cookieValues)
        {
            if( string.IsNullOrEmpty(cookieVal) ) continue;
            string[] keyValue = cookieVal.Split( new char[]{'='}, 2 );
            dic[ keyValue[0].Trim() ] = keyValue.Length > 1 ? keyValue[1].Trim() : string.Empty;
        }
    }

    private string GetCookieDomain()
    {
        if( Singleton<HTTP>.I.HttpHostType == HTTP_HOST.LOCAL )
        {
            return "localhost";
        }
        else
        {
            return "api.example";
        }
    }

    private static readonly string COOKIE_STORE_KEY = "COOKIE_STORE";
    /// <summary>
    /// Static and never cleared: SetCookie merges new pairs over old ones, so keys from an earlier
    /// cookie remain until overwritten.
    /// </summary>
    private static Dictionary<string, string> cookieDictionary = new Dictionary<string, string>();

    /// <summary>
    /// Cookieを設定
    /// </summary>
    /// <param name="cookie"> Cookieの文字列 </param>
    public static void SetCookie( string cookie)
    {
        Singleton<CookieManager>.I.Cookie = cookie;
        GenerateCookieDictionary(cookie, cookieDictionary);
        // Saved at once so the cookie survives a restart without relying on OnApplicationQuit.
        PlayerPrefs.SetString(COOKIE_STORE_KEY, cookie);
        PlayerPrefs.Save();
    }

    public static bool HasCookie()
    {
        return GetCookie().Length > 0;
    }

    /// <summary>
    /// Cookieを文字列で取得
    /// </summary>
    /// <returns></returns>
    public static string GetCookie()
    {
        if (String.IsNullOrEmpty(Singleton<CookieManager>.I.Cookie) )
        {
            Singleton<CookieManager>.I.Cookie = PlayerPrefs.GetString(COOKIE_STORE_KEY, String.Empty);;
        }
        return Singleton<CookieManager>.I.Cookie;
    }


    /// <summary>
    /// Cookieのkeyからvalueを獲得
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public string GetCookieValue( string name )
    {
        // Built only while empty, so after the first build it changes only through SetCookie.
        if (cookieDictionary.Count <= 0)
        {
            GenerateCookieDictionary(Singleton<CookieManager>.I.Cookie, cookieDictionary);
        }
        // An absent name gives null, not an empty string.
        if( !cookieDictionary.ContainsKey(name) ) return null;
        return cookieDictionary[name];
    }

    /// <summary>
    /// ptのCookieValueを独自名に受け渡し
    /// </summary>
    /// <returns></returns>
    public string getPtCookieName()
    {
        return CookieManager.COOKIE_KEY_PT;
    }

    public string GetPtCookieValue()
    {
        return GetCookieValue(COOKIE_KEY_PT);
    }

    public void OnApplicationQuit()
    {
        PlayerPrefs.SetString(COOKIE_STORE_KEY, Singleton<CookieManager>.I.Cookie);
        PlayerPrefs.Save();
    }
}
