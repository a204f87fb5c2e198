/*
 * Lets Android sounds be loaded, played and stopped through static calls into a Java class over
 * Unity's Android bridge. Start stores the bridge object in a static field that every static
 * method checks. Until Start has run, or after OnDestroy, loads and plays return -1 and the other
 * calls do nothing.
 */
using UnityEngine;

// Android専用の無音再生（サウンド初期化遅延対策）
public class AndroidNoLatencySoundPlayer : MonoBehaviour {
    // Android用サウンド再生要オブジェクト
    static AndroidJavaClass androidSoundPlayer = null;

    void    Start(){
		// The field is static and shared by all instances: another component's Start replaces it,
		// and any instance's OnDestroy clears it for all.
		androidSoundPlayer = new AndroidJavaClass("com.bnsf.androidnolatencysound.AndroidNoLatencySound");
        Debug.Log( "AndroidSoundPlayer created" );
    }

    void    OnDestroy( ){

        // Android用サウンド再生クラス解放
        if ( androidSoundPlayer != null ) {
		    androidSoundPlayer.CallStatic("AndroidSoundPoolTerm");
            androidSoundPlayer.Dispose();
            androidSoundPlayer = null;
        Debug.Log( "AndroidSoundPlayer disposed" );
        }
    }

    // SoundPoolInit
    public static void AndroidSoundInit()
    {
        if (androidSoundPlayer != null)
        {
            androidSoundPlayer.CallStatic("AndroidSoundPoolInit", new object[] { 10 });
        }
	}

	// データロード　使えるIDが返される
    public static int AndroidSoundLoad( string filepath ) {
        if (androidSoundPlayer != null)
        {
            int id = androidSoundPlayer.CallStatic<int>("AndroidSoundPoolLoad", new object[] { filepath });
        Debug.Log( "AndroidSoundLoad path:"+filepath+" ID:"+id );
            return id;
        }
        return -1;
	}

	// 再生　ストリームIDが返される
	public static int AndroidSoundPlay( int soundID )
	{
		int ret = -1;
		if (androidSoundPlayer != null)
		{
			ret = androidSoundPlayer.CallStatic<int>("AndroidSoundPoolPlay", new object[] { soundID });
		}

		return ret;
	}

	// ストップ
	public static void AndroidSoundStop(int streamID)
	{
		// Negative IDs are skipped, so the -1 that AndroidSoundPlay returns without a player can
		// be passed straight back here.
		if (streamID < 0)
			return;

		if (androidSoundPlayer != null)
		{
			androidSoundPlayer.CallStatic("AndroidSoundPoolStop", new object[] { streamID });
		}
	}
}
