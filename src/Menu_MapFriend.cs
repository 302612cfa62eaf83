/*
 * Shows a friend's detail screen from the map and, when a gift comes with it, a small window with
 * the reward message, icon and a scale-in animation. OpenPanel with a controller stores the
 * friend, reward and order number, works out the follow flags, then hands them to
 * OpenFriendDetail, whose opened and closed callbacks drive the rest of the screen. Follow and
 * unfollow go through RequestFollow or RequestUnFollow, then OperateFriendResponse, then a local
 * update of followStatus and the Menu_Quest friend list. LoadAPIData posts the stored order number
 * while m_CurrentReward is still set, and clears it on success.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class Menu_MapFriend : EX2D_GUIController
{
	[SerializeField]
	private BgWindow m_WindowS;
	[SerializeField]
	private BgWindow m_WindowL;

	/// <summary>キャラクター情報</summary>
	[SerializeField]
	private Transform m_CharaInfoGrp;

	/// <summary>クエスト</summary>
	[SerializeField]
	private Transform m_ItemGrp;

	// キャラクター名.
	[SerializeField]
	private TextMesh m_CharaName = null;
	// コメント.
	[SerializeField]
	private TextMesh m_ApeelComment = null;
	// 本文.
	[SerializeField]
	private TextMesh m_BodyText = null;
	/// <summary> フォローするボタン </summary>
	[SerializeField]
	private GameObject m_ButtonFollow;
	/// <summary> フォローを解除するボタン </summary>
	[SerializeField]
	private GameObject m_ButtonUnfollow;

	// 報酬アイコン.
	[SerializeField]
	private exSprite m_RewardIconItem = null;
	/// <summary>
	/// Atlas-based icon, used for reward types other than equipment and items.
	/// </summary>
	[SerializeField]
	private exSprite m_RewardIconOther = null;

	// スケーリング中のオブジェクト.
	[SerializeField]
	private GameObject m_ScalingTarget;
	// 開封時に出すパーティクル.
	[SerializeField]
	private GameObject m_OpenParticle;

	/// <summary>
	/// 現在開いているフレンドの情報
	/// </summary>
	private QuestFriendModel m_CurrentModel;

	/// <summary>
	/// 現在開いている贈り物の情報
	/// </summary>
	private RewardModel m_CurrentReward;

	/// <summary>
	/// 再受取時に使用する order。再受取の受け取りを行った場合は 0
	/// </summary>
	private int m_OrderNum;

	/// <summary>
	/// 現在開いている報酬がフォロー中か
	/// </summary>
	private bool m_IsFollowing;

	/// <summary>
	/// 現在開いている報酬がフォロー中だった時に、取得を行った相手が、フォローしていたかどうか
	/// </summary>
	private bool m_IsFollowed;

	/// <summary>
	/// 閉じるボタン押下時などに使用する完了時のコールバック。贈り物の受け取りに成功していた場合のみ実行
	/// </summary>
	private Action m_Complete;

	/// <summary>
	/// クラス周りの遷移を行う際のキャッシュ
	/// </summary>
	private EX2D_GUIController m_CacheController;

	/// <summary>
	/// APIデータ読み込み.
	/// </summary>
	protected override void LoadAPIData()
	{
		// Only a reward that was set and not yet claimed triggers the claim request; a successful
		// claim nulls it so a later load skips it.
		if (m_CurrentReward != null)
		{
			// 再取得APIが発行されるかもしれないので管理用Cacheを取っておく.
			++m_ConnectCount;

			// この後のResultで必要になるのでUserHomeの事前取得がここで一度キャッシュ処理が入る.
			Singleton<LocalCacheManager>.I.UserHome.get(
				(UserHomeModel userHome) =>
				{
					// 取得成功カウンタを進める.
					++m_LoadSuccessCount;
					// ここからApi発行なのでキャッシュを取る.
					++m_ConnectCount;

					// Sends m_OrderNum, which OpenPanel sets to the gift's rewardItemOrder or to 0
					// when there is no gift.
					var p = HTTP.MakePostParams2(
						"order", m_OrderNum.ToString()
					);
					Singleton<HTTPRequest2>.I.RequestAPI<ResultOnlyModel>(
						"/quest/assignuserwatch",
						p,
						(ResultOnlyModel result) =>
						{
							// 取得成功カウンタを進める.
							++m_LoadSuccessCount;
							// Only an OK result counts as claimed: the reward is dropped and the
							// cached UserHome count goes up by one and is written back.
							if (result.GetErrorCode() == ErrorCode.OK)
							{
								m_CurrentReward = null;
								++userHome.count;
								// キャッシュ管理.
								Singleton<LocalCacheManager>.I.UserHome.Update(userHome);
							}
						}
					);
				}
			);
		}
		// Menuの持っているデータを取得します.
		base.LoadAPIData();
	}

	/// <summary>
	/// データ取得完了コールバック.
	/// </summary>
	protected override void OnLoadedData()
	{
	}

	/// <summary>
	/// メニューオープン.
	/// </summary>
	/// <param name="animation"></param>
	public void OpenPanel( string animation = "None" )
	{
		// Calls the two-argument OpenPanel overload from the base controller.
		OpenPanel( animation, true );
	}

	/// <summary>
	/// クラス内での遷移時に使用する暫定メソッド
	/// </summary>
	/// <param name="controller"></param>
	/// <param name="reward"></param>
	public void OpenPanel ( EX2D_GUIController controller, QuestFriendModel friend, List<QuestFriendModel> friendsList, QuestFriendRewardModel reward, Action onclose = null )
	{
		m_CacheController = controller;
		m_CurrentModel = friend;
		m_CurrentReward = null;
		m_OrderNum = 0;
		if( reward != null )
		{
			m_CurrentReward = new RewardModel( reward.rewardItemType, reward.rewardItemAttributes );
			m_OrderNum = reward.rewardItemOrder;
		}
		m_Complete = onclose;

		// 表示用の情報を取得, 表示.
		// キャラクタ名.
		m_CharaName.text = friend.chara.userName;
		// コメント.
		m_ApeelComment.text = friend.appeal;

		// 贈り物メッセージを設定
		if ( m_CurrentReward != null )
		{
			// The friend's name is wrapped in a yellow tag and the formatted reward text fills the
			// second slot. When there is no reward, m_BodyText keeps its previous text.
			string message = string.Format( GameString.GetString( Message.Common_msg.FRIEND_GIFT_MSG ), "<color=yellow>" + m_CharaName.text + "</color>", GetRewardString() );
			message += "\n" + GameString.GetString( Message.Common_msg.NOTICE_PRESENT );
			m_BodyText.text = message;
		}

		// 現在のフォロワー一覧から、この子がいるかいないかで判定を取る.
		if ( friend.followStatus == 2 )
		{
			// カードまでもらえたフレンド.
			m_IsFollowing = true;
			// followStatus 2 means following in both directions, so both flags are set.
			m_IsFollowed = true;
		}
		else if ( friend.followStatus == 1 )
		{
			// For status 1 the flags are exclusive. A friend whose charaId is in friendsList gives
			// following true and followed false. Otherwise it gives following false and followed
			// true.
			m_IsFollowing = false;
			// フォロー済みかどうがを判定
			foreach( QuestFriendModel f in friendsList )
			{
				if (f.chara.charaId == friend.chara.charaId)
				{
					m_IsFollowing = true;
					break;
				}
			}
			m_IsFollowed = !m_IsFollowing;
		}
		else
		{
			// Any other status, such as 0, clears both flags.
			m_IsFollowing = false;
			m_IsFollowed = false;
		}

		// フォローボタンをセット.
		SwitchFollowButton( m_IsFollowing );

		// Everything that shows the gift window runs only after Menu_FriendDetail opens. If that
		// menu is missing, none of it runs.
		OpenFriendDetail (
			() => {
				// 贈り物の有無で挙動を変化させる.
				if ( reward != null )
				{
					// Places the character and item groups at the small window's locators.
					OpenWindow( m_WindowS );

					// アイコン選択.
					m_RewardIconItem.gameObject.SetActive(false);
					// Both icons start hidden, so a stale icon never shows if the image load fails
					// or the sprite name is empty.
					m_RewardIconOther.gameObject.SetActive(false);
					// Equipment and item rewards pass a model path to an image download. GEM, COIN
					// and MATE pass a fixed sprite name, which is looked up in the icon's own
					// atlas.
					GetRewardImagePath(model =>
					{
						// 装備・アイテムのみアイコンを画像から取得する.
						if(m_CurrentReward.Type == RewardModel.TYPE.EQUIP || m_CurrentReward.Type == RewardModel.TYPE.ITEM)
						{
							Singleton<HTTPRequest2>.I.LoadImage(model, (image, image_path) =>
							{
								if (image != null)
								{
									m_RewardIconItem.renderer.material.mainTexture = image;
									m_RewardIconItem.color = Color.white;
									m_RewardIconItem.Commit();
									m_RewardIconItem.renderer.enabled = true;
									m_RewardIconItem.gameObject.SetActive(true);
								}
							});
						}
						else
						{
							// その他の画像は .atlas からSprite画像を取得して表示しておく.
							var name = model;
							if (!string.IsNullOrEmpty(name))
							{
								m_RewardIconOther.SetSprite(m_RewardIconOther.atlas, m_RewardIconOther.atlas.GetIndexByName(name));
								m_RewardIconOther.Commit();
								m_RewardIconOther.gameObject.SetActive(true);
							}
						}
					});
				}

				var audio = Singleton<Sounds>.I;
				audio.PlayUISE(audio.UISEParameter.Click);

				// 遷移アニメーション
				if (m_ScalingTarget != null)
				{
					// Grows the target from zero to full scale over 0.2 s with an overshoot ease,
					// then opens this panel.
					m_ScalingTarget.transform.localScale = Vector3.zero;
					Hashtable args = iTween.Hash(
						"scale", Vector3.one,
						"time", 0.2f,
						"easetype", iTween.EaseType.easeOutBack,
						"oncomplete", (Action)(() =>
						{
							OpenPanel("None", true);
						})
					);
					iTween.ScaleTo(m_ScalingTarget, args);
				}
				gameObject.SetActive(true);

				if ( m_CurrentReward != null )
				{
					// The particle plays only for a GEM reward or for an ITEM of rarity S or
					// higher. It is parented here, so it closes along with the panel.
					if (
						m_CurrentReward.Type == RewardModel.TYPE.GEM ||
						( m_CurrentReward.Type == RewardModel.TYPE.ITEM && m_CurrentReward.Item.Rarity >= RARITY_TYPE.S )
						)
					{
						if (m_OpenParticle != null)
						{
							GameObject clone = Instantiate(m_OpenParticle) as GameObject;
							clone.transform.parent = transform;
							clone.transform.ClearLocal();
							// Resets the local transform, then tilts the clone so it faces the GUI
							// camera, and puts it on the over-clip layer.
							clone.transform.localRotation = Quaternion.Euler(-65, 180, 180);
							clone.SetLayer(LayerMaskDef.GUIOverClip);
						}
					}
				}
			},

			() =>
			{
				// メニューを閉じるときに行う処理.
				if( m_Complete != null )
				{
					// Runs on every close of the detail screen when a callback was given, whether
					// or not the claim succeeded.
					m_Complete();
				}
			}
		);
	}

	//-------------------------------------------------------------------------
	// EX2D.GUIController API

	public override void OnEscape()
	{
		// 閉じれなくする
		ControllerEnabled = false;

		// The controller stays disabled. Only the small gift window's background being active
		// leads to a close here.
		if (m_WindowS.m_Bg.activeSelf)
		{
			OnPressOk();
		}
	}

	/// <summary>
	/// Shrinks the target to (0,0,z=1) over the given time. When that finishes it closes the panel,
	/// drops the reward, and only then runs onComplete.
	/// </summary>
	void CloseWindow(Action onComplete, float time = 0.2f)
	{
		Hashtable args = iTween.Hash(
			"scale", new Vector3(0, 0, 1),
			"time", time,
			"easetype", iTween.EaseType.linear,
			"oncomplete", (Action)(() =>
			{
				ClosePanel("None");
				m_CurrentReward = null;
				if (onComplete != null)
				{
					onComplete();
				}
			})
		);
		iTween.ScaleTo(m_ScalingTarget, args);
	}

	protected override void OnUpdateSub()
	{
		base.OnUpdateSub();
	}

	/// <summary>
	/// Buttons are told apart by GameObject name. Any other name is ignored.
	/// </summary>
	public override void OnButtonPressed(EX2D_Button iButton)
	{
		switch (iButton.name)
		{
			case "ButtonOK":
				OnPressOk();
			break;
			case "ButtonDetail":
				// Input stays off while the detail screen is open. Its close callback turns it
				// back on.
				ControllerEnabled = false;
				OpenFriendDetail( 
					() => {}, 
					() =>
					{
						ControllerEnabled = true;
					} 
				);
			break;
			case "ButtonFollow":
				// Input is re-enabled in the success dialog's callback or, on error, by
				// OperateFriendResponse. ERR_UNKNOWN instead returns to the title.
				ControllerEnabled = false;
				// On success the local followStatus moves 0→1 and any other value→2. This keeps
				// the cached model in step without reloading it.
				RequestFollow( m_CurrentModel.id.ToString(), () =>
				{
					// 仮想DL中のキャッシュ用.
					if ( m_CurrentModel.followStatus == 0 )
					{
						// 枠まで作ったフレンドのフォロー.
						m_CurrentModel.followStatus = 1;
					}
					else
					{
						// カードまでもらえたフレンドのフォロー.
						m_CurrentModel.followStatus = 2;
					}

					// フォロー成功の表示を行う
					Dialog.Open("ScaleIn", string.Format( GameString.GetString(Message.Common_msg.FRIEND_FOLLOW_SUCCESS), m_CurrentModel.name ), EX2D_DialogType.OK, (button_type) =>
					{
						ControllerEnabled = true;

						// フォローボタンをセット
						SwitchFollowButton( true );

						// Adds the friend to Menu_Quest's friend list only if no entry Equals it,
						// so the list gets no duplicates.
						UserQuestFriendModel friend_model = GUIManager.GetMenu<Menu_Quest>().m_QuestFriend;

						// フレンドリストに存在しなければ, ローカルに登録
						if ( ( friend_model.friends.Find( f => f.Equals(m_CurrentModel) ) ) == null )
						{
							friend_model.friends.Add( m_CurrentModel );
						}
					});
				});
			break;
			case "ButtonUnfollow":
				ControllerEnabled = false;
				// Mirrors follow: status 2 drops to 1 and any other value to 0. The friend is then
				// removed from Menu_Quest's list if present.
				RequestUnFollow( m_CurrentModel.id.ToString(), () =>
				{
					// 仮想DL中のキャッシュ用.
					if ( m_CurrentModel.followStatus == 2 )
					{
						// カードまでもらえたフレンドのフォロー解除.
						m_CurrentModel.followStatus = 1;
					}
					else
					{
						// 枠まで作ったフレンドのフォロー解除.
						m_CurrentModel.followStatus = 0;
					}

					// フォロー解除成功の表示を行う
					Dialog.Open("ScaleIn", string.Format( GameString.GetString( Message.Common_msg.FRIEND_FOLLOW_DELETE_SUCCESS ), m_CurrentModel.name ), EX2D_DialogType.OK, (button_type) =>
					{
						ControllerEnabled = true;

						// フォロー解除ボタンをセット
						SwitchFollowButton( false );

						UserQuestFriendModel friend_model = GUIManager.GetMenu<Menu_Quest>().m_QuestFriend;

						// フレンドリストに存在すれば削除
						if ( ( friend_model.friends.Find( f => f.Equals(m_CurrentModel) ) ) != null )
						{
							friend_model.friends.Remove( m_CurrentModel );
						}
					});
				});
			break;
		}
	}

	/// <summary>
	/// 報酬の受け取り処理を行い, ウィンドウを閉じる
	/// </summary>
	private void OnPressOk(Action callback = null)
	{
		// The window is closed first. Menu_FriendDetail input is re-enabled and the callback runs
		// only after the shrink animation ends.
		CloseWindow(() =>
			{
				{
					// フレンド一覧のコントローラに、Windowが閉じられたことを伝える.
					Menu_FriendDetail friends_detail = GUIManager.GetMenu<Menu_FriendDetail>();
					if( friends_detail != null )
					{
						friends_detail.ControllerEnabled = true;
					}
				}

				if (callback != null)
				{
					callback();
				}
			}
		);
	}

	/// <summary>
	/// オープン時演出
	/// </summary>
	/// <param name="animationName"></param>
	protected override void PlayOpenAnimation(string animationName)
	{
		base.PlayOpenAnimation(animationName);

		// アニメーション.
		EX2D_GUITransition.ExecAnimation(gameObject, animationName);
	}

	/// <summary>
	/// クローズ時演出
	/// </summary>
	/// <param name="animationName"></param>
	protected override void PlayCloseAnimation(string animationName)
	{
		base.PlayCloseAnimation(animationName);

		// アニメーション.
		EX2D_GUITransition.ExecAnimation(gameObject, animationName);
	}

	//-------------------------------------------------------------------------

	/// <summary>
	/// ウインドウごとのセットアップ
	/// </summary>
	private void SetupWindow(QuestFriendModel friend, RewardModel reward)
	{
	}

	/// <summary>
	/// フレンド詳細画面を開く
	/// </summary>
	/// <param name="onOpened">画面が開かれたタイミングで実行するコールバック</param>
	/// <param name="onClosed">画面が閉じられたタイミングで実行するコールバック</param>
	private void OpenFriendDetail( Action onOpened, Action onClosed)
	{
		// Copies the quest friend into a FriendModel that Menu_FriendDetail can display. isNew is
		// forced to false.
		Menu_FriendDetail mfd = GUIManager.GetMenu<Menu_FriendDetail>();
		if ( mfd != null )
		{
			// Menu_FriendDetailのSetFriendInfo用のFriendModelが必要なので、生成する
			FriendModel friend = new FriendModel();
			{
				friend.id = m_CurrentModel.id;
				friend.name = m_CurrentModel.name;
				friend.lv = m_CurrentModel.lv;
				friend.lastLoginAt = m_CurrentModel.lastLoginAt;
				friend.chara = m_CurrentModel.chara;
				friend.appeal = m_CurrentModel.appeal;
				friend.isNew = false;
				friend.followStatus = m_CurrentModel.followStatus;
			}

			mfd.SetFriendInfo( friend, m_IsFollowing, m_IsFollowed );

			// フィールドからの報酬の受け取りのならば、ここでコールバックを渡しておく。

			// メールの送信画面に遷移するためのボタンを押下した際の、Fieldクラス共通のコールバック。
			// 親のマップ画面の遷移が含まれているので、ここから直接、チャット画面にとせず、一度マップ画面に戻してからチャット画面に遷移させる
			mfd.SetDelegates( (FriendModel mdl) => { OnSendMessageRequested( mdl ); }, (FriendModel mdl) =>
			{
				// Same flow as the follow button, but here the detail screen is refreshed instead
				// of this panel's buttons. The followed flag is true only when the status became
				// 2.
				RequestFollow( m_CurrentModel.id.ToString(), () =>
				{
					// 仮想DL中のキャッシュ用.
					if ( m_CurrentModel.followStatus == 0 )
					{
						// 枠まで作ったフレンドのフォロー.
						m_CurrentModel.followStatus = 1;
					}
					else
					{
						// カードまでもらえたフレンドのフォロー.
						m_CurrentModel.followStatus = 2;
					}

					// フォロー成功の表示を行う
					Dialog.Open("ScaleIn", string.Format( GameString.GetString(Message.Common_msg.FRIEND_FOLLOW_SUCCESS), m_CurrentModel.name ), EX2D_DialogType.OK, (button_type) =>
					{
						
						UserQuestFriendModel friend_model = GUIManager.GetMenu<Menu_Quest>().m_QuestFriend;

						// フレンドリストに存在しなければ, ローカルに登録
						if ( ( friend_model.friends.Find( f => f.Equals(m_CurrentModel) ) ) == null )
						{
							friend_model.friends.Add( m_CurrentModel );
						}

						// フレンド詳細更新
						mfd.SetFriendInfo( mdl, true, m_CurrentModel.followStatus == 2 );
						mfd.UpdateViews();
					});
				});
			}, (FriendModel mdl) => 
			{
				// Same flow as the unfollow button, then the detail screen is refreshed. The
				// followed flag is true only when the status dropped to 1.
				RequestUnFollow( m_CurrentModel.id.ToString(), () =>
				{
					// 仮想DL中のキャッシュ用.
					if ( m_CurrentModel.followStatus == 2 )
					{
						// カードまでもらえたフレンドのフォロー解除.
						m_CurrentModel.followStatus = 1;
					}
					else
					{
						// 枠まで作ったフレンドのフォロー解除.
						m_CurrentModel.followStatus = 0;
					}

					// フォロー解除成功の表示を行う
					Dialog.Open("ScaleIn", string.Format( GameString.GetString(Message.Common_msg.FRIEND_FOLLOW_DELETE_SUCCESS), m_CurrentModel.name ), EX2D_DialogType.OK, (button_type) => 
					{
						UserQuestFriendModel friend_model = GUIManager.GetMenu<Menu_Quest>().m_QuestFriend;

						// フレンドリストに存在すれば削除
						if ( ( friend_model.friends.Find( f => f.Equals(m_CurrentModel) ) ) != null )
						{
							friend_model.friends.Remove( m_CurrentModel );
						}

						// フレンド詳細更新
						mfd.SetFriendInfo( mdl, false, m_CurrentModel.followStatus == 1 );
						mfd.UpdateViews();
					});
				});
			}, onClosed);
			// Set just before opening, so the opened callback is in place when the panel opens.
			mfd.OnOpenedExt = onOpened;
			mfd.OpenPanel();
		}
	}

	//-------------------------------------------------------------------------
	// private

	/// <summary>
	/// フォロー依頼
	/// </summary>
	/// <param name="id">相手のユーザーID</param>
	/// <param name="onRequestSucceeded">成功時実行コールバック</param>
	private void RequestFollow( string id, Action onRequestSucceeded )
	{
		// Shows the connecting indicator until the response arrives.
		string url = "/friend/follow";
		Singleton<GUIManager>.I.DispConnecting(true);

		var p = HTTP.MakePostParams2( "id", id );
		Singleton<HTTPRequest2>.I.RequestAPI<FollowModel>( url, p, delegate( FollowModel response )
		{
			Singleton<GUIManager>.I.DispConnecting(false);

			// The user's own data is cached from any response that carries it, even one that
			// reports an error.
			if ( response.my != null )
			{
				Singleton<LocalCacheManager>.I.My.Update( new UserMyModel( response.my ) );
			}
			// The reward sound plays only on success, after the caller's callback.
			this.OperateFriendResponse( response, () =>
			{
				if ( onRequestSucceeded != null )
				{
					onRequestSucceeded();
				}

				// 再生
				var audio = Singleton<Sounds>.I;
				audio.PlayUISE(audio.UISEParameter.RewardNotice);
			} );
		});
	}

	/// <summary>
	/// フォロー解除依頼
	/// </summary>
	/// <param name="id">相手のユーザーID</param>
	/// <param name="onRequestSucceeded">成功時実行コールバック</param>
	private void RequestUnFollow( string id, Action onRequestSucceeded )
	{
		// Same request shape as RequestFollow, but no sound plays on success.
		string url = "/friend/unfollow";
		Singleton<GUIManager>.I.DispConnecting(true);

		var p = HTTP.MakePostParams2( "id", id );
		Singleton<HTTPRequest2>.I.RequestAPI<UnfollowModel>( url, p, delegate( UnfollowModel response )
		{
			Singleton<GUIManager>.I.DispConnecting(false);

			if ( response.my != null )
			{
				Singleton<LocalCacheManager>.I.My.Update( new UserMyModel( response.my ) );
			}
			
			this.OperateFriendResponse( response, onRequestSucceeded );
		});
	}

	/// <summary>
	/// フレンド操作時のサーバから返ってくるレスポンスのエラー表示と成功時アクションを操作する
	/// </summary>
	/// <param name="response">レスポンス</param>
	/// <param name="onSuccess">成功時処理を行う関数</param>
	private void OperateFriendResponse( IErrorResponseModel response, Action onSuccess )
	{
		// Callers disable the controller before sending, and this step is what re-enables it after
		// a handled error.
		switch( response.GetErrorCode() )
		{
			case ErrorCode.OK:
				// 成功処理を渡しておく.
				if ( onSuccess != null )
				{
					onSuccess();
				}
				break;
			default:
				Dialog.ErrorDialog( response, errorCode =>
				{
					if ( errorCode == ErrorCode.ERR_UNKNOWN )
					{
						ReturnTitle();
					}
					else
					{
						ControllerEnabled = true;
					}
				} );
				break;
		}
	}

	/// <summary>
	/// 指定のウィンドウを開きます.
	/// </summary>
	/// <param name="window"></param>
	private void OpenWindow( BgWindow window )
	{
		// A null window leaves the layout as it is and plays no sound.
		if (window == null)
		{
			return;
		}

		// 背景解像度サイズによって座標を変えておく.
		if (window.m_CharaInfoGrp_Locator != null)
		{
			m_CharaInfoGrp.localPosition = window.m_CharaInfoGrp_Locator.localPosition;
		}
		// A group with no locator in this window is hidden. One with a locator is moved there and
		// shown.
		m_CharaInfoGrp.gameObject.SetActive(window.m_CharaInfoGrp_Locator != null);

		if (window.m_ItemGrp_Locator != null)
		{
			m_ItemGrp.localPosition = window.m_ItemGrp_Locator.localPosition;
		}
		m_ItemGrp.gameObject.SetActive(window.m_ItemGrp_Locator != null);

		var audio = Singleton<Sounds>.I;
		audio.PlayUISE(audio.UISEParameter.RewardNotice);
	}

	/// <summary>
	/// フォローするボタンとフォロー解除するボタンの表示を切り替えます
	/// </summary>
	/// <param name="isFollow">フォロー中かどうか</param>
	private void SwitchFollowButton( bool isFollow )
	{
		// Exactly one of the two buttons is active at a time.
		m_ButtonFollow.SetActive( !isFollow );
		m_ButtonUnfollow.SetActive ( isFollow );
	}

	/// <summary>
	/// 報酬画像取得パス取得
	/// </summary>
	/// <param name="callback"></param>
	private void GetRewardImagePath( System.Action<string> callback )
	{
		// No callback is made when there is no reward, or when the type gives an empty path.
		if ( m_CurrentReward == null )
		{
			return;
		}

		string image_path = string.Empty;
		switch( m_CurrentReward.Type )
		{
			case RewardModel.TYPE.GEM:
				image_path = "icon_home_022";
				break;

			case RewardModel.TYPE.COIN:
				image_path = "icon_present_030";
				break;

			case RewardModel.TYPE.MATE:
				image_path = "icon_mail_050";
				break;

			case RewardModel.TYPE.EQUIP:
				// Equipment and items use their model path, which OpenPanel loads over HTTP. The
				// other types use fixed atlas sprite names.
				image_path = m_CurrentReward.Equip.Model;
				break;

			case RewardModel.TYPE.ITEM:
				image_path = m_CurrentReward.Item.Model;
				break;

			// ※ここに来ることは恐らくない.
			default:
				image_path = string.Empty;
				break;
		}

		if ( !string.IsNullOrEmpty( image_path ) )
		{
			if ( callback != null )
			{
				callback( image_path );
			}
		}
	}

	/// <summary>
	/// 報酬情報取得
	/// </summary>
	/// <returns></returns>
	private string GetRewardString()
	{
		// Builds the reward text in yellow. For example, a COIN reward of 500 becomes
		// "<color=#ffff00ff>500" plus the money unit, then "</color>".
		string color_head = "<color=#ffff00ff>";
		string color_foot = "</color>";

		string reward_str = string.Empty;
		RewardModel reward = m_CurrentReward;

		if ( reward != null )
		{
			switch ( reward.Type )
			{
				case RewardModel.TYPE.GEM:
				reward_str = reward.Gem.ToString() + GameString.GetString(Message.Common_msg.SYS_CRYSTAL);
				break;

			 	case RewardModel.TYPE.COIN:
				reward_str = reward.Coin.ToString() + GameString.GetString(Message.Common_msg.SYS_MONEY);
				break;

				case RewardModel.TYPE.MATE:
				reward_str = reward.Mate.ToString() + GameString.GetString(Message.Common_msg.SYS_MATE);
				break;

				case RewardModel.TYPE.EQUIP:
				reward_str = reward.Equip.Name;
				break;
				
				case RewardModel.TYPE.ITEM:
				string get_item_name = GameString.GetString( Message.Common_msg.MATERIAL_GET );
				// Fills the item-get message with the item name and count.
				reward_str = string.Format( get_item_name, reward.Item.Name, reward.Item.Num.ToString() );
				break;
			}

			// An unknown type or a null reward gives an empty string, with no color tags.
			if ( !string.IsNullOrEmpty( reward_str ) )
			{
				reward_str = color_head + reward_str + color_foot;
			}
		}

		return reward_str;
	}

	/// <summary>
	/// メッセージ送信要求時の処理
	/// </summary>
	/// <param name="friendModel"></param>
	private void OnSendMessageRequested( FriendModel friendModel )
	{
		// フォロー中、またはフォローしていなければ、処理を行わない
		if ( friendModel.followStatus == 0 || friendModel.followStatus == 1 )
		{
			return;
		}

		ShowChatRoom( friendModel );
	}

	/// <summary>
	/// フォローしている場合にのみ使用する、チャットを行うチャット画面を表示する
	/// </summary>
	/// <param name="friendModel"></param>
    protected void ShowChatRoom ( FriendModel friendModel )
    {
		// フレンド一覧画面を閉じる
		Menu_FriendDetail now_menu_detail = GUIManager.GetMenu<Menu_FriendDetail>();
		// Needs Menu_FriendDetail and Menu_ChatRoom to exist, and needs m_CacheController set by
		// the controller overload of OpenPanel. Back navigation from chat returns to that
		// controller's type.
		now_menu_detail.CloseFriendDetail();

		// チャットルームの表示を行う.
		Menu_ChatRoom m = GUIManager.GetMenu<Menu_ChatRoom>();
		m.SetFriendInfo( friendModel.chara, friendModel.id );
		m.SetMenuToBack( m_CacheController.GetType() );

		Singleton<GUIBgManager>.I.Transition( m_CacheController, m, 
			() => {},
			() => {},
			"bg_02", 
			true, 
			true
		);
    }

	//-------------------------------------------------------------------------
	// Struct

	/// <summary>
	/// 背景ごとの情報
	/// </summary>
	[Serializable]
	public class BgWindow
	{
		public GameObject m_Bg;

		public Transform m_CharaInfoGrp_Locator;

		public Transform m_ItemGrp_Locator;
	}

}
