/*
 * Takes a single location fix through Unity's location service as a coroutine and exposes the
 * result through CurrentStatus, Latitude and Longitude. A caller starts StartAcquiringLocation and
 * can then yield on IsCompleted, which polls once a second until the status leaves ACQUIRING.
 */
using System.Collections;
using UnityEngine;

public class LocationManager : Singleton<LocationManager>
{
	private const int time_out_secound = 30;	

	public enum STATUS
	{
		NONE = -1,
		ACQUIRING,
		TIME_OUT,
		FAILED,
		COMPLETE
	}

	[SerializeField]
	private float m_Latitude = 0.0f;
	[SerializeField]
	private float m_Longitude = 0.0f;

	[SerializeField]
	private STATUS m_CurrentStatus = STATUS.NONE;
	private const float desiredAccuracyInMeters = 50.0f;	


	public STATUS CurrentStatus
	{
		get{ return  m_CurrentStatus;}
		private set{ m_CurrentStatus = value;}
	}

	public float Latitude{
		get{return m_Latitude;}
		private set{m_Latitude = value;}
	}

	public float Longitude{
		get{return m_Longitude;}
		private set{m_Longitude = value;}
	}

	protected override void Initialize()
	{
	}

	void Start ()
	{
	}

    /// <summary>
    /// 現在地取得を開始
    /// 取得完了後Coroutineも終了します。
    /// </summary>
	public IEnumerator StartAcquiringLocation()
	{
		// Coordinates reset to zero, so a timeout or failure leaves 0,0 rather than an earlier
		// fix.
		Latitude = 0.0f;
		Longitude = 0.0f;

		CurrentStatus = STATUS.ACQUIRING;
		Input.location.Start(desiredAccuracyInMeters);
	
		// Waits up to 30 one-second polls for the service to leave Initializing.
		int maxWait = time_out_secound;
		while(Input.location.status == LocationServiceStatus.Initializing && maxWait > 0)
		{
			yield return new WaitForSeconds(1);
			maxWait--;
		}
    
		// This is true whenever the countdown reached 0, even if the service finished during the
		// last wait.
		if(maxWait < 1)
		{
			Debug.LogError("LocationManger\tStatus\tTimeOut");
			CurrentStatus = STATUS.TIME_OUT;
			yield break;
		}

		// Any status other than Failed falls through and reads lastData.
		if(Input.location.status == LocationServiceStatus.Failed)
		{
			Debug.LogError("LocationManger\tStatus\tFailed");
			CurrentStatus = STATUS.FAILED;
			yield break;
		}

		Latitude = Input.location.lastData.latitude;
		Longitude = Input.location.lastData.longitude;

		Input.location.Stop();

		CurrentStatus = STATUS.COMPLETE;

	}

	public YieldInstruction IsCompleted()
	{
		return StartCoroutine(WaitCompleteAcquringLocation());
	}

	/// <summary>
	/// 現在地取得の完了までCoroutineを止めるのに利用する。
	/// 取得開始Coroutineが完了後にCoroutineを終了するので
	/// このCoroutine自体は自分でkillしてください。
	/// </summary>
	IEnumerator WaitCompleteAcquringLocation()
	{
		while(CurrentStatus == STATUS.ACQUIRING)
		{
			yield return new WaitForSeconds(1);
		}

	}

	/// <summary>
	/// Joins the two coordinates' default ToString forms, so the text depends on the current
	/// culture's number format and is "00" before any fix.
	/// </summary>
	public string GenerateLocationDataHash()
	{
		return MD5.GenerateHash(Latitude.ToString() + Longitude.ToString());
	}
}
