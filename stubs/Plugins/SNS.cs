// Stand-in of the native SNS sharing bridge (mail, Google+, Facebook, LINE, Twitter): a device with none of these apps.
using System;

namespace SNS
{
	public enum INVITATION_MODE
	{
		FRIEND,
		COOP,
	}

	/// <summary>
	/// A post hands the message to the app of its kind; with no such app on the device it fails at once through onError.
	/// </summary>
	public abstract class SNSPostBase
	{
		public INVITATION_MODE invitationMode;

		public string GetHashTag()
		{
			return string.Empty;
		}

		public void Post(string message, Action onSuccess, Action<string> onError)
		{
			Native.Calls.Add(GetType().Name + " Post " + invitationMode);
			onError("No app on this device can share to " + GetType().Name + ".");
		}
	}

	public class Mail : SNSPostBase
	{
	}

	public class GooglePlus : SNSPostBase
	{
	}

	public class Facebook : SNSPostBase
	{
	}

	public class Line : SNSPostBase
	{
	}

	public class Twitter : SNSPostBase
	{
	}
}
