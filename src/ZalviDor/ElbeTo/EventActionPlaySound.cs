/*
 * Plays a sound when its event fires. A CriAtomSource found on the object named CriAtom is cached
 * on first use, and without it nothing plays. A nonzero VoiceType routes to character voice
 * playback and returns. Zero plays CueName either as a character-specific sound or as a general
 * battle sound.
 */
using UnityEngine;
using ZalviDor.WWAUtility;

using ZalviDor.Common;

namespace ZalviDor.ElbeTo
{
	public class EventActionPlaySound : EventActionBase
	{
		[SerializeField] protected string CueName;
		[SerializeField] protected int SoundNo;	//独自利用。なにかで使っていたので削除しない
		[SerializeField] protected int VoiceType;	//独自利用　KOとか
		[SerializeField] protected int kiai_ID;     //気合ボイス
		[SerializeField] protected bool Stoppable;

        private CriAtomSource refSource;

		public override void ExecuteAction(int request_player_no, System.IntPtr data, uint data_size)
		{
            // Cached so the scene search by name runs only until a source has been found.
            if (refSource == null)
            {
                GameObject sound_object = GameObject.Find("CriAtom");
                if (sound_object == null)
                {
                    return;
                }

                refSource = sound_object.GetComponent<CriAtomSource>();
                if (refSource == null)
                {
                    Debug.Log("SoundSource not found");
                    return;
                }
            }

            string cue_name = CueName;
			if (VoiceType != 0)
			{
                // キャラクター音声（専用のSEとして処理）
                BattleCoreMain core = BattleCoreMain.instance;
                // With no BattleCoreMain instance, a voice event plays nothing but still returns
                // below.
                if (core != null)
                {
                    // When the requesting player is dead, the configured VoiceType is ignored and
                    // the KO voice plays instead, at most once per player as tracked by
                    // SoundCharacter.
                    if (core.Check_player_dead(request_player_no) == true)
                    {
                        //　KOボイスだけは2重再生しないように禁止
                        if (SoundCharacter.IsDeadVoicePlayed(request_player_no) == false)
                        {
                            SoundCharacter.PlayCharacterVoice(request_player_no, VoiceTable.enFlagType.FLAG_DEAD, -1);
                            SoundCharacter.SetDeadVoicePlayed(request_player_no);
                        }
                    }
                    else
                    {
                        VoiceTable.enFlagType flag;
                        // Maps VoiceType 1 to 6 onto voice flags. Any other nonzero value, such as
                        // 7 or -1, falls back to FLAG_ATTACK1.
                        switch (VoiceType)
                        {
                            case 1:
                                flag = VoiceTable.enFlagType.FLAG_DAMAGE1;
                                break;

                            case 2:
                                flag = VoiceTable.enFlagType.FLAG_DAMAGE2;
                                break;

                            case 3:
                                flag = VoiceTable.enFlagType.FLAG_DEAD;
                                break;

                            case 4:
                                flag = VoiceTable.enFlagType.FLAG_ATTACK1;
                                break;

                            case 5:
                                flag = VoiceTable.enFlagType.FLAG_ATTACK2;
                                break;

                            case 6:
                                flag = VoiceTable.enFlagType.FLAG_KIAI;
                                break;

                            default:
                                flag = VoiceTable.enFlagType.FLAG_ATTACK1;
                                break;
                        }

                        //気合ボイスのみ、IDで特殊再生
                        int kiai_id = kiai_ID;
                        // kiai_ID is passed only with FLAG_KIAI. VoiceType 6 with kiai_ID 3 plays
                        // kiai voice 3, while VoiceType 1 sends -1 and ignores kiai_ID.
                        if(flag != VoiceTable.enFlagType.FLAG_KIAI)
                        {
                            kiai_id = -1;
                        }
                       
                        SoundCharacter.PlayCharacterVoice(request_player_no, flag, kiai_id);
                    }
                }

				//ボイス処理済みのため終了
				return;
			} 

			// Cues recognized as this player's own sound go through PlayCharacterSound; everything
			// else falls back to PlayBattleSound.
			if (SoundCharacter.IsCharacterSound(request_player_no, cue_name, false))
			{
				// キャラクター音声（専用のSEとして処理）
				SoundCharacter.PlayCharacterSound(request_player_no, cue_name);
			}
			else
			{
				// 通常SE
				SoundCharacter.PlayBattleSound(request_player_no, cue_name);
			}
		}
	}
}
