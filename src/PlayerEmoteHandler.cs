/*
 * Shows emotion balloons. Emote handles the local player: it hides the selection menu, shows a
 * balloon over the player's face and, in co-op mode, sends the message number over the web socket.
 * RecieveEmote shows an incoming message over the partner's face. One message number selects both
 * the text (GetEmoteMessage) and the balloon sprite (GetSpriteName).
 */
using UnityEngine;

/// <summary>
/// プレイヤーの吹き出しハンドラ
/// </summary>
public class PlayerEmoteHandler : Singleton<PlayerEmoteHandler>
{
    /// <summary>
    /// Minimum gap between sends, in frames. After a send at frame 100, the next send is allowed
    /// from frame 130.
    /// </summary>
    const int MIN_SEND_INTERVAL = 30;
    const string BALLOON_RAUGH_SPRITE = "fukidasih_02";
    const string BALLOON_AMAZE_SPRITE = "fukidasih_04";
    const string BALLOON_TENSION_SPRITE = "fukidasih_03";
    const string BALLOON_SAD_SPRITE = "fukidasih_01";

    int m_ReceivedFrameCount;
    /// <summary>
    /// This starts at 0, so the first send needs Time.frameCount of at least 30.
    /// </summary>
    int m_LastSendFrameCount;

    protected override void Initialize()
    {
    }

    public void Emote(int messageNo)
    {
        var emoteSelectMenu = GUIManager.GetMenu<Menu_EmoteSelect>();
        emoteSelectMenu.Hide();

        var faceMenu = GUIManager.GetMenu<Menu_FaceInGame>();
        var playerBalloonHelper = faceMenu.playerBalloonHelper;
        // A local balloon is shown only while fewer than 3 are on screen. The network send below
        // does not depend on that cap.
        if (playerBalloonHelper != null && playerBalloonHelper.NumOfShowingEffects < 3) {
            ShowEmotionBalloon(playerBalloonHelper, messageNo);
        }

        if (Singleton<DataTransferManager>.I.CoopMode) {
            SendEmotion(messageNo);
        }
    }
    
    void SendEmotion(int messageNo)
    {
        // An emote within the interval is dropped, not queued, but the local balloon has already
        // been shown.
        if (MIN_SEND_INTERVAL <= Time.frameCount - m_LastSendFrameCount)
        {
            var model = new Coop_Model_PlayerEmote(messageNo);
            Singleton<ValnetixWebSocket>.I.Send(model);
            m_LastSendFrameCount = Time.frameCount;
        }
    }

    public void RecieveEmote(Coop_Model_PlayerEmote emote)
    {
        // 感情受取待ち取り止め
        if (emote == null) {
            // A null message is ignored.
            return;
        }

        // バトルUIの取得
        var faceMenu = GUIManager.GetMenu<Menu_FaceInGame>();

        var partnerBalloonHelper = faceMenu.partnerBalloonHelper;
        // Partner balloons have no cap on how many are shown, unlike local ones.
        if (partnerBalloonHelper != null) {
            ShowEmotionBalloon(partnerBalloonHelper, emote.messageNo);
        }
    }

    private void ShowEmotionBalloon(EmotionBalloonPositionHelper helper, int messageNo) {

        // とりあえず画面外に生成するように。エフェクト側で身振り手振り
        EmotionBalloon message = Singleton<EffectManager>.I.CreateEffect(
            Singleton<EffectManager>.I.EffectParam.EmotionBalloon,
            Vector3.down * 1000f) as EmotionBalloon;

        // コルーチンによって表示化始めるのでエフェクト側に投げる
        message.Play(helper, GetEmoteMessage(messageNo), GetSpriteName(messageNo), 1f);
    }
    
    public string GetEmoteMessage(int messageNo)
    {
        // Numbers 0 to 11 map to EMOTION_01 to EMOTION_12. Any other number returns null.
        switch(messageNo) {
            case 0:
                return GameString.GetStringInGame(Message.Ingame_msg.EMOTION_01.ToString());
            case 1:
                return GameString.GetStringInGame(Message.Ingame_msg.EMOTION_02.ToString());
            case 2:
                return GameString.GetStringInGame(Message.Ingame_msg.EMOTION_03.ToString());
            case 3:
                return GameString.GetStringInGame(Message.Ingame_msg.EMOTION_04.ToString());
            case 4:
                return GameString.GetStringInGame(Message.Ingame_msg.EMOTION_05.ToString());
            case 5:
                return GameString.GetStringInGame(Message.Ingame_msg.EMOTION_06.ToString());
            case 6:
                return GameString.GetStringInGame(Message.Ingame_msg.EMOTION_07.ToString());
            case 7:
                return GameString.GetStringInGame(Message.Ingame_msg.EMOTION_08.ToString());
            case 8:
                return GameString.GetStringInGame(Message.Ingame_msg.EMOTION_09.ToString());
            case 9:
                return GameString.GetStringInGame(Message.Ingame_msg.EMOTION_10.ToString());
            case 10:
                return GameString.GetStringInGame(Message.Ingame_msg.EMOTION_11.ToString());
            case 11:
                return GameString.GetStringInGame(Message.Ingame_msg.EMOTION_12.ToString());
            default:
                return null;
        }
    }

    public string GetSpriteName( int messageNo )
    {
        // The default returns BALLOON_RAUGH_SPRITE, so an out-of-range number still gets a sprite
        // even though its text is null.
        switch( messageNo )
        {
            case 0:
                return BALLOON_SAD_SPRITE;
            case 1:
                return BALLOON_RAUGH_SPRITE;
            case 2:
                return BALLOON_RAUGH_SPRITE;
            case 3:
                return BALLOON_RAUGH_SPRITE;
            case 4:
                return BALLOON_AMAZE_SPRITE;
            case 5:
                return BALLOON_SAD_SPRITE;
            case 6:
                return BALLOON_TENSION_SPRITE;
            case 7:
                return BALLOON_AMAZE_SPRITE;
            case 8:
                return BALLOON_SAD_SPRITE;
            case 9:
                return BALLOON_RAUGH_SPRITE;
            case 10:
                return BALLOON_AMAZE_SPRITE;
            case 11:
                return BALLOON_AMAZE_SPRITE;
            default:
                return BALLOON_RAUGH_SPRITE;
        }
    }
}
