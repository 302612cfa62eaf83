/*
 * Runs a step-based tutorial for UI menus. It loads step parameters from Resources, picks the
 * current step from login tutorial flags and user data, and shows an animated arrow, a highlight
 * frame and a talk dialog over a named button in the matching menu. m_TutStep indexes m_ParamList,
 * and SetCurrent turns it into Current, or into null when the index is past the end, which means
 * no tutorial is active. Next advances the step, restores the back key that SetupObjects disabled,
 * hides the overlays and, when the finished step asks for it, opens the overlays for the new step
 * after a frame and an optional delay. Menus call CheckTutorialButton to decide whether a tap is
 * allowed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

///	<summary>
///	チュートリアル管理クラス
///	</summary>
public class UITutorialManager : Singleton<UITutorialManager> {

	/// <summary>
	/// チュートリアルスキップフラグ
	/// </summary>
	public bool m_IsSkip = false;
	/// <summary>
	/// Only read through IsHideButton; nothing in this class assigns it, so its value comes from
	/// the inspector.
	/// </summary>
	[SerializeField]private	bool m_IsHideButton = false;

	/// <summary>
	/// 画像ロードの為のID登録リストkey
	/// </summary>
	[SerializeField]private List<string> m_ParamKeyList;
	/// <summary>
	/// Resources folder prefix for both the list asset "UITutorialParamList" and each per-key
	/// parameter asset.
	/// </summary>
	public readonly string PARAM_PATH = "Data/UITut/";

	/// <summary>
	/// UITutorialParamのリスト
	/// </summary>
	[SerializeField] private	List<UITutorialParam>	m_ParamList;
	/// <summary>
	/// UITutorialParamのリストを表示するステップ
	/// </summary>
	[SerializeField] private	List<int>	m_ParamStepList;

	/// <summary>
	/// Cast to int to index m_ParamStepList, so that list must follow this order: QUEST 0, EQUIP 1,
	/// COMPO 2, GACHA 3, MULTI 4, EQUIP2 5. NONE and MAX are never used as indices here.
	/// </summary>
	private enum TUT_TYPE
	{
		NONE = -1,
		QUEST,
		EQUIP,
		COMPO,
		GACHA,
		MULTI,
		EQUIP2,
		MAX,
	};

	/// <summary>
	/// Non-null once the master list asset has loaded; LoadParamList then returns without doing
	/// anything.
	/// </summary>
	private UITutorialParamList m_Param;

	/// <summary>
	/// 現在のチュートリアルパラメータ
	/// </summary>
	[SerializeField] private	UITutorialParam	m_CurrentParam = null;
	/// <summary>
	/// 現在のチュートリアルステップ
	/// </summary>
	[SerializeField] private	int		m_TutStep = 0;

	/// <summary>
	/// 会話クラス
	/// </summary>
	private Menu_TalkOutGame	m_CacheTalk = null;

	/// <summary>
	/// 会話枠表示座標の差
	/// </summary>
	private Vector2 DefOfsPortraitTalk = new Vector2(0.5f,0.7f);
	/// <summary>
	/// Default dialog positions that CloseTutObjects writes back after a step has moved the dialog.
	/// </summary>
	private Vector2 DefOfsLandscapeTalk = new Vector2(0.5f,0.75f);
	/// <summary>
	/// Filled lazily by the DialogPoh property.
	/// </summary>
	private PositionOrientationHandler	m_DialogPoh;

	/// <summary>
	/// 枠用のPositionOrientationHandler
	/// </summary>
	private PositionOrientationHandler	m_Poh;

	/// <summary>
	/// 枠用のRotationOrientationHandler
	/// </summary>
	private RotationOrientationHandler	m_Roh;

	/// <summary>
	/// 矢印
	/// </summary>
	[SerializeField]private GameObject	m_Arrow = null;
	/// <summary>
	/// The child that iTween bobs up and down; the parent m_Arrow is what gets positioned and
	/// reparented.
	/// </summary>
	[SerializeField]private GameObject	m_ArrowSprite = null;
	/// <summary>
	/// 枠
	/// </summary>
	[SerializeField]private GameObject	m_Frame = null;
	/// <summary>
	/// Resized by SetupObjects to fit the highlighted target.
	/// </summary>
	[SerializeField]private exSpriteBorder	m_FrameSprite = null;

	/// <summary>
	/// 現在表示しているメニュー
	/// </summary>
	private EX2D_GUIController m_CurrentController;

	/// <summary>
	/// 現在会話中
	/// </summary>
	private bool m_IsTalking = false;

	/// <summary>
	/// メニューのBackKeyEnabled管理
	/// </summary>
	private bool m_CacheBackKeyEnabled = false;

	/// <summary>
	/// 強制チュートリアル
	/// </summary>
	public int m_ForceId = -1;

	/// <summary>
	/// Last user model passed to CheckUserState. OpenTutObjects reads its lv for steps with a
	/// levelLimit, so such steps need CheckUserState to have been given userData first.
	/// </summary>
	private MyModel m_CacheMyModel = null;

	/// <summary>
	/// Frame size multipliers: a 100x40 sprite at scale 1 gets a 120x48 frame, and a 100x40 border
	/// gets a 90x36 frame.
	/// </summary>
	[SerializeField]private float m_FrameScaleRateForSprite = 1.2f;
	[SerializeField]private float m_FrameScaleRateForBorder = 0.9f;

	///	<summary>
	///	イニシャライズ
	///	</summary>
	protected override void Initialize()
	{
		//復帰時は、この判定の前に呼ばれてしまうので、設定値が消えてしまう。
		//Property.OwnDataSetterで再度DontDestroyOnLoadする。
		GameObject.DontDestroyOnLoad(gameObject);

		//本番では初期化
		if(Property.release)
		{
			// Release builds discard any skip flag or forced step set in the inspector.
			m_IsSkip = false;
			m_ForceId = -1;
		}

		m_TutStep = 0;
		m_CurrentParam = null;

		// Loading is spread over frames by the coroutine; Initialize does not wait for it to
		// finish.
		StartCoroutine(LoadParamCorutine());
	}

	/// <summary>
	/// チュートリアル用パラメータロードメソッド
	/// </summary>
	public void LoadParam()
	{
		// Safe to repeat: the list loads once, and the arrow and frame are only created when they
		// are missing.
		StartCoroutine(LoadParamCorutine());
	}

	/// <summary>
	/// チュートリアル用パラメータロードコルーチン
	/// </summary>
	public IEnumerator LoadParamCorutine()
	{
		// Each yield moves the next step to a later frame. CloseTutObjects runs last so the new
		// arrow and frame start hidden and sit under the manager.
		LoadParamList();
		yield return null;

		LoadArrow();
		yield return null;

		LoadFrame();
		yield return null;

		CloseTutObjects();
	}

	/// <summary>
	/// UITutAutoParamList,UITutAutoParamを読込メソッド
	/// </summary>
	private void LoadParamList()
	{
		//読込済み時は抜ける
		if(m_Param == null )
		{
			//リリース版はマスターからロード
			UITutorialParamList masterInfo = Resources.Load(PARAM_PATH + "UITutorialParamList") as UITutorialParamList;
			// The master asset supplies both lists directly, and m_ParamKeyList is rebuilt from
			// the names of its non-null entries.
			if (masterInfo != null)
			{
				m_Param = masterInfo;
				m_ParamList = m_Param.m_ParamList;
				m_ParamStepList = m_Param.m_ParamStepList;

				if(m_ParamKeyList == null)
				{
					m_ParamKeyList = new List<string>();
				}
				m_ParamKeyList.Clear();
				//ゲーム上から使用できるようにManagerで保持
				m_Param.m_ParamList.ForEach((param) => {
					if(param != null)
					{
						m_ParamKeyList.Add(param.name);
					}
				});
			}
			else
			{
				// Fallback path: each key is loaded on its own, and keys that fail to load are
				// dropped, which shifts the indices of later steps. m_ParamStepList keeps its
				// serialized value here.
				if(m_ParamList == null)
				{
					m_ParamList = new List<UITutorialParam>();
				}
				m_ParamList.Clear();
				//リソースからKeyListに登録されているパラメータをロード
				foreach(string key in m_ParamKeyList)
				{
					UITutorialParam tutParam = Resources.Load(PARAM_PATH + key) as UITutorialParam;
					if (tutParam != null)
					{
						m_ParamList.Add(tutParam);
					}
				}
			}

			// Setting the step to the list count makes SetCurrent produce a null Current.
			if (m_IsSkip)
			{
				m_TutStep = m_ParamList.Count;
			}
		}
	}

	/// <summary>
	/// 矢印ロードメソッド
	/// </summary>
	private void LoadArrow()
	{
		GameObject obj = null;
		// Created once and parented under this persistent object. It bobs 40 units in local y over
		// 0.25 s in a ping-pong loop.
		if (m_Arrow == null) {
			obj = Instantiate(Resources.Load ("Prefabs/UI/UITutArrow")) as GameObject;
			m_Arrow = obj;
			m_Arrow.transform.parent = this.transform;
			m_ArrowSprite = WeaponUtils.FindChildByName(obj.transform, "ArrowSprite").gameObject;
			m_Poh = m_Arrow.GetComponent<PositionOrientationHandler>();
			m_Roh = m_Arrow.GetComponent<RotationOrientationHandler>();

			iTween.MoveTo(m_ArrowSprite, iTween.Hash("y", 40.0f, "islocal",true ,"time", 0.25f, "easetype", iTween.EaseType.easeOutQuad, "looptype", iTween.LoopType.pingPong));
		}
	}

	/// <summary>
	/// 枠ロードメソッド
	/// </summary>
	private void LoadFrame()
	{
		GameObject obj = null;
		// Created once, like the arrow, and parented under the manager.
		if (m_Frame == null) {
			obj = Instantiate (Resources.Load ("Prefabs/UI/UITutFrame")) as GameObject;
			m_Frame = obj;
			m_Frame.transform.parent = this.transform;
			m_FrameSprite = WeaponUtils.FindChildByName(obj.transform, "FrameSprite").GetComponent<exSpriteBorder>();
		}
	}

	/// <summary>
	/// メニュートーク切り替えメソッド
	/// </summary>
	private void TalkCache()
	{
		// Looks up the talk menu only on first use, then hides the overlays.
		if (m_CacheTalk == null)
		{
			m_CacheTalk = GUIManager.GetMenu<Menu_TalkOutGame>();
			CloseTutObjects();
		}
	}

	/// <summary>
	/// UIScene判定メソッド
	/// </summary>
	/// <returns>判定結果</returns>
	private bool IsUIScene()
	{
		// Compares against the name of the currently loaded level.
		if (!Application.loadedLevelName.Equals( "UIScene" ))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// ユーザー状態からチュートリアルを再取得するメソッド
	/// </summary>
	/// <param name="controller">対象コントローラー</param>
	/// <param name="userData">ユーザーデータ</param>
	/// <param name="characters">キャラクターデータ</param>
	/// <param name="equipments">装備データ</param>
	public void CheckUserState(EX2D_GUIController controller, MyModel userData = null, CharaModels characters = null, EquipmentsModel equipments = null)
	{
		// Outside "UIScene" nothing changes, not even the cached user model.
		if (!IsUIScene())
		{
			return;
		}

		//プレイヤーデータがあれば上書き
		if (userData != null)
		{
			// Calls without userData keep the previously cached model.
			m_CacheMyModel = userData;
		}

		//スキップ
		if(m_IsSkip)
		{
			// A skip returns before SetCurrent, so Current keeps its last value.
			return;
		}

		//デバッグ
		if(m_ForceId > -1 && !Property.release)
		{
			if(m_TutStep < m_ForceId)
			{
				m_TutStep = m_ForceId;
			}
		}
		//通常
		else
		{
			// -1 means no step has been chosen yet; it is replaced at the end of this branch.
			m_TutStep = -1;

			LoginManager loginMgr = Singleton<LoginManager>.I;
			bool isQuest = loginMgr.CheckTutorial(TUTORIAL_FLAG.QUEST);
			bool isQuest2 = loginMgr.CheckTutorial(TUTORIAL_FLAG.QUEST2);
			bool isEquip = loginMgr.CheckTutorial(TUTORIAL_FLAG.EQUIP);
			bool isEquip2 = loginMgr.CheckTutorial(TUTORIAL_FLAG.EQUIP2);
			bool isCompo = loginMgr.CheckTutorial(TUTORIAL_FLAG.COMPO);
			bool isGacha = loginMgr.CheckTutorial(TUTORIAL_FLAG.GACHA);
			bool isMulti = loginMgr.CheckTutorial(TUTORIAL_FLAG.MULTI);

			// When the EQUIP flag is off, the character cache decides. charasList is filled only
			// if the cache runs the delegate before get returns; if it stays null, equip counts as
			// done. Otherwise equip counts as done once a leader's body equipment id is neither
			// 20002 nor 20003.
			if(!isEquip)
			{
				//期間限定対応
				CharaModel[] charasList = null;
				Singleton<LocalCacheManager>.I.UserChara.get(delegate(CharaModels models)
				{
					charasList = models.charas.ToArray();
				}, null);
				if(charasList == null)
				{
					isEquip = true;
				}
				else
				{
					foreach(CharaModel chara in charasList)
					{
						if(chara.leader)
						{
							if(chara.body.equipmentId != 20002 && chara.body.equipmentId != 20003)
							{
								isEquip = true;
								break;
							}
						}
					}
				}
			}
			// isCompo is true when no equipment model is given, or when every equipment has
			// material 99. For example, materials [99,99] give true and [99,3] give false.
			if(!isCompo)
			{
				if(equipments != null)
				{
					//武器を作成していれば完了
					isCompo = (equipments.equipments.FindAll(equip => equip.material != 99).Count == 0);
				}
				else
				{
					isCompo = true;
				}
			}


			//メインメニュー
			if(controller.GetType().Equals(typeof(Menu_Home)))
			{
				if(!isQuest)
				{
					m_TutStep = m_ParamStepList[(int)TUT_TYPE.QUEST];
				}
				else if(!isEquip)
				{
					m_TutStep = m_ParamStepList[(int)TUT_TYPE.EQUIP];
				}
				else if(isQuest2)
				{
					if(!isGacha)
					{
						//リクルートを促す
						m_TutStep = m_ParamStepList[(int)TUT_TYPE.GACHA];
					}
					else if(!isMulti)
					{
						//マルチの解放
						m_TutStep = m_ParamStepList[(int)TUT_TYPE.MULTI];
						// The MULTI flag is recorded as soon as the step is chosen, not when the
						// step is finished.
						loginMgr.SetTutorialOn(TUTORIAL_FLAG.MULTI);
					}
				}
			}
			//武器強化
			else if(controller.GetType().Equals(typeof(Menu_Kyoka)))
			{
				//武器が作成されていなければ
				if(!isCompo)
				{
					m_TutStep = m_ParamStepList[(int)TUT_TYPE.COMPO];
				}
			}
			//装備を変更
			else if(controller.GetType().Equals(typeof(Menu_EquipmentChangeList)))
			{
				// EQUIP2 is offered only after QUEST2, and its flag is recorded right away in the
				// same way.
				if(isQuest2 && !isEquip2)
				{
					m_TutStep = m_ParamStepList[(int)TUT_TYPE.EQUIP2];
					loginMgr.SetTutorialOn(TUTORIAL_FLAG.EQUIP2);
				}
			}

			//最後
			if(m_TutStep == -1)
			{
				//最大値
				m_TutStep = m_ParamKeyList.Count();
			}
		}

		// SetCurrent also clears m_CurrentController.
		SetCurrent();
	}

	/// <summary>
	/// 現在のパラメータセットメソッド
	/// </summary>
	public void SetCurrent()
	{
		if (!IsUIScene())
		{
			return;
		}

		// Any step at or past the end means no tutorial.
		if(m_TutStep < m_ParamList.Count)
		{
			m_CurrentParam = m_ParamList[m_TutStep];
		}
		else
		{
			m_CurrentParam = null;
		}

		//現在のメニューから変更
		m_CurrentController = null;
	}

	/// <summary>
	/// 進めるメソッド
	/// </summary>
	/// <returns>判定結果</returns>
	public bool Next()
	{
		if (!IsUIScene())
		{
			return false;
		}

		// Snapshots of the finished step and its menu, taken before SetCurrent replaces them.
		UITutorialParam nextA = Current;
		EX2D_GUIController nextC = m_CurrentController;

		//Backを戻す
		if(m_CurrentController != null)
		{
			// Restores the back-key state that SetupObjects cached before disabling it.
			m_CurrentController.BackKeyEnabled = m_CacheBackKeyEnabled;
		}

		// The finished step's isTalkedClose is returned only when the overlays reopen; otherwise
		// Next returns false.
		bool tt = Current!=null ? Current.isTalkedClose : false;

		m_TutStep++;
		SetCurrent();

		//オープン済みなら
		if(m_CacheTalk != null)
		{
			// The dialog closes only if it is showing and the new step has no talk lines;
			// otherwise SetupObjects refills it.
			if(m_CacheTalk.gameObject.activeInHierarchy)
			{
				//次に会話が無いなら閉じる
				if(Current==null || Current.talkMessageKeyList.Count() <= 0 )
				{
					//閉じる
					m_CacheTalk.Close("None");
				}
			}

		}

		//表示しているものは消す
		CloseTutObjects();

		// Reopening needs nextToOpen or isTalkeToNext on the finished step. The finished step's
		// menu is tried first, then the new step's target menu, and the wait always comes from the
		// finished step. For example, step 3 on Menu_Home with nextOpenWaitSec 0.5 opens step 4
		// against Menu_Home after one frame plus 0.5 s, if step 4 matches.
		bool is_open = nextA!=null ? (nextA.nextToOpen||nextA.isTalkeToNext) : false;

		//検査
		if(is_open && nextC != null)
		{
			StartCoroutine(OpenTutObjects(nextC,nextA.nextOpenWaitSec));

			return tt;
		}
		else if(is_open && Current != null && !string.IsNullOrEmpty(Current.targetMenuName))
		{
			StartCoroutine(OpenTutObjects(GUIManager.GetMenu(Current.targetMenuName),nextA.nextOpenWaitSec));

			return tt;
		}

		return false;
	}

	/// <summary>
	/// メニューマッチメソッド
	/// </summary>
	/// <param name="type">type</param>
	/// <param name="name">Menu名</param>
	/// <returns>判定結果</returns>
	public bool IsMatchMenu(Type type, string name = "")
	{
		// With no step, or an empty target menu name, nothing matches.
		if (Current == null)
		{
			return false;
		}
		//二つともnullの場合はfalse
		if (string.IsNullOrEmpty(Current.targetMenuName) || (type == null && string.IsNullOrEmpty(name)))
		{
			return false;
		}

		//Menu名 はどちらかで合致しているか
		if((type!=null&&Current.targetMenuName.Equals(type.ToString())) || Current.targetMenuName.Equals(name))
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// ボタンマッチメソッド
	/// </summary>
	/// <param name="name">判定文字列</param>
	/// <returns>判定結果</returns>
	public bool IsMatchButton(string name)
	{
		// With no step every button is allowed, and a step with isEnableControll false blocks
		// every button.
		if (Current == null)
		{
			return true;
		}

		if (!Current.isEnableControll)
		{
			return false;
		}
		//どちらかが空はtrue
		if (string.IsNullOrEmpty(Current.targetButtonName) || string.IsNullOrEmpty(name))
		{
			return true;
		}

		//Button名 はどちらかで合致しているか
		if (Current.targetButtonName.Equals(name) || Current.childSpriteName.Equals(name))
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// ボタンチェックメソッド
	/// </summary>
	/// <param name="controller">コントローラー</param>
	/// <param name="name">判定用文字列</param>
	/// <returns>判定結果</returns>
	public bool CheckTutorialButton(EX2D_GUIController controller, string name)
	{
		if (Current == null)
		{
			return true;
		}
		//Menu
		if(!IsMatchMenu(controller.GetType()))
		{
			return false;
		}

		//Button
		if(IsMatchButton(name.Replace("(Clone)", string.Empty)))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// チュートリアルオブジェクトオープンコルーチン
	/// </summary>
	/// <param name="controller">コントローラー</param>
	/// <param name="delay">ディレイ</param>
	public IEnumerator OpenTutObjects(EX2D_GUIController controller, float delay)
	{
		//順番待ちを入れるため
		yield return null;

		//待ち時間が設定されていれば
		if(delay > 0.0f)
		{
			yield return new WaitForSeconds(delay);
		}
		//delay秒後表示

		OpenTutObjects(controller);
	}

	/// <summary>
	/// チュートリアルオブジェクトオープンメソッド
	/// </summary>
	/// <param name="controller">コントローラー</param>
	/// <returns>判定結果</returns>
	public bool OpenTutObjects(EX2D_GUIController controller)
	{
		// Returns false without showing anything when there is no step, no controller, or the
		// target menu can't be found.
		if (Current == null || controller == null)
		{
			return false;
		}

		//対象メニュー名取得
		EX2D_GUIController currentMenu = GUIManager.GetMenu(Current.targetMenuName);

		//対象がなければ除去
		if (currentMenu == null)
		{
			return false;
		}

		//どちらかのメニューが合致していなければダメ
		if(!IsMatchMenu(controller.GetType()) && !IsMatchMenu(currentMenu.GetType()))
		{
			return false;
		}
		//だめな条件は、Menu_Footerが表示時は動作しない
		if(!currentMenu.GetType().Equals(typeof(Menu_Footer)) && !controller.GetType().Equals(currentMenu.GetType() ) && !IsMatchMenu(currentMenu.GetType()))
		{
			return false;
		}
		//レベル検査
		if(Current.levelLimit >= 0)
		{
			if(m_CacheMyModel.lv < Current.levelLimit)
			{
				Current = null;

				return false;
			}
		}

		SetupObjects(controller);

		return true;
	}

	/// <summary>
	/// チュートリアルオブジェクトセットメソッド
	/// </summary>
	/// <param name="controller">コントローラー</param>
	/// <returns>判定結果</returns>
	public bool SetupObjects(EX2D_GUIController controller)
	{
		//ロード
		LoadArrow();
		LoadFrame();

		//現在のメニューは、マッチした方の場合に書き換える
		if (IsMatchMenu(controller.GetType()))
		{
			m_CurrentController = controller;
		}
		else
		{
			m_CurrentController = GUIManager.GetMenu(Current.targetMenuName);
		}

		//Backを無効にする
		m_CacheBackKeyEnabled = m_CurrentController.BackKeyEnabled;
		m_CurrentController.BackKeyEnabled = false;
		if( m_CurrentController.GetType().Equals(typeof(Menu_Opening))
			|| m_CurrentController.GetType().Equals(typeof(Menu_Home))
		)
		{
			m_CurrentController.BackKeyEnabled = true;
		}

		//会話オブジェクト
		m_IsTalking = false;
		//会話有りなら
		if (Current.talkMessageKeyList.Count() > 0)
		{
			//メッセージ作成
			List<string> talkMessages = new List<string>();
			talkMessages.Clear();
			foreach (string talkMessageKey in Current.talkMessageKeyList)
			{
				if (!string.IsNullOrEmpty(talkMessageKey))
				{
					//メッセージ構造体の作成
					Message.Common_msg mKey = (Message.Common_msg)System.Enum.Parse(typeof(Message.Common_msg), talkMessageKey);
					//ローカライズ済みのテキストを取得
					string messageText = GameString.GetString(mKey, -1);

					if (!string.IsNullOrEmpty(messageText))
					{
						talkMessages.Add(messageText);
					}
				}
			}

			if (talkMessages.Count() > 0)
			{
				// These flags are copied into locals so the OnForward closure uses this step's
				// settings even after Next has changed Current.
				bool itc = Current.isTalkedClose;
				bool nto = Current.isTalkeToNext;
				bool iar = Current.isArrow;
				bool is_btn = !string.IsNullOrEmpty(Current.targetButtonName);

				//ポートレイトのポジション座標とZ軸
				if(CacheTalk != null && DialogPoh != null)
				{
					DialogPoh.portraitPosition = Current.ofsPortraitTalk;
					DialogPoh.landscapePosition = Current.ofsLandscapeTalk;
					DialogPoh.PortraitZ = Current.ofsTalkZ;
					DialogPoh.LandscapeZ = Current.ofsTalkZ;

					var setterPosition = DialogPoh.transform.localPosition;
					setterPosition.z = Current.ofsTalkZ;
					DialogPoh.transform.localPosition = setterPosition;

					DialogPoh.Reposition();
				}

				CacheTalk.ClearText();
				CacheTalk.SetMessages(talkMessages);
				//表情タイプを取得
				UICharaFace.FACE_TYPE fType = UICharaFace.FACE_TYPE.ERIE_NORMAL;
				// NONE means the step uses ERIE_NORMAL.
				if(Current.faceType != UICharaFace.FACE_TYPE.NONE)
				{
					fType = Current.faceType;
				}
				// Open and Talk run in the callback, after the character face has been set.
				CacheTalk.SetChara(fType, () => {
					CacheTalk.Open("None");
					CacheTalk.Talk();
				});

				// This replaces any earlier handler. With isTalkeToNext the tap advances. With
				// isTalkedClose and no target button, the dialog closes, an optional login-bonus
				// check runs, and Current is cleared. With a target button the dialog closes, and
				// the step advances only when there is no arrow, because an arrow waits for the
				// button tap.
				CacheTalk.OnForward = () => {
					//会話フラグをいれていることで念のため、会話が終了しない限り何も行わないように対応
					m_IsTalking = false;
					if(nto)
					{
						Next();
						Singleton<Sounds>.I.PlayUISE(Singleton<Sounds>.I.UISEParameter.Click, 1.0f, 1.0f);
					}
					else if(itc)
					{
						//ボタン無しは会話を閉じる
						if(!is_btn)
						{
							// This reads Current at tap time, not the snapshot taken when the
							// dialog opened.
							if(Current.onEndRequestAPILoginbonus)
							{
								GUIManager.GetMenu<Menu_LoginBonus>().CheckToOpen();
							}
							m_CacheTalk.Close("None");
							Current = null;
						}
						else
						{
							//閉じる
							m_CacheTalk.Close("None");
							if(!iar)
							{
								Next();
								Singleton<Sounds>.I.PlayUISE(Singleton<Sounds>.I.UISEParameter.Click, 1.0f, 1.0f);
							}
						}
					}
				};

				m_IsTalking = true;
			}
		}

		//検査
		Transform[] tManager = controller.transform.GetComponentsInChildren<Transform>(true);

		Transform target = null;
		TutorialObjectRectangle target_con = null;
		exSprite target_sprite = null;
		exSpriteBorder target_border = null;
		BoxCollider target_col = null;

		foreach (Transform t in tManager)
		{
				if (t.name.Replace("(Clone)", string.Empty).Equals(Current.targetButtonName))
				{
					//更に子がある場合には差し替え
					Transform attachTrans = null;
					// With a child sprite name, the child is highlighted; if no such child exists,
					// the matched transform itself is used.
					if(!string.IsNullOrEmpty(Current.childSpriteName))
					{
						attachTrans = t.FindChild(Current.childSpriteName);
						if(attachTrans != null)
						{
							target = attachTrans;

							target_con = target.GetComponent<TutorialObjectRectangle>();
							target_sprite = target.GetComponent<exSprite>();
							target_border = target.GetComponent<exSpriteBorder>();
							target_col = target.GetComponent<BoxCollider>();

							break;
						}
					}
					else
					{
						// List menus reuse one item name for many items, so these branches pick
						// one specific item. If none qualifies, the first name match is used.
						if(controller.GetType().ToString().Equals("Menu_EquipmentChangeList") && Current.targetButtonName.Equals("ListItemEquipment"))
						{
							//本来は編成中のものは表示されないのでその分チェックする
							CharaModel[] charasList = null;
							Singleton<LocalCacheManager>.I.UserChara.get(delegate(CharaModels models)
							{
								charasList = models.charas.ToArray();
							}, null);

							if(charasList != null)
							{
								Menu_EquipmentChangeList list = GUIManager.GetMenu<Menu_EquipmentChangeList>();
								EQUIPMENT_TYPE eType = list.EquipmentType;

								// Picks the first listed equipment that no cached character wears
								// in the slot being edited (BODY or HEAD).
								foreach (Transform t2 in tManager)
								{
									if (t2.name.Replace("(Clone)", string.Empty).Equals(Current.targetButtonName))
									{
										ListItemEquipment listItemEquipment = t2.GetComponent<ListItemEquipment>();
										if(listItemEquipment != null && listItemEquipment.equipment != null)
										{
											//編成済みはだめ
											foreach(CharaModel chara in charasList)
											{
												if(eType == EQUIPMENT_TYPE.BODY)
												{
													if(chara.body.equipmentId == listItemEquipment.equipment.equipmentId)
													{
														listItemEquipment = null;
														break;
													}
												}
												else if(eType == EQUIPMENT_TYPE.HEAD)
												{
													if(chara.head.equipmentId == listItemEquipment.equipment.equipmentId)
													{
														listItemEquipment = null;
														break;
													}
												}
											}

											if(listItemEquipment != null)
											{
												attachTrans = t2;

												break;
											}
										}
									}
								}
							}
						}
						else if(controller.GetType().ToString().Equals("Menu_GouseiList") && Current.targetButtonName.Equals("ListItemEquipment"))
						{
							//本来は編成クエスト全体が強化出来ないのでその分チェックする
							CharaModel[] charasList = null;
							Singleton<LocalCacheManager>.I.UserChara.get(delegate(CharaModels models)
							{
								charasList = models.charas.ToArray();
							}, null);
							//ヘッドからボディを探索
							for(int i=0; i<charasList.Length; i++)
							{
								if(attachTrans != null)
								{
									break;
								}

								if(charasList[i].leader)
								{
									foreach (Transform t2 in tManager)
									{
										if(t2.name.Equals(Current.targetButtonName))
										{
											ListItemEquipment listItemEquipment = t2.GetComponent<ListItemEquipment>();
											if(listItemEquipment == null)
											{
												continue;
											}
											if(listItemEquipment.equipment.equipCharaId != charasList[i].charaId)
											{
												continue;
											}
											//ボディ以外は空読み
											if(listItemEquipment.equipment.position != 1)
											{
												continue;
											}

											if(listItemEquipment != null && listItemEquipment.IsEquiped)
											{
												attachTrans = t2;

												break;
											}
										}
									}
								}
							}
						}
						else if(controller.GetType().ToString().Equals("Menu_GouseiMain") && Current.targetButtonName.Equals("ListItemEquipment"))
						{
							//本来は編成クエスト全体が強化出来ないのでその分チェックする
							foreach (Transform t2 in tManager)
							{
								if(t2.name.Equals(Current.targetButtonName))
								{
									CharaModel[] charasList = null;
									Singleton<LocalCacheManager>.I.UserChara.get(delegate(CharaModels models)
									{
										charasList = models.charas.ToArray();
									}, null);

									ListItemEquipment listItemEquipment = t2.GetComponent<ListItemEquipment>();
									if(listItemEquipment == null)
									{
										continue;
									}
									if(listItemEquipment.equipment.equipCharaId != charasList[0].charaId)
									{
										continue;
									}
									if(listItemEquipment.equipment.position != 1)
									{
										continue;
									}
									attachTrans = t2;

									break;
								}
							}
						}
						else if(controller.GetType().ToString().Equals("Menu_GouseiMain") && Current.targetButtonName.Equals("ListItem"))
						{
							//本来は編成クエスト全体が強化出来ないのでその分チェックする
							foreach (Transform t2 in tManager)
							{
								if(t2.name.Equals(Current.targetButtonName))
								{
									ListItemEquipment listItemEquipment = t2.GetComponent<ListItemEquipment>();
									if(listItemEquipment == null)
									{
										continue;
									}
									if(listItemEquipment.item.id != 5)
									{
										continue;
									}
									attachTrans = t2;

									break;
								}
							}
						}

						if(attachTrans != null)
						{
							target = attachTrans;

							target_con = target.GetComponent<TutorialObjectRectangle>();
							target_sprite = target.GetComponent<exSprite>();
							target_border = target.GetComponent<exSpriteBorder>();
							target_col = target.GetComponent<BoxCollider>();

							break;
						}
					}

					//無ければ自分をセットする
					target = t;

					target_con = target.GetComponent<TutorialObjectRectangle>();
					target_sprite = target.GetComponent<exSprite>();
					target_border = target.GetComponent<exSpriteBorder>();
					target_col = target.GetComponent<BoxCollider>();

					break;
				}
		}


		//矢印と枠を切り替える為のデータ
		bool isArrow = Current.isArrow;
		bool isFrame = Current.isFrame;
		Vector2 siz = Vector2.zero;
		Vector2 scl = Vector2.zero;
		Vector3 frame_ofs = Vector3.back*5;
		exPlane.Anchor anc = exPlane.Anchor.CC;

		//ヌルなら矢印と枠表示キャンセル
		if (target == null)
		{
			isArrow = false;
			isFrame = false;
		}
		else
		{
			if(target_con != null)
			{
				siz.x = target_con.size.x;
				siz.y = target_con.size.y;
				frame_ofs = target_con.Offset;
				scl = Vector2.one;
				anc = exPlane.Anchor.CC;
			}
			else if(target_sprite != null)
			{
				// Sprite sizes include scale, while border widths here are used unscaled.
				siz.x = target_sprite.width * target_sprite.scale.x;
				siz.y = target_sprite.height * target_sprite.scale.y;
				scl = target_sprite.scale;
				anc = target_sprite.anchor;
			}
			else if(target_border != null)
			{
				siz.x = target_border.width;
				siz.y = target_border.height;
				scl = target_border.scale;
				anc = target_border.anchor;
			}
			else if(target_col != null)
			{
				siz.x = target_col.size.x;
				siz.y = target_col.size.y;
				scl = Vector2.one;
				anc = exPlane.Anchor.CC;
			}
		}

		//矢印
		if (isArrow)
		{
			Transform arrow = m_Arrow.transform;
			// The arrow starts at the target's world position, and the orientation handler then
			// applies the offsets.
			arrow.position = target.position;

			//ofs
			Vector2 ofs = Vector2.zero;
			ofs = Vector2.zero;
			ofs += GetOffsetPos(Current.anchorPortrait,target_sprite,target_border,target_col);
			ofs.x += Current.offsetPortraitArrow.x;
			ofs.y += Current.offsetPortraitArrow.y;
			m_Poh.portraitPosition = ofs;
			// The anchor offset plus the step's offset give the position, and the base depth is
			// -500; an offset z of 10 gives PortraitZ -490.
			m_Poh.PortraitZ = -500 + Current.offsetPortraitArrow.z;
			//landscape
			ofs = Vector2.zero;
			ofs += GetOffsetPos(Current.anchorLandscape,target_sprite,target_border,target_col);
			ofs.x += Current.offsetLandscapeArrow.x;
			ofs.y += Current.offsetLandscapeArrow.y;
			m_Poh.landscapePosition = ofs;
			m_Poh.LandscapeZ = -500 + Current.offsetLandscapeArrow.z;

			//head root は保持するタイプ
			m_Poh.Root = target;
			// The handler follows the target as its root and takes the target's own handler, if
			// any, as parent.
			m_Poh.ParentHandler = target.GetComponent<PositionOrientationHandler>();

			//Rotate
				m_Roh.portraitRotation = GetRotate(Current.anchorPortrait);
				m_Roh.landscapeRotation = GetRotate(Current.anchorLandscape);

			m_Arrow.SetLayer(LayerMaskDef.GUIOverClip);
			//親設定
			arrow.parent = target;
			//スケールリセット
			arrow.transform.localScale = Vector3.one;

			m_Poh.Reposition();
			m_Roh.Reposition();
			// The handlers are applied again at 0.3 s and 1.0 s, after the menu layout has
			// settled.
			StartCoroutine(OHReset(0.3f));
			StartCoroutine(OHReset(1.0f));
		}

		//枠
		if (isFrame)
		{
			Transform frame = m_Frame.transform;
			frame.parent = target;
			frame.localPosition = frame_ofs;
			frame.localScale = Vector3.one;

			//Sprite
			if(target_con != null)
			{
				m_FrameSprite.width = siz.x;
				m_FrameSprite.height = siz.y;
			}
			//Sprite
			if(target_sprite != null)
			{
				m_FrameSprite.width = siz.x * m_FrameScaleRateForSprite;
				m_FrameSprite.height = siz.y * m_FrameScaleRateForSprite;

			}
			//Border
			else if(target_border != null)
			{
				m_FrameSprite.width = siz.x * m_FrameScaleRateForBorder;
				m_FrameSprite.height = siz.y * m_FrameScaleRateForBorder;
			}
			//Col
			else if(target_col != null)
			{
				m_FrameSprite.width = target_col.size.x;
				m_FrameSprite.height = target_col.size.y;
			}

			// The rectangle and collider cases use scale one.
			m_FrameSprite.scale = scl;

			m_FrameSprite.Commit();

			//中央位置がアンカーの場合ずれているので補正
			Vector2 anc_ofs = Vector2.zero;
			// Moves the frame from the target's anchor point to its centre. An NW-anchored target
			// of 200x80 shifts the frame by (100,-40).
			switch(anc)
			{
			case exPlane.Anchor.NW:
			case exPlane.Anchor.CW:
			case exPlane.Anchor.SW:
				anc_ofs.x += siz.x/ 2;
				break;
			case exPlane.Anchor.NC:
			case exPlane.Anchor.CC:
			case exPlane.Anchor.SC:
				anc_ofs.x = anc_ofs.x;
				break;
			case exPlane.Anchor.NE:
			case exPlane.Anchor.CE:
			case exPlane.Anchor.SE:
				anc_ofs.x -= siz.x/ 2;
				break;
			}
			switch(anc)
			{
			case exPlane.Anchor.NW:
			case exPlane.Anchor.NC:
			case exPlane.Anchor.NE:
				anc_ofs.y -= siz.y/ 2;
				break;
			case exPlane.Anchor.CW:
			case exPlane.Anchor.CC:
			case exPlane.Anchor.CE:
				anc_ofs.y = anc_ofs.y;
				break;
			case exPlane.Anchor.SW:
			case exPlane.Anchor.SC:
			case exPlane.Anchor.SE:
				anc_ofs.y += siz.y/ 2;
				break;
			}
			frame.position += new Vector3(anc_ofs.x,anc_ofs.y,0);

			//親のレイヤー合わせ
			m_Frame.SetLayer(target.gameObject.layer);
		}

		//検査結果
		if(m_Arrow != null)
		{
			// A missing target turns both the arrow and the frame off.
			m_Arrow.SetActive(isArrow);
		}

		if(m_Frame != null)
		{
			m_Frame.SetActive(isFrame);
		}

		return true;
	}

	/// <summary>
	/// チュートリアルオブジェクトクローズメソッド
	/// </summary>
	public void CloseTutObjects()
	{
		//会話ウインドウのポジション到着初期値
		if(DialogPoh != null)
		{
			// The dialog goes back to its default placement for the next step.
			DialogPoh.portraitPosition = DefOfsPortraitTalk;
			DialogPoh.landscapePosition = DefOfsLandscapeTalk;
			DialogPoh.PortraitZ = 0f;
			DialogPoh.LandscapeZ = 0f;
		}

		if(m_Arrow != null)
		{
			// The arrow and frame return under the persistent manager, so they are not destroyed
			// along with the menu they were attached to, and are hidden.
			m_Arrow.transform.parent = this.transform;
			m_Arrow.SetActive(false);
		}

		if(m_Frame != null)
		{
			m_Frame.transform.parent = this.transform;
			m_Frame.SetActive(false);
		}
	}

	/// <summary>
	/// After the delay, the arrow and frame are switched on or off; both must already exist.
	/// </summary>
	public IEnumerator SetActiveTutObjects(bool arrow,bool frame, float delay)
	{
		//順番待ちを入れるため
		yield return new WaitForSeconds(delay);

		m_Arrow.SetActive(arrow);
		m_Frame.SetActive(frame);
	}

	/// <summary>
	/// Oh Reset Coroutine
	/// </summary>
	public IEnumerator OHReset(float delay)
	{
		// Re-applies both orientation handlers after the delay, if they exist.
		yield return new WaitForSeconds(delay);

		//非表示にならないよう Rootが親になっているので２フレーム目でとりあえず強制的に回す
		if (m_Poh != null)
		{
			m_Poh.Reposition();
		}
		if (m_Roh != null)
		{
			m_Roh.Reposition();
		}
	}

	/// <summary>
	/// Returns the offset from the target's pivot to the point the arrow should sit at, taken from
	/// the target's anchor and size. Sprite gives the top centre, RightTo the right edge at middle
	/// height, and LeftTo the left edge at middle height. For example, RightTo on a CC-anchored
	/// 100x40 target gives (50,0).
	/// </summary>
	private Vector2 GetOffsetPos(ARROW_ANCHOR paramAncor, exSprite sprite, exSpriteBorder border, BoxCollider boxCollider)
	{
		Vector2 ofs = Vector2.zero;

		Vector2 scl = Vector2.zero;
		float wid = 0;
		float hei = 0;
		exPlane.Anchor anc = exPlane.Anchor.CC;
		if(sprite != null)
		{
			anc = sprite.anchor;
			scl.x = sprite.scale.x;
			scl.y = sprite.scale.y;
			wid = sprite.width * scl.x;
			hei = sprite.height * scl.y;
		}
		else if(border != null)
		{
			anc = border.anchor;
			scl.x = border.scale.x;
			scl.y = border.scale.y;
			wid = border.width * scl.x;
			hei = border.height * scl.y;
		}
		else if(boxCollider != null)
		{
			// Collider sizes are used unscaled, and the anchor is treated as centre.
			wid = boxCollider.size.x;
			hei = boxCollider.size.y;
			//四角だと当たりを特殊化する必要がなく倍率が固定
			scl = Vector2.one * 1.5f;
			anc = exPlane.Anchor.CC;
		}

		switch(paramAncor)
		{
		case ARROW_ANCHOR.Sprite:
			switch(anc)
			{
			case exPlane.Anchor.NW:
			case exPlane.Anchor.CW:
			case exPlane.Anchor.SW:
				ofs.x += wid/2;
				break;
			case exPlane.Anchor.NC:
			case exPlane.Anchor.CC:
			case exPlane.Anchor.SC:
				ofs.x = ofs.x;
				break;
			case exPlane.Anchor.NE:
			case exPlane.Anchor.CE:
			case exPlane.Anchor.SE:
				ofs.x -= wid/2;
				break;
			}
			switch(anc)
			{
			case exPlane.Anchor.NW:
			case exPlane.Anchor.NC:
			case exPlane.Anchor.NE:
				ofs.y = ofs.y;
				break;
			case exPlane.Anchor.CW:
			case exPlane.Anchor.CC:
			case exPlane.Anchor.CE:
				ofs.y += hei/2;
				break;
			case exPlane.Anchor.SW:
			case exPlane.Anchor.SC:
			case exPlane.Anchor.SE:
				ofs.y += hei;
				break;
			}
			break;
		case ARROW_ANCHOR.RightTo:
			switch(anc)
			{
			case exPlane.Anchor.NW:
			case exPlane.Anchor.CW:
			case exPlane.Anchor.SW:
				ofs.x += wid;
				break;
			case exPlane.Anchor.NC:
			case exPlane.Anchor.CC:
			case exPlane.Anchor.SC:
				ofs.x += wid/2;
				break;
			case exPlane.Anchor.NE:
			case exPlane.Anchor.CE:
			case exPlane.Anchor.SE:
				ofs.x = ofs.x;
				break;
			}
			switch(anc)
			{
			case exPlane.Anchor.NW:
			case exPlane.Anchor.NC:
			case exPlane.Anchor.NE:
				ofs.y -= hei/2;
				break;
			case exPlane.Anchor.CW:
			case exPlane.Anchor.CC:
			case exPlane.Anchor.CE:
				ofs.y = ofs.y;
				break;
			case exPlane.Anchor.SW:
			case exPlane.Anchor.SC:
			case exPlane.Anchor.SE:
				ofs.y += hei/2;
				break;
			}
			break;
		// BottomTo leaves x at zero, and its two y switches combine: CC nets 0, NW nets -hei, and
		// SW nets +hei.
		case ARROW_ANCHOR.BottomTo:
			switch(anc)
			{
			case exPlane.Anchor.NW:
			case exPlane.Anchor.NC:
			case exPlane.Anchor.NE:
				ofs.y = ofs.y;
				break;
			case exPlane.Anchor.CW:
			case exPlane.Anchor.CC:
			case exPlane.Anchor.CE:
				ofs.y += hei/2;
				break;
			case exPlane.Anchor.SW:
			case exPlane.Anchor.SC:
			case exPlane.Anchor.SE:
				ofs.y += hei;
				break;
			}

			switch(anc)
			{
			case exPlane.Anchor.NW:
			case exPlane.Anchor.NC:
			case exPlane.Anchor.NE:
				ofs.y -= hei;
				break;
			case exPlane.Anchor.CW:
			case exPlane.Anchor.CC:
			case exPlane.Anchor.CE:
				ofs.y -= hei/2;
				break;
			case exPlane.Anchor.SW:
			case exPlane.Anchor.SC:
			case exPlane.Anchor.SE:
				ofs.y = ofs.y;
				break;
			}
			break;
		case ARROW_ANCHOR.LeftTo:
			switch(anc)
			{
			case exPlane.Anchor.NW:
			case exPlane.Anchor.CW:
			case exPlane.Anchor.SW:
				ofs.x = ofs.x;
				break;
			case exPlane.Anchor.NC:
			case exPlane.Anchor.CC:
			case exPlane.Anchor.SC:
				ofs.x -= wid/2;
				break;
			case exPlane.Anchor.NE:
			case exPlane.Anchor.CE:
			case exPlane.Anchor.SE:
				ofs.x -= wid;
				break;
			}
			switch(anc)
			{
			case exPlane.Anchor.NW:
			case exPlane.Anchor.NC:
			case exPlane.Anchor.NE:
				ofs.y -= hei/2;
				break;
			case exPlane.Anchor.CW:
			case exPlane.Anchor.CC:
			case exPlane.Anchor.CE:
				ofs.y = ofs.y;
				break;
			case exPlane.Anchor.SW:
			case exPlane.Anchor.SC:
			case exPlane.Anchor.SE:
				ofs.y += hei/2;
				break;
			}

			break;
		}

		return ofs;
	}

	/// <summary>
	/// Used as degrees in Quaternion.Euler: RightTo turns -90 about z, BottomTo 180, LeftTo 90,
	/// Sprite 0, and any other value gives identity.
	/// </summary>
	const float HAFL_PI = 180;
	private Quaternion GetRotate(ARROW_ANCHOR paramAncor)
	{
		switch(paramAncor)
		{
		case ARROW_ANCHOR.Sprite:
			return Quaternion.Euler(0.0f, 0.0f, 0.0f);
		case ARROW_ANCHOR.RightTo:
			return Quaternion.Euler(0.0f, 0.0f, -HAFL_PI/2);
		case ARROW_ANCHOR.BottomTo:
			return Quaternion.Euler(0.0f, 0.0f, HAFL_PI);
		case ARROW_ANCHOR.LeftTo:
			return Quaternion.Euler(0.0f, 0.0f, HAFL_PI/2);
		}

		return Quaternion.identity;
	}

	/// <summary>
	/// Read-only view of the inspector value.
	/// </summary>
	public bool IsHideButton
	{
		get { return m_IsHideButton; }
	}

	///	<summary>
	///	現在のパラメータ。プロパティ
	///	</summary>
	///	<returns>現在のパラメータ</returns>
	public UITutorialParam Current
	{
		// Setting null ends the tutorial until SetCurrent runs again.
		get { return m_CurrentParam; }
		set { m_CurrentParam = value; }
	}

	///	<summary>
	///	現在のチュートリアルステップ。プロパティ
	///	</summary>
	///	<returns>現在のチュートリアルステップ</returns>
	public int TutStep
	{
		get { return m_TutStep; }
	}

	/// <summary>
	/// Looks up the talk menu on first access and caches it.
	/// </summary>
	public Menu_TalkOutGame CacheTalk
	{
		get
		{
			if (m_CacheTalk == null)
			{
				m_CacheTalk = GUIManager.GetMenu<Menu_TalkOutGame>();
			}

			return m_CacheTalk;
		}
	}

	/// <summary>
	/// Returns the cached talk menu without a lookup, so it is null until CacheTalk or TalkCache
	/// has run.
	/// </summary>
	public Menu_TalkOutGame IsCacheTalk
	{
		get { return m_CacheTalk; }
	}

	/// <summary>
	/// Stays null until the talk menu has been cached.
	/// </summary>
	public PositionOrientationHandler DialogPoh
	{
		get
		{
			if (m_CacheTalk == null)
			{
				return null;
			}

			if (m_DialogPoh == null)
			{
				//※非表示状態だと取得できないので、表示状態にする
				bool bb = m_CacheTalk.gameObject.activeInHierarchy;
				// GetComponentInChildren skips inactive objects, so the dialog is briefly
				// activated, then its previous state is restored.
				m_CacheTalk.gameObject.SetActive(true);

				PositionOrientationHandler poh = m_CacheTalk.GetComponentInChildren<PositionOrientationHandler>();
				m_DialogPoh = poh;

				m_CacheTalk.gameObject.SetActive(bb);
			}

			return m_DialogPoh;
		}
	}
	/// <summary>
	/// The arrow object, or null before LoadArrow has run.
	/// </summary>
	public GameObject Arrow
	{
		get { return m_Arrow; }
	}
}
