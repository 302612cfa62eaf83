// Stand-in of the Unity engine: YieldInstruction, Coroutine, the Wait* instructions and AsyncOperation.
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal bool done;
		internal object waitingFor;     // current yield value
		internal float resumeAt;        // for WaitForSeconds, in Time.time
		internal Coroutine waiter;      // the coroutine that yielded this one
		internal int frame;             // Time.frameCount of the last step
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		internal bool done;
		internal float progressValue;
		internal bool activation = true;
		public bool isDone { get { return done; } }
		public float progress { get { return progressValue; } }
		public bool allowSceneActivation { get { return activation; } set { activation = value; } }
	}
}
