// Stand-in of the native network bridge (the Android build's Java plug-in): device values, Google sign-in and Play Games, push registration.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// A device with one Google account, signed in to nothing, and no Google Play services. The fields are the stand-in
/// device's settings.
/// </summary>
public static class NetworkNative
{
	/// <summary>The app version sent as "apv" on every request; the default is the version the server stand-in accepts.</summary>
	public static string VersionName = "1.0.0";

	public static string DeviceId = "standin-device-0001";

	public static string UserAgent = "Mozilla/5.0 (Linux; Android 4.4.2; stand-in) AppleWebKit/537.36 (KHTML, like Gecko) Mobile Safari/537.36";

	/// <summary>The device's Google account (null: none) and the key the device gives the app for it.</summary>
	public static string GoogleAccount = "player@gmail.com";

	public static string GoogleAccountKey = "standin-google-key-0001";

	public static string getNativeVersionName()
	{
		return VersionName;
	}

	public static string getUniqueDeviceId()
	{
		return DeviceId;
	}

	public static string getDefaultUserAgent()
	{
		return UserAgent;
	}

	/// <summary>Returns the device's Google accounts (the game's GoogleAccountsModel, which this assembly, built before
	/// the game's, makes by name): GoogleAccount alone; null without one.</summary>
	public static dynamic getGoogleAccounts()
	{
		Native.Calls.Add("getGoogleAccounts");
		if (GoogleAccount == null) return null;
		var game = Assembly.Load("Assembly-CSharp");
		Type type = game.GetType("GoogleAccountModel");
		object account = Activator.CreateInstance(type), model = Activator.CreateInstance(game.GetType("GoogleAccountsModel"));
		type.GetField("name").SetValue(account, GoogleAccount);
		type.GetField("key").SetValue(account, GoogleAccountKey);
		var accounts = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(type));
		accounts.Add(account);
		model.GetType().GetField("googleAccounts").SetValue(model, accounts);
		model.GetType().GetField("deviceId").SetValue(model, DeviceId);
		return model;
	}

	public static bool isGooglePlayServicesAvailable()
	{
		return false;
	}

	public static bool isGooglePlayServicesConnected()
	{
		return false;
	}

	public static void setHost()
	{
		Native.Calls.Add("setHost");
	}

	public static void setSidToken(string token)
	{
		Native.Calls.Add("setSidToken");
	}

	public static void createRegistrationId()
	{
		// No push service: no registration id comes back.
		Native.Calls.Add("createRegistrationId");
	}

	public static void unlockAchievement(object achievement)
	{
		Native.Calls.Add("unlockAchievement");
	}

	public static void unlockAchievements(IEnumerable achievements)
	{
		Native.Calls.Add("unlockAchievements");
	}
}
