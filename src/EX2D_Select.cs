/*
 * Builds a dropdown list: Setup clones the ListItem template once per string, stacks the clones
 * under ListGroup and hides them, SelectStart toggles them open or closed and resizes the
 * exSpriteBorder to fit, and SelectItem records the pick, restores the caption and closes the
 * list. Callbacks given to Setup report (index, string) pairs, and isOpened raises
 * onChangeOpenState only on a real change, which is how EX2D_Select_Scroller enables itself. Setup
 * must run first, since it fetches spriteBorder and fills mListItems.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EX2D_Select : MonoBehaviour
{
    [SerializeField]
    private GameObject ListItem;

    public List<string> ListItems;

    [SerializeField]
    private float defaultHeight = 40f;

    private Vector3 StartPosition;

    [SerializeField]
    private GameObject ListGroup;

    [SerializeField]
    private TextMesh Caption;

    [SerializeField]
    private Vector3 openOffset;

    private Vector3 defaultPosition;
    private string m_SelectedString;

    public int SelectedIndex
    {
        get {
            return m_SelectedIndex;
        }
    }

    public string SelectedString
    {
        get
        {
            // Null after SelectStart clears the choice; callers then see an empty string while
            // SelectedIndex reads -1.
            return m_SelectedString ?? string.Empty;
        }
    }


    private exSpriteBorder spriteBorder;

    /// <summary>
    /// 처음 선택창 캡션
    /// </summary>
    private string mCaption;

    private int captionStringLimit;

    private List<GameObject> mListItems = new List<GameObject>();

    private int m_SelectedIndex = -1;

    private Action<int, string> m_OnSelectItem;

    private Action<int, string> m_OnSelectStart;

    void Awake()
    {
        defaultPosition = transform.localPosition;
    }

    /// <summary>
    /// Raised at the end of Setup, after the border and caption are laid out, so listeners read the
    /// final positions.
    /// </summary>
    public event Action onSetupComplete = () => { };

    public void Setup(string caption,List<string> items,Action<int, string> onSelectItem = null, Action<int, string> onSelectStart = null, int stringLimit = 0)
    {
        mCaption = caption;
        Caption.text = caption;

        ListItems = items;
        m_OnSelectItem = onSelectItem;
        m_OnSelectStart = onSelectStart;
        captionStringLimit = stringLimit;

        spriteBorder = GetComponent<exSpriteBorder>();
        // 리스트 생성
        int index = 1;
        foreach (var item in ListItems)
        {
            GameObject go = (GameObject)Instantiate(ListItem);
            go.transform.parent = ListGroup.transform;
            go.name = "SelectItem_" + index;
            go.transform.localScale = Vector3.one;

            // Each row sits below the header at y = -defaultHeight - rowHeight*(index-1); a header
            // of 40 and rows of 30 give -40, -70, -100.
            go.transform.localPosition = new Vector3(0f, - defaultHeight + go.GetComponent<exSprite>().height * (index - 1) * -1f, -10f);
            go.GetComponent<EX2D_Button>().CallBackClass = GetComponent<EX2D_Button>().CallBackClass;
            // Limit 0 turns truncation off; with limit 5, "Sunflower" becomes its first 4
            // characters plus an ellipsis, so the shown text stays at 5 characters.
            if(captionStringLimit != 0 && item.Length > captionStringLimit)
            {
                go.GetComponentInChildren<TextMesh>().text = item.Substring(0, captionStringLimit - 1);
                go.GetComponentInChildren<TextMesh>().text += "…";
            }
            else
            {
                go.GetComponentInChildren<TextMesh>().text = item;
            }
            go.gameObject.SetActive(false);

            GameObjectExtension.SetLayer(go, gameObject.layer);

            mListItems.Add(go);
            index++;
        }

        spriteBorder.height = defaultHeight;
        spriteBorder.Commit();

        // Centres the caption in the closed header; height already includes the border's y scale.
        Caption.transform.localPosition = new Vector3(Caption.transform.localPosition.x, height / 2f * -1f, Caption.transform.localPosition.z);
        onSetupComplete();
    }

    public void SelectItem(EX2D_Button iButton)
    {
        Debug.Log(iButton.name);
        // Recovers the index from the clone name set in Setup, so "SelectItem_3" gives index 2.
        string result = iButton.name.Replace("SelectItem_", string.Empty);
        SelectItem(int.Parse(result)-1);
    }

    public void SelectItem(int index)
    {
        m_SelectedIndex = index;
        m_SelectedString = ListItems[SelectedIndex];
        transform.localPosition = defaultPosition;
        if (captionStringLimit != 0 && ListItems[SelectedIndex].Length > captionStringLimit)
        {
            Caption.text = ListItems[SelectedIndex].Substring(0, captionStringLimit - 1);
            Caption.text += "…";
        }
        else
        {
            Caption.text = ListItems[SelectedIndex];
        }
        foreach (var item in mListItems)
        {
            item.SetActive(false);
        }
        // The closed height here is the row template's sprite height, whereas Setup and
        // SelectStart use defaultHeight.
        spriteBorder.height = ListItem.GetComponent<exSprite>().height;
        spriteBorder.Commit();

        isOpened = false;

        if (m_OnSelectItem != null)
            m_OnSelectItem(m_SelectedIndex, m_SelectedString);
    }

    public void SelectStart(EX2D_Button iButton)
    {
        Debug.Log("SelectStart");
        // The first row's active flag stands for the whole list, so Setup must have created at
        // least one item.
        var isOpen = mListItems[0].activeSelf;
        m_SelectedIndex = -1;
        m_SelectedString = null;
        Caption.text = mCaption;
        if (!isOpen)
        {
            foreach (var item in mListItems)
            {
                item.SetActive(true);
            }
            // Open height covers every row plus the header, e.g. 3 rows of 30 and a header of 40
            // give 130.
            spriteBorder.height = (ListItem.GetComponent<exSprite>().height * mListItems.Count) + defaultHeight;
            transform.localPosition = defaultPosition;

            isOpened = true;
        }
        else
        {
            foreach (var item in mListItems)
            {
                item.SetActive(false);
            }
            spriteBorder.height = defaultHeight;
            transform.localPosition = defaultPosition;

            isOpened = false;
        }
        spriteBorder.Commit();

        // Opening reports through onSelectStart; closing without a pick reports through
        // onSelectItem with index -1 and a null string.
        if (m_OnSelectStart != null && !isOpen)
            m_OnSelectStart(m_SelectedIndex, m_SelectedString);

        if (m_OnSelectItem != null && isOpen)
            m_OnSelectItem(m_SelectedIndex, m_SelectedString);
    }
    /// <summary>
    /// Destroys only the clones; ListItems and the current selection are left as they are.
    /// </summary>
    public void ClearListItems()
    {
        foreach (var item in mListItems)
        {
            Destroy(item);
        }
        mListItems.Clear();
    }
    public event Action<bool> onChangeOpenState = (open) => { };
    private bool _isOpened;

    public bool isOpened
    {
        get { return _isOpened; }
        private set
        {
            if (_isOpened != value)
            {
                _isOpened = value;
                onChangeOpenState(isOpened);
            }
        }
    }

    public float height
    {
        get {
            // Returns the border height times its y scale, or 0 before Setup has fetched
            // spriteBorder.
            if (spriteBorder != null)
                return spriteBorder.height * spriteBorder.scale.y;
            else
                return 0;
        }
    }
}
