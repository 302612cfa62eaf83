/*
 * Runs a layer panel shown over a parent controller. ShowLayer re-parents the shared objects and
 * points the shared buttons' callbacks at this layer, updates the face menu and the black sheet,
 * then opens the layer. DismissLayer hands those objects and buttons back to m_ParentGUIController
 * and closes the layer. With InputModal set, opening disables every other active menu in
 * GUIManager.MenuDict after saving its ControllerEnabled value, and closing restores those values.
 * The back key pops the layer through LayerActivator.
 */
using UnityEngine;
using System.Collections.Generic;

public class EX2D_GUILayer : EX2D_GUIController
{
	public bool InputModal;						// モーダル利用
	// UI
	private enum ShowFaceType
	{
		KEEP,	// 現状を保つ
		YES,	// Faceを表示
		NO		// Faceを非表示
	}
	/// <summary>
	/// KEEP leaves the face menu as it is, YES opens it if it is not already Opened, and NO closes
	/// it.
	/// </summary>
	[SerializeField]ShowFaceType m_ShowFace = ShowFaceType.KEEP;			// 顔出し
	[SerializeField]bool m_UseSheet;						// 黒幕の利用
	/// <summary>
	/// DismissLayer reads this controller's transform and gameObject for each non-null shared
	/// entry, so it has to be set whenever shared entries exist.
	/// </summary>
	[SerializeField]EX2D_GUIController m_ParentGUIController;		// 親
	// Shared
	[SerializeField]List<EX2D_Button> m_LayerSharedButtons; // ボタンを紐付けます。プレハブへ
	[SerializeField]List<Transform> m_LayerSharedObjects;
	// その他
	Dictionary<EX2D_GUIController, bool> m_PanelControlStatuses = new Dictionary<EX2D_GUIController, bool>();

	// get & set
	public EX2D_GUIController ParentGUIController
	{
		get { return m_ParentGUIController; }
	}
	/// <summary>
	/// With "None", ShowLayer opens the layer without an animation unless a subclass overrides
	/// this.
	/// </summary>
	protected virtual string OpenAnimationName
	{
		get { return "None"; }
	}
	protected virtual string CloseAnimationName
	{
		get { return "None"; }
	}
	protected virtual Message.Common_msg TitleMessageKey
	{
		get { return Message.Common_msg.MAX_NUM;}
	}

	//　開始
	public override void Open (string animationName)
	{
		// ベース開始
		base.Open (animationName);

		// モーダル
		m_PanelControlStatuses.Clear ();
		// The saved statuses are cleared before the check, so only menus that are active at this
		// open get recorded and restored.
		CheckInputModal ();
		// This goes through the setter, so the layer stays disabled while a force-disable is in
		// effect.
		ControllerEnabled = true;
		PlayOpenAnimation (animationName);
	}
	// モーダルをチェックする
	public void CheckInputModal ()
	{
		// モーダルの実装
		if (InputModal)
		{
			// 全パネルをループ
			foreach(KeyValuePair<string, EX2D_GUIController> kv in Singleton<GUIManager>.I.MenuDict)
			{
				// 自分自身を登録する必要はない
				if (kv.Value == this)
				{
					continue;
				}
				
				// 表示中の場合のみ対象
				if (kv.Value.gameObject.activeSelf)
				{
					// ステータス保管
					m_PanelControlStatuses.Add(kv.Value, kv.Value.ControllerEnabled);
					
					// クリア
					kv.Value.ControllerEnabled = false;
				}
			}
		}
	}
	// 戻す
	public void ResetInputModal ()
	{
		// 入力モーダルを解除
		foreach(KeyValuePair<EX2D_GUIController, bool> kv in m_PanelControlStatuses)
		{
			// Each menu gets back the exact value it had before this layer opened, not simply
			// true.
			kv.Key.ControllerEnabled = kv.Value;
		}
		
		m_PanelControlStatuses.Clear();
	}

	// 終了
	public override void Close (string animationName)
	{
		// Other menus regain input before the close begins, even when the close is animated.
		ResetInputModal ();
		
		base.Close(animationName);
	}

	//------------------------------------------------------------------
	// エスケープ
	public override void OnEscape()
	{
		// This replaces the base dummy-button route, so the back key pops the layer without the
		// Opened and enabled checks.
		PopLayer ();
	}

	//================================
	// ステータス更新
	//================================
	// 顔出し
	protected void UpdateFace ()
	{
		switch (m_ShowFace) {
		// YESにした場合
		case ShowFaceType.YES:
			if (GUIManager.GetMenu<Menu_Face>().GetState() != State.Opened)
			{
				GUIManager.GetMenu<Menu_Face>().OpenPanel();
			}
			break;
			// NOにした場合
		case ShowFaceType.NO:
			GUIManager.GetMenu<Menu_Face>().Close();
			break;
		}
	}
	// 黒幕
	void UpdateBlackSheet ()
	{
		if (m_UseSheet)
		{
			Vector3 blackSheetPos = transform.position;
			blackSheetPos.z += 0.5f;//+0.5するとちょうど画面真ん中に表示されます
			// 表示
			Singleton<BlackSheet>.I.gameObject.layer = gameObject.layer;
			Singleton<BlackSheet>.I.gameObject.SetActive (true);
			Singleton<BlackSheet>.I.SetPosition (blackSheetPos);
		}
		else
		{
			Singleton<BlackSheet>.I.gameObject.SetActive (false);
		}
	}

	//================================
	// レイヤー動作
	//================================
	//------------------------------------------------------------------
	// 表示させる
	public void ShowLayer ()
	{
		// 共通オブジェクトの親を差し替える。
		foreach (Transform wSharedObject in m_LayerSharedObjects)
		{
			// Shared objects move under this layer; DismissLayer moves them back to the parent.
			if (wSharedObject != null)
				wSharedObject.parent = this.transform; 
		}

		// 共通ボタンのコールバックを差し替える
		foreach (EX2D_Button wSharedButton in m_LayerSharedButtons) 
		{
			if (wSharedButton != null)
				wSharedButton.CallBackClass = this.gameObject;
		}

		UpdateFace ();
		UpdateBlackSheet ();

		// The layer opens only after the shared elements, the face menu and the black sheet are
		// updated.
		Open(OpenAnimationName);
	}

	//--------------------------------------------------------------
	// 消す
	public void DismissLayer (bool immediately = false)
	{
		// デフォルトに差し替える
		foreach (Transform wSharedObject in m_LayerSharedObjects)
		{
			if (wSharedObject != null)
				wSharedObject.parent = m_ParentGUIController.transform;
		}
		
		// 共通ボタンのコールバックを差し替える
		foreach (EX2D_Button wSharedButton in m_LayerSharedButtons) 
		{
			if (wSharedButton != null)
				wSharedButton.CallBackClass = m_ParentGUIController.gameObject;
		}
		
		// 閉じることを通知
		if (immediately)
		{
			// With immediately set, the close animation is skipped whatever CloseAnimationName
			// returns.
			Close("None");
		}
		else
		{
			Close(CloseAnimationName);
		}
		
	}
	public void DismissLayerImmediately()
	{
		DismissLayer(true);
	}
	
	// レイヤーの再有効化
	public void ReactiveLayer()
	{
		// The face menu and black sheet are refreshed without reopening the layer, then OnReactive
		// runs.
		UpdateFace ();
		UpdateBlackSheet ();
		
		OnReactive();
	}
	
	//------------------------------------------------------------------
	// 親レイヤーの設定
	public void SetParentController(EX2D_GUIController parent)
	{
		m_ParentGUIController = parent;
	}

	//==============================
	// メニューフロー関連
	//==============================
	// ボタンホーム→リザルトの通知
	protected void NotifyHomeButtonClicked(EX2D_Button iButton)
	{
		// The parent receives a touch and then a press for the same button. Without a parent,
		// nothing happens.
		if (ParentGUIController)
		{
			ParentGUIController.OnButtonTouched(iButton);
			ParentGUIController.OnButtonPressed(iButton);
		}
	}
	
	// 再有効化時に呼ばれる処理
	protected virtual void OnReactive()
	{
		
	}
}
