/*
 * Shows one recipe row. A complete recipe shows the equipment name and a completion image; an
 * incomplete one shows a placeholder title and a piece count.
 */
using UnityEngine;

public class ListItemRecipe : MonoBehaviour
{
	public RecipeModel recipe;

	public TextMesh TextTitle;
	public TextMesh TextInfo;

	[SerializeField]
	private Transform m_RecipeLocator;

	public GameObject m_RecipeModel;
	public GameObject m_PieceModel;

	[SerializeField]
	private GameObject m_ImgComplete;

	[SerializeField]
	private Vector3 m_DefaultScale = Vector3.one;

	private void Awake()
	{

	}

	public void Reset()
	{
		gameObject.SetActive(true);

		if (m_RecipeLocator == null)
		{
			// When no locator was assigned, each Reset looks up a direct child named "Locator"
			// until one is found.
			m_RecipeLocator = transform.FindChild ("Locator") ;
		}
	}

	public void SetRecipeData(RecipeModel recipe)
	{
		this.recipe = recipe ;

		// If any of the three display objects is missing, only the recipe reference is stored.
		if(TextTitle != null && TextInfo != null && m_ImgComplete != null)
		{
			TextTitle.gameObject.SetActive (true);
			if(recipe.isCompleted)
			{
				TextTitle.text = recipe.equipment.name;
			}
			else
			{
				TextTitle.text = " ？？？";
			}

			if(recipe.isCompleted)
			{
				TextInfo.gameObject.SetActive (false);
				m_ImgComplete.SetActive (true);
			}
			else
			{
				// Shows collected pieces over all pieces, so 3 of 5 shows "3/5".
				TextInfo.text = recipe.PieceCompCount.ToString() + "/" + recipe.pieces.Count.ToString();
				TextInfo.gameObject.SetActive (true);
				m_ImgComplete.SetActive (false);
			}
		}
	}

	public Transform RecipeLocator { get { return m_RecipeLocator; } }
	public Vector3 DefaultScale { get { return m_DefaultScale; } }
}
