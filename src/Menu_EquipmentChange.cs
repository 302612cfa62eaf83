/*
 * Runs a menu where the player edits one character's name, gender, face and eye and submits the
 * change to the server. LoadAPIData fetches the equipment list and then the character list. It
 * keeps an editable clone of the selected character and that character's equipped weapon, head and
 * body ids. OnLoadedData then builds the footer, labels, token and 3D preview. Button presses edit
 * only the clone and refresh the preview and labels. Confirming checks for changes, gold or free
 * changes, name length and gender mix before RequestChangeAvatar posts the edit, then writes the
 * returned character, equipment ownership and gold back to the local caches.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
///  装備変更画面
/// </summary>
public class Menu_EquipmentChange : EX2D_GUIController
{
	/// <summary>
	/// Id that m_SelectedCharaModel uses to pick the character from the loaded list; it must be set
	/// before loading finishes, because the clone, the before-ids and the labels all read that
	/// character.
	/// </summary>
	public int 						SelectedCharacterID;
	
	/// <summary>
	/// Token sent with the change request; it is created in OnLoadedData and regenerated after each
	/// successful change.
	/// </summary>
	string     						m_CacheToken;
	EquipmentsModel                 m_EquipmentsModel;
	CharaModels						m_CharacterModels;	
	/// <summary>
	/// Working copy that every edit button changes; the selected character in m_CharacterModels
	/// stays as loaded until the server returns the new one, so the OK handler can compare the two.
	/// </summary>
	CharaModel						m_EditingChatacterModel;
	/// <summary>
	/// Weapon, head and body ids captured at load time, later compared with the server's returned
	/// character to find which equipment changed hands.
	/// </summary>
	int                             m_BeforeWeaponId;
	int                             m_BeforeHeadId;
	int                             m_BeforeBodyId;

	public GameObject				CharacterChangeGroup;

	[SerializeField]
	PrefabLocator					_equipmentDetailModelLocator;
	
	[SerializeField] TextMesh TextEye;
	[SerializeField] TextMesh TextFace;
	[SerializeField] TextMesh TextGender;
	[SerializeField] TextMesh TextCharaName;
	
	[SerializeField]
	Color DefaultLabelColor;
	[SerializeField]
	Color SelectedLabelColor;

	/// <summary>
	/// The two requests are chained: the character list is requested only after the equipment list
	/// arrives without error, and the clone and before-ids are set only after the character list
	/// succeeds.
	/// </summary>
	protected override void LoadAPIData()
	{
		m_ConnectCount = m_ConnectCount + 1;
		Singleton<HTTPRequest2>.I.RequestAPI<EquipmentsModel>("/equipment/list", delegate(EquipmentsModel equipments_model)
		{
			if (ReturnTitleWhenErrorOccured(equipments_model))
			{
				return;
			}
			
			m_EquipmentsModel = equipments_model;
			
			Singleton<HTTPRequest2>.I.RequestAPI<CharaModels>("/chara/list", delegate(CharaModels chara_models)
			{
				if (chara_models.IsError())
				{
					// On failure the error dialog sends the player to the title only for
					// ERR_UNKNOWN; other codes just close the dialog, and the failure count is
					// still raised.
					Dialog.ErrorDialog(chara_models, delegate(ErrorCode errorCode)
					                   {
						switch (errorCode)
						{
						case ErrorCode.ERR_UNKNOWN:
							//ERR_UNKNOWN
							ReturnTitle();
							break;
						}
					}
					                  );
					m_LoadFailedCount = m_LoadFailedCount + 1;
					return;
				}
				m_LoadSuccessCount = m_LoadSuccessCount + 1;
				
				m_CharacterModels = chara_models;
				// Cloning keeps edits away from the loaded character until the server confirms
				// them.
				m_EditingChatacterModel = m_SelectedCharaModel.Clone();
				m_BeforeWeaponId= m_SelectedCharaModel.weapon.id ;
				m_BeforeHeadId  = m_SelectedCharaModel.head.id ;
				m_BeforeBodyId  = m_SelectedCharaModel.body.id ;
			}
			                                                );
		}
		                                               );
	}

	protected override void OnLoadedData()
	{
		// Runs after the data arrives; the footer's back action returns to character selection and
		// its second action goes home.
		GUIManager.OpenFooter(this, BackToCharacterSelect, delegate()
		{
			ShowHome(null, false);
		}
		                     );
		GUIManager.SetFooterKey("CharacterChange");
		TextCharaName.text = m_SelectedCharaModel.name;
		SetTitle(m_SelectedCharaModel.name);
		m_CacheToken = Singleton<LoginManager>.I.GenerateToken();

		RefreshCharacterModel();
		
		// The labels are filled with changeColor false so they start in the default color.
		ReflectCharaDataToText(m_SelectedCharaModel, false);
		
		_equipmentDetailModelLocator.GetComponent<ToggleTransformTweener>().Init();
	}

	public override void OnOpened()
	{
		base.OnOpened();
		Singleton<UITutorialManager>.I.OpenTutObjects(this);
		
		_equipmentDetailModelLocator.GetComponent<ToggleTransformTweener>().PlayTween("Show");
	}


	public override void OnClosed()
	{
		base.OnClosed();
	}

	public void ReflectCharaDataToText(CharaModel charaModel, bool changeColor)
	{
		// Maps the avatar to string keys: for face "f2" and eye 3 the keys are "EYE3", "FACE2" and
		// "FEMALE", the last because the face has no "m". The face string is read as a letter
		// followed by one digit.
		SetTextAndChangeColorIfSelected(TextEye, GameString.GetString("EYE" + charaModel.avatar.eye),      changeColor);
		SetTextAndChangeColorIfSelected(TextFace, GameString.GetString("FACE" + charaModel.avatar.face.Substring(1, 1)), changeColor);
		SetTextAndChangeColorIfSelected(TextGender, GameString.GetString( charaModel.avatar.face.Contains("m") ? "MALE" : "FEMALE"), changeColor); 
	}
	
	CharaModel m_SelectedCharaModel
	{
		// Looked up on every access, so after a successful change it returns the entry replaced in
		// m_CharacterModels.
		get  {  return m_CharacterModels.GetCharaForId(SelectedCharacterID); }
	}

	EquipmentDetailModel equipmentDetailModel
	{
		get { return _equipmentDetailModelLocator.GetInstance<EquipmentDetailModel>(); }
	}
	
	void RefreshCharacterModel()
	{
		// Sets the preview from the edited clone, with the weapon type derived from its weapon,
		// reloads the head on the GUI layer and plays the voice for the current face; eye changes
		// skip this and call SetEyeType instead.
		equipmentDetailModel.SetModelInfo( m_EditingChatacterModel, null, null, null,　
		                                  m_EditingChatacterModel.weapon.ToWeaponParameter().GetWeaponType() );
		equipmentDetailModel.StartLoad( EQUIPMENT_TYPE.HEAD, 
		                               LayerMaskDef.GUI, delegate(GameObject obj)
		                               {
		}
		);
		
		PlayTrialVoice();
	}
	
	void SetTextAndChangeColorIfSelected(TextMesh textMesh, string str, bool changeColor)
	{
		// A label is highlighted only when changeColor is set, it already had text and the new
		// text differs. Because the comparison is with the previous label text, pressing eye Next
		// turns the eye label to SelectedLabelColor while the unchanged face and gender labels go
		// back to DefaultLabelColor.
		bool change = changeColor && 
			!string.IsNullOrEmpty(textMesh.text) &&  
				textMesh.text != str;

		textMesh.text = str;
		textMesh.color = change ? SelectedLabelColor : DefaultLabelColor;
	}

	
	#region イベントリスナ
	public void OnButtonCharaFaceChangePressed(EX2D_Button button)
	{
		// The button name picks the direction ("Next", anything else counts as previous) and its
		// AliasName picks the attribute; every branch edits only the clone, and the labels are
		// refreshed at the end with highlighting.
		var isNext = (button.GetComponent<EX2D_Button>().name == "Next") ? true : false;
		var isMale =  m_EditingChatacterModel.avatar.face.Contains("m") ;
		
		
		if(button.GetComponent<EX2D_Button>().AliasName == "eye")
		{	
			if(isNext)
				++m_EditingChatacterModel.avatar.eye;
			else
				--m_EditingChatacterModel.avatar.eye;
			// Eye cycles within 1 to 3: Next from 3 gives 4, which wraps to 1; Prev from 1 gives
			// 0, which wraps to 3.
			if(m_EditingChatacterModel.avatar.eye < 1)
				m_EditingChatacterModel.avatar.eye = 3;
			else if(m_EditingChatacterModel.avatar.eye > 3)
				m_EditingChatacterModel.avatar.eye = 1;
			
			equipmentDetailModel.SetEyeType(isMale, m_EditingChatacterModel.avatar.eye);
		}
		// 性別は合わせて顔も変わるのでRefreshChracterModelを呼ぶ
		else if(button.GetComponent <EX2D_Button>().AliasName == "gender")
		{
			int  currentFace = int.Parse(m_EditingChatacterModel.avatar.face.Substring(1, 1));		// m1など左のアルファベットを覗いた部分
			string gender = "m";
			if(m_EditingChatacterModel.IsMan())
				gender = "f";
			
			// Gender flips the letter and keeps the face number, so "m2" becomes "f2".
			m_EditingChatacterModel.ChangeGender(gender +currentFace);
			RefreshCharacterModel();
		}
		else if(button.GetComponent <EX2D_Button>().AliasName == "face")
		{
			// 現在の顔情報 元画像からmXXにmodelを変えるとき使う
			var currentFaceAvatar = m_EditingChatacterModel.avatar.face;
			
			var maleOrFemale = m_EditingChatacterModel.avatar.face.Substring(0, 1);		// mか f
			int currentFace = int.Parse(m_EditingChatacterModel.avatar.face.Substring(1, 1));		// m1など左のアルファベットを覗いた部分
			
			if(isNext)
				currentFace++;
			else
				currentFace--;
			
			// Same wraparound as the eye, so "m3" with Next becomes "m1".
			if(currentFace < 1)
				currentFace = 3;
			else if(currentFace > 3)
				currentFace = 1;
			
			// サーバーに送るときはこっち
			var changedFaceAvatar = (maleOrFemale + currentFace);
			
			//見た目も変えるのはこっち
			m_EditingChatacterModel.avatar.face =changedFaceAvatar;
			// The head model name contains the face string, so replacing the old value (for
			// example "m3") with the new one ("m1") points the preview at the new head.
			m_EditingChatacterModel.head.model = m_EditingChatacterModel.head.model.Replace(currentFaceAvatar,changedFaceAvatar);
			
			RefreshCharacterModel();
		}
		
		
		ReflectCharaDataToText(m_EditingChatacterModel, true);
	}

	
	void OnButtonEquipmentChangeOK(MyExtModel myExtModel)
	{
		// Checks run in order, and each failure shows a dialog and stops: nothing changed, too
		// little gold with no free change (which offers the shop), a name not 1 to 8 characters
		// long, then a gender-mix warning that can still proceed.
		bool wasModified = false;
		wasModified |= m_SelectedCharaModel.name != m_EditingChatacterModel.name;
		wasModified |= !(m_SelectedCharaModel.IsMan() == m_EditingChatacterModel.IsMan() );
		wasModified |= m_SelectedCharaModel.avatar.face != m_EditingChatacterModel.avatar.face;
		wasModified |= m_SelectedCharaModel.avatar.eye != m_EditingChatacterModel.avatar.eye;
		
		if(!wasModified)
		{
			Dialog.Open("ScaleIn", GameString.GetString(Message.Common_msg.CHARACTER_CHANGE_NOT_MODIFIED), EX2D_DialogType.OK, delegate(EX2D_DialogButtonType buttonType){
			}, null);
			return; 
		}
		
		// ゴールドが変更コストに足りているかどうか
		var hasGoldForChangeChara  = myExtModel.gold >= MyExtModel.COST_TO_CHANGEC_CHARACTER;
		
		// 課金のみかそうじゃないか
		var haveFreeChange = (m_SelectedCharaModel.freeCount > 0 );
		
		if( !hasGoldForChangeChara && !haveFreeChange)
		{
			var text = string.Format( GameString.GetString(Message.Common_msg.CONTINUE_PURCHASE_BODY), MyExtModel.COST_TO_CHANGEC_CHARACTER, myExtModel.gold);
			Dialog.Open("ScaleIn", text, EX2D_DialogType.YESNO, delegate(EX2D_DialogButtonType buttonType){
				if (buttonType == EX2D_DialogButtonType.YES)
				{
					// ショップに誘導する
					GoShop();
				}
			}, null
			);
			return;
		}

		// キャラクター変更機能
		if(!ValidationHelper.CheckLength(m_EditingChatacterModel.name, 1, 8))
		{
			Dialog.ErrorDialog(Message.error_msg.ERR_CHARA_NAME_TOO_LONG, null);
			return;
		}

		// 同性のキャラがいないかチェック
		var editedCharacterGender = m_EditingChatacterModel.IsMan() ? GENDER.MAN : GENDER.FEMALE;
	
		// TrueForAll is true when every character other than the edited one has the edited gender,
		// and also when the list holds only the edited character; in that case the player must
		// confirm before the request is sent.
		var existSameGenterCharacter = m_CharacterModels.charas.TrueForAll( (CharaModel chara) =>
		                                         {
			var charaGender = chara.IsMan() ? GENDER.MAN : GENDER.FEMALE;
			return m_EditingChatacterModel.charaId == chara.charaId || editedCharacterGender == charaGender; // 同一自体は除外する
		});
		
		if(existSameGenterCharacter)
		{
			Dialog.Open("None", GameString.GetString(Message.Common_msg.CHARACTER_CHANGE_SAME_GENDER), EX2D_DialogType.YESNO, delegate(EX2D_DialogButtonType buttonType)
			            {
				switch (buttonType)
				{
				// Either YES or OK continues to the request; any other button abandons it.
				case EX2D_DialogButtonType.YES:
				case EX2D_DialogButtonType.OK:
					RequestChangeAvatar(myExtModel);
					break;
					
				default:
					break;
				}
			}, null
			           );
			return;
		}
		
		RequestChangeAvatar(myExtModel);
	}
	
	private void RequestChangeAvatar(MyExtModel myExtModel)
	{
		var haveFreeChange = (m_EditingChatacterModel.freeCount > 0 );
		// The cost shown is 0 when the clone has free changes left, otherwise the fixed
		// character-change cost.
		var cost = haveFreeChange ? 0 : MyExtModel.COST_TO_CHANGEC_CHARACTER;
		
		string text = string.Format(GameString.GetString(Message.Common_msg.SUBMIT_CHANGE_CHARA), m_EditingChatacterModel.name);
		Dialog.CrystalDialog(text, myExtModel.gold, cost, delegate(EX2D_DialogButtonType buttonType)
		                     {
			if (buttonType == EX2D_DialogButtonType.YES)
			{
				var _params = new Dictionary<string, string>();
				_params["charaId"] = m_EditingChatacterModel.charaId.ToString();
				_params["name"] = m_EditingChatacterModel.name;
				_params["face"] = m_EditingChatacterModel.avatar.face;
				_params["eye"] = m_EditingChatacterModel.avatar.eye.ToString();
				_params["token"] = m_CacheToken;
				
				// The connecting indicator stays up for the duration of the request and is hidden
				// in both outcomes.
				Singleton<GUIManager>.I.DispConnecting(true, false, LayerMaskDef.Default);
				Singleton<HTTPRequest2>.I.RequestAPI<ChangeAvaterModel>("/chara/changeavatar", _params, delegate(ChangeAvaterModel changeAvaterModel)
				                                                        {
					if (changeAvaterModel.IsError())
					{
						Singleton<GUIManager>.I.DispConnecting(false, false, LayerMaskDef.Default);
						Dialog.ErrorDialog(changeAvaterModel, delegate(ErrorCode errorCode)
						                   {
							m_LoadFailedCount = m_LoadFailedCount + 1;
							switch (errorCode)
							{
							case ErrorCode.ERR_UNKNOWN:
								//ERR_UNKNOWN
								ReturnTitle();
								break;
							}
						}
						                  );
						return;
					}
					// The connecting indicator is hidden here on success; the error branch hides
					// it before showing its dialog.
					Singleton<GUIManager>.I.DispConnecting(false, false, LayerMaskDef.Default);
					
					// キャッシュ用のトークンをリフレッシュする
					m_CacheToken = Singleton<LoginManager>.I.GenerateToken();
					

					// キャラ情報の更新
					CharaModel modifiedChara = changeAvaterModel.chara;
					// The returned character replaces the entry with the same charaId, so the
					// cached list and m_SelectedCharaModel reflect the server result.
					var charaIndex           = m_CharacterModels.charas.FindIndex((CharaModel c) =>  c.charaId == modifiedChara.charaId);
					m_CharacterModels.charas[charaIndex] = modifiedChara; //見た目を更新するのに必要

					// 更新して再保存
					Singleton<LocalCacheManager>.I.UserChara.Update(m_CharacterModels);
					
					
					
					//　装備変更時の装備キャラの変化点
					var removedEquipId = new List<int>();
					var equipedEquipId = new List<int>();
					
					// Each slot whose id differs from the load-time id adds the old id to the
					// removed list and the new id to the equipped list.
					if(modifiedChara.weapon.id != m_BeforeWeaponId)
					{
						removedEquipId.Add(m_BeforeWeaponId);
						equipedEquipId.Add(modifiedChara.weapon.id);
					}
					
					if(modifiedChara.head.id != m_BeforeHeadId)
					{
						removedEquipId.Add(m_BeforeHeadId);
						equipedEquipId.Add(modifiedChara.head.id);
					}
					
					if(modifiedChara.body.id != m_BeforeBodyId)
					{
						removedEquipId.Add(m_BeforeBodyId);
						equipedEquipId.Add(modifiedChara.body.id);
					}
				
					// 装備情報の更新
					foreach(int removed in removedEquipId)
					{
						// Ids not found in the equipment list are skipped; removed items get
						// equipCharaId -1 and newly equipped ones the character's id, and then the
						// list is recached.
						var index = m_EquipmentsModel.equipments.FindIndex( (EquipmentModel e) => e.id == removed );	
						if( index >= 0) m_EquipmentsModel.equipments[index].equipCharaId = -1;
					}
					foreach(int equiped in equipedEquipId)
					{
						var index = m_EquipmentsModel.equipments.FindIndex( (EquipmentModel e) => e.id == equiped);	
						if( index >= 0) m_EquipmentsModel.equipments[index].equipCharaId = modifiedChara.charaId;
					}
					Singleton<LocalCacheManager>.I.Equipments.Update(m_EquipmentsModel);

					// Gold is deducted locally only when no free change remained, matching the
					// cost shown in the confirmation dialog.
					if(m_EditingChatacterModel.freeCount <= 0)
					{
						myExtModel.gold -= MyExtModel.COST_TO_CHANGEC_CHARACTER;
						Singleton<LocalCacheManager>.I.MyExt.Update(new UserMyExtModel(myExtModel));
					}

					
					var dialogMessage = GameString.GetString(Message.Common_msg.CHARACTER_CHANGE_RESULT);
					Dialog.Open("ScaleIn", dialogMessage, EX2D_DialogType.OK, delegate(EX2D_DialogButtonType btn)
					            {
						BackToShopCategory();
					}, null
					           );
				}
				          );
			}
		}
		                    );
	}
	
	public void OnButtonEquipmentChangeCancel()
	{
		BackToCharacterSelect();
	}

	public void OnChangeCharaName(EX2D_Button iButton)
	{
		var key = iButton.GetComponent<Keyboard>();
		key.Open(delegate(Keyboard.RESULT result, string text) 
		{
			if (result == Keyboard.RESULT.SUCCESS) 
			{
				iButton.GetComponentInChildren<TextMesh>().text = text;
				
				m_EditingChatacterModel.name = text;
			}
		}
		);
	}
	
	protected override bool OnTouchMoved(Vector3 inputPosition, Vector3 deltaPosition)
	{
		// Drags with a squared length under 5 (about 2.2 units) are ignored and reported as
		// unhandled; longer drags spin the preview about its up axis by minus the horizontal
		// delta, in degrees.
		if (deltaPosition.sqrMagnitude < 5f)
		{
			return false;
		}
		_equipmentDetailModelLocator.transform.Rotate(Vector3.up, deltaPosition.x * -1f);
		return true;
	}
	
	public override void OnButtonPressed(EX2D_Button iButton)
	{
		
		// While the tutorial targets the footer, every button here is ignored. While it targets
		// this menu, only the tutorial's button passes, and ListItemEquipment passes only under
		// EquipmentBody; the tutorial then advances.
		if (Singleton<UITutorialManager>.I.IsMatchMenu(GUIManager.GetMenu<Menu_Footer>().GetType(), string.Empty))
		{
			return;
		}
		if (Singleton<UITutorialManager>.I.IsMatchMenu(GetType(), string.Empty))
		{
			if (!Singleton<UITutorialManager>.I.IsMatchButton(iButton.name))
			{
				return;
			}
			if (iButton.name.Equals("ListItemEquipment") && !iButton.transform.parent.name.Equals("EquipmentBody"))
			{
				return;
			}
			Singleton<UITutorialManager>.I.Next();
		}
		
		
		switch (iButton.name)
		{
		case "NamePlate":
			OnChangeCharaName(iButton);
			break;
			
		case "Next":
		case "Prev":
			OnButtonCharaFaceChangePressed(iButton);
			break;
		case "ButtonCharaCancel":
			OnButtonEquipmentChangeCancel();
			break;
		case "ButtonCharaOK":
			// The player's gold data is fetched first, and the OK checks run with that fresh
			// value.
			RequestMyExt( (UserMyExtModel userMyExtModel) => OnButtonEquipmentChangeOK(userMyExtModel.myExt));
			break;
		}
		// Called for every button that gets past the tutorial checks, including ones not handled
		// above.
		base.OnButtonPressed(iButton);
	}
	
	public override void OnEscape()
	{
		BackToCharacterSelect();
	}
	
	private void BackToCharacterSelect()
	{	
		var prev = GUIManager.GetMenu<Menu_SelectCharacterList>();
		Singleton<GUIBgManager>.I.Transition(this, prev, null,  null, "bg_02", true);
	}
	
	private void BackToShopCategory()
	{
		var prev = GUIManager.GetMenu<Menu_ShopCategory>();
		Singleton<GUIBgManager>.I.Transition(this, prev, null,  null, "bg_02", true);
	}


	void GoShop()
	{
		// Shows the shop with its own footer, whose back action calls the shop's escape; that
		// escape is set to transition back to this menu with the bg_party background.
		var shop = GUIManager.GetMenu<Menu_Shop>();
		shop.EnableBackground(false);
		
		GUIManager.CloseFooter();
		GUIManager.OpenFooter(shop, LayerMaskDef.GUIOverClip, delegate()
		{
			shop.OnEscape();
		});
		
		shop.EscapeEvent = delegate() {
			Singleton<GUIBgManager>.I.Transition(shop, this, delegate() {  }, null, "bg_party", true);
		};
		
		Singleton<GUIBgManager>.I.Transition(this, shop, delegate(){ }, null, "bg_02", true);
	}
	
	/// <summary>
	/// 選んでる顔によって試着時のボイスを変える
	/// </summary> 
	private void PlayTrialVoice()
	{
		// m1_try is the fallback voice for any face string not listed below.
		var soundType = Singleton<Sounds>.I.UISEParameter.m1_try;
		switch(m_EditingChatacterModel.avatar.face)
		{
		case "m1":  soundType = Singleton<Sounds>.I.UISEParameter.m1_try; break;
		case "m2":  soundType = Singleton<Sounds>.I.UISEParameter.m2_try; break;
		case "m3":  soundType = Singleton<Sounds>.I.UISEParameter.m3_try; break;
		case "f1":  soundType = Singleton<Sounds>.I.UISEParameter.f1_try; break;
		case "f2":  soundType = Singleton<Sounds>.I.UISEParameter.f2_try; break;
		case "f3":  soundType = Singleton<Sounds>.I.UISEParameter.f3_try; break;
		}
		Singleton<Sounds>.I.PlayUISE(soundType);
	}
	#endregion
}
