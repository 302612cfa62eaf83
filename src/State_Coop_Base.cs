/*
 * Base for the co-op states, each run by CoopManager as its Owner.
 */
using UnityEngine;

public abstract class State_Coop_Base : State<CoopManager> {
}
