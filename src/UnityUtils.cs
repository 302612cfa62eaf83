using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class UnityUtils {
	/// <summary>
	/// Resize particle sizes according to object scale
	/// </summary>
	public static void ResizeParticleSize(
		this GameObject obj) {

		// This includes a ParticleSystem on obj itself, and skips those on inactive objects.
		var particles = obj.GetComponentsInChildren<ParticleSystem>();
		var parent_transform = obj.transform;

		foreach (var prtl in particles) {
			
			// null check
			if (prtl == null) {
				continue;
			}

			// set child transform to clean state
			if (prtl.transform != parent_transform) {
				prtl.transform.localScale = Vector3.one;
			}

			// resize according to object scale
			var prtl_lossy_scl = prtl.transform.lossyScale;
			// Only the x and y scales are averaged, and z is ignored. For example, startSize 1
			// with lossyScale (2, 4, z) becomes 3. Each call multiplies the current startSize
			// again.
			var new_size = prtl.startSize * ((prtl_lossy_scl.x + prtl_lossy_scl.y) / 2.0f);
			// The assignment is skipped when the average scale leaves the size unchanged, for
			// example when the scale is 1.
			if (Mathf.Abs(prtl.startSize - new_size) > float.Epsilon) {
				prtl.startSize = new_size;
			}
		}
	}

    /// <summary>
    /// Finds the specified game object.
    /// </summary>
    /// <param name="name">The name of the game object.</param>
    /// <param name="enforceExisting">If set to <c>true</c>, an exception is thrown if no object with the specified name was found on the scene.</param>
    public static GameObject FindGameObject(string name, bool enforceExisting = false) {
        GameObject obj = GameObject.Find(name);
        // Unity's bool conversion treats destroyed objects as missing. GameObject.Find only finds
        // active objects.
        if (enforceExisting && !obj) {
            string message = string.Format("The game object `{0}' not found on the scene.", name);
            throw new InvalidOperationException(message);
        }
        return obj;
    }

    /// <summary>
    /// Loads the specified asset from the Resources directory.
    /// </summary>
    /// <param name="path">The path to the asset relative to the Resources directory.</param>
    /// <param name="type">The type of the asset to find.</param>
    /// <param name="enforceExisting">If set to <c>true</c>, an exception is thrown if no asset with the specified name was found.</param>
    public static UnityEngine.Object LoadAsset(string path, Type type, bool enforceExisting = false) {
        // Resources.Load returns null when the path is absent or the asset does not match the
        // type.
        UnityEngine.Object asset = Resources.Load(path, type);
        if (enforceExisting && !asset) {
            string message = string.Format("The asset `{0}' not found in the Resources directory.", path);
            throw new InvalidOperationException(message);
        }
        return asset;
    }

    /// <summary>
    /// Loads the specified asset from the Resources directory.
    /// </summary>
    /// <param name="path">The path to the asset relative to the Resources directory.</param>
    /// <param name="enforceExisting">If set to <c>true</c>, an exception is thrown if no asset with the specified name was found.</param>
    public static T LoadAsset<T>(string path, bool enforceExisting = false) where T : UnityEngine.Object {
        return (T)LoadAsset(path, typeof(T), enforceExisting);
    }

    /// <summary>
    /// Gets the component of the specified type attached to this game object.
    /// </summary>
    public static T GetComponent<T>(this GameObject go, bool enforceExisting = false) where T : Component {
        T comp = go.GetComponent<T>();
        if (enforceExisting && !comp) {
            string message = string.Format("The component `{0}' not found in the game object `{1}'.", typeof(T), go);
            throw new InvalidOperationException(message);
        }
        return comp;
    }

    /// <summary>
    /// Gets the component of the specified type attached to this component.
    /// </summary>
    public static T GetComponent<T>(this Component component, bool enforceExisting = false) where T : Component {
        return GetComponent<T>(component.gameObject, enforceExisting);
    }

    /// <summary>
    /// Returns the game objects of the specified components.
    /// </summary>
    /// <typeparam name="TSource">The components with GameObjects.</typeparam>
    /// <returns>The game objects of the specified components.</returns>
    public static IEnumerable<GameObject> GameObjects<TSource>(
        this IEnumerable<TSource> source) where TSource : Component {
        return source.Select(component => component.gameObject);
    }

    /// <summary>
    /// Returns the components of the specified game objects.
    /// </summary>
    /// <typeparam name="TResult">The components found.</typeparam>
    /// <returns>The components of the specified game objects.</returns>
    public static IEnumerable<TResult> Components<TResult>(
        this IEnumerable<GameObject> source) where TResult : Component {
        // Only the first component of TResult per object is taken, and objects without one are
        // dropped.
        return source
            .Select((item) => new {
                go = item,
                component = item.GetComponent<TResult>()
            })
            .Where(a => a.component != null)
            .Select(a => a.component);
    }

	/// <summary>
	/// Returns all of this game object's components whose implementations are bound
	/// to specified interface.
	/// </summary>
	/// <param name="go">The game object to get the components from.</param>
	/// <typeparam name="TResult">The interface type of components whose implementations to find.</typeparam>
	/// <returns>Interface implementations whose types matches the type parameter.</returns>
	public static IEnumerable<TResult> Interfaces<TResult>(
		this GameObject go) where TResult : class, IComponentInterface {
		return
			go.GetComponents(typeof(TResult))
				.Where(c => c != null)
				.Select(c => c as TResult);
	}

	/// <summary>
	/// Returns all of this game component's components whose implementations are bound
	/// to specified interface.
	/// </summary>
	/// <param name="component">The component's components to get.</param>
	/// <typeparam name="TResult">The interface type of components whose implementations to find.</typeparam>
	/// <returns>Interface implementations whose types matches the type parameter.</returns>
    public static IEnumerable<TResult> Interfaces<TResult>(
        this Component component) where TResult : class, IComponentInterface {
        return
            component.GetComponents(typeof(TResult))
                .Where(c => c != null)
                .Select(c => c as TResult);
    }

    /// <summary>
    /// Returns only those items which are not null.
    /// </summary>
    public static IEnumerable<TSource> Existing<TSource>(
        this IEnumerable<TSource> source) where TSource : UnityEngine.Object {
        // The Unity bool conversion also drops destroyed objects, not just null references.
        return source.Where(item => item);
    }

    /// <summary>
    /// Returns those items which are active in the scene's game object hierarchy.
    /// </summary>
    public static IEnumerable<GameObject> ActiveInHierarchy(
        this IEnumerable<GameObject> source) {
        return source.Where(item => item.activeInHierarchy);
    }

    /// <summary>
    /// Returns those items whose own active state is set.
    /// </summary>
    public static IEnumerable<GameObject> ActiveSelf(
        this IEnumerable<GameObject> source) {
        return source.Where(item => item.activeSelf);
    }

	/// <summary>
	/// Returns the same set of elements in a random order.
	/// </summary>
	public static IEnumerable<TSource> Shuffle<TSource>(
		this IEnumerable<TSource> source) {
		// OrderBy draws one random key per element. The ordering is deferred, so every enumeration
		// yields a new order.
		return source.OrderBy(item => UnityEngine.Random.value);
	}

	/// <summary>
	/// Returns a random number of elements, between the specified bounds,
	/// from the start of a specified sequence.
	/// </summary>
	public static IEnumerable<TSource> TakeAtRandom<TSource>(
		this IEnumerable<TSource> source,
		int minCount, int maxCount) {
		// The int Range excludes its maximum, hence the +1. Min 2 and max 4 gives 2, 3 or 4 items,
		// or fewer if the sequence is shorter.
		return source.Take(UnityEngine.Random.Range(minCount, maxCount + 1));
	}

	/// <summary>
	/// Returns a random element from a specified sequence.
	/// </summary>
	public static TSource Choose<TSource>(this IEnumerable<TSource> source,
		System.Random random = null) {
		var arr = source.ToArray();
		if (random != null) {
			// Next() is non-negative, so the modulo gives an index in [0, Length). An empty
			// sequence throws in both branches.
			return arr[random.Next()%arr.Length];
		}
		return arr[UnityEngine.Random.Range(0, arr.Length)];
	}

	/// <summary>
	/// Waits until the previous coroutine had finished or immediately
	/// if the coroutine failed to start.
	/// </summary>
	public static YieldInstruction WaitForCoroutine(
		this MonoBehaviour self, YieldInstruction coroutine) {
		return InvokeAfterCoroutine(self, coroutine, () => {});
	}

	/// <summary>
	/// Waits until all the specified coroutines have finished or immediately
	/// even if some failed to start.
	/// </summary>
	public static YieldInstruction WaitAll(
		this MonoBehaviour self, IEnumerable<YieldInstruction> coroutines) {
		// The instructions are yielded one after another. Coroutines already running overlap, so
		// the wait ends when the last of them finishes.
		return self.WaitForCoroutine(
			self.StartCoroutine(WaitAllImpl(coroutines)));
	}

	/// <summary>
	/// Waits until all the specified coroutines have finished or immediately
	/// even if some failed to start.
	/// </summary>
	public static YieldInstruction WaitAll(
		this MonoBehaviour self, params YieldInstruction[] coroutines) {
		return WaitAll(self, (IEnumerable<YieldInstruction>)coroutines);
	}

    /// <summary>
    /// Waits while the specified condition holds true.
    /// </summary>
    public static YieldInstruction WaitWhile(
        this MonoBehaviour self, Func<bool> condition)
    {
        // The named argument binds to the private iterator WaitWhile(Func<bool>), not to this
        // extension, which needs self.
        return self.StartCoroutine(WaitWhile(condition: condition));
    }

    /// <summary>
    /// Waits until the specified condition holds true.
    /// </summary>
    public static YieldInstruction WaitUntil(
        this MonoBehaviour self, Func<bool> condition)
    {
        return self.WaitWhile(condition: () => !condition());
    }

	/// <summary>
	/// Waits until the specified condition holds true or timeout happens.
	/// </summary>
	public static YieldInstruction WaitUntilOrTimeout(
		this MonoBehaviour self,
		Func<bool> condition,
		float timeout,
		Action onTimeout
	) {
		// With start null, the result never arrives. The coroutine ends when condition becomes
		// true or when the timeout fires onTimeout.
		return self.InvokeWithRetry(
			start: null,
			update: () => !condition(),
			timeout: timeout,
			onTimeout: onTimeout
		);
	}

	//  Invoke()

	/// <summary>
	/// Invokes the specified action as soon as the previous coroutine had finished
	/// or immediately if the coroutine failed to start.
	/// </summary>
	public static YieldInstruction InvokeAfterCoroutine(
		this MonoBehaviour self, YieldInstruction coroutine, Action action) {
		return self.StartCoroutine(InvokeAfter(coroutine, action));
	}

    /// <summary>
    /// Invokes the specified action the specified amount of time later.
    /// </summary>
    public static YieldInstruction InvokeAfterSeconds(
        this MonoBehaviour self, float time, Action action) {
        return InvokeAfterCoroutine(self,
            coroutine: new WaitForSeconds(time),
            action: action
        );
    }

	/// <summary>
	/// Starts invoking the specified action repeatedly while the specified
	/// condition holds true.
	/// </summary>
	public static YieldInstruction InvokeWhile(
		this MonoBehaviour self, Func<bool> condition, Action action) {
		// These two arguments bind to the private iterator overload, not to this extension.
		return self.StartCoroutine(InvokeWhile(condition, action));
	}

	/// <summary>
	/// Starts and stops invoking the specified action repeatedly whenever the
	/// specified condition holds true or false.
	/// </summary>
	public static YieldInstruction InvokeWhenever(
	    this MonoBehaviour self, Func<bool> condition, Action action) {
	    return self.StartCoroutine(InvokeWhenever(condition, action));
	}

    static IEnumerator WaitWhile(Func<bool> condition) {
        while (condition()) {
            // Yielding null waits one frame, so the condition is polled once per frame.
            yield return null;
        }
    }

	static IEnumerator WaitAllImpl(IEnumerable<YieldInstruction> coroutines) {
		foreach (var c in coroutines) {
			yield return c;
		}
	}

	static IEnumerator InvokeAfter(
		YieldInstruction yieldInstruction, Action action) {
		yield return yieldInstruction;
		action();
	}

	static IEnumerator InvokeWhile(
		Func<bool> condition, Action action) {

		// The condition is tested before every call, so a condition already false at start never
		// invokes the action.
		while (condition()) {
			action();
			yield return null;
		}
	}

	static IEnumerator InvokeWhenever(
	    Func<bool> condition, Action action) {

	    while (true) {
            // The action fires once per false-to-true change of the condition, not every frame.
            // The loop never ends on its own, so it stops only when the coroutine is stopped or
            // its behaviour is disabled or destroyed.
            while (!condition()) {
                yield return null;
            }

            action();

            while (condition()) {
                yield return null;
            }
	    }
	}

	//  Retry

	public static Coroutine InvokeWithRetry(
		this MonoBehaviour self,
		Action<Action<bool>> start,
		Func<bool> update,
		Func<bool> onRetry,
		float? timeout = null,
		Action onTimeout = null) {
		return self.StartCoroutine(InvokeWithRetry(
			start, update, onRetry, timeout, onTimeout));
	}

	public static Coroutine InvokeWithRetry(
		this MonoBehaviour self,
		Action<Action<bool>> start,
		Func<bool> update,
		float? timeout = null,
		Action onTimeout = null) {
		return self.InvokeWithRetry(
			start, update, null, timeout, onTimeout);
	}

	public static Coroutine InvokeWithRetry(
		this MonoBehaviour self,
		Action<Action<bool>> start,
		Func<bool> update,
		int maxRetryCount,
		Action abortCallback = null,
		float? timeout = null,
		Action onTimeout = null) {
		// The closure captures retryCount, so the count survives across attempts. With
		// maxRetryCount 2, start runs up to 3 times. With 0 or less there are no retries, and
		// abortCallback runs on the first false result.
		int retryCount = 0;
		return self.InvokeWithRetry
			(start,
			 update,
			 () => {
				  if (retryCount < maxRetryCount) {
					++retryCount;
					return true;
				}
				if (abortCallback != null) {
					abortCallback();
				}
				return false;
				},
			 timeout,
			 onTimeout);
	}

	/// <summary>
	/// Each attempt calls start, then checks once per frame. If update returns false, the coroutine
	/// ends with no callback. If the timeout elapses, onTimeout runs. Once start reports, a false
	/// result may be retried through onRetry, and any other result ends it. When start is null,
	/// only update or the timeout can end it.
	/// </summary>
	static IEnumerator InvokeWithRetry(
		Action<Action<bool>> start,
		Func<bool> update,
		Func<bool> onRetry,
		float? timeout = null,
		Action onTimeout = null) {
		// A null result means start has not reported for this attempt yet. Otherwise it holds
		// bool.ToString output, which is compared against bool.FalseString.
		string result = null;
		do {
			// The start time is reset on every attempt, so the timeout applies to each attempt
			// rather than to the whole retry sequence.
			var startTime = Time.time;
			if (start != null) {
				start(delegate(bool r) {
					result = r.ToString();
				});
			}
			while (true) {
				if (update != null) {
					var updateResult = update();
					if (!updateResult) {
						yield break;
					}
				}
				// Time.time is scaled game time. Because update is checked first, an update
				// returning false in the same frame wins over the timeout.
				if (timeout != null && Time.time - startTime >= timeout.Value) {
					if (onTimeout != null) {
						onTimeout();
					}
					yield break;
				}
				if (result != null) {
					if (onRetry != null
						&& result == bool.FalseString && onRetry()) {
						result = null;
						// Waiting one frame before break means start is not called again in the
						// frame that failed.
						yield return null;
						break;
					}
					yield break;
				}
				yield return null;
			}
		} while (true);
	}
}
