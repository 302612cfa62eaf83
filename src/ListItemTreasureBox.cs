/*
 * A reward list item drawn as a treasure box. The box texture depends on the rarity band, an
 * opening coroutine reveals the icon, and a skip jumps straight to the end state. PlayBoxAnim
 * starts the coroutine by name so that SkipBoxAnim can stop it by the same name. LoadImage shows
 * an indicator while the icon texture loads asynchronously.
 */
using UnityEngine;
using System.Collections;

public class ListItemTreasureBox : ListItemReward {
    [SerializeField] private GameObject box;
    [SerializeField] private Animation boxAnim;
    [SerializeField] private ParticleSystem auraEffect;
    [SerializeField] private GameObject icon;
    // ランクによって差し替えるテクスチャ.
    [SerializeField] private Texture C, B, A, S, SS, LE;
    [SerializeField] private Renderer boxBottom;
    [SerializeField] private Renderer boxTop;

    //開封アニメ.
    public void PlayBoxAnim()
    {
        // The string form of StartCoroutine is needed for StopCoroutine("PlayBoxAnimImpl") in
        // SkipBoxAnim to find this coroutine.
        StartCoroutine( "PlayBoxAnimImpl" );
    }
    //開封アニメIEnumator.
    private IEnumerator PlayBoxAnimImpl()
    {
        boxAnim.Play( "open" );
        yield return new WaitForSeconds(0.1f);
        // First-time rewards also get the aura and the sound effect. The box then hides after 0.1
        // + 1.3 = 1.4 s, against 0.1 + 0.4 = 0.5 s otherwise.
        if( IsFirstGet )
        {
            auraEffect.Play();
            Singleton<Sounds>.I.PlayBattleSE( Singleton<Sounds>.I.SEParameter.Result_OpenTreasureBox );
            yield return new WaitForSeconds(1.3f);
        }
        else
        {
            yield return new WaitForSeconds(0.4f);
        }
        box.SetActive( false );
        // The icon grows to unit scale over 0.2 s with an overshooting ease.
        iTween.ScaleTo( icon.gameObject, iTween.Hash(
            "scale", Vector3.one,
            "easetype", iTween.EaseType.easeOutBack,
            "time", 0.2f
        ) );
    }

    //開封アニメスキップ.
    public void SkipBoxAnim()
    {
        // Skipping stops the coroutine, the animation and the effect, then sets the same final
        // state the coroutine reaches: box hidden and icon at unit scale.
        StopCoroutine( "PlayBoxAnimImpl" );
        boxAnim.Stop();
        auraEffect.Stop();
        auraEffect.Clear();
        box.SetActive( false );
        iTween.Stop( icon.gameObject );
        icon.transform.localScale = Vector3.one;
    }

    public override void LoadImage( string modelName ) {

        this.indicator.Play( Singleton<GUIManager>.I.GUICamera );

        Singleton<HTTPRequest2>.I.LoadImage( modelName, delegate( Texture2D image, string image_path )
        {
            // When the image is null, the indicator keeps playing and the texture is left
            // unchanged.
            if ( image != null )
            {
                this.indicator.Stop();
                //装備アイコンをセットする.
                this.texture.renderer.material.mainTexture = image;
                this.texture.color = Color.white;
                this.texture.Commit();
            }
        });
    }

    // 装備のセット.
    public override void SetEquipmentData( EquipmentModel equipment, string avator, int count )
    {
        base.SetEquipmentData( equipment, avator, count );

        // ランクによるテクスチャの差し替え.
        // 参考:ListItemEquipment.cs
        Texture tex = new Texture();
        // The rarity divided by 10 picks the band. For example, rarity 35 gives band 3, which
        // selects texture A.
        switch( equipment.rarity / 10 )
        {
            case 0:		break;
            case 1:		tex = C;		break;
            case 2:		tex = B;		break;
            case 3:		tex = A;		break;
            case 4:		tex = S;		break;
            case 5:		tex = SS;		break;
            case 6:		tex = LE;		break;
            default:	break;
        }
        // If the chosen rank field is unassigned in the inspector, it compares equal to null and
        // both renderers keep their current texture.
        if( tex != null )
        {
            // Both box halves get the same rank texture on their _MainTex slot.
            boxBottom.material.SetTexture( "_MainTex", tex );
            boxTop.material.SetTexture( "_MainTex", tex );
        }
    }
}
