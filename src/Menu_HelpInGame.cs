using UnityEngine;
using System;

/// <summary>
/// ダンジョン合成時に
/// キャラクターのセリフを表示するメニューです
/// </summary>
public class Menu_HelpInGame : EX2D_GUIController {
	
	/// <summary>
	/// Open this instance.
	/// </summary>
	/// <param name='face'>
	/// Face.
	/// </param>
	/// <param name='questId'>
	/// Quest id.
	/// </param>
	/// <param name='helpImagePath'>
	/// Help image path.
	/// </param>
	public void Open (UICharaFace.FACE_TYPE face, int questId, string helpImagePath) {
		base.Open ("None");
		// OnForward is cleared after it runs, so the forward action fires at most once, from this
		// callback or from a tap.
		GUIManager.I.DispBattleHelp(true, face, questId, helpImagePath, () => {
			if (OnForward != null)
			{
				OnForward();
				OnForward = null;
			}
		});
	}

	/// <summary>
	/// 戦闘画面で出す場合OnFowardを使う
	/// </summary>
	public Action OnForward = null;

	/// <summary>
	/// Update this instance.
	/// </summary>
	protected override void OnUpdateSub()
	{
		if (GetState() == State.Opened)
		{
			//クリック時の処理
			if (Input.GetMouseButton(0) || Input.touches.Length > 0)
			{
				// A tap moves on only when no messages are queued, the help image has loaded and
				// talking has stopped; otherwise it advances the talk.
				if (GUIManager.I.BattleHelpWindow.Messages.Count == 0
				    && GUIManager.I.BattleHelpWindow.helpImageLoaded
				    && !IsTalking)
				{
					if (OnForward != null && !IsTalking)
					{
						OnForward();
						OnForward = null;
					}
				}
				else
				{
					if(!IsTalking){
						GUIManager.I.BattleHelpWindow.Talk(true);
						Sounds.I.PlayUISE(Sounds.I.UISEParameter.Click, 1.0f, 1.0f);
                    }

				}
			}
		}
	}
	
	/// <summary>
	/// 閉じるときはGUIを非表示とする
	/// </summary>
	public override void OnClosed()
	{
		// Face and quest id here are only placeholders for the hide call. helpImageLoaded is reset
		// so the next open waits for a fresh load.
		GUIManager.I.DispBattleHelp(false, UICharaFace.FACE_TYPE.BORIS_NORMAL, -1, string.Empty);
		GUIManager.I.BattleHelpWindow.helpImageLoaded = false;
		base.OnClosed();
	}
	
	private bool IsTalking
	{
		get {
			return GUIManager.I.BattleHelpWindow.IsTalking;
		}
	}
}
