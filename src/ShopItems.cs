using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Server shop offer for a gacha; the short fields are the serialized names and the properties
/// below expose them under readable names.
/// </summary>
public class ShopItems {
	public int id;
	public int sAt;
	public int eAt;
	public List<EquipmentModel> eqs;
	public string ap;
	public int av;
	public List<int> ifa;
	public int pr;
	public string endTxt;

	/// <summary>
	/// 動画広告経由で表示するガチャを設定
	/// </summary>
	/// <returns>The equipments for ad.</returns>
	public List<EquipmentModel> GetEquipmentsForAd() {
		// Keeps the lineup order and returns only equipment whose equipmentId appears in
		// equipmentIdsForAd; an empty id list gives an empty result. A null eqs or ifa list
		// throws.
		return equipments.FindAll(e => {
			foreach(var id in equipmentIdsForAd) {
				if(id == e.equipmentId) return true;
			}
			return false;
		});
	}
	/// <summary>
	/// ガチャ期間開始時刻
	/// </summary>
	/// <value>The start at.</value>
	public int startAt {
		get {
			return sAt;
		}
	}
	/// <summary>
	/// ガチャ期間終了時刻
	/// </summary>
	/// <value>The end at.</value>
	public int endAt {
		get {
			return eAt;
		}
	}
	/// <summary>
	/// ラインナップのモデル達
	/// </summary>
	/// <value>The equipments.</value>
	public List<EquipmentModel> equipments {
		get {
			return eqs;
		}
	}
	/// <summary>
	/// 値渡しされてくるパス
	/// </summary>
	/// <value>The asset bundle path.</value>
	public string AssetBundlePath {
		get {
			return ap;
		}
	}
	/// <summary>
	/// 値渡しされてくるリビジョン
	/// </summary>
	/// <value>The asset bundle version.</value>
	public int AssetBundleVersion {
		get {
			return av;
		}
	}
	/// <summary>
	/// IDが入ったリスト
	/// </summary>
	/// <value>The equipment identifiers for ad.</value>
	public List<int> equipmentIdsForAd {
		get {
			return ifa;
		}
	}
	/// <summary>
	/// ガチャを引くのに必要なGEM
	/// </summary>
	/// <value>The price.</value>
	public int price {
		get {
			return pr;
		}
	}
	/// <summary>
	/// 値渡しされてくるガチャ期間終了時刻
	/// </summary>
	/// <value>The end date text.</value>
	public string endDateText {
		get {
			return endTxt;
		}
	}
}
