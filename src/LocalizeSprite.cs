/*
 * Switches an exSprite to a language-specific image. If the sprite uses an atlas, it looks up an
 * element named base name plus a suffix in the localized atlas. Otherwise it loads a texture from
 * Resources into a copy of the material. The base name is captured once from the first image, so
 * later switches build on the original name and not on the replaced one. m_CachedLanguage starts
 * at MAX_NUM, so the first call always runs and repeated calls with the same language are skipped.
 */
using UnityEngine;

public class LocalizeSprite : MonoBehaviour {
	private exSprite m_CachedSprite;
	/// <summary>
	/// MAX_NUM marks "no language applied yet", so the first real language differs from it.
	/// </summary>
	private Language m_CachedLanguage = Language.MAX_NUM;
	private string m_CachedBaseName = string.Empty;
	
	public void Start(){

        exSprite exsprite = GetComponent<exSprite>();
        m_CachedSprite = exsprite;

        //Spriteの場合はここでLanguageから決めたUVをセットすればいい.
        Language language = Singleton<LocalizationManager>.I.GetSystemLanguage();
        SwitchSprite(language);
	}
	
	public void SwitchSprite( Language language )
	{
		if( m_CachedSprite == null ) return;
		if( m_CachedLanguage == language ) return;
		
		m_CachedLanguage = language;
		
		// Textureの場合.
		if(m_CachedSprite.atlas != null)
		{
			// 現在表示されているSpriteの名前を取得.
			string name = m_CachedSprite.atlas.elements[m_CachedSprite.index].name;
			// The first displayed name is kept as the base, and the atlas lookup below uses it.
			if( string.IsNullOrEmpty(m_CachedBaseName) ) m_CachedBaseName = name;
			
			// ローカライズされたTextureを取得.
			exAtlas atlas = Singleton<LocalizationManager>.I.GetLocalizedAtlas();
			// The suffix is taken from TextureNameSuffixList using the language's integer value as
			// the index.
			int index = atlas.GetIndexByName( m_CachedBaseName + Singleton<LocalizationManager>.I.TextureNameSuffixList[(int)language] );
			
			// 取得出来たら差し替え.
			if( 0 <= index && atlas.elements.Length > index ) 
			{
				// The sprite is swapped only when the index falls inside the atlas elements;
				// otherwise it is left unchanged.
				m_CachedSprite.SetSprite( atlas, index );
				
				exAtlas.Element element = atlas.elements[index];
                m_CachedSprite.customSize = true;
                // The sprite is resized to the element's trimmed rectangle so the new image is not
                // stretched to the old size.
                m_CachedSprite.width = element.trimRect.width;
                m_CachedSprite.height = element.trimRect.height;
                m_CachedSprite.Commit();
			}
		}
		else
		{
			// Materialの方もローカライズできる様に旧バージョン対応.
		    //SpriteImageのrendererからmaterialを抽出.
			if(gameObject.renderer.sharedMaterial != null)
			{
				// A copy of the shared material is edited so that other objects using the same
				// material are unaffected. The copy is assigned back only when the texture loads.
				Material material = new Material(gameObject.renderer.sharedMaterial);
				
				if(material.mainTexture != null)
				{
					if( string.IsNullOrEmpty(m_CachedBaseName) ) m_CachedBaseName = material.mainTexture.name;
                    string suffix = string.Empty;
					if(language != Language.JA)
					{
						// For JA the path is "Textures/Local_JA/<base>"; other languages add "_"
						// plus their lowercased enum name.
						suffix = "_" + language.ToString().ToLower();
                    }
                    Debug.Log( "Textures/Local_" + language.ToString() + "/" + m_CachedBaseName + suffix );
					Texture2D texture = Resources.Load( "Textures/Local_" + language.ToString() + "/" + m_CachedBaseName + suffix ) as Texture2D;
					
					if( texture != null )
					{
						material.mainTexture = texture;
						gameObject.renderer.sharedMaterial = material;

                        m_CachedSprite.customSize = true;
                        // The sprite size is set to the loaded texture's pixel size.
                        m_CachedSprite.width = texture.width;
                        m_CachedSprite.height = texture.height;
                        m_CachedSprite.Commit();
					}
				}
			}
		}
	}
}
