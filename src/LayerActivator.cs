/*
 * Keeps a stack of GUI layers so only the top one takes input. Pushing disables the parent and the
 * previous top. Popping dismisses the top and re-enables the layer below, or the popped layer's
 * parent when the stack empties.
 */
using UnityEngine;
using System.Collections.Generic;

public class LayerActivator : Singleton<LayerActivator>
{
  private Stack<EX2D_GUILayer> layers = new Stack<EX2D_GUILayer>();

  protected override void Initialize()
  {
  }

  public void PushLayer(EX2D_GUILayer layer, EX2D_GUIController parent)
  {
    layer.SetParentController(parent);
    parent.ControllerEnabled = false;

    if (layers.Count != 0)
    {
      EX2D_GUILayer l = layers.Peek();
      l.ControllerEnabled = false;
    }


    // Z is set from the count before pushing, so the first layer sits at 0, the second at -20, and
    // so on.
    layer.transform.localPosition = new Vector3(0, 0, ZPosition);
    layers.Push(layer);

    layer.ControllerEnabled = true;
    layer.ShowLayer();
  }

  public void PopLayer(bool reactivate = true, bool immediately = false)
  {
    if (layers.Count != 0)
    {
      EX2D_GUILayer l = layers.Peek();
      if (immediately)
      {
        l.DismissLayerImmediately();
      }
      else
      {
        l.DismissLayer();
      }
      l.ControllerEnabled = false;


      layers.Pop();

      if (layers.Count != 0)
      {
        l.SetParentController(null);
        l = layers.Peek();

        if (reactivate)
        {
          l.ControllerEnabled = true;
          l.ReactiveLayer();
        }
      }
      else
      {
        // With no layer left, control returns to the popped layer's parent, which is re-enabled
        // even when reactivate is false.
        l.ParentGUIController.ControllerEnabled = true;
        if ((l.ParentGUIController as EX2D_GUILayer) != null && reactivate)
        {
          (l.ParentGUIController as EX2D_GUILayer).ReactiveLayer();
        }
        l.SetParentController(null);
      }
    }
  }

  public void SwitchLayer(EX2D_GUILayer layer, EX2D_GUIController parent)
  {
    // The old layer is popped without reactivating the one below, since the new layer takes its
    // place.
    PopLayer(false);
    PushLayer(layer, parent);
  }

  public void ClearLayers()
  {
    while (layers.Count > 0)
    {
      // Each layer is dismissed immediately rather than animated.
      PopLayer(false, true);
    }
    layers.Clear();
    Singleton<BlackSheet>.I.gameObject.SetActive(false);
  }

  private int ZPosition
  {
    get
    {
      return layers.Count * (-20);
    }
  }
}
