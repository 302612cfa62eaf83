/*
 * Frog monster tuning for bubble range and count, bomb-bubble chance and sleep turns, recovery and
 * bubble HP.
 */
using UnityEngine;

public class FrogParameter : MonsterParameter
{
	public float BubbleMaxRange = 7f;
	public int BubbleCount = 10;
	public float BombBubblePercent = 50f;
	public int SleepTurnCount = 3;
	public int SleepRecoveryPoints = 100;
	public int SleepingBubbleMaxHP = 1000;
}
