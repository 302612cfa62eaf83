/*
 * Checks that InputManager drops touches while any lock key is held, and that a key locked twice
 * must be unlocked twice. After each change to the locks, one tap is sent and three frames run.
 */
using UnityEngine;
using Xunit;

public class InputLockTests
{
	[Fact]
	public void TouchesReachTheGameOnlyOnceEveryKeyThatLockedInputHasUnlockedIt()
	{
		UnityHost.Reset();
		UnityHost.RegisterScene("Battle", () => Scenes.Add<InputManager>(Scenes.Obj("InputManager")));
		UnityHost.LoadFirstScene("Battle");
		var input = InputManager.I;
		int touches = 0;
		input.TouchDown = pos => touches++;
		System.Action tap = () => { UnityHost.Tap(new Vector2(100f, 200f)); UnityHost.RunFrames(3); };

		// The battle locks between phases, and a character's damage state locks with itself as the key.
		var damageState = new object();
		input.InputLock.Lock("LOCK_BETWEEN_PHASES");
		input.InputLock.Lock(damageState);
		input.InputLock.Lock(damageState);
		tap();
		input.InputLock.Unlock(damageState);
		tap();

		// One damage lock and the phase lock are still held, so both taps were dropped.
		Assert.Equal(0, touches);

		input.InputLock.Unlock("LOCK_BETWEEN_PHASES");
		tap();

		Assert.Equal(1, touches);
	}
}
