/*
 * A loading-tips window that persists across scene loads. The first instance is kept and any later
 * instance destroys itself. After each level load it repositions itself from the scene's "GUI"
 * object. Show picks a random message from the list whose key matches; each entry is the name of a
 * Message.Common_msg value that is parsed and then looked up as a game string.
 */
using UnityEngine;
using System.Collections.Generic;

public class LoadingTipsWindow : MonoBehaviour {
    private static LoadingTipsWindow _instance;

    [System.Serializable]
    public class MessageList {
        public string key;
        public List<string> messages;
    }

    [SerializeField] UICharaFace uiCharaFace;
    [SerializeField] TextMesh textTips;
    
    [SerializeField] List<MessageList> messageLists;

    [SerializeField] GameObject root;

    #region MonoBehaviour functions(Awake OnLevelWasLoaded)

    void Awake() {
        // A duplicate coming from a newly loaded scene removes its own GameObject, so only the
        // first instance stays alive.
        if (_instance != null) {
            Destroy(gameObject);
            return;
        }

        _instance = this;
        DontDestroyOnLoad(gameObject);
        root.SetActive(false);
    }

    void OnLevelWasLoaded(int level) {
        var gui = GameObject.Find("GUI");
        if (gui == null) {
            Debug.LogError("GUI does not exist in this scene...");
            return;
        }

        // The position follows the GUI object's local position, merged through Vector3Utils.MergeZ
        // with this window's current z.
        transform.localPosition = Vector3Utils.MergeZ(gui.transform.localPosition, transform.localPosition.z);
    }

    #endregion

    #region Public functions

    public void Show(string tipsKey, UICharaFace.FACE_TYPE faceType) {
        root.SetActive(true);
        textTips.text = GetRandomMessage(tipsKey);

        if (faceType != UICharaFace.FACE_TYPE.NONE) {
            uiCharaFace.gameObject.SetActive(true);
            uiCharaFace.SetIcon(faceType);
        } else {
            uiCharaFace.gameObject.SetActive(false);
        }
    }

    public void Hide() {
        root.SetActive(false);
    }

    #endregion

    #region Private functions

    string GetRandomMessage(string tipsKey) {
        var list = messageLists.Find((e) => { return e.key == tipsKey; });
        if (list == null) {
            Debug.LogError("[LoadingTipsWindow] Unkown key : " + tipsKey);
            return string.Empty;
        }

        // Random.Range with int arguments excludes the upper bound, so a list of 3 messages yields
        // index 0, 1 or 2.
        var index = Random.Range(0, list.messages.Count);
        // Enum.Parse throws if the stored string is not a member name of Message.Common_msg.
        var msgKey = (Message.Common_msg)System.Enum.Parse(typeof(Message.Common_msg), list.messages[index]);
        return GameString.GetString(msgKey);
    }

    #endregion
}
