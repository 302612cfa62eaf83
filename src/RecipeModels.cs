/*
 * Recipe list wrapper plus recipe and piece data. Each recipe counts its owned pieces once on
 * first read and keeps that count. Texture fields start with fixed default names.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class RecipeModels : BaseModel<RecipeModels>
{
	public	List<RecipeModel> 	recipes;
	
	public RecipeModels()
	{
	}
	public RecipeModels( List<RecipeModel> recipes )
	{
		this.recipes = recipes;
	}
}

[Serializable]
public class RecipeModel
{
	public int 		id;
	public string 	name;
	public bool		isCompleted;
	public List<RecipePieceModel>	pieces;
	public EquipmentModel 			equipment;
	public string					baseModel;
	public string					pieceModel;
	public string					pieceTexture;
	public string					hint;
	public string					pieceSideTexture = "re_stone00";

	/// <summary>
	/// -1 marks not yet counted. The first read counts pieces with isHaving true, e.g. 3 of 5 owned
	/// gives 3, and keeps it even if pieces change later. A null pieces list throws on that first
	/// read.
	/// </summary>
	private	int	m_PieceCompCount = -1;
	public	int	PieceCompCount
	{
		get
		{
			if ( m_PieceCompCount == -1 )
			{
				// 所持ピースカウント
				m_PieceCompCount = 0;
				for( int i = 0; i < pieces.Count; i ++ )
				{
					if ( pieces[ i ].isHaving )
					{
						m_PieceCompCount ++;
					}
				}
			}

			return m_PieceCompCount;
		}
	}
}

[Serializable]
public class RecipePieceModel
{
	public int		id;
	public int		no;
	public string	hint;
	public bool		isHaving;
	public string	thumbnail = "re_thumbnail";
}
