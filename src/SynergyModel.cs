/*
 * Serializable record of a synergy's status, material, up rate and count.
 */
using System;

[Serializable]
public class SynergyModel
{
	public int status;

	public int material;

	public int upRate;

	public int count;
}
