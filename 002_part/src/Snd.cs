/*
 * Plays background music, sound effects and voices through three AudioSources that Start adds to
 * this object. They are exposed as static members, so other scripts call Snd.PlayBGM or Snd.PlaySE
 * with an index looked up by callName in the bgm, se or voice dictionaries. Volumes live in each
 * SoundResources' vol field and are saved to and read from PlayerPrefs. Asking for a different BGM
 * while one plays sets a fade flag; Update then lowers the volume and starts the queued track.
 * Start must run before any static play call, since the sources and clip lists are null until
 * then.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class Snd : MonoBehaviour
{
	public float BGM_FADE_SPEED_RATE_HIGH = 0.9f;
	public float BGM_FADE_SPEED_RATE_LOW = 0.3f;
	/// <summary>
	/// Volume the BGM source is restored to after a fade-out; ChangeVolume and BgmVolume set it.
	/// </summary>
	private float BGM_VOLUME_KEY;
	private float SE_VOLUME_KEY;
	float VOICE_VOLUME_KEY;
 
	private static float _bgmFadeSpeedRate;
	
	static int _nextBGMNo = -1;	//フェードアウト後に再生するBGMの番号　
	private string _nextSEName;
	static bool _isFadeOut = false;	//フェードアウト中か?


	public  static AudioSource BGMaudio;	// BGM用のオーディオソース
	public  static AudioSource SEaudio;	// SE用のオーディオソース
	public  static AudioSource VOICEaudio;	// ボイス用のオーディオソース
	public  SoundResources	BGM_soundResources;
	public  SoundResources 	SE_soundResources;
	public  SoundResources VOICE_soundResources;
	public static SoundResources bgmclip;
	public static SoundResources seclip;
	public static SoundResources voiceclip;
	
	/// <summary>
	/// Each maps a callName to its index in the matching SoundResources list; being static, they
	/// are filled only by the first Start, and a duplicate callName makes Add throw.
	/// </summary>
	static public Dictionary<string, int> se=new Dictionary<string,int>();
	static public Dictionary<string,int> bgm=new Dictionary<string,int>();
	static public Dictionary<string,int> voice=new Dictionary<string,int>();
	// Use this for initialization
	void Start()
	{
		BGMaudio					= gameObject.AddComponent<AudioSource>();
		BGMaudio.loop				= true;
		BGMaudio.playOnAwake		= false;
		
		SEaudio					= gameObject.AddComponent<AudioSource>();
		SEaudio.playOnAwake		= false;
		
		VOICEaudio					= gameObject.AddComponent<AudioSource>();
		VOICEaudio.playOnAwake		= false;
		
		if(bgm.Count==0)
		{
			for(int i=0;i<BGM_soundResources.SE.Count;i++)
			{
				bgm.Add(BGM_soundResources.SE[i].callName,i);
			}
		}
		if(se.Count==0)
		{
			for(int i=0;i<SE_soundResources.SE.Count;i++)
			{
				se.Add(SE_soundResources.SE[i].callName,i);
			}
		}
		if(voice.Count==0)
		{
			for(int i=0;i<VOICE_soundResources.SE.Count;i++)
			{
				voice.Add(VOICE_soundResources.SE[i].callName,i);
			}
		}
		bgmclip=BGM_soundResources;
		seclip =SE_soundResources;
		voiceclip=VOICE_soundResources;

		_bgmFadeSpeedRate = BGM_FADE_SPEED_RATE_HIGH;
		
		print(">>" + PlayerPrefs.GetInt("First"));
		// GetInt returns 0 for a missing key, so defaults are written only on first launch;
		// BgmVolume needs BGMaudio and bgmclip, which is why this runs after they are set.
		if (PlayerPrefs.GetInt("First") == 0)//初回起動時データセット
		{
			BgmVolume(0.7f);
			SEaudio.volume = 0.7f;
			seclip.vol = 0.7f;
			PlayerPrefs.SetFloat("SE_VOLUME", 0.7f);
			PlayerPrefs.SetInt("First",1);
		}
		GetVolume();
		ChangeVolume();
	}
	
	public static bool PlayVoice(int no)		// ボイス再生
	{
		VOICEaudio.PlayOneShot(voiceclip.SE[no].wav);
		return true;
	}
	
	public static bool PlaySE(int no)		// SE再生
	{
		if (seclip.vol == 0)
		{
			return false;
		}
		SEaudio.PlayOneShot(seclip.SE[no].wav);
		return true;
	}
	
	/// <summary>
	/// Unlike the other overload, this sets the clip and calls Play, so a new call cuts off the
	/// effect still sounding.
	/// </summary>
	public static bool PlaySE(int no, int i)		// SE再生
	{
		if (seclip.vol == 0)
		{
			return false;
		}
		SEaudio.clip=seclip.SE[no].wav;
		SEaudio.Play();

		return true;
	}
	
	public static void Stop()// BGMストップ
	{
		print("bgm stop");
		BGMaudio.Stop();
	}
	
	public static void PlayBGM(int no)	// BGM再生
	{
		if(BGMaudio.isPlaying==false)
		{
			_nextBGMNo = -1;
			BGMaudio.clip = bgmclip.SE[no].wav;
			BGMaudio.Play();
		}
		else
		{
			// If the requested clip has the same name as the one playing, nothing happens, so
			// repeated calls do not restart the track.
			if((BGMaudio.clip .name != bgmclip.SE [no].wav.name))
			{
				_nextBGMNo = no;				// 次回再生BGM記録
				FadeOutBGM(_bgmFadeSpeedRate);	// BGMフェードアウト
			}
		}
		
	}
	
	
	
	public static void FadeOutBGM(float fadeSpeedRate)
	{
		_bgmFadeSpeedRate = fadeSpeedRate;	// BGMフェードアウト速度
		_isFadeOut = true;					// BGMフェードアウトフラグ
	}
	
	void Update()
	{
		if (!_isFadeOut)
		{
			return;
		}
		
		// With rate 0.9 and volume 0.7 the fade reaches zero after about 0.78 seconds.
		BGMaudio.volume -= Time.deltaTime * _bgmFadeSpeedRate;// 徐々に音量を下げる
		
		// 音量が0になったとき
		if ( 0 >= BGMaudio.volume )
		{
			BGMaudio.Stop();					// 再生を停止させる
			BGMaudio.volume = BGM_VOLUME_KEY;	// 音量を戻す
			_isFadeOut = false;					// フェードアウト終了

			if ( _nextBGMNo > -1 )
			{
				// BGMaudio is stopped by now, so this call takes the direct-play branch.
				PlayBGM(_nextBGMNo);			// 次のBGM
			}
		}
		
	}
	
	public void ChangeVolume()
	{
		BGMaudio.volume = bgmclip.vol;
		SEaudio.volume = seclip.vol;
		VOICEaudio.volume = voiceclip.vol;
		
		BGM_VOLUME_KEY = bgmclip.vol;	// 音量を戻す
		SE_VOLUME_KEY = seclip.vol;		// 音量を戻す
		VOICE_VOLUME_KEY=voiceclip.vol;
	}
	
	public void GetVolume()
	{
		// Voice volume is not read here and keeps its SoundResources value.
		bgmclip.vol = PlayerPrefs.GetFloat("BGM_VOLUME");
		seclip.vol = PlayerPrefs.GetFloat("SE_VOLUME");

		GameObject.Find ("BGMslider").GetComponent<UISlider> ().sliderValue  = bgmclip.vol; 
		GameObject.Find ("SEslider").GetComponent<UISlider> ().sliderValue  = seclip.vol; 
	}
	
	private void BgmVolume(float v)
	{
		BGMaudio.volume = v;
		bgmclip.vol = v;
		BGM_VOLUME_KEY = v;

		PlayerPrefs.SetFloat("BGM_VOLUME", v);
	}
	
	private void SeVolume(float v)
	{
		SEaudio.volume = v;
		seclip.vol = v;
		SE_VOLUME_KEY = v;
		
		// Plays the JUMP effect as a sample at the new level.
		PlaySE(se["JUMP"],0);

		PlayerPrefs.SetFloat("SE_VOLUME", v);
	}
	
}

[System.Serializable]
public class SoundBlock
{
	public AudioClip wav;
	public string callName;
}
