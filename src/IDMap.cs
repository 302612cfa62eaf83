/*
 * Builds a dictionary keyed by each value's own ID, skipping entries equal to the invalid ID and
 * keeping the first of duplicates; Get returns default instead of throwing.
 */
using System.Collections.Generic;

public class IDMap<T_ID, T_VALUE> : Dictionary<T_ID, T_VALUE> where T_ID : System.IComparable where T_VALUE : IDMapValue<T_ID>
{
	private readonly T_ID mInvalidID;

    public IDMap(T_VALUE[] iArray, T_ID iInvalidID) {
		mInvalidID = iInvalidID;
		for (int i = 0; i < iArray.Length; i++) {
			T_ID id = iArray[i].GetID ();
			if (id.CompareTo (mInvalidID) == 0) {
				continue;
			}
			if (ContainsKey (id))
			{
				continue;
			}
			Add(id, iArray[i]);
		}
	}

    public T_VALUE Get(T_ID iID)
    {
        T_VALUE rValue;
        if (!TryGetValue(iID, out rValue))
        {
            rValue = default(T_VALUE);
        }
        return rValue;
    }
}
