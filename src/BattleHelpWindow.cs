/*
 * Shows one in-battle help dialog made of a character face, a downloaded help picture and a speech
 * line chosen by quest id. Open loads the picture, then SetChara and SetHelp fill the dialog.
 * SetHelp queues the line in messages, and Talk pops it into the speech text. Only the first
 * instance survives; it persists across scene loads and realigns to the scene's GUI object after
 * each load. isTalking stays true from Talk until half a second after the speech finishes, and
 * ClearText or Hide reset it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BattleHelpWindow : MonoBehaviour
{
	/// <summary>
	/// Holds the first instance; any later instance destroys itself in Awake.
	/// </summary>
	private static BattleHelpWindow _instance;

	[SerializeField]
	private UICharaFace charaIcon;

	[SerializeField]
	private List<string> messages = new List<string> ();

	[SerializeField]
	private SpeechText speech;

	[SerializeField]
	private Transform talkFrame;

	[SerializeField]
	private Renderer speak;

	[SerializeField]
	private Renderer nospeak;
	
	private bool isTalking = false;
	
	[SerializeField]
	private GameObject help1;
	
	[SerializeField]
	private GameObject help2;
	
	[SerializeField]
	private GameObject help3;
	
	[SerializeField]
	private GameObject help4;
	
	[SerializeField]
	private GameObject help0;
	
	[SerializeField]
	private TextMesh skill01;
	
	[SerializeField]
	private TextMesh skill02;
	
	[SerializeField]
	private TextMesh combo01;
	
	[SerializeField]
	private TextMesh combo02;
	
	[SerializeField]
	private TextMesh backattack01;
	
	[SerializeField]
	private TextMesh charachange01;
	
	[SerializeField]
	private TextMesh charachange02;
	
	[SerializeField]
	private TextMesh recovery01;
	
	[SerializeField]
	private Material imgMat;
	
	
	[SerializeField]
	Transform dialogRoot;

	public bool helpImageLoaded = false;

	public List<string> Messages {
		get {
			return messages;
		}
	}

	public bool IsTalking {
		get {
			return isTalking;
		}
	}

	void Awake ()
	{
		if (_instance != null) {
			Destroy (gameObject);
			return;
		}
		
		_instance = this;
		DontDestroyOnLoad(gameObject);
		// The dialog starts hidden and stays hidden until Open receives a usable picture.
		dialogRoot.gameObject.SetActive(false);
	}


	void OnLevelWasLoaded (int level)
	{
		var guiController = GameObject.Find ("GUI");
		if (guiController == null) {
			Debug.LogError ("GUI does not exist in this scene...");
			return;
		}

		// Takes the GUI object's local position, passed through MergeZ with this transform's own
		// z.
		transform.localPosition = guiController.transform.localPosition.MergeZ (transform.localPosition.z);
	}
	
	//ヘルプを開く
	public void Open (UICharaFace.FACE_TYPE face, int questId, string helpImagePath, bool withSpeechText, System.Action onLoadImageFailed) {
		// helpImageLoaded becomes true as soon as the load callback runs, whether or not the
		// picture turns out usable.
		this.helpImageLoaded = false;

		HTTPRequest2.I.LoadImage(helpImagePath, (image, image_path) => {
			this.helpImageLoaded = true;

			// A null picture, or one narrower than 300 pixels, counts as a failure, and the dialog
			// is not shown.
			if (image == null || image.width < 300) {
				Debug.LogError("[BattleHelpWindow] LoadImage failed! " + helpImagePath);
				if (onLoadImageFailed != null) onLoadImageFailed();
				return;
			}
		
			dialogRoot.gameObject.SetActive (true);

			SetChara (face);
			SetHelp(questId, image, withSpeechText);
	    });
	}
	
	public void Hide(){
		ClearText();
		dialogRoot.gameObject.SetActive (false);
	}

	void SetMessages (List<string> messages)
	{
		ClearText ();
		this.messages.AddRange (messages);
	}
	
	/// <summary>
	/// Shows only the panel for questId 0 to 4 and puts the picture on imgMat. Any other id leaves
	/// every panel hidden and the texture unchanged, and queues an empty line.
	/// </summary>
	void SetHelp (int questId, Texture2D helpImage, bool withSpeechText)
	{
		help0.SetActive(false);
		help1.SetActive(false);
		help2.SetActive(false);
		help3.SetActive(false);
		help4.SetActive(false);
		string helpword = string.Empty;
		
		switch (questId) {
		case 0:
		{
			help0.SetActive(true);		
			helpword = GameString.GetStringInGame(
				Message.Ingame_msg.HELP_RECOVERY_TALK.ToString());
			recovery01.text = GameString.GetStringInGame(
				Message.Ingame_msg.HELP_RECOVERY_01.ToString());
			imgMat.SetTexture("_MainTex", helpImage);
		}
		break;
		case 1:
		{
			help1.SetActive(true);
			helpword = GameString.GetStringInGame(
				Message.Ingame_msg.HELP_SKILL_TALK.ToString());
			skill01.text = GameString.GetStringInGame(
				Message.Ingame_msg.HELP_SKILL_01.ToString());
			skill02.text = GameString.GetStringInGame(
				Message.Ingame_msg.HELP_SKILL_02.ToString());
			imgMat.SetTexture("_MainTex", helpImage);
		}
		break;
		case 2:
		{
			help2.SetActive(true);
			helpword = GameString.GetStringInGame(
				Message.Ingame_msg.HELP_COMBO_TALK.ToString());
			combo01.text = GameString.GetStringInGame(
				Message.Ingame_msg.HELP_COMBO_01.ToString());
			combo02.text = GameString.GetStringInGame(
				Message.Ingame_msg.HELP_COMBO_02.ToString());
			imgMat.SetTexture("_MainTex", helpImage);
		}
		break;
		case 3:
		{
			help3.SetActive(true);
			helpword = GameString.GetStringInGame(
				Message.Ingame_msg.HELP_BACKATTACK_TALK.ToString());
			backattack01.text = GameString.GetStringInGame(
				Message.Ingame_msg.HELP_BACKATTACK_01.ToString());
			imgMat.SetTexture("_MainTex", helpImage);
		}
		break;
		case 4:
		{
			help4.SetActive(true);
			helpword = GameString.GetStringInGame(
				Message.Ingame_msg.HELP_CHANGECHARA_TALK.ToString());
			charachange01 .text = GameString.GetStringInGame(
				Message.Ingame_msg.HELP_CHANGECHARA_01.ToString());
			charachange02.text = GameString.GetStringInGame(
				Message.Ingame_msg.HELP_CHANGECHARA_02.ToString());
			imgMat.SetTexture("_MainTex", helpImage);
		}
		break;
		}
		List<string> hlepMessage = new List<string> ();
		hlepMessage.Add (helpword);
		// SetMessages clears earlier queued lines first, so the queue then holds only this one.
		SetMessages (hlepMessage);
		Talk (withSpeechText);
	}
	
	void SetChara (UICharaFace.FACE_TYPE type, System.Action onload = null)
	{
		// NONE hides the face and uses the nospeak frame at the origin. Other types show the face,
		// shift the frame 64 units right and load the icon.
		if (type == UICharaFace.FACE_TYPE.NONE) {
			
			charaIcon.gameObject.SetActive (false);
			talkFrame.localPosition = Vector3.zero;
			
			speak.renderer.enabled = false;
			nospeak.renderer.enabled = true;
			
		} else {
			
			charaIcon.gameObject.SetActive (true);
			talkFrame.localPosition = Vector3.right * 64;
			
			speak.renderer.enabled = true;
			nospeak.renderer.enabled = false;
			
			charaIcon.SetIcon (type, () => {
				if (onload != null) onload();
			});
		}
	}


	public void Talk (bool withSpeechText = true)
	{
		// An empty queue leaves everything unchanged, including isTalking.
		if (messages.Count > 0) {
			isTalking = true;
			speech.Clear ();
			string text = messages.First ();
			// Remove drops the first equal entry, which is the one just taken, even when
			// duplicates are queued.
			messages.Remove (text);
			
			// Order matters here: a backslash followed by n becomes a newline before any remaining
			// backslashes are stripped. <BR> also becomes a newline, and <CM> becomes a comma.
			text = text.Replace ("\\n", "\n").Replace ("<BR>", "\n").Replace ("<CM>", ",").Replace ("\\", string.Empty);
			speech.SetText(text,  () => {
				// isTalking clears 0.5 seconds after SetText reports that the text is complete.
				UnityUtils.InvokeAfterSeconds (this, 0.5f, () => {
					isTalking = false;
				});
			}, null, withSpeechText);

		} 
	}
	
	public void ClearText() {
		messages.Clear ();
		speech.Clear();
		isTalking = false;
	}
}
