/*
 * Records the window's and each widget's starting local positions on Awake so Reset can put them
 * back, and writes a recipe's name into a text label. The widget list holds only windowBg, and
 * Init must run before Reset, since Reset restores the positions that Init captured.
 */
using System.Collections.Generic;
using UnityEngine;

public class Menu_RecipeDetailParameterWindow : MonoBehaviour {
    // Widget
    [SerializeField]
    protected WindowBg windowBg;
    protected List<Widget> widgets = new List<Widget>();

    // Track
    [SerializeField]
    public TextMesh textRecipeReward;
    [SerializeField]
    public TextMesh textCompleteInfo;
    
    // Work
    protected Vector3 rootDefautlPos;


    /// <summary>
    /// Builds the widget list before initializing, so each widget's root position is captured once
    /// at startup.
    /// </summary>
    void Awake() {
        SetWidgetsList();

        // 初期位置の記録
        rootDefautlPos = transform.localPosition;

        // 各ウィジェットの初期化
        widgets.ForEach(e => {
            e.Init();
        });
    }

    private void SetWidgetsList() {
        // Clearing first keeps a repeated call from adding windowBg a second time.
        widgets.Clear();

        widgets.Add(windowBg);
	}

	/// <summary>
	/// Restores the positions captured in Awake; before Awake has run, both stored positions are
	/// still Vector3.zero.
	/// </summary>
	public void Reset() {
        // 位置のリセット
        transform.localPosition = rootDefautlPos;

        // 各ウィジェットの初期化
        widgets.ForEach(e => {
            e.Reset();
        });
    }

    // レシピ内容をセット
    public void SetParameters(RecipeModel recipe, Menu_RecipeDetail owner) {
        // Only the recipe name is written here; the owner argument is not read.
        textRecipeReward.text = recipe.name;
    }

	[System.Serializable]
    public class WindowBg : Widget {
        [SerializeField]
        public exSpriteBorder windowFrame;
        [SerializeField]
        public exSprite windowBg;
        [SerializeField]
        public exSprite windowBgFade;

		public override void SetParameters(EquipmentModel equipment, Menu_GachaEquipmentDetail owner)
		{
			base.SetParameters (equipment, owner);
		}


	}

	public class Widget {
        [SerializeField]
        public GameObject root;

        // Work
        private Vector3 defaultPos;

        public virtual void Init() {
            // 初期状態の座標を保持
            defaultPos = root.transform.localPosition;
        }

        public virtual void Reset() {
            // 座標のリセット
            root.transform.localPosition = defaultPos;
        }

        public virtual void SetParameters(EquipmentModel equipment, Menu_GachaEquipmentDetail owner) { }

        public void SetActive(bool active) {
            root.SetActive(active);
        }
    }
}
