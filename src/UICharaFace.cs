/*
 * Loads a face texture from Resources for a face type or quest character type and puts it on a
 * sized quad. When a locator is set, it parents the quad there and places it by an anchor. Both
 * SetIcon overloads map a type to an image name through a static table and then share SetIconImpl.
 * The callback runs only after a texture has loaded and been placed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// キャラの正面アイコンを管理するスクリプト
/// </summary>
public class UICharaFace : MonoBehaviour
{
	/// <summary>
	/// Values start at 0 after NONE, so a face type can be cast straight from a stored int id.
	/// </summary>
	public enum FACE_TYPE
	{
		NONE = -1,
		ERIE_NORMAL = 0,
		ERIE_SMILE,
		BORIS_NORMAL,
		GIRL_NORMAL,
		MAX
	};

	public enum QUEST_CHARACTER_TYPE
	{
		NONE = -1,
		QUEST_ERIE = 0,
		QUEST_BORIS,
		QUEST_CHARA_03,
		QUEST_CHARA_04,
		QUEST_CHARA_05,
		QUEST_CHARA_06,
		QUEST_CHARA_07,
		QUEST_CHARA_08,
		QUEST_CHARA_09,
		QUEST_CHARA_10,
		QUEST_CHARA_11,
		QUEST_CHARA_12,
		MAX
	};
	
	/// <summary>
	/// アイコン画像の表示用Transform
	/// </summary>
	[SerializeField] private Transform m_FaceIconTrans;

	/// <summary>
	/// Optional parent for the icon. When it is set, the icon is reparented and positioned
	/// according to the anchor.
	/// </summary>
	[SerializeField] private Transform m_Locator;
	[SerializeField] private bool m_IsAwakeOnLoad;
	[SerializeField] private string m_CurrentImageName = string.Empty;
	[SerializeField] private exPlane.Anchor m_Anchor = exPlane.Anchor.MiddleCenter;
	/// <summary>
	/// Multiplies the texture's pixel size to give the icon's local scale.
	/// </summary>
	[SerializeField] private float m_ScaleRate = 1f;

	// 画像格納用フォルダ
	private static readonly string IMG_PATH = "Textures/Character/Face/";

	//	キャラ毎の顔絵名称
	private static readonly Dictionary<FACE_TYPE, string> FACE_NAME = new Dictionary<FACE_TYPE, string>
	{
		{ FACE_TYPE.ERIE_NORMAL,		"face_erie_00" },
		{ FACE_TYPE.ERIE_SMILE,			"face_erie_01" },
		{FACE_TYPE.BORIS_NORMAL,		"face_bolis_01" },
		{ FACE_TYPE.GIRL_NORMAL,		"face_receptionist" },
	};

	/// <summary>
	/// Two entries map to names from another character's numbering; the table is used as it stands.
	/// </summary>
	private static readonly Dictionary<QUEST_CHARACTER_TYPE, string> QUEST_CHARACTER_NAME = new Dictionary<QUEST_CHARACTER_TYPE, string>
	{
		{ QUEST_CHARACTER_TYPE.QUEST_ERIE,		"quest_chara_01_01" },
		{ QUEST_CHARACTER_TYPE.QUEST_BORIS,		"quest_chara_02_01" },
		{ QUEST_CHARACTER_TYPE.QUEST_CHARA_03,	"quest_chara_03_01" },
		{ QUEST_CHARACTER_TYPE.QUEST_CHARA_04,	"quest_chara_04_01" },
		{ QUEST_CHARACTER_TYPE.QUEST_CHARA_05,	"quest_chara_05_01" },
		{ QUEST_CHARACTER_TYPE.QUEST_CHARA_06,	"quest_chara_06_01" },
		{ QUEST_CHARACTER_TYPE.QUEST_CHARA_07,	"quest_chara_07_01" },
		{ QUEST_CHARACTER_TYPE.QUEST_CHARA_08,	"quest_chara_08_01" },
		{ QUEST_CHARACTER_TYPE.QUEST_CHARA_09,	"quest_chara_09_01" },
		{ QUEST_CHARACTER_TYPE.QUEST_CHARA_10,	"quest_chara_10_01" },
		{ QUEST_CHARACTER_TYPE.QUEST_CHARA_11,	"quest_chara_11_01" },
		{ QUEST_CHARACTER_TYPE.QUEST_CHARA_12,	"quest_chara_07_02" },
	};

	//	アドバイスのキャラクターID変換テーブル
	private static readonly Dictionary<FACE_TYPE, QUEST_CHARACTER_TYPE> CHARACTER_ID_CONVERSION_TABLE = new Dictionary<FACE_TYPE, QUEST_CHARACTER_TYPE>
	{
		{ FACE_TYPE.ERIE_NORMAL,		QUEST_CHARACTER_TYPE.QUEST_ERIE },
		{ FACE_TYPE.ERIE_SMILE,			QUEST_CHARACTER_TYPE.QUEST_ERIE },
		{ FACE_TYPE.BORIS_NORMAL,		QUEST_CHARACTER_TYPE.QUEST_BORIS },
		{ FACE_TYPE.GIRL_NORMAL,		QUEST_CHARACTER_TYPE.QUEST_CHARA_11 },
	};

	//!	@brief	アドバイス用変換テーブル参照用関数
	public static QUEST_CHARACTER_TYPE ConvertToQuestCharacterId(FACE_TYPE adviceFaceType)
	{
		// Face types without an entry, such as NONE and MAX, give NONE.
		QUEST_CHARACTER_TYPE result = QUEST_CHARACTER_TYPE.NONE;

		if (CHARACTER_ID_CONVERSION_TABLE.ContainsKey(adviceFaceType)) {
			result = CHARACTER_ID_CONVERSION_TABLE[adviceFaceType];
		}
		return result;
	}

	/// <summary>
	/// 起動時
	/// </summary>
	private void Awake()
	{
		// With m_IsAwakeOnLoad set, the serialized image name is loaded again at startup; the name
		// is cleared afterwards in either case.
		if (m_IsAwakeOnLoad) {
			Reload();
		}
		m_CurrentImageName = string.Empty;
	}

	public void Reload ()
	{
		// The name is cleared before loading so that SetIconImpl does not skip it as the image
		// already shown.
		string curName = m_CurrentImageName;
		m_CurrentImageName = string.Empty;
		SetIconImpl(curName);
	}

	public void SetIcon(QUEST_CHARACTER_TYPE type, Action callback = null)
	{
		string img_name = string.Empty;
		// An unmapped type returns here without loading anything or running the callback.
		if (!QUEST_CHARACTER_NAME.TryGetValue(type, out img_name)) {
			return;
		}

		SetIconImpl(img_name, callback);
	}

	public void SetIcon(FACE_TYPE type, Action callback = null)
	{
		string img_name = string.Empty;
		// An unmapped face type returns here without loading anything or running the callback.
		if (!FACE_NAME.TryGetValue(type, out img_name)) {
			return;
		}

		SetIconImpl(img_name, callback);
	}

	//!	@brief	アイコン画像変更実処理
	public void SetIconImpl(string img_name, Action callback = null)
	{
		if (m_FaceIconTrans == null) {
			return;
		}
		if (m_CurrentImageName == img_name) {
			// 現在表示中の画像と同一の場合、処理を実行しない
			return;
		}

		// The previous texture is released before the new one loads.
		Texture preT = m_FaceIconTrans.renderer.material.mainTexture;
		Resources.UnloadAsset(preT);

		Texture2D newT = Resources.Load(IMG_PATH + img_name) as Texture2D;
		if (newT == null) {
			return;
		}

		m_FaceIconTrans.renderer.material.mainTexture = null;
		m_FaceIconTrans.renderer.material.mainTexture = newT;

		// Reparenting comes before the scale is set, so the local scale below applies under the
		// locator.
		if (m_Locator != null) {
			m_FaceIconTrans.parent = m_Locator;
		}

		// One world unit per pixel times the rate: a 256x512 texture at rate 0.5 gives a scale of
		// 128 x 256.
		m_FaceIconTrans.localScale = new Vector3(newT.width * ScaleRate, newT.height * ScaleRate, 1f);
		if (m_Locator != null) {
			Vector3 pos = m_FaceIconTrans.localPosition;
			// Horizontal placement: Center puts x at 0, and Right shifts it by minus half the
			// width.
			switch (Anchor) {
			case exPlane.Anchor.UpperCenter:
			case exPlane.Anchor.MiddleCenter:
			case exPlane.Anchor.LowerCenter:
				pos.x = 0f;
				break;
			case exPlane.Anchor.UpperLeft:
			case exPlane.Anchor.MiddleLeft:
			case exPlane.Anchor.LowerLeft:
				// Shifts by half the width so the chosen edge sits on the locator: width 256 gives
				// x = 128.
				pos.x = m_FaceIconTrans.localScale.x / 2;
				break;
			case exPlane.Anchor.UpperRight:
			case exPlane.Anchor.MiddleRight:
			case exPlane.Anchor.LowerRight:
				pos.x = m_FaceIconTrans.localScale.x / -2;
				break;
			default:
				break;
			}
			// Vertical placement: Lower shifts up by half the height (height 512 gives y = 256),
			// Middle gives 0, and Upper shifts down by half.
			switch (Anchor) {
			case exPlane.Anchor.LowerLeft:
			case exPlane.Anchor.LowerCenter:
			case exPlane.Anchor.LowerRight:
				pos.y = m_FaceIconTrans.localScale.y / 2;
				break;
			case exPlane.Anchor.MiddleLeft:
			case exPlane.Anchor.MiddleCenter:
			case exPlane.Anchor.MiddleRight:
				pos.y = 0f;
				break;
			case exPlane.Anchor.UpperLeft:
			case exPlane.Anchor.UpperCenter:
			case exPlane.Anchor.UpperRight:
				pos.y = m_FaceIconTrans.localScale.y / -2;
				break;
			default:
				break;
			}
			pos.z = 0f;
			m_FaceIconTrans.localPosition = pos;
		}

		// コールバック
		if (callback != null) {
			callback();
		}
	}

	public Transform FaceIconTrans { get { return m_FaceIconTrans; } }
	public Transform Locator { get { return m_Locator; } }
	public exPlane.Anchor Anchor { get { return m_Anchor; } }
	public float ScaleRate { get { return m_ScaleRate; } }
}
