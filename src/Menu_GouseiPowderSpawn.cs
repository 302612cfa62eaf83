/*
 * Wraps a powder particle spawner and a full-screen white board whose alpha is tweened with
 * iTween. Menu_GouseiMain flies the powder and fades the white out before closing this menu.
 */
using UnityEngine;

public class Menu_GouseiPowderSpawn : EX2D_GUIController
{
    [SerializeField]
    private GouseiMagicalPowderSpawner powderSpawner;
    [SerializeField]
    private MeshRenderer whiteBoard;

    public void Initialize()
    {
        this.powderSpawner.Initialize();
        // The board starts fully transparent.
        this.whiteBoard.material.color = new Color(1f, 1f, 1f, 0f);
    }

    public void SetSpawnCenter(Transform center)
    {
        this.powderSpawner.spawnerCenter = center;
    }

    public void SpawnPowder(float power, Vector3 parentVelocity, Color color)
    {
        this.powderSpawner.Spawn(power, parentVelocity, color);
    }

    public void WhiteFadeOut(float duration, System.Action onWhiteOutCompleted)
    {
        // Any tween still running on the board is stopped, so only one fade sets its colour.
        iTween.Stop(this.whiteBoard.gameObject);
        // Alpha goes from 0 to 1 over the duration; the callback runs when the tween completes and
        // must not be null.
        iTween.ValueTo
        (
            this.whiteBoard.gameObject, iTween.Hash
            (
                "id", "WhiteBoardColorFadeOutTween",
                "name", "WhiteBoardColorFadeOutTween",
                "time", duration,
                "from", new Color(1f, 1f, 1f, 0f),
                "to", new Color(1f, 1f, 1f, 1f),
                "onupdate", new System.Action<Color>((color) =>
                {
                    this.whiteBoard.material.color = color;
                })
                , "oncomplete", new System.Action<Color>((color) =>
                {
                    onWhiteOutCompleted();
                })
            )
        );
    }

    /// <summary>
    /// Fades from the board's current colour to transparent, so it can follow a fade-out that was
    /// cut short.
    /// </summary>
    public void WhiteFadeIn(float duration, System.Action onWhiteInCompleted)
    {
        iTween.Stop(this.whiteBoard.gameObject);
        iTween.ValueTo
        (
            this.whiteBoard.gameObject, iTween.Hash
            (
                "id", "WhiteBoardColorFadeInTween",
                "name", "WhiteBoardColorFadeInTween",
                "time", duration,
                "from", this.whiteBoard.material.color,
                "to", new Color(1f, 1f, 1f, 0f),
                "onupdate", new System.Action<Color>((color) =>
                {
                    this.whiteBoard.material.color = color;
                })
                , "oncomplete", new System.Action<Color>((color) =>
                {
                    onWhiteInCompleted();
                })
            )
        );
    }

    /// <summary>
    /// 白いボードを描画するレイヤーを設定する。
    /// </summary>
    /// <param name="layer">レイヤー。</param>
    public void SetWhiteBoardLayer(LayerMaskDef layer)
    {
        // The layer is chosen by the enum member's name as a string.
        this.whiteBoard.gameObject.SetLayer(layer.ToString());
    }

    public void FlyPowder()
    {
        powderSpawner.Fly();
    }

    
}
