/*
 * Shows a reward notice, either for a first quest clear or for another gift, using the reward held
 * in the scene's setting model. OpenPanel takes that model and then clears it from SceneManager.
 * It fades a black mask in, plays the notice sound, and raises the cached UserHome count by one
 * before opening. OnOpened blocks input while the content scales in, then spawns an optional
 * particle. OnLoadedData fills the texts and one reward icon. OnEscape fades the mask out and,
 * when the fade ends, runs the close callback once and closes; m_Closing ignores repeated escapes
 * while the fade runs.
 */
using UnityEngine;
using System;
using System.Collections;

public class Menu_GiftItem : EX2D_GUIController 
{
	public enum TYPE 
	{
		/// <summary>
		/// Any value other than FIRST_CLEAR_GIFT gets the generic gift texts in OnLoadedData.
		/// </summary>
		FIRST_CLEAR_GIFT,
		TALK_EVENT_GIFT,
		MAX_NUM
	}
	
	private TYPE 				 	m_Type;
	/// <summary>
	/// Holds the only copy once OpenPanel clears the SceneManager's model; every reward read in
	/// this class goes through it.
	/// </summary>
	private SceneSettingModel		m_SettingModel;
	
	[SerializeField] private TextMesh 	m_HeadyText;
	[SerializeField] private TextMesh 	m_BodyText;
	[SerializeField] private exSprite 	m_RewardIconItem;
	[SerializeField] private exSprite 	m_RewardIconOther;
	[SerializeField] private exSpriteBorder 	m_BlackMask;
	
	[SerializeField] private GameObject m_ScalingTarget;
	[SerializeField] private GameObject m_OpenParticle;
	
	/// <summary>
	/// Run once at the end of the closing fade, then set to null so a second close cannot run it
	/// again.
	/// </summary>
	private Action 					m_Complete;	
	private bool					m_Closing;
	
	public void OpenPanel(TYPE type, Action onclose = null)
	{
		m_Closing = false;
		m_Type = type;
		// Must be read before ClearSceneSettingModel below, or the panel would lose the reward
		// data.
		m_SettingModel = Singleton<SceneManager>.I.SceneSettingModel;
		
		// Fades the mask alpha from 0 to 0.6 over 0.1 seconds. Commit is called on every update so
		// each color step is drawn.
		iTween.ValueTo(m_BlackMask.gameObject, iTween.Hash("from", new Color(0.0f, 0.0f, 0.0f, 0.0f), "to", new Color(0.0f, 0.0f, 0.0f, 0.6f), "time", 0.1f, "onupdate", (Action<Color>)((c) => { m_BlackMask.color = c; m_BlackMask.Commit(); }), "oncomplete", (Action)(()=>{})));
			
		m_Complete = onclose; 
		Singleton<Sounds>.I.PlayUISE(Singleton<Sounds>.I.UISEParameter.RewardNotice, 1.0f, 1.0f);
		
		Singleton<SceneManager>.I.ClearSceneSettingModel();
		// The count is raised inside the cache's get callback, and the changed record is written
		// back with Update.
		Singleton<LocalCacheManager>.I.UserHome.get( (userHome)=>{ userHome.count = userHome.count+1; Singleton<LocalCacheManager>.I.UserHome.Update(userHome); } );
		OpenPanel("None", true);
	}
	
	public override void OnOpened()
	{
		if( m_ScalingTarget != null)
		{
			// Input stays off until the scale tween completes, so buttons cannot be pressed
			// mid-animation.
			ControllerEnabled = false;
			// Only x and y start at zero; z stays 1. easeOutBack then overshoots past full size
			// before settling at Vector3.one.
			m_ScalingTarget.transform.localScale = new Vector3(0.0f, 0.0f, 1.0f);
			Hashtable table = iTween.Hash("scale", Vector3.one, "time", 0.5f, "easetype", iTween.EaseType.easeOutBack, "oncomplete",
				(Action)( ()=>
				{
					ControllerEnabled = true;
					if( m_OpenParticle != null )
					{
						GameObject obj = Instantiate(m_OpenParticle) as GameObject;
						obj.transform.parent = this.transform;
						obj.transform.ClearLocal();
						// The spawned particle is parented to this panel with a reset local
						// transform, then given a fixed rotation and the GUIOverClip layer.
						obj.transform.localRotation = Quaternion.Euler(-65.0f, 180.0f, 180.0f);
						obj.SetLayer(LayerMaskDef.GUIOverClip);
					}
				} )
			);
			iTween.ScaleTo(m_ScalingTarget, table);
		}
		
		base.OnOpened();
	}
	
	protected override void OnLoadedData()
	{
		if (m_Type == TYPE.FIRST_CLEAR_GIFT) 
		{
			m_HeadyText.text = GameString.GetString(Message.Common_msg.FIRST_CLEAR_GET_HEAD);
			
			string body_message = GameString.GetString(Message.Common_msg.FIRST_CLEAR_GET_BODY) + "\n" + GameString.GetString(Message.Common_msg.NOTICE_PRESENT);
			// {0} receives the previous quest and {1} the colored reward string from
			// GetRewardString.
			m_BodyText.text = string.Format(body_message, m_SettingModel.PreviousQuest, GetRewardString());
			
		} else {
			
			m_HeadyText.text = GameString.GetString(Message.Common_msg.ITEM_GIFT_HEAD);
			
			string body_message = GameString.GetString(Message.Common_msg.GIFT_ITEM_MESSAGE);
			m_BodyText.text = string.Format(body_message, GetRewardString());
		}
		
		// Both icons start hidden, so at most one becomes visible, or none if no image is found.
		m_RewardIconItem.gameObject.SetActive(false);
		m_RewardIconOther.gameObject.SetActive(false);
		
		GetRewardImagePath((string model) => {
			// For EQUIP and ITEM rewards, the path is loaded as an image over HTTP; for other
			// types it names a sprite in the existing atlas.
			if (m_SettingModel.Reward.Type == RewardModel.TYPE.EQUIP || m_SettingModel.Reward.Type == RewardModel.TYPE.ITEM) {
				Singleton<HTTPRequest2>.I.LoadImage( model, (Texture2D image, string image_path) => {
					// A null image leaves the item icon hidden.
					if (image != null) {
						m_RewardIconItem.renderer.material.mainTexture = image;
						m_RewardIconItem.color = Color.white;
						m_RewardIconItem.Commit();
						m_RewardIconItem.renderer.enabled = true;
						m_RewardIconItem.gameObject.SetActive(true);
					}
				});
			} else {
				if (!string.IsNullOrEmpty(model)) {
					m_RewardIconOther.SetSprite(m_RewardIconOther.atlas, m_RewardIconOther.atlas.GetIndexByName(model));
					m_RewardIconOther.Commit();
					m_RewardIconOther.gameObject.SetActive(true);
				}
			}
		} );
		
		base.OnLoadedData();
	}
	
	/// <summary>
	/// Example: a GEM reward of 50 gives "&lt;color=#ffff00ff&gt;50" + the crystal text +
	/// "&lt;/color&gt;". A type not listed gives an empty string with no tags.
	/// </summary>
	private string GetRewardString()
	{
		string color_tag_start = "<color=#ffff00ff>";
		string color_tag_end = "</color>";
		
		string gift_message = string.Empty;
		switch(m_SettingModel.Reward.Type)
		{
		case RewardModel.TYPE.GEM:
			gift_message = m_SettingModel.Reward.Gem.ToString() + GameString.GetString(Message.Common_msg.SYS_CRYSTAL);
			break;
		case RewardModel.TYPE.COIN:
			gift_message = m_SettingModel.Reward.Coin.ToString() + GameString.GetString(Message.Common_msg.SYS_MONEY);
			break;
		case RewardModel.TYPE.MATE:
			gift_message = m_SettingModel.Reward.Mate.ToString() + GameString.GetString(Message.Common_msg.SYS_MATE);
			break;
		case RewardModel.TYPE.EQUIP:
			gift_message = m_SettingModel.Reward.Equip.Name;
			break;
		case RewardModel.TYPE.ITEM:
			string format = GameString.GetString(Message.Common_msg.MATERIAL_GET);
			gift_message = string.Format(format, m_SettingModel.Reward.Item.Name, m_SettingModel.Reward.Item.Num.ToString());
			break;
		}
		
		if (!string.IsNullOrEmpty(gift_message)) gift_message = color_tag_start + gift_message + color_tag_end;
		return gift_message;
	}
	
	/// <summary>
	/// The callback runs synchronously, and only when the path is non-empty, so unhandled types or
	/// a blank model show no icon.
	/// </summary>
	private void GetRewardImagePath(Action<string> callback)
	{
		string image_path = string.Empty;
		switch(m_SettingModel.Reward.Type)
		{
		case RewardModel.TYPE.GEM:
			image_path = "icon_home_022";
			break;
		case RewardModel.TYPE.COIN:
			image_path = "icon_present_030";
			break;
		case RewardModel.TYPE.MATE:
			image_path = "icon_mail_050";
			break;
		case RewardModel.TYPE.EQUIP:
			image_path = m_SettingModel.Reward.Equip.Model;
			break;
		case RewardModel.TYPE.ITEM:
			image_path = m_SettingModel.Reward.Item.Model;
			break;
		default:
			image_path = string.Empty;
			break;
		}
		
		if (!string.IsNullOrEmpty(image_path) && callback != null) callback(image_path);
	}
	
	public override void OnButtonPressed( EX2D_Button iButton )
	{
		switch(iButton.name) {
			case "ButtonOK":
				OnEscape();
				break;
		}
	}
	
	public override void OnEscape()
	{
		// Ignores further escapes until the fade-out completes and resets the flag.
		if (m_Closing) return;
		
		m_Closing = true;
		
		// Reverses the opening fade, taking alpha from 0.6 to 0 over 0.1 seconds.
		iTween.ValueTo(m_BlackMask.gameObject, iTween.Hash("from", new Color(0.0f, 0.0f, 0.0f, 0.6f), "to", new Color(0.0f, 0.0f, 0.0f, 0.0f), "time", 0.1f, "onupdate", (Action<Color>)((c) => { m_BlackMask.color = c; m_BlackMask.Commit(); }), "oncomplete",
			(Action)(()=>{
				m_Closing = false;
				if( m_Complete != null )
				{
					m_Complete();
					m_Complete = null;
				}
				ClosePanel();
			})));
		
		// The base escape runs at once, before the fade and ClosePanel complete.
		base.OnEscape();
	}
}
