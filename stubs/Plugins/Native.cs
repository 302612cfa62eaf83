// Stand-in of the native platform bridge (the Android build's Java plug-ins): billing, analytics, install referrer, store and OS calls.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A device with no store account: billing answers unpaid through the ShopReceiver callbacks a cancelled purchase
/// uses. The fields are the stand-in device's settings; ApprovePurchases is set by tests only.
/// </summary>
public static class Native
{
	public const string PAGE_ERROR = "error";
	public const string PAGE_OP = "op";
	public const string PAGE_TALK = "talk";
	public const string PAGE_TUT = "tutorial";

	/// <summary>The device's id, posted as "tid".</summary>
	public static string UUID = "00000000-0000-4000-8000-000000000001";

	/// <summary>Name of the GameObject that the billing answers are sent to, as the plug-in's UnitySendMessage does.</summary>
	public static string ReceiverName = "ShopReceiver";

	/// <summary>The SKU details the store answers with: no store, so no prices.</summary>
	public static string SkuDetailsJson = "{\"ItemList\":[]}";

	/// <summary>Set by tests only: a purchase then answers paid with its product id.</summary>
	public static bool ApprovePurchases;

	/// <summary>Every call made to the native bridges, e.g. "RequestPurchase gold100", oldest first.</summary>
	public static readonly List<string> Calls = new List<string>();

	public static string GetUUID()
	{
		return UUID;
	}

	public static void RequestPurchase(string productName, string productId, string url)
	{
		Calls.Add("RequestPurchase " + productName);
		// An empty item id is what ShopReceiver.buyItem gets when a purchase did not go through.
		Answer("buyItem", ApprovePurchases ? productId : string.Empty);
	}

	public static void RestorePurchasedItem(bool autoRestore)
	{
		// Nothing was bought, so there is nothing to restore and no answer.
		Calls.Add("RestorePurchasedItem " + autoRestore);
	}

	public static void GetSkuDetails()
	{
		Calls.Add("GetSkuDetails");
		Answer("ReceiveItemPriceData", SkuDetailsJson);
	}

	/// <summary>Returns the install referrer (UserFromAttributeData); null, as the app was not installed through a referral.</summary>
	public static dynamic GetInstallReferrer()
	{
		Calls.Add("GetInstallReferrer");
		return null;
	}

	public static void TrackPageView(string page, string name)
	{
		Calls.Add("TrackPageView " + page + " " + name);
	}

	public static void PublishInstallToFacebook()
	{
		Calls.Add("PublishInstallToFacebook");
	}

	public static void RequestCheckReferrerSendToAppBrowser()
	{
		Calls.Add("RequestCheckReferrerSendToAppBrowser");
	}

	public static void LaunchMyselfMarket()
	{
		Calls.Add("LaunchMyselfMarket");
	}

	public static void goDeveloperSite()
	{
		Calls.Add("goDeveloperSite");
	}

	public static void goGooglePlayGamesSignIn()
	{
		// No Google account on the device: the sign-in never completes.
		Calls.Add("goGooglePlayGamesSignIn");
	}

	public static void applicationQuit()
	{
		Calls.Add("applicationQuit");
	}

	public static void unlockOrientation()
	{
		Calls.Add("unlockOrientation");
	}

	public static void OpenLocationSetting()
	{
		Calls.Add("OpenLocationSetting");
	}

	/// <summary>Delivers an answer as UnitySendMessage does: on a later frame, and to nobody when no object has the receiver's name.</summary>
	private static void Answer(string method, string value)
	{
		PluginLoop.Ensure();
		PluginLoop.Post(() =>
		{
			GameObject receiver = GameObject.Find(ReceiverName);
			if (receiver != null)
			{
				receiver.SendMessage(method, value);
			}
		});
	}
}
