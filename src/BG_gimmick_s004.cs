/*
 * Animates stage objects once per frame, scaled by the battle game speed and halted while the game
 * is paused. The fusya object spins steadily about its X axis. The bell swings with a decaying
 * sine amplitude, then rests for a random number of frames. Bell_child replays the bell's rotation
 * twenty frames late.
 */
using UnityEngine;
using ZalviDor.ElbeTo;

public class BG_gimmick_s004 : MonoBehaviour
{
	
	public GameObject fusya;
	public GameObject bell;
	public GameObject bell_child;
	private Vector3 kaiten = new Vector3(0f,0f,0f);
	public float speed = 1.3f;
	public float haba = 30f;
	public float haba_max = 120f;
	private float count = 0f;
	private float taiki = 0f;
	/// <summary>
	/// History of the last twenty bell rotations, oldest at index 0; the child holds still at
	/// first.
	/// </summary>
	private Vector3[] child_rot = new Vector3 [20]
	{
		new Vector3(0f,0f,0f),
		new Vector3(0f,0f,0f),
		new Vector3(0f,0f,0f),
		new Vector3(0f,0f,0f),
		new Vector3(0f,0f,0f),
		new Vector3(0f,0f,0f),
		new Vector3(0f,0f,0f),
		new Vector3(0f,0f,0f),
		new Vector3(0f,0f,0f),
		new Vector3(0f,0f,0f),
		new Vector3(0f,0f,0f),
		new Vector3(0f,0f,0f),
		new Vector3(0f,0f,0f),
		new Vector3(0f,0f,0f),
		new Vector3(0f,0f,0f),
		new Vector3(0f,0f,0f),
		new Vector3(0f,0f,0f),
		new Vector3(0f,0f,0f),
		new Vector3(0f,0f,0f),
		new Vector3(0f,0f,0f)
	};// 遅れる子オブジェクトの配列
	
	
	void Start ()
	{
		
		//------------------------------
		// Ｘ軸周りに回転させるオブジェ位置取得
		//------------------------------		
		if( fusya != null )
		{
			kaiten = fusya.transform.localEulerAngles;
		}
		
		//------------------------------
		// ゆらゆら回転させるオブジェ位置取得
		//------------------------------		
		if( bell != null )
		{
			kaiten = bell.transform.localEulerAngles;
			taiki = Random.Range(500f,1800f);
		}
		// With the default 1.3, a draw of 0.5 gives (1.3 - 0.5) * 0.8 = 0.64.
		speed = (speed - Random.Range(0.4f,0.6f))*0.8f;
	}
	
	
	void Update ()
	{
		//------------------------------
		// ゲームスピード
		//------------------------------		
		float nowSpeed = 1;
		if( BattleCoreMain.instance != null )
		{
			if( BattleCoreMain.instance.IsGamePaused() == true )
			{
				return;
			}
			nowSpeed = BattleCoreMain.instance.GetGameSpeed();
		}
		
		//------------------------------
		// Ｘ軸周りに回転させる
		//------------------------------		
		if( fusya != null )
		{
			// The step is per frame, not per second; at speed 1 a full turn takes 4500 frames.
			float fn = 0.08f * nowSpeed;
			kaiten = new Vector3(kaiten.x + fn, kaiten.y, kaiten.z);
			if(kaiten.x >= 360f)
			{
				kaiten.x -= 360f;
			}
			fusya.transform.localRotation = Quaternion.Euler(kaiten);
		}
		
		//------------------------------
		// ゆらゆら回転させる
		//------------------------------		
		if( bell != null )
		{
			//------------------------------
			// ベル内部の動き
			//------------------------------		
			if( taiki > 0f )
			{
				// The wait counts frames and ignores game speed, while haba keeps decaying.
				taiki -= 1f;	
			}
			else
			{
				count += speed * 0.04f * nowSpeed;
			}
			if( count >= 360f )
			{
				count -= 360f;
			}
			
			haba -= 0.02f * speed * nowSpeed;
			if( haba <= 0f )
			{
				// Once the swing dies out, pick a fresh amplitude between half and full haba_max,
				// and wait 100 to 800 frames before swinging again.
				haba = Random.Range(haba_max/2f,haba_max);
				count = 0f;
				taiki = Random.Range(100f,800f);
			}
			
			kaiten = new Vector3( haba * Mathf.Sin(count), kaiten.y, kaiten.z);
			bell.transform.localRotation = Quaternion.Euler(kaiten);
			
			//------------------------------
			// ベル内部の子オブジェの動き
			//------------------------------		
			if( bell_child != null )
			{
				//------------------------------
				// 左右に最大25度まで回転
				//------------------------------		
				if( child_rot[0].x < -25 )
				{
					// The clamp writes back into the buffer, so the stored oldest entry itself is
					// limited to plus or minus 25 degrees.
					child_rot[0].x = -25;	
				}
				if( child_rot[0].x > 25 )
				{
					child_rot[0].x = 25;	
				}
				bell_child.transform.localRotation = Quaternion.Euler(child_rot[0]);
			}
			
			//------------------------------
			// 遅れる子オブジェの座標を更新
			//------------------------------		
			for( int ii=0; ii<19; ii++ )
			{
				// Because the shift runs after use, a rotation written to index 19 reaches index 0
				// on the twentieth following frame.
				child_rot[ii] = child_rot[ii+1];
			}
			child_rot[19] = kaiten;
		}
	}
}
