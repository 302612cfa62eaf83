/*
 * Reuses the in-game talk panel's behaviour unchanged under a separate component type.
 */
using UnityEngine;

public class Menu_TalkOutGame : Menu_TalkInGame {
}
