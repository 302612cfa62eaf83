/*
 * Shows one buff or debuff icon with a text label. CreateIcon picks a texture from the buff kind
 * and the sign of its value, and wraps it in a new material on the child renderer. Show, Hide and
 * the two fades then set the label and that material to one shared color. CreateIcon must run
 * before any of them, since they all write to the material it creates.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// バフアイコン
/// </summary>
public class BuffIcon: MonoBehaviour
{
	/* プロパティ */
	public GameObject Icon 
	{
		get { return _icon; }
	}

	public TextMesh TextMesh 
	{
		get { return _text; }
	}

	public BUFF_TYPE BuffType { get; private set; }

	public float BuffValue { get; private set; }

	/* フィールド */
	[SerializeField]
	private GameObject _icon;
	[SerializeField]
	private TextMesh _text;

	private Material _mat;

	/* メソッド */
	/// <summary>
	/// アイコン作成
	/// </summary>
	public void CreateIcon(BUFF_TYPE buffType, float buffValue) 
	{
		// Each call builds a new Material, so the previous one is destroyed first; OnDestroy
		// releases the last one.
		if(_mat)
			Destroy(_mat);

	 	BuffType = buffType;
		BuffValue = buffValue;

		// A zero or positive value counts as a buff: ATTACK with -0.2 gives "ATTACK_DEBUFF", and
		// ATTACK with 0 gives "ATTACK_BUFF". Enum.Parse throws if the composed name is not a
		// BUFF_ICON_TYPE member.
		string typeStr = buffType.ToString() + "_" + (buffValue >= 0 ? "BUFF" : "DEBUFF");
		BUFF_ICON_TYPE iconType = (BUFF_ICON_TYPE)System.Enum.Parse(typeof(BUFF_ICON_TYPE), typeStr);
		string path = GetIconPath(iconType);
		Texture2D icon = (Texture2D)Resources.Load(path, typeof(Texture2D));
		_mat = new Material (Shader.Find("ex2D/Alpha Blended Color"));
		_mat.SetTexture("_MainTex", icon);

		// レンダラーにマテリアルを設定
		GetComponentInChildren<Renderer>().material = _mat;
	}

	/// <summary>
	/// 表示
	/// </summary>
	public void Show()
	{
		var color = new Color(1, 1, 1, 1);
		TextMesh.color = color;
		_mat.color = color;
	}

	/// <summary>
	/// 非表示
	/// </summary>
	public void Hide()
	{
		var color = new Color(1, 1, 1, 0);
		TextMesh.color = color;
		_mat.color = color;
	}

	/// <summary>
	/// フェードイン
	/// </summary>
	public void FadeIn()
	{
		// Starts from the material's current color, so a fade begun mid-way continues from the
		// present alpha; label and material receive the same lerped color over 0.3 s.
		Color startColor = _mat.color;

		var opts = new Hashtable();
	    opts["from"] = 0f;
	    opts["to"] = 1f;
	    opts["onupdate"] = (System.Action<float>)((t) => {
			var lerp = Color.Lerp(startColor, new Color(1, 1, 1, 1), t);
			TextMesh.color = lerp;
			_mat.color = lerp;
	    });
	    opts["time"] = 0.3f;
	    opts["easetype"] = iTween.EaseType.linear;
	    iTween.ValueTo(_icon.gameObject, opts);
	}

	/// <summary>
	/// フェードアウト
	/// </summary>
	public void FadeOut()
	{
		// Same tween as FadeIn but toward alpha 0; t still runs from 0 to 1 and only the target
		// color differs.
		Color startColor = _mat.color;
		
		var opts = new Hashtable();
	    opts["from"] = 0f;
	    opts["to"] = 1f;
	    opts["onupdate"] = (System.Action<float>)((t) => {
			var lerp = Color.Lerp(startColor, new Color(1, 1, 1, 0), t);
			TextMesh.color = lerp;
			_mat.color = lerp;
		});
	    opts["time"] = 0.3f;
	    opts["easetype"] = iTween.EaseType.linear;
	    iTween.ValueTo(_icon.gameObject, opts);
	}

	/// <summary>
	/// BuffIconのパス取得
	/// </summary>
	static string GetIconPath(BUFF_ICON_TYPE iconType)
	{
	    switch (iconType)
		{
		case BUFF_ICON_TYPE.ATTACK_BUFF:
			return "Textures/BuffIcons/statusicon_ATK_UP";
		case BUFF_ICON_TYPE.ATTACK_DEBUFF:
			return "Textures/BuffIcons/statusicon_ATK_DOWN";
		case BUFF_ICON_TYPE.DEFENSE_BUFF:
			return "Textures/BuffIcons/statusicon_DEF_UP";
		case BUFF_ICON_TYPE.DEFENSE_DEBUFF:
			return "Textures/BuffIcons/statusicon_DEF_DOWN";
		case BUFF_ICON_TYPE.SPEED_BUFF:
			return "Textures/BuffIcons/statusicon_SPD_UP";
		case BUFF_ICON_TYPE.SPEED_DEBUFF:
			return "Textures/BuffIcons/statusicon_SPD_DOWN";
		}

		// Icon types without a case above yield null.
		return null;
	}

	private void OnDestroy()
	{
		Destroy(_mat);
	}
}
