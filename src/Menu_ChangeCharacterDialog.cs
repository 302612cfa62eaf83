/*
 * Shows a small popup with a title, description and up to two buttons, each tied to an action the
 * caller supplies. OnOpenWithAction stores the actions and text and starts opening. OnOpened hides
 * the button whose action is null, centres the other, sizes the frame and scales the popup in. A
 * button press picks its action as onClose, and Close runs that action only after the shrink tween
 * completes. With autoforward, the forward action fires on a tap or after two seconds, and
 * CloseWhenTurnFinished closes the popup once the battle turn or state moves on.
 */
using UnityEngine;
using System;
using System.Collections;

public class Menu_ChangeCharacterDialog : EX2D_GUIController
{
	/// <summary>
	/// Battle turn recorded by CloseWhenTurnFinished, which IsValid compares with the current turn.
	/// </summary>
	int turn_no;
	[SerializeField]
	EX2D_Button forwardButton;
	[SerializeField]
	EX2D_Button backButton;
	[SerializeField]
	TextMesh titleText;
	[SerializeField]
	TextMesh descText;
	[SerializeField]
	exSprite bg;
	[SerializeField]
	exSpriteBorder frame;

	Vector3 originForwardPos;
	Vector3 originBackPos;

	Action onForward;
	Action onBack;
	Action onClose;
    bool auto_forward;
    /// <summary>
    /// Counts opens so that a delayed auto-forward started by an earlier open can tell it is stale.
    /// </summary>
    int open_no;

	#region Event Handler
	//ソフトウェアボタンが押された
	public override void OnButtonPressed (EX2D_Button iButton)
	{
		Debug.Log("Button Pressed " + iButton.name);
		// Buttons are matched by GameObject name, so the two buttons need distinct names.
		if(iButton.name == forwardButton.name)
		{
			onClose = onForward;
			Close();
		}
		else if(iButton.name == backButton.name)
		{
			onClose = onBack;
			Close();
		}

		// Both actions are cleared after Close has started, which leaves onClose as the only
		// pending action.
		onForward = null;
		onBack = null;
	}

	//フレームアップデート
	protected override void OnUpdateSub ()
	{
		// A popup with no actions is dismissed by any click release or touch.
		if(GetState() == EX2D_GUIController.State.Opened && onForward == null && onBack == null)
		{
			if(Input.GetMouseButtonUp(0) || Input.touchCount > 0)
			{
				Close();
			}
		}

        if(auto_forward && CurrentState != State.Closed)
        {
            if(Input.touchCount  > 0 || Input.GetMouseButtonDown(0))
            {
                auto_forward = false;
                if(onForward != null)
                    onForward();
                Close();
            }
        }
	}
	#endregion

	//メニュー画面を開く
	public void OnOpenWithAction(Action onForward = null, Action onBack = null, string title = null, string description = null, bool autoforward = false)
	{
        auto_forward = autoforward;
        open_no++;
		// Home positions are captured on the first open, because OnOpened moves the buttons and
		// ResetButtonPosition puts them back to these values.
		if(originForwardPos == Vector3.zero && originBackPos == Vector3.zero)
		{
			originForwardPos = forwardButton.transform.localPosition;
			originBackPos = backButton.transform.localPosition;
		}

		if(bg)
		{
			bg.renderer.enabled = false;
		}

		// Starting at scale zero lets OnOpened grow the popup to full size.
		this.transform.localScale = Vector3.zero;

		this.onForward = onForward;
		this.onBack = onBack;

		descText.text = description;
		titleText.text = title;
	
		base.Open();

		// Reopening cancels a pending turn-end close, so CloseWhenTurnFinished must be called
		// after this method.
		StopCoroutine("_CloseWhenTurnFinished");
	}

	public override void OnOpened ()
	{
		ResetButtonPosition();

		if(onForward == null)
		{
			forwardButton.gameObject.SetActive(false);
			// Shifting by minus its own x puts the remaining button at x = 0, which centres it: x
			// = 80 becomes 0.
			backButton.transform.localPosition = backButton.transform.localPosition.AddX(-backButton.transform.localPosition.x);
		}

		if(onBack == null)
		{
			backButton.gameObject.SetActive(false);
			forwardButton.transform.localPosition = forwardButton.transform.localPosition.AddX(-forwardButton.transform.localPosition.x);
		}

		// The shorter frame is used when no actions were given or the popup auto-forwards.
		if((onForward == null && onBack == null) || auto_forward)
		{
			frame.height = 105;
			frame.Commit();
		}
		else
		{
			frame.height = 170;
			frame.Commit();
		}

        if(auto_forward)
        {
            // The captured open count keeps the timer from acting if the popup was closed and
            // reopened within the two seconds; auto_forward also stops it if a tap already
            // forwarded.
            int opened_no = open_no;
			AIUtil.InvokeAfterSeconds(this, () => {
                if(CurrentState != State.Closed && auto_forward && opened_no == open_no)
                {
	                auto_forward = false;
	                if(onForward != null)
	                    onForward();
	                Close();
                }}, 2.0f);
			forwardButton.gameObject.SetActive(!auto_forward);
        }

		if(bg)
		{
			bg.renderer.enabled = true;
		}

		iTween.ScaleTo (this.gameObject, iTween.Hash ("scale", Vector3.one, "easetype", iTween.EaseType.easeOutBack, "time",0.2f,"oncomplete",(Action)(() => 
        {
            base.OnOpened();
        })));

	}

	public override void Close(string animationName = "None")
	{
		StopCoroutine("_CloseWhenTurnFinished");

		if(bg)
		{
			bg.renderer.enabled = false;
		}

		iTween.ScaleTo (this.gameObject, iTween.Hash ("scale", Vector3.zero, "easetype", iTween.EaseType.easeOutBack, "time",0.2f,"oncomplete",(Action)(() =>
        {
            // onClose runs after base.OnClosed and is then cleared, so it fires only once per
            // close.
            ResetButtonPosition();
            base.OnClosed();
            if(onClose != null)
            {
                onClose();
                onClose = null;
            }
        })));
	}

    #region  When Turn Finished
    ///ターン終了時に閉じる
    public bool IsValid
    {
        get
        {
            // True only while the recorded turn is current and the battle is in manual exchange or
            // turn main.
            var v = turn_no == BattleManager.I.TurnNo;
            v &= BattleManager.I.State.CurrentStateNo == BATTLE_STATE.MANUAL_EXCHANGE_PLAYERS || BattleManager.I.State.CurrentStateNo == BATTLE_STATE.TURN_MAIN;
	        return v;
        }
    }

    public void CloseWhenTurnFinished()
    {
        turn_no = BattleManager.I.TurnNo;   
        StartCoroutine("_CloseWhenTurnFinished");
    }

    IEnumerator _CloseWhenTurnFinished()
    {

        // Polled once per frame; on the first frame it is false, the popup closes.
        while (IsValid)
            yield return null;

        Close();
    }
    #endregion

    void ResetButtonPosition()
    {
        forwardButton.transform.localPosition = originForwardPos;
        backButton.transform.localPosition = originBackPos;

        forwardButton.gameObject.SetActive(true);
        backButton.gameObject.SetActive(true);
    }
}
