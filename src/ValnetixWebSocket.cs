using BestHTTP.WebSocket;
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


public class ValnetixWebSocket : Singleton<ValnetixWebSocket>
{
	/// <summary>
	/// Number of consecutive negative heartbeat lastTime values that count as a disconnect.
	/// </summary>
	private  const int DEFAULT_SYSTEM_TIMEOUT_COUNTER = 3;

    private static Logger _logger = Logging.GetLogger("root.valnetix-web-socket");

    /// <summary>
    /// Used to receive the packet.
    /// System passes the type of the packet and the Json string to parse
    /// </summary>
    public Action<PACKET_TYPE, int, string> ReceivePacketAction;

    /// <summary>
    /// Connection timeout value.
    /// Application will be notified when this amount has passed without a connection being established.
    /// </summary>
    [SerializeField] private float m_ConnectTimeOut;

    [SerializeField] private int m_MaxConnectFailed; // 접속 실패 최대 횟수

    /// <summary>
    /// Connection timeout value.
    /// 패킷 타임아웃 시간. 서버로 패킷을 보낸 후 이 시간만큼 응답이 없으면 타임아웃 처리한다.
    /// </summary>
    [SerializeField] private float m_TimeOut;

    /// <summary>
    /// 패킷 타임아웃 카운트.
    /// </summary>
    [SerializeField] private int m_TimeOutCount = 0;

    /// <summary>
    /// Either called in response to DetectFault being called, or to an error event received from the websocket object.
    /// </summary>
    public event EventHandler FaultDetected;

    /// <summary>
    /// Hook this up to an event handler if you need to be notified of an error from the websocket object.
    /// </summary>
    private event EventHandler ErrorOccurred;

	/// <summary>
	/// This stores the value of CurrentConnectionStatus.
	/// The member of CONNECTION_STATUS represents our current connection status.
	/// </summary>
	private enum CONNECTION_STATUS
	{
		NONE = 0,						// Never connected
		CONNECTED,						// Connected
		OPENING,						// Trying to connect
		CLOSED,							// Closed without any trouble
		ERROR,							// Closed on some error
	}

	private bool m_faultDetected = false;
	
	// fault detection shutdown
	private bool m_dontDetectFault = false;

	/// <summary>
	/// Stores the websocket object and manages communication with the server.
	/// </summary>
	private WebSocket m_Sock = null;

	/// <summary>
	/// Manages how many time reconnection was attempted.
	/// </summary>
	private int m_ConnectFailed = 0;

	[SerializeField] private string m_fromId;
	[SerializeField] private string m_toId;
	
	/// <summary>
	/// Keep the sequence number for socket packets.
	/// </summary>
	[SerializeField] int packet_unique_id = 0;
	
	private int m_sequence = 0;
	private int m_ReceivedSequence = 0;
	
	/// <summary>
	/// Compared with the lastTime field of each heartbeat reply.
	/// </summary>
	public float HeartbeatTimeout = 15.0f;
    public float ConnectionTimeOut { get { return m_ConnectTimeOut; } }
	private string m_RelayServer = null;

	/// <summary>
	/// Stores the current connection status.
	/// </summary>
	[SerializeField] private CONNECTION_STATUS m_CurrentConnectionStatus = CONNECTION_STATUS.NONE;
    [SerializeField] private float m_ResendInterval = 10f;

    private Queue<string> m_TemporaryQueue = new Queue<string>();
	private Queue<KeyValuePair<float, string>> m_DelayedQueue = new Queue<KeyValuePair<float, string>>();

    private List<Exception> _errorList = new List<Exception>();

    [SerializeField]
    private System.Collections.Generic.Dictionary<int, int> sentPacketNumMap = new System.Collections.Generic.Dictionary<int, int>();
    [SerializeField]
    private System.Collections.Generic.Dictionary<int, int> sentAckNumMap = new System.Collections.Generic.Dictionary<int, int>();

    private int system_timeout_counter = DEFAULT_SYSTEM_TIMEOUT_COUNTER;

    public int ReceivedSequence
    {
        get { return m_ReceivedSequence; }
        set
        {
            m_ReceivedSequence = value;
        }
    }

    public string toId
    {
        get { return m_toId; }
        set
        {
            m_toId = value;
        }
    }

	/// <summary>
	/// Start the operation at first.
	/// </summary>
	public void Connect()
	{
	    m_RelayServer = Singleton<DataTransferManager>.I.LobbyModel.wsHost;

        m_fromId = Singleton<DataTransferManager>.I.LobbyModel.MyToken;
        m_toId = Singleton<DataTransferManager>.I.LobbyModel.PartnerToken;

        // The register packet is serialized directly rather than going through Send. It uses no
        // sequence number or uniqueId and is the first thing sent once the socket opens.
        var model = new Coop_Model_Base
                    {
                        from_user_id = m_fromId,
                        to_user_id = string.Empty,
                        packet_type = PACKET_TYPE.REGISTER // 상대를 찾는다.
                    };
		NativeConnect(m_RelayServer, model.Serialize<Coop_Model_Base>());
	}

    public void Close()
    {
        // This flag must be set before TearDown and before the socket closes. The closed callback
        // calls TearDown(true), and the flag turns the resulting DetectFault into a no-op for an
        // intentional close.
        m_dontDetectFault = true;
        TearDown(false);
        m_Sock.Close();
    }

    private void CloseWithError()
    {
        // Tear down error - case
        TearDown(true);
        m_Sock.Close();
    }

    /// <summary>
    /// This function should be called when a fault response is returned, this triggers notifications to subscribers
    /// allowing them to take action on a detected fault.
    /// </summary>
    public void DetectFault()
    {
        // Listeners are notified at most once per connection. NativeConnect clears both flags, so
        // a new connection can report again.
        if (!m_faultDetected && !m_dontDetectFault)
        {
            m_faultDetected = true;
            OnFaultDetected(EventArgs.Empty);
        }
    }

	/// <summary>
	/// Responsible for tearing down the websocket if a close callback is called.
	/// </summary>
	/// <param name="detectFault">A fault was detected.</param>
    private void TearDown(bool detectFault)
    {
		// stop all coroutines
		StopAllCoroutines();

		// This drops every subscriber, including the heartbeat, emote and CoopManager handlers.
		// OnOpen adds them again on each connection, so they don't pile up across reconnects.
		ReceivePacketAction = null;
		m_TemporaryQueue.Clear();

		// Cleared on every teardown, so the inspection counts cover the current connection only.
		sentPacketNumMap.Clear();
		sentAckNumMap.Clear();

        // Tell the software above us in the stack to deal with
        // a problem with this connection.
        if (detectFault)
            DetectFault();

		// The sleep counter restarts at 3 for the next connection.
		system_timeout_counter = DEFAULT_SYSTEM_TIMEOUT_COUNTER;
    }

	/// <summary>
	/// Just returns if it is connected to the relay server.
	/// </summary>
	public bool IsConnected()
	{
		return CurrentConnectionStatus == CONNECTION_STATUS.CONNECTED;
	}

	/// <summary>
	/// Send the C# data class to the Relay server.
	/// 반환값은? 전송한 패킷의 시퀀스 넘버.
	/// </summary>
	public int Send(Coop_Model_Base model)
	{
		var type = model.GetType();

		// Ids are stamped at send time. Setting toId redirects every later packet, including
		// heartbeats.
		model.f = m_fromId;
		model.t = m_toId;
        model.apv = NetworkNative.getNativeVersionName();
        model.ct = Coop_Model_Base.GetClientType();
		
		model.uniqueId = packet_unique_id++;
		
		// HeartBeat 패킷은 시퀀스 넘버를 증가시키지 않는다.
		if (model.packet_type != PACKET_TYPE.HEARTBEAT)
		{
			// The sequence wraps after 10000000 has been used, so the next packet gets 0.
			// Heartbeats leave it unchanged, but they still consume a uniqueId.
			model.s = m_sequence++;
			if (m_sequence > 10000000)
				m_sequence = 0;
		}

		string stream = model.Serialize(type);

		if (model.c != 1000 && model.c != 8 && model.c != 2)
			_logger.LogDebug("Send packet: {0} (JSON: {1})", model, stream);

		NativeSend(stream);
        if (sentPacketInspection)
        {
            if (model.c != 2)
                AddSentPacketMap(model.c);
        }
        return model.s;
	}

	/// <summary>
	/// Send the rpc packet.
	/// </summary>
	public int SendRPC(int dest_id, string func_name)
	{
		var model = new Coop_Model_Base
					{
						dest_object_id = dest_id,
						rpc = func_name
					};
		return Send(model);
	}

    public void SendPong(Coop_Model_Base m)
    {
        Send(m);
    }

	/// <summary>
	/// Just carrying out the first action.
	/// starts error check if m_ErrorCheck is on
	/// </summary>
	protected override void Initialize()
	{
		if (m_ErrorCheck)
        {
            StartCoroutine(PostErrorDataToServer());
        }
	}

	/// <summary>
	/// Will call out subscribers to this event once one has been detected.
	/// </summary>
	/// <param name="e">The arguments.</param>
	protected virtual void OnFaultDetected(EventArgs e)
    {
        if (FaultDetected != null)
            FaultDetected(this, e);
    }

    protected virtual void OnErrorOccurred(EventArgs e, Exception ex)
    {
        if (ErrorOccurred != null)
        {
            ErrorOccurred(this, e);
        }

        if (m_ErrorCheck)
        {
            _errorList.Add(ex);
        }
    }

    private void Update()
    {
        // Incoming messages are dispatched here in the frame loop rather than in the socket
        // callback. While the status is anything but CONNECTED they stay queued, and TearDown
        // discards whatever is still waiting.
        while (IsConnected() && 0 < m_TemporaryQueue.Count)
        {
            ReceivePacket(m_TemporaryQueue.Dequeue());
        }
    }

    private void ReceivePacket(string receivePackets)
    {
        if (string.IsNullOrEmpty(receivePackets))
        {
            return;
        }

        if (receivePackets.Split('|').Length > 0)
        {
            // One message can carry several JSON packets joined by '|'. Each one is deserialized
            // and handed to listeners separately, in order.
            var packet = receivePackets.Split('|');
            for (int kk = 0; kk < packet.Length; kk++)
            {
                Coop_Model_Base model = JSONSerializer.Deserialize<Coop_Model_Base>(packet[kk]);

                if (model != null)
                {
                    switch (model.packet_type)
                    {
                        // Heartbeat에 대한 응답인 경우 로그 생략
                        case PACKET_TYPE.HEARTBEAT:
                            break;
                        default:
                            _logger.LogDebug("Receive packet: {0} (JSON: {1})", model, packet[kk]);
                            break;
                    }

                    ReceivePacketAction(model.packet_type, model.dest_object_id, packet[kk]);
                }
            }
        }
    }

    #region Native code

    private void NativeConnect(string relayServer, string stream)
    {
		m_faultDetected = false;
		m_dontDetectFault = false;

        m_Sock = new WebSocket(new System.Uri(relayServer));

        // subscribe to the open event so we know when we are connected.
        m_Sock.OnOpen += (WebSocket ws) =>
                         {
                             CurrentConnectionStatus = CONNECTION_STATUS.CONNECTED;

							NativeSend(stream);
		
                             // The handlers are attached only after the register packet has gone
                             // out. A packet queued before this point is delivered only to the
                             // handlers attached here.
                             ReceivePacketAction += ReceiveHeartbeatReplys;
                             ReceivePacketAction += RecieveEmote;
                             Singleton<CoopManager>.I.RegisterPacketRecieveAction();

							 // Starting the coroutine by name keeps it under StopAllCoroutines in
							 // TearDown. It also ends on its own once IsConnected turns false.
							 StartCoroutine("SendHeartbeats");

							 // A successful open clears the failure count.
							 m_ConnectFailed = 0;
                         };

        // subscribe to the message where we get packets
        m_Sock.OnMessage += (WebSocket ws, String message) =>
                            {
								_logger.LogDebug("OnMessage {0}", message);

								m_TemporaryQueue.Enqueue(message);
							};

        // subscribe to the closed event to clear up a broken connection.
        m_Sock.OnClosed += (WebSocket ws, UInt16 code, String message) =>
                           {
                               // A socket that has already been replaced by a newer connection is ignored.
                               if (ws != m_Sock)
                                   return;

                               TearDown(true);

                               CurrentConnectionStatus = CONNECTION_STATUS.CLOSED;

                               _logger.LogDebug("OnClosed code=" + code);
                               _logger.LogDebug("OnClosed message=" + message);
                           };

        // subscribe to the error event to clear up error
        m_Sock.OnError += (WebSocket ws, Exception ex) =>
                          {
                              if (ws != m_Sock)
                                  return;

                              // If the closed callback also fires afterwards, m_faultDetected
                              // keeps listeners from being notified a second time.
                              CurrentConnectionStatus = CONNECTION_STATUS.ERROR;

                              OnErrorOccurred(EventArgs.Empty, ex);

                              _logger.LogDebug("OnError Message {0}", ex.Message);
                              _logger.LogDebug("OnError StackTrace {0}", ex.StackTrace);

                              CloseWithError();
                          };

		CurrentConnectionStatus = CONNECTION_STATUS.OPENING;
        m_Sock.Open();
    }

	/// <summary>
	/// 네이티브 소켓으로 보내기.
	/// </summary>
	/// <param name="stream">보낼 패킷.</param>
    private void NativeSend(string stream)
    {
		m_Sock.Send(stream);
    }

	/// <summary>
	/// Manages the heavy-lifting of the preparation for a push event to a websocket.
	/// </summary>
	private void ProcessNativeSend()
    {
        // Entries are sent once their time key has passed. The loop stops at the first entry that
        // is not yet due, so entries must be enqueued in time order.
        while (m_DelayedQueue.Count() > 0 && m_DelayedQueue.Peek().Key < Time.time)
        {
            KeyValuePair<float, string> data = m_DelayedQueue.Dequeue();
            m_Sock.Send(data.Value);
        }
    }

    /// <summary>
    /// 서버 ack 지연 테스트 코드.
    /// 서버로 보내는 패킷을 0.8초 정도 지연시킨다.
    /// </summary>
    /// <param name="stream"></param>
    /// <returns></returns>
    private IEnumerator _NativeSend(string stream)
    {
        yield return new WaitForSeconds(0.8f);
        m_Sock.Send(stream);
    }
	
	/// <summary>
	/// HeartBeat 보내기 (5초 간격)
	/// </summary>
	private IEnumerator SendHeartbeats()
	{
		while(IsConnected())
		{
			// 5초 간격으로 heartbeat 전송
			yield return new WaitForSeconds(5.0f);
			Send(new Coop_Model_Base{packet_type = PACKET_TYPE.HEARTBEAT});
		}
	}
	
	private void ReceiveHeartbeatReplys(PACKET_TYPE packetType, int id, string stream)
	{
		if(packetType == PACKET_TYPE.HEARTBEAT)
		{
			var model = JSONSerializer.Deserialize<Coop_Model_Base>(stream);
			// A reply's lastTime at or above HeartbeatTimeout drops the connection at once.
			// Negative values count toward the three-in-a-row rule in CheckDisconnectedWhileSleep.
			if(model.lastTime >= HeartbeatTimeout || CheckDisconnectedWhileSleep(model.lastTime) )
			{
                // The status is set to CLOSED before the close runs, so the heartbeat loop and the
                // Update dispatch stop right away, even though CloseWithError is only queued on
                // CoopOperationQueue.
                CurrentConnectionStatus = CONNECTION_STATUS.CLOSED;
                CoopOperationQueue.SharedQueue.AddOperation(() =>
                {
                    _logger.LogDebug("Heartbeat disconnected!");
                    CloseWithError();
                });
			}
		}
	}

    /// <summary>
    /// Counts consecutive negative lastTime replies, but only while a partner id is set. Starting
    /// from 3, the replies -1, -1, -1 bring it to 0 and the call returns true. Any other reply in
    /// between resets it to 3.
    /// </summary>
    private bool CheckDisconnectedWhileSleep(float lasttime)
    {
        // Heartbeat timeout이 음수로 넘어오더라도 카운터를 하나를 줄이고 세번 연속으로 넘어오면 disconnect
        if (!string.IsNullOrEmpty(m_toId) && lasttime < 0)
        {
            system_timeout_counter--;
        }
        else
        {
            system_timeout_counter = DEFAULT_SYSTEM_TIMEOUT_COUNTER;
        }

		return system_timeout_counter == 0;
	}
	
	private void RecieveEmote(PACKET_TYPE packetType, int id, string stream)
	{
		if(packetType != PACKET_TYPE.EMOTION) return;
		
		// Emotes that arrive while no PlayerEmoteHandler exists are dropped.
		if (Singleton<PlayerEmoteHandler>.I == null) return;

		Coop_Model_PlayerEmote emoteData = JSONSerializer.Deserialize<Coop_Model_PlayerEmote>(stream);
		
		Singleton<PlayerEmoteHandler>.I.RecieveEmote(emoteData);
	}
    
    /// <summary>
    /// 수집된 에러를 주기적으로 서버로 보내준다.
    /// </summary>
    /// <returns></returns>
    private IEnumerator PostErrorDataToServer()
    {
        // Posts at most one collected error every 2 seconds, oldest first. The error is removed
        // once the request is issued, whatever the result.
        while (true)
        {
            yield return new WaitForSeconds(2f);

            if (_errorList.Count > 0)
            {
                Exception e = _errorList.First();

                HTTPRequest2 req = Singleton<HTTPRequest2>.I;
                req.RequestAPI<UnityErrorModel>(
                                                "/errortrace/unitywserror",
                                                HTTP.MakePostParams2(
                                                                    "message", e.Message,
                                                                    "stackTrace", e.StackTrace,
                                                                    "wsHost", Singleton<DataTransferManager>.I.LobbyModel.wsHost
                                                                    ),
                                                result =>
                                                {

                                                },
                                                null,
                                                false);

                _errorList.Remove(e);
            }
        }
    }
    #endregion
    
    #region  Monitoring - Turned off

    private CONNECTION_STATUS CurrentConnectionStatus
    {
        get { return m_CurrentConnectionStatus; }

        set { m_CurrentConnectionStatus = value; }
    }

    private bool m_ErrorCheck { get { return false; } }

    /// <summary>
    /// Counts sent packets per c value. The first one for a value stores 1.
    /// </summary>
    private void AddSentPacketMap(int packetType)
    {
        if (sentPacketNumMap.ContainsKey(packetType))
        {
            sentPacketNumMap[packetType]++;
        }
        else
        {
            sentPacketNumMap[packetType] = 1;
        }
    }

    private void AddResentPacketMap(int packetType)
    {
        if (sentAckNumMap.ContainsKey(packetType))
        {
            sentAckNumMap[packetType]++;
        }
        else
        {
            sentAckNumMap[packetType] = 1;
        }
    }

    private bool sentPacketInspection { get { return false; } }

    public string GeneratePacketInspection()
    {
        if (!sentPacketInspection)
        {
            return string.Empty;
        }

        List<string> sentTypes = new List<string>();
        foreach (int key in sentPacketNumMap.Keys)
        {
            sentTypes.Add(((PACKET_TYPE)key) + ":" + sentPacketNumMap[key]);
        }

        List<string> ackTypes = new List<string>();
        foreach (int key in sentAckNumMap.Keys)
        {
            ackTypes.Add(((PACKET_TYPE)key) + ":" + sentAckNumMap[key]);
        }

        // Sent counts, then '|', then resent counts, each as TypeName:count joined by commas. With
        // both maps empty the result is just "|".
        return string.Join(",", sentTypes.ToArray()) + "|" + string.Join(",", ackTypes.ToArray());
    }

    #endregion
}
