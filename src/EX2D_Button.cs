/*
 * Makes an ex2D object act as a button. It binds its press, touch and long-press handlers to the
 * nearest ancestor holding an EX2D_GUIController. Its three callback entry points check
 * ButtonEnable before calling those handlers; the press entry points also notify an attached
 * ButtonInputBlocker and play a UI sound. It also tests screen points against its BoxCollider,
 * restores position and scale when re-enabled, and greys out or fades its sprites and text, whose
 * component lists are gathered once on first use.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class EX2D_Button : MonoBehaviour
{
	public enum SOUND_TYPE
	{
		OK,
		CANCEL
	}
	
	private GameObject m_CallBackClass;
	/// <summary>
	/// Assigning unhooks the previous controller's three handlers and hooks the new one's. An
	/// object without EX2D_GUIController is logged as an error but still stored, with no handlers
	/// attached, since SetCallBacks returns on a null controller.
	/// </summary>
	public GameObject CallBackClass {
		get {
			return this.m_CallBackClass;
		}
		set {
			if (value != null && value.GetComponent<EX2D_GUIController>() == null) {
				Debug.LogError("[" + value.name + "] does not contain EX2D_GUIController");
			}
			ResetCallBack(this.m_CallBackClass, value);
			this.m_CallBackClass = value;
		}
	}
	
	private OnButtonPressedDelegate OnPressedMethodDelegate;
	private OnButtonTouchedDelegate OnTouchedDelegate;
	private OnButtonLongPressedDelegate OnLongPressMethodDelegate;
	public UnityEngine.Object PayloadObject;
	
	/// <summary>
	/// A click sound needs both EnableSound and UseClickSound to be true.
	/// </summary>
	public bool EnableSound = true; 
	public string AliasName; 
	
	public SOUND_TYPE m_SoundType;
	public int id;
	public bool LongTapDetect;
	
	/// <summary>
	/// ボタンのコンポーネント名一覧　「exSprite」
	/// </summary>
	private List<exSprite> buttons;
	
	/// <summary>
	/// 文字コンポーネント名一覧　EX2DFont.components
	/// </summary>
	private List<exSpriteFont> fonts;
	
	/// <summary>
	/// 文字コンポーネント名一覧　TextMesh
	/// </summary>
	private List<TextMesh> textMeshes;
	
	/// <summary>
	/// 文字コンポーネント名一覧　TextMeshHelper
	/// </summary>
	private List<TextMeshHelper> textMesheHelpers;	
	
		
    public bool UseClickSound = true;
	public bool ButtonEnable = true;
	
	public bool resetTransfromOnEnable = true;
	/// <summary>
	/// Holds the localPosition recorded in Start, which OnEnable restores.
	/// </summary>
	private Vector3 mStartPosition = Vector3.zero;
	public Vector3 mMovedPosition = Vector3.zero;
	public Vector3 PressedScale = new Vector3( 1.05f , 1.05f , 1f ); 
	public Vector3 DefaultScale = Vector3.one;

	/// <summary>
	/// Set at the end of Start. OnEnable runs before Start on first activation, so without this
	/// flag it would reset the button to the still-zero start position.
	/// </summary>
	private bool __init;
	
	public void SetActiveGrayScale(bool active)
	{
		CacheUIParts();
		
		foreach (var x in buttons)
		{
			x.SetActiveGrayScale(active);
		}
		
		foreach (var exSpriteBorder in TransformExtension.GetAllComponents<exSpriteBorder>(transform))
		{
			exSpriteBorder.SetActiveGrayScale(active);
		}
	}
	
	private void OnDrawGizmos() 
	{
	}

	/// <summary>
	/// The search starts at the parent, so the button's own object is never bound. The first
	/// ancestor with an EX2D_GUIController wins, and reaching the root leaves CallBackClass
	/// unchanged.
	/// </summary>
	private void findParentAndBind(Transform transform)
	{
		if (transform.parent == null) {
			// ルートに到達したら検索終了
			return;
		}

		if( transform.parent.GetComponent<EX2D_GUIController>() != null )
		{
			CallBackClass = transform.parent.gameObject;
		}else
		{
			findParentAndBind(transform.parent);
		}
	}

	private void Awake()
	{
	}

	private void Start()
	{
		findParentAndBind(this.transform);
		mStartPosition  = this.transform.localPosition;
		mMovedPosition  = mStartPosition;

		__init = true;
	}

	private void OnEnable()
	{
		if (__init) 
		{
			// Stops any iTween running on this object so a leftover tween doesn't move it after
			// the reset.
			iTween.Stop(gameObject);

			if (resetTransfromOnEnable)
			{
				transform.localPosition = mStartPosition;
				transform.localScale = DefaultScale;
			}
		}
	}
	
	private void ResetCallBack(GameObject prevObj, GameObject newObj)
	{
		if (prevObj != null) {
			EX2D_GUIController prevController = prevObj.GetComponent<EX2D_GUIController>();
			RemoveCallBacks(prevController);
		}

		if (newObj != null) {
			EX2D_GUIController newController = newObj.GetComponent<EX2D_GUIController>();
			SetCallBacks(newController);
		}
	}

	private void SetCallBacks(EX2D_GUIController controller)
	{		
		if (controller == null) {
			return;
		}
		
		//タッチコールバック受付
		SetOnPressedDelegate(new OnButtonPressedDelegate(controller.OnButtonPressed));
		SetOnTouchedDelegate(new OnButtonTouchedDelegate(controller.OnButtonTouched));
		SetOnLongPressDelegate(new OnButtonLongPressedDelegate(controller.OnButtonLongPressed));
	}

	private void RemoveCallBacks(EX2D_GUIController controller)
	{
		if (controller == null) {
			return;
		}	
		
		// These fresh delegates still match the ones added earlier, because delegate equality
		// compares target and method.
		RemoveOnPressedDelegate(new OnButtonPressedDelegate(controller.OnButtonPressed));
		RemoveOnTouchedDelegate(new OnButtonTouchedDelegate(controller.OnButtonTouched));
		RemoveOnLongPressDelegate(new OnButtonLongPressedDelegate(controller.OnButtonLongPressed));
	}
	
	public void RemovelAllDelegate()
	{
		OnPressedMethodDelegate = null;
		OnTouchedDelegate = null;
		OnLongPressMethodDelegate = null;
	}

	public void SetOnPressedDelegate(OnButtonPressedDelegate proc)
	{
		OnPressedMethodDelegate = (OnButtonPressedDelegate)SetDelegate(OnPressedMethodDelegate, proc);
	}
	
	public void RemoveOnPressedDelegate(OnButtonPressedDelegate proc)
	{
		OnPressedMethodDelegate = (OnButtonPressedDelegate)RemoveDelegate( OnPressedMethodDelegate, proc );
	}

	public void SetOnTouchedDelegate(OnButtonTouchedDelegate proc)
	{
		OnTouchedDelegate = (OnButtonTouchedDelegate)SetDelegate( OnTouchedDelegate, proc );
	}
	
	public void RemoveOnTouchedDelegate(OnButtonTouchedDelegate proc)
	{
		OnTouchedDelegate = (OnButtonTouchedDelegate)RemoveDelegate( OnTouchedDelegate, proc );
	}

	public void SetOnLongPressDelegate(OnButtonLongPressedDelegate proc)
	{
		OnLongPressMethodDelegate = (OnButtonLongPressedDelegate)SetDelegate( OnLongPressMethodDelegate, proc );
	}
	
	public void RemoveOnLongPressDelegate(OnButtonLongPressedDelegate proc)
	{
		OnLongPressMethodDelegate = (OnButtonLongPressedDelegate)RemoveDelegate( OnLongPressMethodDelegate, proc );
	}


	/// <summary>
	/// Keeps each handler at most once: if proc is already in the list it is removed, then appended
	/// at the end. Example: with del = A+B and proc = A, RemoveAll gives B, then Combine gives B+A.
	/// </summary>
	private Delegate SetDelegate(Delegate del, Delegate proc)
	{
		if (proc == null) {
			return del;
		}

		if (del != null &&
		    Array.Find(del.GetInvocationList(),
		           (Delegate d) => {
			return proc == d;
		})  != null) {
			del = Delegate.RemoveAll(del, proc);
		}

		if (del == null) {
			return proc;
		}

		return Delegate.Combine(del, proc);
	}

	private Delegate RemoveDelegate (Delegate del, Delegate proc) 
	{
		if (del == null || proc == null) {
			return del;
		}		
		
		// Returns null once the last handler is gone, which is why the callbacks null-check before
		// invoking.
		return Delegate.RemoveAll (del, proc);
	}

    public bool IsInTouchArea(Vector3 inputPosition)
	{
		
		// Only x and y of the world point are compared against an axis-aligned rect.
		Vector3 touchPos = Singleton<GUIManager>.I.GUICamera.ScreenToWorldPoint(inputPosition);
			
		return TouchAreaRect().Contains(new Vector2(touchPos.x, touchPos.y));
		}

	private Rect TouchAreaRect()
	{
		BoxCollider box = GetComponent<BoxCollider>();
		
		// Example: position (10,5), box center (0,0), size (2,1) and lossyScale (3,3) give x = 10
		// + (0-1)*3 = 7, y = 5 + (0-0.5)*3 = 3.5, width 6 and height 3.
		Rect rect = new Rect(this.transform.position.x + (box.center.x -box.size.x/2) * this.transform.lossyScale.x ,
				                    this.transform.position.y + (box.center.y -box.size.y/2) * this.transform.lossyScale.y ,
				                    box.size.x  * this.transform.lossyScale.x ,
				                    box.size.y * this.transform.lossyScale.y );
		return rect;
		}

	public Vector3 GetStartPosition()
	{
		return mStartPosition;
	}

	public Vector3 GetMovedPosition()
	{
		return mMovedPosition;
	}

	public void SetScaleSetting(Vector3 v1, Vector3 v2)
	{
		DefaultScale = v1;
		PressedScale = v2;
		// The new default scale is applied at once; PressedScale is only stored here.
		transform.localScale = DefaultScale;
	}

	public void SetMovedPosition( Vector3 movedPosition )
	{
		mMovedPosition = movedPosition;
	}
	
	public void Disable()
	{
		CacheUIParts();
		// Only the collider is toggled; ButtonEnable and the visuals stay as they are.
		collider.enabled = false;
	}

	public void Enable()
	{
		CacheUIParts();
		collider.enabled = true;
	}

	public void Enable(bool enable)
	{
		if (enable)
		{
			Enable();
		}
		else
		{
			Disable();
		}
	}

	/// <summary>
	/// Sprites and borders switch their own grayscale mode, while text alpha is set to 0.5, or back
	/// to 1. Border components are looked up again on every call rather than cached.
	/// </summary>
	public void SetGrayScale(bool gray)
	{
		CacheUIParts();
		
		buttons.ForEach(button =>
		{
			if(button != null)
			{
				button.SetActiveGrayScale(gray);
			}
		});
		
		foreach (var exSpriteBorder in TransformExtension.GetAllComponents<exSpriteBorder>(transform))
		{
			exSpriteBorder.SetActiveGrayScale(gray);
		}
		
		fonts.ForEach(font =>
		{
			var topColor = font.topColor;
			var botColor = font.botColor;
			topColor.a = gray ? 0.5f : 1f;
			botColor.a = gray ? 0.5f : 1f;
			font.topColor = topColor;
			font.botColor = botColor;
			font.Commit();
		});

		textMeshes.ForEach(textMesh =>
		{
			var color = textMesh.color;
			color.a = gray ? 0.5f : 1f;
			textMesh.color = color;
		});

		textMesheHelpers.ForEach(textMesheHelper =>
		{
			var color = textMesheHelper.Color;
			color.a = gray ? 0.5f : 1f;
			textMesheHelper.Color = color;
		});
	}

	/// <summary>
	/// 単純にイベントを呼び出す
	/// </summary>
	public void OnButtonPressedCallBack()
	{
		if(!ButtonEnable) return;
		
		// In UIScene, when the tutorial matches the bound controller's menu but not this button,
		// the press is dropped before the blocker, handlers and sound. "(Clone)" is stripped
		// because Unity appends it to instantiated object names.
		if( Application.loadedLevelName.Equals("UIScene") &&
		   CallBackClass != null && Singleton<UITutorialManager>.I != null &&
		   Singleton<UITutorialManager>.I.IsMatchMenu(null,CallBackClass.name.Replace("(Clone)","")) &&
		   !Singleton<UITutorialManager>.I.IsMatchButton(this.name.Replace("(Clone)","")))
		{
			return;
		}

		// The blocker is told before the handlers run, and the sound plays after them.
		if(GetComponent<ButtonInputBlocker>())
			GetComponent<ButtonInputBlocker>().OnButtonPressed();
			
		if (OnPressedMethodDelegate != null) {
			OnPressedMethodDelegate(this);
		}
		
		if(UseClickSound && EnableSound) {
			switch( m_SoundType )
			{
				case SOUND_TYPE.OK:
					Singleton<Sounds>.I.PlayUISE(Singleton<Sounds>.I.UISEParameter.Click);
					break;
				case SOUND_TYPE.CANCEL:	
					Singleton<Sounds>.I.PlayUISE(Singleton<Sounds>.I.UISEParameter.Cancel);
					break;
			}
		}	
	}

	public void OnButtonLongPressedCallBack()
	{
		if(!ButtonEnable) return;
		
		// Unlike a normal press, the sound plays first and no tutorial check is made.
		if(UseClickSound  && EnableSound) {
			switch( m_SoundType )
			{
				case SOUND_TYPE.OK:
					Singleton<Sounds>.I.PlayUISE(Singleton<Sounds>.I.UISEParameter.Click);
					break;
				case SOUND_TYPE.CANCEL:	
					Singleton<Sounds>.I.PlayUISE(Singleton<Sounds>.I.UISEParameter.Cancel);
					break;
			}
		}
		
		if(GetComponent<ButtonInputBlocker>())
			GetComponent<ButtonInputBlocker>().OnButtonPressed();


		if (OnLongPressMethodDelegate != null) {
			OnLongPressMethodDelegate(this);
		}
	}

	public void OnTouchBeganCallBack()
	{
		if(!ButtonEnable) return;

		// Touch-begin only forwards to the handlers, with no blocker, tutorial check or sound.
		if (OnTouchedDelegate != null) {
			OnTouchedDelegate(this);
		}


	}

	public string GetAliasNameOrObjectName()
	{
		// A null or empty AliasName falls back to the GameObject name.
		return string.IsNullOrEmpty(AliasName) ? this.name : AliasName;
	}
	
	
	/// <summary>
	/// Sprites and fonts are committed after the color change, while TextMesh and TextMeshHelper
	/// only get the assignment.
	/// </summary>
	private void SetAlphaToUIParts(float alpha)
	{
		CacheUIParts();
		
		buttons.ForEach(button =>
		{
			Color color = button.color;
			color.a = alpha;
			button.color = color;
			button.Commit();
		});
		fonts.ForEach(font =>
		{
			Color topColor = font.topColor;
			Color botColor = font.botColor;
			topColor.a = alpha;
			botColor.a = alpha;
			font.topColor = topColor;
			font.botColor = botColor;
			font.Commit();
		});
		textMeshes.ForEach(textMesh =>
		{
			Color color = textMesh.color;
			color.a = alpha;
			textMesh.color = color;
		});
		textMesheHelpers.ForEach(textMesheHelper =>
		{
			Color color = textMesheHelper.Color;
			color.a = alpha;
			textMesheHelper.Color = color;
		});
	}
	
	/// <summary>
	/// Each list is filled once, on first use, so parts added later are not picked up by the
	/// grayscale and alpha methods.
	/// </summary>
	private void CacheUIParts()
	{
  		if (buttons == null) {
			buttons = transform.GetAllComponents<exSprite>();
		}

		if (fonts == null) {
			fonts = transform.GetAllComponents<exSpriteFont>();
		}
		
		if (textMeshes == null) {
			textMeshes = transform.GetAllComponents<TextMesh>();
		}
        
		if (textMesheHelpers == null) {
			textMesheHelpers = transform.GetAllComponents<TextMeshHelper>();
		}		
	}
}
