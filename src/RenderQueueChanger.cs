/*
 * On Awake, puts this renderer's material into the serialized render queue.
 */
using UnityEngine;

public class RenderQueueChanger : MonoBehaviour {
	[SerializeField] private int renderqueue = 3000;
	
	void Awake(){
		renderer.material.renderQueue = renderqueue;
	}
}
