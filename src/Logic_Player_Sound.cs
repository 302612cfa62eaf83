/*
 * Plays the player's sound effects and voice lines. Voices come from a per-face asset bundle; Init
 * loads it and preloads the attack and combo clips. Attack and skill voices share one timestamp,
 * which throttles them against each other with different intervals. Every voice goes through
 * PlayVoice, which works out the bundle from the face id again on each call.
 */
using System.Collections.Generic;
using UnityEngine;

public class Logic_Player_Sound : Logic_Character_Sound
{
    /// <summary>
    /// Minimum gaps, in seconds, since the last attack or skill voice. Both compare against the
    /// same timestamp.
    /// </summary>
    const float ATTACK_VOICE_INTERVAL_TIME = 0.6f;
    const float SKILL_VOICE_INTERVAL_TIME = 1.2f;

    VoiceParameter voice_param;
    ResourceHolder voice_resouce;

    /// <summary>
    /// Time.time of the last attack or skill voice. PlayAttackVoice and PlaySkillAttackVoice both
    /// read and update it.
    /// </summary>
    float last_play_attack_voice = 0.0f;

    /// <summary>
    /// Requests the voice bundle for this face. The callback keeps the returned holder and preloads
    /// the attack and combo clips. Slingshot and change clips are not preloaded here.
    /// </summary>
    public void LoadVoiceAssetBundle()
    {
        string asset_bundle_path = GetVoiceAssetBundlePath();

        // ボイスのアセットバンドルにしか含まれないリソースの先読み
        List<LoadCommand> commands = new List<LoadCommand>() { new LoadCommand(asset_bundle_path, 1, false) };

        ResourceManager.I.Load(commands,
            delegate(Dictionary<string, ResourceHolder> holders)
            {
                // With a null result the holder is not kept, but the clip lookups below still run.
                if( holders != null )
                {
                    voice_resouce = holders[asset_bundle_path];
                }
                
                VoiceParameter.GetClip(asset_bundle_path, voice_param.attack1);
                VoiceParameter.GetClip(asset_bundle_path, voice_param.attack2);
                VoiceParameter.GetClip(asset_bundle_path, voice_param.combo1);
                VoiceParameter.GetClip(asset_bundle_path, voice_param.combo2);
                VoiceParameter.GetClip(asset_bundle_path, voice_param.combo3);
                VoiceParameter.GetClip(asset_bundle_path, voice_param.combo4);
                VoiceParameter.GetClip(asset_bundle_path, voice_param.combo5);
            },
            null
        );
    }

    public override void Init(CharacterParameter chara)
    {
        base.Init(chara);

        string local_asset_bundle_path = GetVoiceAssetBundlePath();
        // voice_param must be set before LoadVoiceAssetBundle, because the load callback reads its
        // clip names.
        voice_param = Sounds.I.VoiceParameter;

        LoadVoiceAssetBundle();
    }

    /// <summary>
    /// 攻撃ボタンを押した時のSE
    /// </summary>
    public void AttackSE()
    {
        Player player = Owner as Player;
        if (player != null)
        {
            WeaponParameter.TYPE weapon_type = player.WeaponControl.Parameter.GetWeaponType();

            // Blade and lance use the cut sound; every other weapon type uses the knuckle sound.
            if (weapon_type == WeaponParameter.TYPE.BLADE || weapon_type == WeaponParameter.TYPE.LANCE)
            {
                PlaySE(Parameter.Player_AttackCut);
            } else
            {
                PlaySE(Parameter.Player_AttackNuckle);
            }
        }
    }

    /// <summary>
    /// ターンのアクセプト有効を知らせるSE
    /// </summary>
    public void ActivatedSound()
    {
        Sounds.I.PlayBattleSE(Sounds.I.SEParameter.Player_Activated);
    }

    /// <summary>
    /// キャラチェンジしたSE
    /// </summary>
    public void ExchangedSound()
    {
        Sounds.I.PlayBattleSE(Sounds.I.SEParameter.Player_Exchanged);


        // 移動フェーズのみ再生
        AttackRubberPullingState pull = Owner.GetComponent<AttackRubberPullingState>();
        // Plays the change voice only when the pulling state exists and this is not its first
        // turn.
        if (pull != null && pull.FirstTurn == false)
        {
            PlayVoice(voice_param.change);
        }
    }

    /// <summary>
    /// 攻撃時のボイスを鳴らす
    /// </summary>
    public void PlayAttackVoice()
    {
        // Drops the call if an attack or skill voice played less than 0.6 s ago.
        if( Time.time - last_play_attack_voice < ATTACK_VOICE_INTERVAL_TIME )
        {
            return;
        }
        last_play_attack_voice = Time.time;

        int combo_count = ( ( Player )Owner ).ComboCounter.ComboCount;
        // Combo 0 picks attack1 or attack2 at random. Otherwise the count modulo 4 cycles through
        // combo2 to combo5: a count of 5 gives 1 and plays combo3, and 8 gives 0 and plays combo2.
        int combo_index = combo_count % 4;

        if( combo_count == 0 )
        {
            if (Random.Range(0, 2) == 0)
            {
                PlayVoice(voice_param.attack1);
            }
            else
            {
                PlayVoice(voice_param.attack2);
            }
        }
        else
        {
            switch (combo_index)
            {
                case 0: PlayVoice(voice_param.combo2); break;
                case 1: PlayVoice(voice_param.combo3); break;
                case 2: PlayVoice(voice_param.combo4); break;
                case 3: PlayVoice(voice_param.combo5); break;
            }
        }
    }

    /// <summary>
    /// コンボの誰かと誰かが繋がった時
    /// </summary>
    public void PlayComboLinkVoice()
    {
        PlayVoice(voice_param.combo1);
    }

    /// <summary>
    /// スリングスキルの攻撃時のボイスを鳴らす
    /// </summary>
    public void PlaySkillAttackVoice(bool isHealSkill = false)
    {
        // Uses the longer 1.2 s gap against the shared timestamp, so a recent attack voice can
        // also suppress a skill voice.
        if( Time.time - last_play_attack_voice < SKILL_VOICE_INTERVAL_TIME )
        {
            return;
        }
        last_play_attack_voice = Time.time;

        if (isHealSkill)
        {
            // Integer Random.Range excludes its upper bound, so this chooses 0 or 1 and the
            // slingshot branch chooses 0 to 4.
            switch( Random.Range( 0, 2 ) )
            {
                case 0: PlayVoice(voice_param.attack1); break;
                case 1: PlayVoice(voice_param.attack2); break;
            }
        } else
        {
            switch( Random.Range( 0, 5 ) )
            {
                case 0: PlayVoice(voice_param.slingshot1); break;
                case 1: PlayVoice(voice_param.slingshot2); break;
                case 2: PlayVoice(voice_param.slingshot3); break;
                case 3: PlayVoice(voice_param.slingshot4); break;
                case 4: PlayVoice(voice_param.slingshot5); break;
            }
        }
    }

    private string GetVoiceAssetBundlePath()
    {
        Player player = (Player)Owner;
        string face_id = player.CharacterGenerator.FaceId;
     
        // Face ids outside the six listed fall back to voice_m1.
        switch (face_id)
        {
            case "m1": return "voice_m1";
            case "m2": return "voice_m2";
            case "m3": return "voice_m3";
            case "f1": return "voice_f1";
            case "f2": return "voice_f2";
            case "f3": return "voice_f3";
        }
        return "voice_m1";
    }

    public void PlayVoice( string path )
    {
        // An empty clip name means the parameter has no voice for that slot, so nothing plays.
        if( string.IsNullOrEmpty( path ) )
        {
            return ;
        }

        Sounds.I.PlayVoice(GetVoiceAssetBundlePath(), path);
	}
	
	/// <summary>
	///	スリングスキルの爆発音
	/// </summary>
	public void BladeSlingExplosionSound() {
		Sounds.I.PlayBattleSE( Sounds.I.SEParameter.Player_BladeSlingExplosion );
	}

	void OnDestroy()
    {
        // Drops the held resource reference when the component is destroyed.
        voice_resouce = null;
    }
}
