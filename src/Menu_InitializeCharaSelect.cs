/*
 * Lets the player choose gender, face and eye type for a new character, previewing the result as a
 * model that can be turned by dragging. Each Prev/Next button wraps its value around its range and
 * refreshes its label. Gender and face changes rebuild the preview through UpdateHuman, which
 * destroys the old UIPlayer, instantiates a new one with the body and head picked by gender and
 * face, parents it to m_Locator and plays a matching trial voice. Eye changes only update the
 * existing model. A YES in the confirmation dialog closes the panel, destroys the preview and
 * calls the completion action.
 */
using UnityEngine;
using Message;

public class Menu_InitializeCharaSelect : EX2D_GUIController
{
	/// <summary>
	/// Eye indices run from 0 to 2; EYE_MESSAGE must keep this many entries.
	/// </summary>
	private const int MAX_EYE_TYPE_NUM = 3; 
	private enum GENDER
	{
		MAN 	= 0,
		WOMAN 	= 1,
		MAX_NUM,
	}
	
	private enum FACE_TYPE
	{
		A 		= 0,
		B 		= 1,
		C 		= 2,
		MAX_NUM,
	}
	
	private enum PARTS_TYPE
	{
		HEAD 	= 0,
		BODY 	= 1,
		MAX_NUM,
	}
	
	private Message.Common_msg[] GENDER_MESSAGE = new Message.Common_msg[]
	{
		Common_msg.MALE,
		Common_msg.FEMALE,
	};
	
	private Message.Common_msg[] EYE_MESSAGE = new Message.Common_msg[]
	{
		Common_msg.EYE1,
		Common_msg.EYE2,
		Common_msg.EYE3,
	};
	
	private Message.Common_msg[] FACE_MESSAGE = new Message.Common_msg[]
	{
		Common_msg.FACE1,
		Common_msg.FACE2,
		Common_msg.FACE3,
	};
	
	/// <summary>
	/// Indexed as [gender, face], so a woman with face C reads row 1, column 2.
	/// </summary>
	public static readonly string[,] HEAD_PATH = new string[,]
	{
		{
			"Model/Character/Head/h_m1_0000_01_0",
			"Model/Character/Head/h_m2_0000_01_0",
			"Model/Character/Head/h_m3_0000_01_0"
		},
		{
			"Model/Character/Head/h_f1_0000_01_0",
			"Model/Character/Head/h_f2_0000_01_0",
			"Model/Character/Head/h_f3_0000_01_0"
		},
	};
	
	/// <summary>
	/// One body per gender, indexed by GENDER; the face does not affect the body.
	/// </summary>
	public static readonly string[] BODY_PATH = new string[]
	{
		"Model/Character/Body/b_m0_0000_01_0",
		"Model/Character/Body/b_f0_0000_01_0"
	};
	
	[SerializeField] private Transform m_Locator;
	[SerializeField] private CharacterGenerator m_CharacterGenerator;
	private UIPlayer m_Human;
	
	/// <summary>
	/// Indexed by GENDER in UpdateHuman, so it needs one controller per gender.
	/// </summary>
	[SerializeField] private RuntimeAnimatorController[] m_UIMotionController = new RuntimeAnimatorController[2];
	
	private GENDER m_Gender = GENDER.MAN;
	private FACE_TYPE m_FaceType = FACE_TYPE.A;
	private int m_EyeType = 0;
	
	private System.Action m_OnComplete;
	
	[SerializeField] private TextMesh m_GenderText;
	[SerializeField] private TextMesh m_EyeText;
	[SerializeField] private TextMesh m_FaceText;

	protected override void LoadAPIData ()
	{
		// Labels start from the current field values, which default to man, face A and eye index
		// 0.
		m_GenderText.text = GameString.GetString(GENDER_MESSAGE[(int)m_Gender]);
		m_EyeText.text = GameString.GetString(EYE_MESSAGE[m_EyeType]);
		m_FaceText.text = GameString.GetString(FACE_MESSAGE[(int)m_FaceType]);
		
		UpdateHuman();
	}
	
	protected override bool OnTouchMoved (Vector3 inputPosition, Vector3 aDeltaPosition)
	{
		// Horizontal drag turns the preview's parent about the Y axis, opposite to the drag's
		// sign.
		m_Locator.Rotate(Vector3.up, aDeltaPosition.x * -1);

		return true;
	}
	
	public override void OnButtonPressed(EX2D_Button iButton)
	{
		switch(iButton.name){
			case "EyeNext":
				OnPushNextEye();
				break;
			case "EyePrev":
				OnPushPrevEye();
				break;
			case "FaceNext":
				OnPushNextFace();
				break;
			case "FacePrev":
				OnPushPrevFace();
				break;
			case "GenderPrev":
				OnPushPrevGender();
				break;
			case "GenderNext":
				OnPushNextGender();
				break;
			case "ButtonCharaOK":
				OnPushButtonOK();
				break;
		}
		
		base.OnButtonPressed(iButton);
	}
	
	private void OnPushNextGender()
	{
		// From WOMAN (1) this gives 2, which equals MAX_NUM, so it wraps to MAN.
		m_Gender = (GENDER)(m_Gender + 1);
		
		if(GENDER.MAX_NUM <= m_Gender)
		{
			m_Gender = GENDER.MAN;
		}
		
		UpdateGender();
	}
	
	private void OnPushPrevGender()
	{
		m_Gender = (GENDER)(m_Gender - 1);
		
		// From MAN, 0 - 1 gives -1, which is below 0 and wraps to WOMAN.
		if(m_Gender < 0)
		{
			m_Gender = GENDER.WOMAN;
		}
		
		UpdateGender();
	}
	
	private void OnPushNextFace()
	{
		m_FaceType = (FACE_TYPE)(m_FaceType + 1);
		
		if(FACE_TYPE.MAX_NUM <= m_FaceType)
		{
			m_FaceType = FACE_TYPE.A;
		}
		
		UpdateFace();
	}
	
	private void OnPushPrevFace()
	{
		m_FaceType = (FACE_TYPE)(m_FaceType - 1);
		
		if(m_FaceType < 0)
		{
			m_FaceType = FACE_TYPE.C;
		}
		
		UpdateFace();
	}
	
	private void OnPushNextEye()
	{
		m_EyeType++;
		
		if(MAX_EYE_TYPE_NUM <= m_EyeType)
		{
			m_EyeType = 0;
		}
		
		UpdateEye();
	}
	
	private void OnPushPrevEye()
	{
		m_EyeType--;
		
		if(m_EyeType < 0)
		{
			// Hard-coded last index, equal to MAX_EYE_TYPE_NUM - 1.
			m_EyeType = 2;
		}
		
		UpdateEye();
	}
	
	private void UpdateGender()
	{
		m_GenderText.text = GameString.GetString(GENDER_MESSAGE[(int)m_Gender]);
		UpdateHuman();
	}
	
	private void UpdateEye()
	{
		// The model takes eye types counted from 1, so index 0 is sent as 1; the flag is true only
		// for MAN.
		m_Human.SetEyeType((m_Gender==GENDER.MAN),(m_EyeType+1));
		m_EyeText.text = GameString.GetString(EYE_MESSAGE[m_EyeType]);
	}
	
	private void UpdateFace()
	{
		UpdateHuman();
		m_FaceText.text = GameString.GetString(FACE_MESSAGE[(int)m_FaceType]);
	}
	
	private void UpdateHuman()
	{
		// Each refresh replaces the preview outright, so only one UIPlayer created here is kept in
		// m_Human.
		if (m_Human != null) {
			Destroy(m_Human.gameObject);
			m_Human = null;
		}

		GameObject gameObject = Instantiate(Resources.Load(CharacterGenerator.UIPlayerPrefabPath)) as GameObject;
		// When no GameObject results, this returns with m_Human already cleared and no preview
		// shown.
		if (gameObject == null)
		{
			return;
		}

		m_Human = gameObject.GetComponent<UIPlayer>();
		
		// Without a UIPlayer component, m_Human stays null and the instantiated object is left as
		// it is.
		if(m_Human == null)
		{
			return;
		}

		// Body and head resources follow the current gender and face; the weapon type passed is
		// always GLOVE and the layer is GUIModel.
		m_Human.Init(Resources.Load(BODY_PATH[(int)m_Gender]), Resources.Load(HEAD_PATH[(int)m_Gender,(int)m_FaceType]), null, WeaponParameter.TYPE.GLOVE, LayerMaskDef.GUIModel, true);

		m_Human.SetMotion(m_UIMotionController[(int)m_Gender]);
		// The eye choice is applied to every new instance, so it carries over gender and face
		// changes.
		m_Human.SetEyeType((m_Gender==GENDER.MAN),(m_EyeType+1));
		
		m_Human.transform.parent = m_Locator;
		m_Human.transform.ClearLocal();
		
		PlayTrialVoice();
	}
	
	private void PlayTrialVoice()
	{
		// Starts as the m1 cue; every code GetFaceType can return matches one of the cases below.
		string cueId = Sounds.I.UISEParameter.m1_try;
		
		switch(GetFaceType())
		{
			case "m1": cueId = Sounds.I.UISEParameter.m1_try; break;
			case "m2": cueId = Sounds.I.UISEParameter.m2_try; break;
			case "m3": cueId = Sounds.I.UISEParameter.m3_try; break;
			case "f1": cueId = Sounds.I.UISEParameter.f1_try; break;
			case "f2": cueId = Sounds.I.UISEParameter.f2_try; break;
			case "f3": cueId = Sounds.I.UISEParameter.f3_try; break;
		}
		
		Sounds.I.PlayUISE(cueId, 1.0f, 1.0f);
	}
	
	private void OnPushButtonOK()
	{
		string msg = GameString.GetString(Common_msg.INIT_CHAR_SELECT);
		ControllerEnabled = false;
		
		Dialog.Open("None", msg, EX2D_DialogType.YESNO,
			(EX2D_DialogButtonType buttonType) =>
			{
				ControllerEnabled = true;
				if(buttonType == EX2D_DialogButtonType.YES)
				{
					ClosePanel("None");
					if (m_Human != null) {
						Destroy(m_Human.gameObject);
					}
					
					// Called without a null check, so the OnComplete setter must be used before
					// the player can confirm.
					m_OnComplete();
				}
			});
	}
	
	public string GetFaceType()
	{
		// Builds "m" or "f" plus the face number counted from 1; WOMAN with face B gives "f2".
		string str = "m";
		
		if(m_Gender == GENDER.WOMAN)
		{
			str = "f";
		}
		
		str += ((int)m_FaceType + 1).ToString();
		
		return str;
	}
	
	public string GetEyeType()
	{
		// Eye number counted from 1, so index 2 gives "3".
		return (m_EyeType + 1).ToString();
	}
	
	public System.Action OnComplete
	{
		set{ m_OnComplete = value; }
	}
}
