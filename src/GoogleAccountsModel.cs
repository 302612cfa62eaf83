/*
 * Plain serializable Google account name/key pairs with a device id; no BaseModel parent.
 */
using System.Collections.Generic;

[System.Serializable]
public class GoogleAccountsModel
{
    public List<GoogleAccountModel> googleAccounts;
    public string deviceId;
}

[System.Serializable]
public class GoogleAccountModel
{
    public string name;
    public string key;
}
