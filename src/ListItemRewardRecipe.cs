using UnityEngine;
using System.Collections;

/// <summary>
/// レシピ報酬のListItem
/// </summary>
public class ListItemRewardRecipe : ListItemReward
{
	/// <summary>
	/// レシピオーラエフェクトのゲームオブジェクト
	/// </summary>
	[SerializeField]
	private ParticleSystem auraEffect;
	/// <summary>
	/// アイコンのゲームオブジェクト
	/// </summary>
	[SerializeField]
	private GameObject		icon;

	/// <summary>
	/// レシピ入手演出
	/// </summary>
	public void PlayRecipeAnim()
	{
		// The coroutine is started by name so that SkipRecipeAnim can stop it by name.
		StartCoroutine( "PlayRecipeAnimImpl" ); 
	}

	/// <summary>
	/// Plays the recipe anim impl.
	/// </summary>
	/// <returns>The recipe anim impl.</returns>
	private IEnumerator PlayRecipeAnimImpl()
	{
		auraEffect.Play();
		Singleton<Sounds>.I.PlayBattleSE( Singleton<Sounds>.I.SEParameter.Result_OpenTreasureBox );

		// Lets the aura and sound play for 1.3 seconds before the icon scales in.
		yield return new WaitForSeconds(1.3f);

		iTween.ScaleTo(icon.gameObject, iTween.Hash(

			"scale"    , Vector3.one,
			"easetype" , iTween.EaseType.easeOutBack,
			"time"     , 0.2f
			)
		);
	}

	/// <summary>
	/// Skips the recipe anim.
	/// </summary>
	public void SkipRecipeAnim()
	{
		// Stops the sequence, clears the aura particles and snaps the icon to full scale, so it
		// ends in the same state as a finished animation.
		StopCoroutine( "PlayRecipeAnimImpl" );
		auraEffect.Stop();
		auraEffect.Clear();
		iTween.Stop( icon.gameObject );
		icon.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Loads the image.
	/// </summary>
	/// <param name="modelName">Model name.</param>
	public override void LoadImage(string modelName)
	{
		// Unlike the base version, this one does not change texture.renderer.enabled.
		indicator.Play (Singleton<GUIManager>.I.GUICamera);
		Singleton<HTTPRequest2>.I.LoadImage (modelName,
		                                     (Texture2D image, string image_path) =>
		                                     {								
			if (image != null)
			{
				indicator.Stop();
				texture.renderer.material.mainTexture = image;
				texture.color = Color.white;
				texture.Commit();
			}
		});
	}
}
