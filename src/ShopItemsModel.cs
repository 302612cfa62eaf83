/*
 * Shop items response; shopItems and firstWatching are read-only names for the short fields si and
 * ft.
 */
using System;

[Serializable]
public class ShopItemsModel : BaseModel<ShopItemsModel>
{
    public ShopItems si;
    public bool ft;
    public string abc;

    public ShopItems shopItems
    {
        get
        {
            return this.si;
        }
    }

    public bool firstWatching
    {
        get
        {
            return this.ft;
        }
    }
}
