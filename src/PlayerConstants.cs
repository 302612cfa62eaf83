/*
 * Fixed player slot ids 0 to 3 for co-op play. Slots 0 and 2 belong to the host and slots 1 and 3
 * to the guest, and the helpers test which side an id belongs to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;


public class PlayerConstants : MonoBehaviour
{

	/// <summary>
	/// These copy the const ids declared below. Consts are compile-time values, so the later
	/// declaration does not matter.
	/// </summary>
	public static readonly int PLAYER_ID_1st = FirstPlayerId;
	public static readonly int PLAYER_ID_2nd = SecondPlayerId;
	public static readonly int RESERVER_ID_1st = ThirdPlayerId;
	public static readonly int RESERVER_ID_2nd = FourthPlayerId;
	
	/// <summary>
	/// Each access runs the iterator anew and yields 0 then 2.
	/// </summary>
	public static IEnumerable<int> HostPlayerIds
	{
		get {
			yield return FirstPlayerId;
			yield return ThirdPlayerId;
		}
	}
	public static IEnumerable<int> GuestPlayerIds
	{
		get {
			yield return SecondPlayerId;
			yield return FourthPlayerId;
		}
	}
	public const int FirstPlayerId = 0;
	public const int SecondPlayerId = 1;
	public const int ThirdPlayerId = 2;
	public const int FourthPlayerId = 3;
	
	public static IEnumerable<int> GetPlayerIdsForUser(CoopUserEntryType entryType)
	{
		if (entryType == CoopUserEntryType.Host)
		{
			return HostPlayerIds;
		}
		else if (entryType == CoopUserEntryType.Guest)
		{
			return GuestPlayerIds;
		}
		else
		{
			// Any entry type other than Host or Guest throws here, so IsUserPlayerId throws for
			// such values as well.
			throw new System.InvalidOperationException();
		}
	}
	
	public static bool IsHostPlayerId(int id)
	{
		return HostPlayerIds.Any(x => x == id);
	}
	
	public static bool IsGuestPlayerId(int id)
	{
		return GuestPlayerIds.Any(x => x == id);
	}
	
	public static bool IsUserPlayerId(CoopUserEntryType entryType, int id)
	{
		return GetPlayerIdsForUser(entryType).Any(x => x == id);
	}
    
}
