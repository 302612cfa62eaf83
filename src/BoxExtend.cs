/*
 * Shows how full the player's equipment box is and runs the paid box-extension flow. ShowText and
 * RequestBoxExtend both go through GetModels, which reads the My, MyExt and Equipments caches in
 * turn before calling back. Pressing the extend button either offers the shop when gold is zero,
 * or asks for confirmation and posts to the server, with isConnecting blocking a second request.
 * Every branch ends in InvokeOnRequestFinished, which calls the onRequestFinished field as it is
 * at that moment.
 */
using System.Collections.Generic;

using UnityEngine;

public class BoxExtend : MonoBehaviour
{
	/// <summary>
	/// Called once the extend flow ends, whether it succeeded, failed or was declined.
	/// </summary>
	public System.Action onRequestFinished;
	
	[SerializeField]
	TextMesh textMessage;
	
	[SerializeField]
	EX2D_Button extendButton;
	
	/// <summary>
	/// Set by ShowText or SetGUIControler; RequestBoxExtend does nothing while it is null.
	/// </summary>
	EX2D_GUIController guiController;
	/// <summary>
	/// True while the extend request is in flight; a press during that time is ignored.
	/// </summary>
	bool isConnecting = false;

	public LayerMaskDef bgMaskColliderLayer = LayerMaskDef.GUI;

	//
	// UnityEngine.MonoBehaviour Events
	//
	void Awake () {
		if (extendButton != null) 
		{
			extendButton.SetOnPressedDelegate(delegate(EX2D_Button btn) 
			                                  {
				RequestBoxExtend(onRequestFinished);
			});
		}
		
		this.isConnecting = false;
	}
	
	public void ShowText(EX2D_GUIController guiController){
		this.guiController = guiController;
		
		GetModels((UserMyModel userMyModel, 
                    UserMyExtModel userMyExtModel, 
                    EquipmentsModel equipments) => {
			if(textMessage == null)
			{
				return;
			}
			
			// Counts equipment entries whose IsPlain is false and shows them after the
			// HAVING_COUNT text as current/boxCount, for example 12/50.
			int curBoxNum = equipments.equipments.FindAll(c => !c.IsPlain()).Count;
			
			textMessage.text =  GameString.GetString( Message.Common_msg.HAVING_COUNT ) + " "+
				curBoxNum+"/"+userMyModel.my.boxCount;
		});
	}
	
	
	public void SetGUIControler(EX2D_GUIController guiController)
	{
		this.guiController = guiController;
	}

	/// <summary>
	/// Nests the three cache reads, so the callback runs only after all three have answered, in the
	/// order My, MyExt, Equipments.
	/// </summary>
	void GetModels(
        System.Action<UserMyModel, UserMyExtModel, EquipmentsModel> onReqestComplete) 
        {
		Singleton<LocalCacheManager>.I.My.get((UserMyModel responseUserMyModel) => {
			Singleton<LocalCacheManager>.I.MyExt.get((UserMyExtModel responseUserMyExtModel) => {
				Singleton<LocalCacheManager>.I.Equipments.get((EquipmentsModel responseEquipments) => {
					onReqestComplete(responseUserMyModel, responseUserMyExtModel, responseEquipments);
				});
			});
		});
	}
	
	void RequestBoxExtend(System.Action onRequestFinished)
	{
		if(guiController == null || this.isConnecting)
		{
			return;
		}

		// The token is generated and later cleared under this key, while the request itself goes
		// to /gold/use.
		string tokenkey = "/gold/useextendbox";

		Dictionary<string, string> post = new Dictionary<string, string> ();
		post["type"] = "extendbox";
		post["token"] = LoginManager.I.GenerateCachedToken (tokenkey);


		GetModels((UserMyModel userMyModel, UserMyExtModel userMyExtModel, EquipmentsModel equipments) => {
			
			// Only a balance of exactly zero takes this path; any other balance reaches the
			// confirmation dialog.
			if(userMyExtModel.myExt.gold == 0)
			{
				// ジェム0
				string bodyMessage = string.Format(GameString.GetString(
                    Message.Common_msg.CONTINUE_PURCHASE_BODY, -1), 
					MyExtModel.BOX_EXTEND_GEM_COUNT, 
					userMyExtModel.myExt.gold);
				
				
				Dialog.Open("ScaleIn", bodyMessage, EX2D_DialogType.YESNO, delegate(EX2D_DialogButtonType buttonType) {
					// 送信完了伝達
					InvokeOnRequestFinished(ErrorCode.NON_ERROR);
					// onRequestFinished has already fired by this point, whichever button was
					// pressed; YES then opens the shop.
					if(buttonType == EX2D_DialogButtonType.YES)
					{
						//ショップへ飛ばす
						guiController.ShowShop ();
					}
				});
				
			} 
			else 
			{
				
				Dialog.BoxExtendDialog(
					string.Format( GameString.GetString(
                        Message.Common_msg.EXTEND_EQUIPMENT_BOX, -1), 
					                   MyExtModel.BOX_EXTEND_GEM_COUNT,
					               MyExtModel.BOX_EXTEND_BOX_COUNT),
					                   // この手持ちのジェム数
					                   userMyExtModel.myExt.gold,
					                   //使用するジェム数
					                   MyExtModel.BOX_EXTEND_GEM_COUNT,
					                   // この持ち物の個数
					                   equipments.WithoutPlainCount(),
					                   // この持ち物の所持限界数
					                   userMyModel.my.boxCount,
					                   delegate(EX2D_DialogButtonType buttonType) {
					
					if(buttonType == EX2D_DialogButtonType.YES)
					{
						// The connecting overlay and isConnecting are both reset in the response
						// callback, on success and on error alike.
						GUIManager.I.DispConnecting(true, true, bgMaskColliderLayer);
						this.isConnecting = true;
						HTTPRequest2.I.RequestAPI<ExtendBoxModel>("/gold/use", post, (result) => {
							GUIManager.I.DispConnecting(false);
							isConnecting = false;
							LoginManager.I.ClearCachedToken (tokenkey);
							
							ErrorCode errorCode = result.GetErrorCode();
							if(errorCode == ErrorCode.NON_ERROR){
								// 所持数更新
								Singleton<LocalCacheManager>.I.My.Clear();
								// The My cache was cleared just before, so ShowText refetches it
								// and shows the new boxCount. MyExt is instead patched with the
								// gold the server returned.
								ShowText(guiController);
								
								userMyExtModel.myExt.gold = result.myext.gold;
								Singleton<LocalCacheManager>.I.MyExt.Update(userMyExtModel);
								
								// 完了メッセージだす
								Dialog.OKDialog(GameString.GetString( 
									Message.Common_msg.BOX_EXTEND_COMPLETE), delegate()
								{
									InvokeOnRequestFinished(ErrorCode.NON_ERROR);
								});
								
							}
							else
							{
								// On error, the dialog gets InvokeOnRequestFinished as its
								// callback, so the flow still finishes.
								Dialog.ErrorDialog(result, InvokeOnRequestFinished);
							}
						});
					}
					else
					{
						InvokeOnRequestFinished(ErrorCode.NON_ERROR);
					}
				});
			}
		});
	}
	
	/// <summary>
	/// The error code is accepted but not passed on, because the callback takes no arguments.
	/// </summary>
	void InvokeOnRequestFinished(ErrorCode error)
	{
		if(onRequestFinished != null) 
		{
			onRequestFinished();
		}
	}

}
