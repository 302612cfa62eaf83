/*
 * Debug-scene component that holds phase entries and per-player equipment indices set in the
 * inspector. On Start it destroys a child named Root. ApplyParam kills every alive non-player
 * character and replaces the battle's phase list with one PhaseData per configured entry.
 * FirstApplyParam waits for BattleManager, then retries ApplyParam each frame until it succeeds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DebugSceneController
	: MonoBehaviour
{
	// - - - - - - - - - - - - - - - - - - - - - - - - - -
	// 内包.

	//! シーンコントローラに情報を渡す用.
	[Serializable]
	public class DebugPhaseInfo
	{
		[SerializeField]
		private PhaseParameter m_Phase;

		[SerializeField]
		private int m_MonsterLevel = 1;

		public PhaseParameter Phase
		{
			get { return this.m_Phase; }
			set { this.m_Phase = value; }
		}

		public int MonsterLevel
		{
			get { return this.m_MonsterLevel; }
			set { this.m_MonsterLevel = value; }
		}
	}

	//! プレイヤー情報.
    [Serializable]
	public class DebugPlayerInfo
	{
		private int m_WeaponIndex = 0;
		private int m_HeadArmorIndex = 0;
		private int m_BodyArmorIndex = 0;

		public int WeaponIndex
		{
			get { return this.m_WeaponIndex; }
			set { this.m_WeaponIndex = value; }
		}

		public int HeadArmorIndex
		{
			get { return this.m_HeadArmorIndex; }
			set { this.m_HeadArmorIndex = value; }
		}

		public int BodyArmorIndex
		{
			get { return this.m_BodyArmorIndex; }
			set { this.m_BodyArmorIndex = value; }
		}
	}

	// - - - - - - - - - - - - - - - - - - - - - - - - - -

	[SerializeField]
	private List<DebugPhaseInfo> m_DebugPhaseList = new List<DebugPhaseInfo>();

	/// <summary>
	/// Enumerable.Repeat yields one DebugPlayerInfo instance four times, so at construction all
	/// four slots refer to the same object.
	/// </summary>
	[SerializeField]
	private DebugPlayerInfo[] m_DebugPlayerList = Enumerable.Repeat(new DebugPlayerInfo(), 4).ToArray();

	public List<DebugSceneController.DebugPhaseInfo> DebugPhaseList
	{
		get { return m_DebugPhaseList; }
		set { m_DebugPhaseList = value; }
	}

	public DebugPlayerInfo[] DebugPlayerList
	{
		get { return m_DebugPlayerList; }
		set { m_DebugPlayerList = value; }
	}


	private void Start()
	{
		// デバッグシーン用アプリルートは削除.
		{
			// FindChild searches only direct children by name.
			Transform root = this.transform.FindChild( "Root" );
			if( root != null ) 
			{
				Destroy( root.gameObject );
			}
		}
	}

	/// <summary>
	/// 最初の一回だけ情報を反映.
	/// </summary>
	IEnumerator FirstApplyParam()
	{
		while( Singleton<BattleManager>.I == null )
		{
			yield return null;
		}

		// Retries each frame until the list is non-empty and the battle manager is present.
		while( ApplyParam() == false )
		{
			yield return null;
		}
	}

	/// <summary>
	/// 反映用メソッド.
	/// </summary>
	public bool ApplyParam()
	{
		// デバッグシーンでのみ適用.
		if( DebugPhaseList == null )
		{
			// A false result means nothing was changed. A null or empty list, or a missing
			// BattleManager, leaves the scene untouched so the caller can retry.
			return false;
		}

		if( DebugPhaseList.Count == 0 )
		{
			return false;
		}

		if( Singleton<BattleManager>.I == null )
		{
			return false;
		}

		// Each alive non-player gets HP 0 and is moved to the DIE state before the phases are
		// replaced.
		foreach (var character in StageObjectManager.I.NonPlayers.Alive<CharacterBase>())
		{
			character.Status.HP = 0;
			character.State.Change(Logic_Character_State.STATE.DIE);
		}

		// フェイズ用データを取得して上書き.
		BattleData battle_data = Singleton<BattleManager>.I.BattleData;
		List<PhaseData> phases = battle_data.Phases;
		// If Phases is null, the kill step has still run and true is returned with no phase
		// changes.
		if( phases != null ) 
		{
			phases.Clear();

			foreach( var phase in DebugPhaseList )
			{
				PhaseData setData = new PhaseData();
				// PlaceType takes the parameter's Difficulty and PlaceNo takes its No.
				// MonsterLevel comes from the entry, default 1, and not from the PhaseParameter.
				setData.MainMonster = phase.Phase.MainMonster;
				setData.PlaceType = phase.Phase.Difficulty;
				setData.PlaceNo = phase.Phase.No;
				setData.MonsterLevel = phase.MonsterLevel;

				phases.Add( setData );
			}
		}

		return true;
	}

}
