/*
 * Serializable data for one camera cut: candidate animated objects, one of which is instantiated
 * per play, and timed events whose action names the player dispatches as messages.
 */
using UnityEngine;
using System.Collections.Generic;

// 一つ分のカメラアニメーションのデータ
[System.Serializable]
public class CameraAnimeCut{
    [SerializeField]
    public string m_name = string.Empty; // カメラアニメ名
    
	[SerializeField]
	public List<GameObject> m_dataList = new List<GameObject>();

	[System.Serializable]
	public class Event
	{
		[SerializeField]
		public float time;
		[SerializeField]
		public string action=string.Empty;
		[SerializeField]
		public string arg=string.Empty;
	}
	[SerializeField]
	public List<Event> m_eventList = new List<Event>();  // イベントキー

	public enum GUIState{
		Idle,
		Delete,
		MoveUp,
		MoveDown,
		Max
	}
}
