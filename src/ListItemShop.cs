/*
 * A shop row for a crystal purchase. SetData fills the name, amount, message, icon and price from
 * a PurchaseItemModel and keeps the model for the Model property. SetButtonCallback routes the
 * button's callbacks to a given object.
 */
using UnityEngine;

public class ListItemShop : ListItemBase {
    [SerializeField] private ToggleImage m_Icon;
    [SerializeField] private TextMesh m_ItemName;
    [SerializeField] private TextMesh m_Num;
    [SerializeField] private TextMesh m_Price;
    [SerializeField] private TextMeshHelper m_Message;
    [SerializeField] private EX2D_Button m_Button;

    private PurchaseItemModel m_Model = null;

    public PurchaseItemModel Model {
        get {
            return m_Model;
        }
    }

    // データセット.
    public void SetData( PurchaseItemModel model, int index )
    {
        m_ItemName.text = GameString.GetString( Message.Common_msg.SYS_CRYSTAL );
        m_Num.text = model.goldCount.ToString() + GameString.GetString( Message.Common_msg.SYS_CRYSTAL_UNIT );
        m_Message.SetText( model.message );

        m_Icon.SetIndex( index );

        // Any "?" in the loaded price format is replaced with "¥" before string.Format inserts
        // model.price.
        string format = GameString.GetString( Message.Common_msg.ITEM_PRICE_FORMAT ).Replace( "?", "¥" );
        m_Price.text = string.Format( format, model.price );

        // The model is stored only after every field is filled.
        m_Model = model;
    }

    // ボタンをセット.
    public void SetButtonCallback( GameObject go )
    {
        m_Button.CallBackClass = go;
    }
}
