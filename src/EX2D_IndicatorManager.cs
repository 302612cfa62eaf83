/*
 * Singleton that holds the camera indicators give to their sprites at Start. Its initialization
 * does nothing.
 */
using UnityEngine;

/// <summary>
/// Indicatorを管理します。Indicatorは指定した対象を上から覗き込んで表示している GUIカメラを参照しています。
/// </summary>
public class EX2D_IndicatorManager : Singleton<EX2D_IndicatorManager>
{
    public Camera RenderCamera;
    
    protected override void Initialize()
    {
    }
}
