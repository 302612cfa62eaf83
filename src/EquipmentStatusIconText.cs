/*
 * Shows a status icon next to a number or a "min/max" pair, with optional blinking and centring.
 * SetText picks single or paired layout by splitting on '/', and the paired layout is positioned
 * by LevelTextPositionFix. When centering is set, Centering shifts the locator by the combined
 * width of icon and text after each update and on enable. Widths are measured from renderer bounds
 * divided by lossy scale, giving local units.
 */
using UnityEngine;
using System;

using Message;

public class EquipmentStatusIconText : MonoBehaviour {
	[SerializeField]
	private TextMesh textValue;
	[SerializeField]
	private TextMesh textValueMin;
	[SerializeField]
	private TextMesh textValueMax;
	[SerializeField]
	private TextMesh textColon;
	[SerializeField]
	private TextMesh textSlash;

	[SerializeField]
	private PrefabLocator statusIconLocator;
	[SerializeField]
	private Transform locator;

	public Color blinkFromColor;
	public Color blinkToColor;
	public bool centering = false;

	/// <summary>
	/// Hides the icon, colon and slash and empties all three value texts, leaving a blank display.
	/// </summary>
	public void Reset() {
		statusIconLocator.GetInstance<UIStatusIcon>().gameObject.SetActive(false);
		textValue.text = string.Empty;
		textValueMin.text = string.Empty;
		textValueMax.text = string.Empty;
		textColon.gameObject.SetActive( false );
		textSlash.gameObject.SetActive( false );
	}

	public void SetEquipmentInfo(EquipmentModel equipmentModel, StatusIconIndex iconIndex) {
		statusIconLocator.GetInstance<UIStatusIcon>().gameObject.SetActive(true);
		
		statusIconLocator.GetInstance<UIStatusIcon>().SetStatusIconIndex(iconIndex);
		switch ( iconIndex ) {
		case StatusIconIndex.ATK:
			SetText( equipmentModel.atk.ToString() );
			break;
		case StatusIconIndex.DEF:
			SetText(equipmentModel.def.ToString());
			break;
		case StatusIconIndex.HP:
			SetText(equipmentModel.hp.ToString());
			break;
		case StatusIconIndex.LEVEL:
			SetText(equipmentModel.level.ToString() + "/" + equipmentModel.maxLevel.ToString());
			break;
		case StatusIconIndex.COST:
			SetText(equipmentModel.cost.ToString());
			break;
		case StatusIconIndex.PRICE:
			SetText(equipmentModel.price.ToString());
			break;
		}

		// Only this path turns the colon on; SetIconIndex and SetText leave it as it was.
		textColon.gameObject.SetActive( true );
		if ( centering ) {
			Centering();
		}
	}

	public void SetIconIndex(StatusIconIndex iconIndex) {
		statusIconLocator.GetInstance<UIStatusIcon>().gameObject.SetActive(true);
		
		statusIconLocator.GetInstance<UIStatusIcon>().SetStatusIconIndex(iconIndex);
	}

	public void SetText(string text) {
		// Stopping first returns both value texts to blinkFromColor before new text is shown.
		StopBlink();
		string [] text_splitted = text.Split('/');
		// "250" yields one part and uses textValue; "5/20" yields two, giving min "5" and max
		// "20", and parts after the second are ignored.
		if ( text_splitted.Length == 1 ) {
			textValue.gameObject.SetActive (true);
			textValueMin.gameObject.SetActive (false);
			textValueMax.gameObject.SetActive (false);
			textSlash.gameObject.SetActive (false);
			textValue.text = text;
		}
		else if ( text_splitted.Length > 1 ) {
			textValue.gameObject.SetActive (false);
			textValueMin.gameObject.SetActive (true);
			textValueMax.gameObject.SetActive (true);
			textSlash.gameObject.SetActive (true);
			textValueMin.text = text_splitted[0];
			textValueMax.text = text_splitted [1];
			LevelTextPositionFix ();
		}
		if ( centering ) {
			Centering();
		}
	}

	public void StartBlink() {
		// Blinks whichever text is active: the single value first, otherwise the min part; if
		// neither is active nothing plays.
		var tween	= textValue.gameObject.activeSelf ?
			textValue.GetComponent<TextMeshColorTween>() :
			textValueMin.gameObject.activeSelf ?
			textValueMin.GetComponent<TextMeshColorTween>() :
			null
		;
		if ( tween == null )	return;

		tween.fromColor	= blinkFromColor;
		tween.toColor	= blinkToColor;
		tween.Play();
	}
	public void StopBlink() {
		textValue.GetComponent<TextMeshColorTween>().Stop();
		textValue.color	= blinkFromColor;
		
		textValueMin.GetComponent<TextMeshColorTween>().Stop();
		textValueMin.color	= blinkFromColor;
	}

	private void LevelTextPositionFix() {
		// Widths are divided by lossy scale to become local units: with min 2, slash 1 and max 3,
		// the slash centre sits 2.5 and the max centre 4.5 past the min position.
		float width_min		= textValueMin.renderer.bounds.size.x / textValueMin.transform.lossyScale.x;
		float width_sla		= textSlash.renderer.bounds.size.x / textSlash.transform.lossyScale.x;
		float width_max		= textValueMax.renderer.bounds.size.x / textValueMax.transform.lossyScale.x;
		textSlash.transform.localPosition		= textValueMin.transform.localPosition.AddX( width_min + width_sla/2.0f );
		textValueMax.transform.localPosition	= textValueMin.transform.localPosition.AddX( width_min + width_sla + width_max/2.0f );
	}
	// 左上のステータス数値を中央寄せ.
	private void Centering() {
		// Icon 1 wide with text 3 wide gives width 4, so the locator moves to -(2 - 0.5) = -1.5,
		// divided by this object's lossy scale.
		float width = 0;

		UIStatusIcon icon	= statusIconLocator.GetInstance<UIStatusIcon>();
		float icon_size		= icon.renderer.bounds.size.x / icon.transform.lossyScale.x;
		width	+= icon_size;

		if ( textValue.gameObject.activeSelf ) {
			float text_width	= textValue.renderer.bounds.size.x / textValue.transform.lossyScale.x;
			width	+= text_width;
		}
		else if ( textValueMin.gameObject.activeSelf ) {
			float text_width_min	= textValueMin.renderer.bounds.size.x / textValueMin.transform.lossyScale.x;
			float text_width_slash	= textSlash.renderer.bounds.size.x / textSlash.transform.lossyScale.x;
			float text_width_max	= textValueMax.renderer.bounds.size.x / textValueMax.transform.lossyScale.x;
			width	+= text_width_min;
			width	+= text_width_slash;
			width	+= text_width_max;
		}
		locator.localPosition       = locator.localPosition.MergeX( - ( ( width / 2.0f - icon_size/2.0f ) / transform.lossyScale.x ) );
	}
	private void OnEnable() {
		if ( centering ) {
			Centering();
		}
		// An inactive textValue means the paired layout may be showing, so slash and max are laid
		// out again after enabling.
		if ( textValue.gameObject.activeInHierarchy == false ) {
			LevelTextPositionFix();
		}
	}
}
