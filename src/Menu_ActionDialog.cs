/*
 * Runs a popup dialog with a title, a wrapped description and up to two buttons, each tied to an
 * optional action. OnOpenWithAction fills the text and starts opening, and OnOpened shows only the
 * buttons that have actions and scales the dialog up. Close scales it down and then runs the
 * action picked by the pressed button. A dialog opened with neither action closes on any click or
 * touch instead. Param carries the same inputs, so a shown dialog can be captured with
 * GetCurrentParam and reopened.
 */
using UnityEngine;
using SmoothMoves;

public class Menu_ActionDialog : EX2D_GUIController
{
    public struct Param
    {
        public string   title;
        public string   description;
        public System.Action    onForward;
        public System.Action    onBack;
    }

    [SerializeField]
    private EX2D_Button     forwardButton;
    [SerializeField]
    private EX2D_Button     backButton;

    [SerializeField]
    private TextMesh        titleText;
    [SerializeField]
    private TextMesh        descText;

    [SerializeField]
    private exSprite        bg;

    private Vector3     originForwardPos;
    private Vector3     originBackPos;

    private System.Action   onForward;
    private System.Action   onBack;
    private System.Action   onClose;
    private bool            isClosing;

    public override void OnButtonPressed(EX2D_Button iButton)
    {
        Debug.Log ("Button Pressed " + iButton.name);
        
        // Buttons are matched by name. The chosen action is kept in onClose so that it runs only
        // after the close animation.
        if (iButton.name == this.forwardButton.name)
            {
            this.onClose = this.onForward;
            this.Close();
        }
        else if (iButton.name == this.backButton.name)
        {
            this.onClose = this.onBack;
            this.Close();
        }

        // Both actions are cleared after any press, so GetCurrentParam afterwards returns them as
        // null.
        this.onForward = null;
        this.onBack    = null;
    }


    protected override void OnUpdateSub()
    {
        // Only a dialog with no actions closes this way. isClosing stops a touch held through the
        // close animation from starting Close again.
        if ((this.GetState() == State.Opened)
        &&  (!this.isClosing)
        &&  (this.onForward == null)
        &&  (this.onBack    == null)
        &&  ((Input.GetMouseButtonUp(0))
            ||(Input.touchCount > 0)))
        {
            Close();
        }
    }


    /**
     * 現在表示されているパネルの情報を取得する.
     */
    public Param GetCurrentParam()
    {
        return new Param{title = this.titleText.text, description = this.descText.text, onForward = this.onForward, onBack = this.onBack};
    }

    /**
     * 開く.
     */
    public void OnOpenWithParam(Param p)
    {
        this.OnOpenWithAction(p.onForward, p.onBack, p.title, p.description);
    }

    public void OnOpenWithAction(System.Action onForward = null, System.Action onBack = null, string title = null, string description = null)
    {
        // Both positions still at zero is taken to mean they are not yet captured, so the layout
        // positions are recorded once, on first open.
        if (this.originForwardPos == Vector3.zero
        &&  this.originBackPos    == Vector3.zero)
        {
            this.originForwardPos = this.forwardButton.transform.localPosition;
            this.originBackPos = this.backButton.transform.localPosition;
        }

        // アニメーション開始までは非表示.
        if (this.bg)
        {
            this.bg.renderer.enabled = false;
        }
        this.transform.localScale = Vector3.zero;

        // Characters per line before GameString inserts breaks: 18, or 36 when the system language
        // is English.
        int maxLetterLengthParLine = 18;
        if (Singleton<LocalizationManager>.I.GetSystemLanguage() == Language.EN)
        {
            maxLetterLengthParLine     = 36;
        }

        this.onForward      = onForward;
        this.onBack         = onBack;
        this.isClosing      = false;
        this.descText.text  = GameString.InsertNewLineAuto(description, maxLetterLengthParLine);

        this.titleText.text = title;

        this.Open("None");
    }


    /**
     * 開ききったとき.
     */
    public override void OnOpened()
    {
        this.ResetButtonPosition();

        if (this.onForward == null)
        {
            this.forwardButton.gameObject.SetActive(false);
            // With no forward action, the back button is shifted by its own negative x. With AddX
            // adding to x, a back button at -80 ends at 0, centred.
            this.backButton.transform.localPosition = this.backButton.transform.localPosition.AddX(-this.backButton.transform.localPosition.x);
        }
        else
        {
            this.forwardButton.gameObject.SetActive(true);
        }

        if (this.onBack == null)
        {
            this.backButton.gameObject.SetActive(false);
            this.forwardButton.transform.localPosition = this.forwardButton.transform.localPosition.AddX(-this.forwardButton.transform.localPosition.x);
        }
        else
        {
            this.backButton.gameObject.SetActive(true);
        }

        // 背景表示
        if (this.bg)
        {
            this.bg.renderer.enabled = true;
        }

        iTween.ScaleTo(this.gameObject,
            iTween.Hash(
                "scale", Vector3.one,
                "easetype", iTween.EaseType.easeOutBack,
                "time", 0.2f,
                "oncomplete", (System.Action)(() => {
                    // base.OnOpened runs only once the scale-up finishes.
                    base.OnOpened();
                })
            )
        );
    }

    /**
     * 閉じる.
     */
    public override void Close(string animationName = "None")
    {
        this.isClosing = true;

        // 背景非表示
        if (this.bg)
        {
            this.bg.renderer.enabled = false;
        }

        iTween.ScaleTo(this.gameObject, iTween.Hash(
            "scale", Vector3.zero,
            "easetype", iTween.EaseType.easeOutBack,
            "time", 0.2f,
            "oncomplete", (System.Action)(() => {
                this.ResetButtonPosition();
                this.isClosing = false;
                // onClose runs after base.OnClosed and is then cleared, so it fires once per
                // close.
                base.OnClosed();

                if (onClose != null)
                {
                    onClose();
                    onClose = null;
                }
            })));
    }

    private void ResetButtonPosition()
    {
        // Restores the layout captured on first open, undoing any centring from OnOpened.
        this.forwardButton.transform.localPosition = this.originForwardPos;
        this.backButton.transform.localPosition    = this.originBackPos;

        this.forwardButton.gameObject.SetActive(true);
        this.backButton.gameObject.SetActive(true);
    }
}
