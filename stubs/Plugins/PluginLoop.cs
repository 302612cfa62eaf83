// Helper of the plug-in stand-ins (no plug-in of its own): a hidden object whose Update runs the stand-ins' per-frame work and hands work queued by other threads to the main thread.
using System;
using System.Collections.Concurrent;
using UnityEngine;

internal class PluginLoop : MonoBehaviour
{
	static PluginLoop current;
	static readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();

	/// <summary>Raised once a frame on the main thread, before the queued work.</summary>
	internal static event Action Frame;

	/// <summary>Counts the hidden objects made; a new one means the host destroyed everything and started again.</summary>
	internal static int Generation;

	/// <summary>Creates the hidden object if there is none (again after the host destroyed everything). Main thread only.</summary>
	internal static void Ensure()
	{
		if (current != null) return;
		var go = new GameObject("PluginLoop");
		go.hideFlags = HideFlags.HideAndDontSave;
		DontDestroyOnLoad(go);
		current = go.AddComponent<PluginLoop>();
		Generation++;
	}

	/// <summary>Queues work for the main thread; any thread may call it.</summary>
	internal static void Post(Action action)
	{
		queue.Enqueue(action);
	}

	void Update()
	{
		if (Frame != null) Frame();
		Action action;
		// An exception ends this frame's share (the loop logs it); the rest runs next frame, in order.
		while (queue.TryDequeue(out action)) action();
	}
}
