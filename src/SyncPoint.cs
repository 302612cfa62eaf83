/*
 * Runs a two-sided handshake over the coop web socket. The sender stamps a model with the turn
 * time, sends it and waits for a SYNC_POINT reply carrying its packet number; the receiver waits
 * for any packet of type T, answers with such a reply, and passes the packet on. FinishSync polls
 * the received packets once per frame on CoopManager until a match, the timeout or a lost
 * connection. The sender also records half the round-trip time, and outside coop play the
 * completion callback runs immediately.
 */
using System.Collections;
using System;
using UnityEngine;

/// <summary>
/// パケットの送信に関する同期に使用するクラス
/// </summary>
public class SyncPoint<T> where T : Coop_Model_SyncPoint {
	static readonly Logger _logger = Logging.GetLogger("root.syncpoint");
	/// <summary>
	/// When true, a connecting indicator stays on screen from Start until the sync completes or
	/// fails.
	/// </summary>
	private bool disp_coonecting;
	/// <summary>
	///時差を取得
	/// </summary>
	public float TimeDifference { get; private set; }

	public SyncPoint(){
		disp_coonecting = true;
	}
	public SyncPoint(bool auto_dispconnecting){
		disp_coonecting = auto_dispconnecting;
	}

	/// <summary>
	/// 同期処理を開始する
	/// </summary>
	/// <param name="createmodel">送信モデルを生成する処理を書いた関数 送信側のみ有効</param>
	/// <param name="onreceived">作成した送信モデルを指定処理に渡した処理を書いた関数 受け取り側のみ有効</param>
	/// <param name="oncomplete">同期が完了したときに行う処理を書いた関数</param>
	/// <param name="is_sender">送信側かどうか</param>
	/// <param name="timeout_time">タイムアウト時間</param>
	/// <param name="ondisconnect">タイムアウト又は切断した時に呼ばれる処理</param>
	public void Start(Func<T> createmodel, Action<T> onreceived, Action oncomplete, bool is_sender, float timeout_time = 15, Action ondisconnect = null) {
		if(!Singleton<CoopManager>.I.IsCoop) { if(oncomplete != null) oncomplete(); return; }
		// Stays -1 on the receiving side, where no packet is sent.
		int packet_no = -1;
		if(disp_coonecting) {
			Singleton<GUIManager>.I.DispConnecting(true, false, LayerMaskDef.Default);
		}
		if(is_sender) {
			if(createmodel == null) return;
			var model = createmodel();
			// The turn time sent here comes back in the reply, so the sender can measure the round
			// trip.
			model.time = Singleton<BattleManager>.I.TurnTime;
			packet_no = Singleton<ValnetixWebSocket>.I.Send(model);
		}
		// The wrapper hides the indicator before the caller's oncomplete runs, on success and on
		// timeout alike.
		Singleton<CoopManager>.I.StartCoroutine(FinishSync(onreceived, () => {
			if(disp_coonecting){
				Singleton<GUIManager>.I.DispConnecting(false, false, LayerMaskDef.Default);
			}
			if(oncomplete != null) oncomplete();
		}, is_sender, packet_no, timeout_time, ondisconnect));
	}

	/// <summary>
	/// 自動タイムアウト死活チェック及び同期完了処理
	/// </summary>
	/// <param name="onreceived">受信後に行わせる処理 受け取り側のみ呼ばれる</param>
	/// <param name="oncomplete">タイムアウト又は同期完了時に行わせる処理</param>
	IEnumerator FinishSync(Action<T> onreceived, Action oncomplete, bool is_sender, int packet_no, float timeout_time, Action ondisconnect) {
		var timer = 0f;
		_logger.LogDebug("SyncPoint (#{0}) started as {1}.", packet_no, is_sender ? "sender" : "receiver");
		var type = typeof(T);
		// Appending the logging handlers also means the delegates are never null, so an omitted
		// ondisconnect is still safe to invoke.
		onreceived += (packet) => _logger.LogDebug("SyncPoint (#{0}, #{1}) received the packet.", packet_no, type);
		oncomplete += () => _logger.LogDebug("SyncPoint (#{0}, #{1}) completed.", packet_no, type);
		ondisconnect += () => _logger.LogWarning("SyncPoint `{0}, #{1}' disconnected.", packet_no, type);

		if(!Singleton<CoopManager>.I.IsCoop) { oncomplete(); yield break; }
		while(true) {
			timer += Time.deltaTime;
			// タイムアウト又は別スレッドでネットワーク死亡を確認
			if(timeout_time <= timer || !Singleton<ValnetixWebSocket>.I.IsConnected()) {
				_logger.LogDebug("SyncPoint (#{0}) disconnected.", packet_no);
				ondisconnect(); oncomplete();
				Singleton<ValnetixWebSocket>.I.DetectFault();
				Singleton<ValnetixWebSocket>.I.Close();
				yield break;
			}
			if(is_sender) {
				foreach(var model in Singleton<CoopManager>.I.PacketReceiver.packets) {
					if(model.packet_type == PACKET_TYPE.SYNC_POINT) {
						var sync = (Coop_Model_SyncPoint)model;
						if(sync.sync_no == packet_no) {
							// The reply echoes the sender's original time, so a packet sent at
							// turn time 10.0 and answered at 10.4 gives an rtt of 0.4 and a
							// TimeDifference of 0.2.
							var rtt = Singleton<BattleManager>.I.TurnTime - sync.time;
							Debug.Log(string.Format("rtt = {0}", rtt));
							TimeDifference = rtt / 2;
							oncomplete();
							Singleton<CoopManager>.I.PacketReceiver.AddDeleteQueue(sync);
							yield break;
						}
					}
				}
			}
			else {
				foreach(var model in Singleton<CoopManager>.I.PacketReceiver.packets) {
					// The receiver accepts the first packet of type T it finds, whatever its
					// packet number.
					var packet = model as T;
					if(packet != null) {
						var sync = new Coop_Model_SyncPoint();
						// Replying with the packet's sequence number is what lets the sender match
						// this reply against the number Send returned.
						sync.sync_no = model.sequence_no;
						sync.packet_type = PACKET_TYPE.SYNC_POINT;
						sync.dest_object_id = 1000;
						sync.turn_no = Singleton<BattleManager>.I.TurnNo;
						sync.time = packet.time;
						Singleton<ValnetixWebSocket>.I.Send(sync);
						onreceived(packet);
						// Handled packets are put in the delete queue instead of being removed
						// from packets while they are being enumerated.
						Singleton<CoopManager>.I.PacketReceiver.AddDeleteQueue(packet);
						oncomplete();
						yield break;
					}
				}
			}
			// Nothing matched this frame; check again on the next one.
			yield return null;
		}

	}

}
