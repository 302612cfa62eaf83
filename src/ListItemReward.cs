/*
 * Shows a reward icon for equipment, an item or a recipe piece. A rarity-based frame is set on the
 * border and background animations, a count badge is shown for stacks, and the image is fetched
 * through HTTPRequest2 while a connecting indicator plays. Reset hides the texture renderer and
 * clears its texture, and only a loaded image turns the renderer back on.
 */
using UnityEngine;

public class ListItemReward : MonoBehaviour
{
	//
	// member variables
	//
	private ItemModel		item;

	[SerializeField] protected exSprite texture;
	[SerializeField] private exSprite border;
	[SerializeField] private exSpriteAnimation borderPattern;
	[SerializeField] private exSprite bg;
	[SerializeField] private exSpriteAnimation bgPattern;
	[SerializeField] private GameObject itemCountBadge;
	[SerializeField] private TextMesh itemCount;
	[SerializeField] private ToggleImage gender;
	[SerializeField] protected ConnectingAnimationController indicator ;

	/// <summary>
	/// Copied from the equipment's first flag in SetEquipmentData; the other Set methods leave it
	/// unchanged.
	/// </summary>
	public bool IsFirstGet{get;private set;}

	//
	// overrides and events
	//
	void Awake()
	{
		border.renderCamera = Singleton<GUIManager>.I.GUICamera;
		bg.renderCamera = Singleton<GUIManager>.I.GUICamera;
	}

	//
	// public methods
	//
	public void Reset()
	{
		gameObject.SetActive(true);
		texture.renderer.enabled = false;
		texture.renderer.material.mainTexture = null;
		texture.gameObject.SetActive(true);
		if(gender!=null)
		{
			gender.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Sets the equipment data.
	/// </summary>
	/// <param name="equipment">Equipment.</param>
	/// <param name="avator">Avator.</param>
	/// <param name="count">Count.</param>
	public virtual void SetEquipmentData(EquipmentModel equipment, string avator, int count)
	{
		// A count of 1 or less hides the badge, and a larger count writes its number into
		// itemCount.
		if (count <= 1)
		{
			itemCountBadge.SetActive(false);
		}
		else
		{
			itemCount.text = count.ToString();
		}

		// The frame index is a tenth of the rarity, rounded down and kept at 0 or more: a rarity
		// of 35 gives frame 3, and a negative rarity gives 0.
		int rarityVal = Mathf.FloorToInt( equipment.rarity / 10 );
		rarityVal = Mathf.Max(0, rarityVal);

		borderPattern.SetFrame(borderPattern.defaultAnimation.name, rarityVal);
		bgPattern.SetFrame(bgPattern.defaultAnimation.name, rarityVal);

		borderPattern.Resume();
		bgPattern.Resume();

		LoadImage(equipment.GetImagePath());

		this.IsFirstGet = equipment.first ;
	}

	/// <summary>
	/// Sets the item data.
	/// </summary>
	/// <param name="item">Item.</param>
	/// <param name="count">Count.</param>
	public void SetItemData(ItemModel item ,int count)
	{
		// Stored so that AddItemCount can add to this item's count later.
		this.item = item;

		if(count <= 1)
		{
			itemCountBadge.SetActive(false);
		}
		else
		{
			itemCount.text = count.ToString();
		}

		int rarityVal = Mathf.FloorToInt( item.rarity / 10 );
		rarityVal = Mathf.Max(0, rarityVal);

		borderPattern.SetFrame(borderPattern.defaultAnimation.name, rarityVal);
		borderPattern.Resume();

		bgPattern.SetFrame(bgPattern.defaultAnimation.name, rarityVal);
		bgPattern.Resume();

		LoadImage(item.model);
	}
		
	/// <summary>
	/// Sets the piece data.
	/// </summary>
	/// <param name="piece">Piece.</param>
	public void SetPieceData(RecipePieceModel piece)
	{
		itemCountBadge.SetActive(false);

		int rarityVal = 0;

		// Pieces always use frame 7, whatever the piece is.
		rarityVal = 7;

		borderPattern.SetFrame(borderPattern.defaultAnimation.name, rarityVal);
		borderPattern.Resume();

		bgPattern.SetFrame(bgPattern.defaultAnimation.name, rarityVal);
		bgPattern.Resume();

		LoadImage(piece.thumbnail);
	}

	/// <summary>
	/// 装備やアイテムのアイコンがスタックされた場合の処理.
	/// </summary>
	/// <param name="addCount"></param>
	public void AddItemCount(int addCount)
	{
		// Needs item from an earlier SetItemData call. It changes the model's own count, so
		// stacking twice by 2 onto a count of 1 leaves it at 5.
		item.count += addCount;
		if(itemCount != null)
		{
			itemCount.text = item.count.ToString();
		}
	}

	public virtual void LoadImage(string modelName)
	{
		indicator.Play (Singleton<GUIManager>.I.GUICamera);
		Singleton<HTTPRequest2>.I.LoadImage (modelName,
		                                     (Texture2D image, string image_path) =>
		                                     {								
												// Only a non-null image stops the indicator, shows
												// the texture in plain white and re-enables the
												// renderer; a null image changes nothing.
												if (image != null)
												{
                                                    indicator.Stop();
													texture.renderer.material.mainTexture = image;
													texture.color = Color.white;
													texture.Commit();
													texture.renderer.enabled = true;
												}
											}
		                                    );
	}

	/// <summary>
	/// 背景とテクスチャの色を設定する.
	/// </summary>
	/// <param name="color">Color.</param>
	public void SetColor(Color color)
	{
		// Tints the background and the image but not the border.
		bg.color = color;
		bg.Commit () ;

		texture.color = color ;
		texture.Commit () ;
	}
}
