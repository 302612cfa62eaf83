/*
 * Tracks a two-finger pinch with a four-state machine and can apply a uniform scale to a target
 * transform. INIT clears the stored positions and jumps to INPUT. INPUT's Update waits until
 * Enable is set and at least two touches exist, records them and switches to MOVE. MOVE keeps
 * feeding touch positions until a finger lifts or Enable is cleared, and END then returns to INIT.
 * All positions pass through SetPosInput, and the distance getters and OnGUI read the stored
 * pairs.
 */
using UnityEngine;

public class Pinch : MonoBehaviour {

	public enum PINCH_STATE{
		INIT,
		INPUT,
		MOVE,
		END
	};

	private StateManager<PINCH_STATE, Pinch> m_StateManager;
	[SerializeField] private bool m_Enable = false;
	/// <summary>
	/// m_InputPos holds the latest two touch positions, and m_FirstPos holds the sample before it
	/// (or the same sample on the first touch).
	/// </summary>
	private Vector2[] m_InputPos = new Vector2[2];
	private Vector2[] m_FirstPos = new Vector2[2];

	[SerializeField] private Transform m_TargetTrans = null;
	void Start () {
		m_StateManager = new StateManager<PINCH_STATE, Pinch>();

		m_StateManager.AddState(PINCH_STATE.INIT, typeof(Pinch_State_Init), this);
		m_StateManager.AddState(PINCH_STATE.INPUT, typeof(Pinch_State_Input), this);
		m_StateManager.AddState(PINCH_STATE.MOVE, typeof(Pinch_State_Move), this);
		m_StateManager.AddState(PINCH_STATE.END, typeof(Pinch_State_End), this);
		
		StateChange(PINCH_STATE.INIT);
	}
	//*********************************************
	// 各ステートへの処理のように使います
	//

	public void ResetValue(){
		m_InputPos[0] = Vector2.zero;
		m_InputPos[1] = Vector2.zero;
		m_FirstPos[0] = Vector2.zero;
		m_FirstPos[1] = Vector2.zero;
	}

	/// <summary>
	/// On the first touch both pairs get the same points, and after that m_FirstPos takes the
	/// previous input. For example, (10,0),(30,0) then (5,0),(35,0) gives spreads of 20 and 30, so
	/// GetDisPer returns 1.5.
	/// </summary>
	public void SetPosInput(Vector2 pos0, Vector2 pos1){
		// A zero first position is treated as no touch and clears both pairs, so the next call
		// counts as a first touch again.
		if(pos0 == Vector2.zero){
			ResetValue();
			return;
		}

		if(m_FirstPos[0] == Vector2.zero){
			m_FirstPos[0] = pos0;
			m_FirstPos[1] = pos1;
		}else{
			m_FirstPos[0] = m_InputPos[0];
			m_FirstPos[1] = m_InputPos[1];
		}

		m_InputPos[0] = pos0;
		m_InputPos[1] = pos1;
	}

	//*********************************************

	//*********************************************
	// ステート用
	//
	public PINCH_STATE CurrentState{
		get{ return m_StateManager.CurrentStateNo; }
	}

	public void StateChange(PINCH_STATE state){
		m_StateManager.Change(state);
	}
	//*********************************************


	//*********************************************
	// コントロール
	// 
	public void SetScale(float scale){
		if(m_TargetTrans == null)return;
		m_TargetTrans.localScale = new Vector3(scale,scale,1.0f);
	}


	public float GetDistance(int elem){
		return Vector2.Distance(m_FirstPos[elem], m_InputPos[elem]);
	}

	/// <summary>
	/// elem 0 gives the spread of the earlier pair; any other value gives the spread of the current
	/// pair.
	/// </summary>
	public float GetDistanceElem(int elem){
		if(elem == 0)return Vector2.Distance(m_FirstPos[0], m_FirstPos[1]);
		return Vector2.Distance(m_InputPos[0], m_InputPos[1]);
	}

	/// <summary>
	/// If the two earlier positions coincide, the float division returns Infinity or NaN.
	/// </summary>
	public float GetDisPer(){
		return GetDistanceElem(1) / GetDistanceElem(0);
	}
	
	// 描画用
	void OnGUI(){
		if(CurrentState != PINCH_STATE.MOVE)return;
		
		Vector2[] pos1 = new Vector2[2];
		Vector2[] pos2 = new Vector2[2];
		
		// The fingers are ordered by the earlier x, so box "0" always follows the leftmost finger
		// from its earlier to its current position.
		if(m_FirstPos[0].x < m_FirstPos[1].x){
			pos1[0] = m_FirstPos[0];
			pos1[1] = m_InputPos[0];
			
			pos2[0] = m_FirstPos[1];
			pos2[1] = m_InputPos[1];
		}else{
			pos1[0] = m_FirstPos[1];
			pos1[1] = m_InputPos[1];
			
			pos2[0] = m_FirstPos[0];
			pos2[1] = m_InputPos[0];
		}
		
		GUI.Box(new Rect(pos1[0].x, pos1[0].y, pos1[1].x - pos1[0].x, pos1[0].y - pos1[1].y), "0");
		GUI.Box(new Rect(pos2[0].x, pos2[0].y, pos2[1].x - pos2[0].x, pos2[0].y - pos2[1].y), "1");
	}

	//*********************************************



	public bool Enable{
		set { m_Enable = value; }
		get { return m_Enable; }
	}
	
}















class Pinch_State_Init : State<Pinch>{
	public override void OnEnter(){
		Owner.ResetValue();
		// Changing state inside OnEnter chains straight through, so END→INIT→INPUT happens within
		// one Change call.
		Owner.StateChange(Pinch.PINCH_STATE.INPUT);
	}
	
	public override void OnExit(){
	}
}

class Pinch_State_Input : State<Pinch>{
	public override void OnEnter(){
	}

	public override void OnExit(){
	}

	void Update () {
		if(!Owner.Enable)return;
		
		if(Input.touchCount >= 2){
			
			Vector2 pos0 = Input.GetTouch(0).position;
			Vector2 pos1 = Input.GetTouch(1).position;
			
			Owner.SetPosInput(pos0, pos1);
			Owner.StateChange(Pinch.PINCH_STATE.MOVE);
		}
	}
}

class Pinch_State_Move : State<Pinch>{
	public override void OnEnter(){
	}

	public override void OnExit(){
	}

	void Update () {
		if(!Owner.Enable){
			Owner.StateChange(Pinch.PINCH_STATE.END);
			return;
		}
		
		if(Input.touchCount >= 2){
			
			Vector2 pos0 = Input.GetTouch(0).position;
			Vector2 pos1 = Input.GetTouch(1).position;
			
			Owner.SetPosInput(pos0, pos1);
		}else{
			Owner.StateChange(Pinch.PINCH_STATE.END);
		}
	}
}

class Pinch_State_End : State<Pinch>{
	public override void OnEnter(){
		Owner.StateChange(Pinch.PINCH_STATE.INIT);
	}

	public override void OnExit(){
	}
}
