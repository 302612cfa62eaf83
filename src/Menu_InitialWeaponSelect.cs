/*
 * Lets the player pick a starting weapon from models arranged on a rotating ring, then confirm the
 * choice. LoadAPIData builds the ring. For each of the first INITIAL_WEAPON_NUM definitions whose
 * model instantiates as a GameObject, it wraps the model in a "Locator" parent, adds that parent
 * to m_ScrollRing and appends the definition to m_currentWeaponInfos in the same order.
 * OnLoadedData shows the ring and hooks ChangedIndex, so drags and the Next/Prev buttons update
 * m_SelectedWeaponNo, which selects the texts, icon and description image. A YES in the
 * confirmation dialog fades the mask in, closes the panel and invokes OnComplete; OnClosed
 * destroys the ring's objects.
 */
using UnityEngine;
using System.Collections.Generic;

public class Menu_InitialWeaponSelect : EX2D_GUIController
{
	/// <summary>
	/// Number of entries read from weaponInfoDefinitions; it must not exceed that list's three
	/// entries, or the indexing in LoadAPIData throws.
	/// </summary>
	public const int INITIAL_WEAPON_NUM = 3;

	[SerializeField] private EX2D_Ring m_ScrollRing;
	/// <summary>
	/// Indexes m_currentWeaponInfos, not weaponInfoDefinitions; the two only match while every
	/// model instantiates.
	/// </summary>
	private int m_SelectedWeaponNo = 0;
	private System.Action m_OnComplete;
	[SerializeField] private TextMesh m_WeaponNametext;
	[SerializeField] private TextMesh m_WeaponTypeNametext;
	[SerializeField] private TextMesh m_WeaponDesctext;
	[SerializeField] private PrefabLocator _iconWeaponTypeLocator;
	[SerializeField] private DescriptionImage[] m_DescriptionImages;
	[SerializeField] private MaskControll m_MaskControll;

	//武器別の地面キャラ表示関連定義
	public class WeaponInfo
	{
		public WeaponParameter.TYPE type;
		public string model_name;
		public Message.Common_msg type_name_key;
		public Message.Common_msg name_key;
		public int attack;
		public Message.Common_msg desc_key;
		public Vector3 position;
		public Vector3 eulerRotation;
		public float scale;

		public WeaponInfo(WeaponParameter.TYPE type, string modelname, Message.Common_msg type_name_key, Message.Common_msg name_key, int atk, Message.Common_msg desc, Vector3 position, Vector3 eulerRotation, float scale)
		{
			this.type = type;
			this.model_name = modelname;
			this.type_name_key = type_name_key;
			this.name_key = name_key;
			this.attack = atk;
			this.desc_key = desc;
			this.position = position;
			this.eulerRotation = eulerRotation;
			this.scale = scale;
		}
	}
	/// <summary>
	/// ChangedIndex and UpdateText use the ring's page index directly as an index here, which
	/// relies on entries being added in the same order as the transforms.
	/// </summary>
	private List<WeaponInfo> m_currentWeaponInfos = new List<WeaponInfo>();

	/// <summary>
	/// Position, rotation and scale become local values of each model under its Locator parent; the
	/// scale is uniform, so 200 gives (200, 200, 200).
	/// </summary>
	public static List<WeaponInfo> weaponInfoDefinitions = new List<WeaponInfo>() {
		new WeaponInfo(WeaponParameter.TYPE.BLADE 	, "w_b_1001_01"	, Message.Common_msg.INIT_WEAPON_BLADE		, Message.Common_msg.INIT_WEAPON_BLADE_NAME	, 266	, Message.Common_msg.INIT_WEAPON_DESC_BLADE		, new Vector3(70.00f, -88.115f, 113.17f)	, new Vector3(301.00f	, 248.85f, 328.71f)		, 200.0f),	// ブレード杖
		new WeaponInfo(WeaponParameter.TYPE.LANCE 	, "w_l_1003_01"	, Message.Common_msg.INIT_WEAPON_LANCE		, Message.Common_msg.INIT_WEAPON_LANCE_NAME	, 133	, Message.Common_msg.INIT_WEAPON_DESC_LANCE		, new Vector3(50.31f, -80.00f, -22.67f)		, new Vector3(298.00f	, 270.00f, 133.61f)		, 200.0f),	// ランス杖
		new WeaponInfo(WeaponParameter.TYPE.HAMMER	, "w_h_1002_01"	, Message.Common_msg.INIT_WEAPON_HUMMER		, Message.Common_msg.INIT_WEAPON_HUMMER_NAME, 319	, Message.Common_msg.INIT_WEAPON_DESC_HAMMER	, new Vector3(3.97f	, -18.77f, -12.50f)		, new Vector3(304.00f	, 270.00f, 158.11f)		, 200.0f),	// ハンマー杖
	};

	protected override void LoadAPIData()
	{
		// Paired with the m_LoadSuccessCount increment at the end of this method; both happen
		// synchronously, with no server request.
		m_ConnectCount++;

		m_MaskControll.FadeOut(null);

		//ギャラリーの更新
		m_ScrollRing.Reset();
		m_ScrollRing.UpdateChildRotation = true;
		m_ScrollRing.IsBillboard = true;

		// Kept hidden until OnLoadedData positions the ring and shows it.
		this.m_ScrollRing.gameObject.SetActive(false);
		m_currentWeaponInfos.Clear();
		const string PATH = "Model/Weapon/";
		List<LoadCommand> loadCommands = new List<LoadCommand>();

		//+++ Weapon +++
		for(int i = 0; i < INITIAL_WEAPON_NUM; i++)
		{
			//現在の武器の種類に判定して初期武器を作成
			WeaponInfo tempInfo = weaponInfoDefinitions[i];
			Object obj = Resources.Load(PATH + weaponInfoDefinitions[i].model_name);
			GameObject instance = Instantiate(obj) as GameObject;
			// A model that does not come back as a GameObject gets neither a ring slot nor an info
			// entry, which keeps both lists aligned.
			if (instance != null)
			{
				instance.SetLayer(LayerMaskDef.GUIModel);

				GameObject weaponRoot = new GameObject();
				weaponRoot.name = "Locator";
				Transform weaponTransform = weaponRoot.transform;
				weaponTransform.ClearLocal();

				Transform instanceTransform = instance.transform;

				instanceTransform.parent = weaponTransform;

				instanceTransform.localPosition = tempInfo.position;
				instanceTransform.localRotation = Quaternion.Euler(tempInfo.eulerRotation);
				instanceTransform.localScale = tempInfo.scale * Vector3.one;

				this.m_ScrollRing.Add(weaponTransform);

				m_currentWeaponInfos.Add(tempInfo);
			}
		}

		// m_SelectedWeaponNo is not reset here, so a reopened menu starts on the last index; this
		// throws if no model was added.
		UpdateText();

		m_LoadSuccessCount++;
	}

	public override void OnClosed()
	{
		// Destroys each Locator created by LoadAPIData; LoadAPIData calls Reset on the ring before
		// adding again.
		for(int i = 0; i < m_ScrollRing.Transforms.Count; i++)
		{
			Destroy(m_ScrollRing.Transforms[i].gameObject);
		}

		this.m_currentWeaponInfos.Clear();

		base.OnClosed();
	}

	protected override void OnLoadedData()
	{
		m_ScrollRing.SetRotatePosition();
		m_ScrollRing.ChangedCallback = ChangedIndex;
		m_ScrollRing.gameObject.SetActive(true);
		
		base.OnLoadedData();
	}

	private void ChangedIndex(int pageIndex)
	{
		// Skips the refresh when the reported page is already selected; index 1 reported twice
		// updates the texts once.
		if (pageIndex != m_SelectedWeaponNo) {
			m_SelectedWeaponNo = pageIndex;

			UpdateText();
		}
	}

	public override void OnButtonPressed(EX2D_Button iButton)
	{
		switch(iButton.name){
			case "ButtonOK": OnPushedOK(); break;
			case "ButtonNext": m_ScrollRing.Next(); break;
			case "ButtonPrev": m_ScrollRing.Prev(); break;
		}
	}

	private void OnPushedOK()
	{
		// The confirmation format's first placeholder receives the selected weapon's localized
		// name.
		string msg = string.Format(GameString.GetString(Message.Common_msg.SELECT_INIT_WEAPON), GameString.GetString(m_currentWeaponInfos[m_SelectedWeaponNo].name_key));
		// Input stays disabled while the dialog is open and is re-enabled in its callback for both
		// answers.
		ControllerEnabled = false;

		Dialog.Open("None", msg, EX2D_DialogType.YESNO,
			(EX2D_DialogButtonType buttonType) =>
			{
				ControllerEnabled = true;
				if(buttonType == EX2D_DialogButtonType.YES)
				{
					m_MaskControll.FadeIn(null);
					ClosePanel("None");
					// Invoked without a null check, so the caller must set OnComplete before the
					// player can confirm.
					OnComplete();
				}
			});
	}

	protected override bool OnTouchMoved(Vector3 inputPosition, Vector3 deltaPosition)
	{
		// Only the horizontal component of the drag moves the ring.
		m_ScrollRing.Drag(deltaPosition.x);
		return true;
	}

	protected override bool OnTouchEnded(Vector3 inputPosition)
	{
		m_ScrollRing.Release();
		return base.OnTouchEnded (inputPosition);
	}

	private void UpdateText()
	{
		WeaponInfo wi = m_currentWeaponInfos[m_SelectedWeaponNo];
		m_WeaponNametext.text = GameString.GetString(wi.name_key);
		m_WeaponTypeNametext.text = GameString.GetString(wi.type_name_key);
		m_WeaponDesctext.text = GameString.GetString(wi.desc_key);
		m_IconWeaponType.SetWeaponIconIndex(wi.type);
		
		// Only description images whose weaponType equals the selected type stay active; all the
		// others are hidden.
		foreach (var descriptionImage in m_DescriptionImages) {
			bool isMatched = (descriptionImage.weaponType == wi.type);
			descriptionImage.imageSprite.SetActive(isMatched);
		}
	}

	public int SelectedWeaponNo
	{
		get{ return m_SelectedWeaponNo; }
		set{ m_SelectedWeaponNo = value; }
	}
	public System.Action OnComplete
	{
		get{ return m_OnComplete;}
		set{ m_OnComplete = value;}
	}

	/// <summary>
	/// Resolved through the locator on every access rather than cached.
	/// </summary>
	private IconWeaponType m_IconWeaponType {
		get {
			return _iconWeaponTypeLocator.GetInstance<IconWeaponType>();
		}
	}
	
	[System.Serializable]
	public class DescriptionImage
	{
		public WeaponParameter.TYPE weaponType;
		public GameObject imageSprite;
	}
}
