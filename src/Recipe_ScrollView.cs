using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// レシピ一覧のスクロールビュー。レシピ1件につき ListItemRecipe を1行並べる
/// </summary>
public class Recipe_ScrollView : MonoBehaviour
{
	public EX2D_ScrollView scrollView;

	[SerializeField]
	private ListItemRecipe listItemRecipePrefab;

	[SerializeField]
	private exSpriteBorder backgroundBorder;

	const float borderWidth = 8;

	public EX2D_ScrollView_Helper Helper { get { return scrollView.Helper; } }

	/// <summary>
	/// Recipes have no sorter, so use_sort and use_condition change nothing; reset_position puts
	/// the list back at the top.
	/// </summary>
	public void Open(EX2D_GUIController controller, bool use_sort = false, bool use_condition = false, bool reset_position = false)
	{
		gameObject.SetActive(true);
		scrollView.Panel = controller;

		if (reset_position) {
			scrollView.ResetScrollPos();
		}
		Helper.UpdateClipper();
	}

	public void LoadRecipe(RecipeModels recipes)
	{
		Helper.Clear(true, true);

		foreach (RecipeModel recipe in recipes.recipes) {
			ListItemRecipe item = Instantiate(listItemRecipePrefab) as ListItemRecipe;
			item.Reset();
			item.SetRecipeData(recipe);
			Helper.AddItem(item.gameObject);
		}

		Helper.UpdateScrollContentSize();
		Helper.UpdateStartPosition();
	}

	/// <summary>
	/// With recycle the rows are kept and only hidden.
	/// </summary>
	public void Close(bool recycle = false)
	{
		if (!recycle) {
			Helper.Clear();
		}
		gameObject.SetActive(false);
	}

	public void SetOffset(Vector3 offset)
	{
		foreach (Transform child in transform) {
			child.localPosition += offset;
		}
		Helper.UpdateClipper();
	}

	/// <summary>
	/// The background gets borderWidth on each side of the view.
	/// </summary>
	public void ResizeViews()
	{
		if (backgroundBorder != null) {
			backgroundBorder.width = scrollView.ScrollViewSize.x + borderWidth * 2;
			backgroundBorder.height = scrollView.ScrollViewSize.y + borderWidth * 2;
			backgroundBorder.Commit();
		}
		Helper.UpdateClipper();
	}

	public void UpdateClipper(bool force = false)
	{
		Helper.UpdateClipper(force);
	}
}
