/*
 * Plays rush-success cues from the se_Btl_Battle ACB on a player owned by each instance, and lets
 * callers change that player's pitch.
 */
using System;
using UnityEngine;

public class WazaRushSound
{
    const string CUESHEET_NAME = "" ;

    private CriAtomExPlayback    m_playback;
    private CriAtomExPlayer      m_player   = new CriAtomExPlayer();

    string[] strCueName = new string[] {		        
        "waza_rash01",
        "waza_rash02",
        "waza_rash03",
        "waza_rash04",
        "waza_rash05",
        "waza_rash06",
        "waza_rash07",
        "waza_rash08",
        "waza_rash09"
	};  
    
	//-------------------- public method --------------------
    public void PlayWazaRushSuccess( int count )
    {
        // Clamps the count into the cue table: -3 plays waza_rash01 and 12 plays waza_rash09.
        int index = count ;
        if(count < 0 )
        {
            index = 0 ;
        }
        if( count >= strCueName.Length )
        {
            index = strCueName.Length - 1 ;
        }
        
        Play(strCueName[index] );
    }

    public void Play(string cueName)
    {
        CriAtomExAcb acb = CriAtom.GetAcb("se_Btl_Battle");
        m_player.SetCue( acb, cueName );
        m_playback = m_player.Start();
    }

	public void StopAll()
	{
		m_player.Stop ();
	}

	public void SetPitchCent(float cent)
	{
        m_player.SetPitch(cent);
	}

	public void SetPitchRatio(float ratio)
	{
		// Converts a frequency ratio to cents as 1200 × log2(ratio): 2 gives 1200 and 0.5 gives
		// -1200.
		double log = Math.Log(ratio,2);
		float cent = (float)(1200.0f*log);
        m_player.SetPitch(cent);
	}

	public void UpdatePitchCent(float cent)
	{
		SetPitchCent(cent);
		// UpdateAll pushes the new pitch to playbacks this player has already started.
		m_player.UpdateAll();
	}

	public void UpdatePitchRatio(float ratio)
	{
		SetPitchRatio(ratio);
		m_player.UpdateAll();
	}
}
