/*
 * Defines the weather states a WeatherManager switches between; each is a WeatherObject with
 * EnterState, ExitState and UpdateState. Most states mirror an on/off flag into a
 * WeatherController on enter and exit. They then call the enter or exit delegates they were given,
 * so other code can react. Rain does its work frame by frame in UpdateState, while night and
 * seabed fade in a texture there.
 */
using System;
using UnityEngine;

/// <summary>
/// Animates rain over a sequence of frames. The first active frame resets the clouds and rain at a
/// start point; they then slide toward the origin while fading in and narrowing the particle
/// emitters. Once the clouds are within 10 units of the origin, the emitters are held at their
/// minimum width.
/// </summary>
public class WeatherRainy : WeatherObject
{
	private bool m_rainy;

	private GameObject m_objRain;

	private GameObject m_objCloudyCloud;

	private Transform m_tranStartPos;

	private Vector3[] m_cloudeNormal;

	private ParticleSystem.ShapeModule[] m_particleShapes;

	private UITexture[] texs;

	private Vector3 starPos;

	private float closdeMoveinSpeed = 1f;

	private float maxSize = 1f;

	private float minSize = 1f;

	private float rianSpeed = 1f;

	private float changeSpeed;

	private Action callback;

	public WeatherRainy(WeatherManager _wm, Action _callback, WeatherController _wc)
		: base(_wm)
	{
		m_rainy = _wc.m_rainy;
		m_objRain = _wc.m_objRainy;
		m_objCloudyCloud = _wc.CloudyCloud;
		m_tranStartPos = _wc.m_tranStartPos;
		starPos = m_objRain.transform.localPosition;
		_ = _wc.m_tweenCloudePos;
		// Cloud child positions are cached here so each fresh start of rain can restore the
		// clouds' layout before moving them in.
		m_cloudeNormal = new Vector3[m_objCloudyCloud.transform.childCount];
		closdeMoveinSpeed = _wc.cloudeMoveinSpeed;
		callback = _callback;
		m_particleShapes = _wc.psModule;
		texs = _wc.m_texRainy;
		maxSize = _wc.m_rainMaxSize;
		minSize = _wc.m_rainMinSize;
		rianSpeed = _wc.m_rainSpeed;
		changeSpeed = _wc.changeSpeed;
		for (int i = 0; i < m_objCloudyCloud.transform.childCount; i++)
		{
			m_cloudeNormal[i] = m_objCloudyCloud.transform.GetChild(i).localPosition;
		}
	}

	public override void EnterState()
	{
		m_rainy = true;
	}

	public override void ExitState()
	{
		// Leaving the state only clears the flag, which stops UpdateState's work; the rain and
		// cloud objects are left as they are.
		m_rainy = false;
		WeatherController.Instance.m_rainy = m_rainy;
		if (callback != null)
		{
			callback();
		}
	}

	public override void UpdateState()
	{
		// The flag is pushed to the shared controller on every frame, even when it is not raining.
		WeatherController.Instance.m_rainy = m_rainy;
		if (!m_rainy)
		{
			return;
		}
		// An inactive rain object marks a fresh start. This frame only resets everything and
		// returns, so movement begins on the next update.
		if (!m_objRain.activeInHierarchy)
		{
			m_objRain.SetActive(value: true);
			m_objCloudyCloud.SetActive(value: true);
			m_objCloudyCloud.transform.localPosition = Vector3.zero;
			for (int i = 0; i < m_objCloudyCloud.transform.childCount; i++)
			{
				m_objCloudyCloud.transform.GetChild(i).localPosition = m_cloudeNormal[i];
				m_objCloudyCloud.transform.GetChild(i).GetComponent<UITexture>().alpha = 0f;
			}
			for (int j = 0; j < m_particleShapes.Length; j++)
			{
				// Only the x scale of each emitter shape changes; y is kept and z is set to zero.
				m_particleShapes[j].scale = new Vector3(maxSize, m_particleShapes[j].scale.y, 0f);
			}
			m_objCloudyCloud.transform.localPosition = m_tranStartPos.localPosition;
			m_objRain.transform.localPosition = m_tranStartPos.localPosition;
			return;
		}
		// Within 10 units of the origin the animation ends: the emitters snap to minSize, and the
		// fading and movement stop.
		if (Vector3.Distance(m_objCloudyCloud.transform.localPosition, Vector3.zero) <= 10f)
		{
			for (int k = 0; k < m_particleShapes.Length; k++)
			{
				m_particleShapes[k].scale = new Vector3(minSize, m_particleShapes[k].scale.y, 0f);
			}
			return;
		}
		for (int l = 0; l < texs.Length; l++)
		{
			if (texs[l].alpha >= 0.95f)
			{
				texs[l].alpha = 1f;
			}
			else
			{
				// Rain textures fade at a tenth of the rain speed. A speed of 2 raises alpha by
				// 0.2 per second, so alpha reaches 0.95 from zero in 4.75 seconds and then snaps
				// to 1.
				texs[l].alpha = Mathf.MoveTowards(texs[l].alpha, 1f, rianSpeed / 10f * Time.deltaTime);
			}
		}
		for (int m = 0; m < m_objCloudyCloud.transform.childCount; m++)
		{
			UITexture cloudTexture = m_objCloudyCloud.transform.GetChild(m).GetComponent<UITexture>();
			cloudTexture.alpha = Mathf.MoveTowards(cloudTexture.alpha, 1f, changeSpeed * Time.deltaTime);
		}
		for (int n = 0; n < m_particleShapes.Length; n++)
		{
			m_particleShapes[n].scale = Vector3.MoveTowards(m_particleShapes[n].scale, new Vector3(minSize, m_particleShapes[n].scale.y, 0f), rianSpeed * Time.deltaTime);
		}
		// Cloud and rain start at the same point and move at the same speed, so they arrive
		// together.
		m_objCloudyCloud.transform.localPosition = Vector3.MoveTowards(m_objCloudyCloud.transform.localPosition, Vector3.zero, closdeMoveinSpeed * Time.deltaTime);
		m_objRain.transform.localPosition = Vector3.MoveTowards(m_objRain.transform.localPosition, Vector3.zero, closdeMoveinSpeed * Time.deltaTime);
	}
}
/// <summary>
/// Rainbow only toggles the controller singleton's flag and calls its delegates. Both delegates are
/// invoked without a null check, so both must be supplied.
/// </summary>
public class WeatherRainbow : WeatherObject
{
	private Action rainBowEnter;

	private Action rainBowExite;

	public WeatherRainbow(WeatherManager _wm, Action _enter, Action _exit)
		: base(_wm)
	{
		rainBowEnter = _enter;
		rainBowExite = _exit;
	}

	public override void EnterState()
	{
		WeatherController.Instance.m_rainbow = true;
		rainBowEnter();
	}

	public override void ExitState()
	{
		WeatherController.Instance.m_rainbow = false;
		rainBowExite();
	}

	public override void UpdateState()
	{
	}
}
/// <summary>
/// Keeps its own sunny flag and copies it to the controller given at construction on each
/// transition; both delegates must be non-null.
/// </summary>
public class WeatherSunny : WeatherObject
{
	private bool m_sunny;

	private Action _sunnyEnter;

	private Action _sunnyExite;

	private WeatherController wc;

	public WeatherSunny(WeatherManager _wm, Action _enter, Action _exit, WeatherController _wc)
		: base(_wm)
	{
		_sunnyEnter = _enter;
		_sunnyExite = _exit;
		m_sunny = _wc.m_sunny;
		wc = _wc;
	}

	public override void EnterState()
	{
		m_sunny = true;
		wc.m_sunny = m_sunny;
		_sunnyEnter();
	}

	public override void ExitState()
	{
		m_sunny = false;
		wc.m_sunny = m_sunny;
		_sunnyExite();
	}

	public override void UpdateState()
	{
	}
}
/// <summary>
/// Night turns on the night texture and the snowy object, then fades the texture in on each frame
/// while the controller's night flag is set.
/// </summary>
public class WeatherNight : WeatherObject
{
	private WeatherController _weatherController;

	private UITexture m_texNight;

	private float _speed;

	private float velocity;

	private Action _nightExit;

	public WeatherNight(WeatherManager _wm, Action nightExit, WeatherController _wc)
		: base(_wm)
	{
		_weatherController = _wc;
		m_texNight = _wc.m_texNight;
		_speed = _wc.m_fNightTweeSpeed;
		_nightExit = nightExit;
	}

	public override void EnterState()
	{
		_weatherController.m_night = true;
		m_texNight.gameObject.SetActive(value: true);
		_weatherController.m_objSnowy.SetActive(value: true);
	}

	public override void ExitState()
	{
		// Leaving night also clears the seabed flag, and the objects activated on entry stay
		// active.
		_weatherController.m_seabed = false;
		_weatherController.m_night = false;
		if (_nightExit != null)
		{
			_nightExit();
		}
	}

	public override void UpdateState()
	{
		if (_weatherController.m_night)
		{
			_ = m_texNight.alpha;
			// SmoothDamp keeps its velocity in a field between frames. The smoothing time scales
			// with frame time, so a speed of 10 at 0.02 s per frame gives 0.2 s.
			m_texNight.alpha = Mathf.SmoothDamp(m_texNight.alpha, 1f, ref velocity, _speed * Time.deltaTime);
		}
	}
}

/// <summary>
/// Seabed state uses the controller's m_seabed flag as its own.
/// </summary>
public class WeatherSeabed : WeatherObject
{
	private WeatherController _weatherController;

	private UITexture m_texSeabed;

	private float _speed;

	private float velocity;

	private Action _seabedExit;

	public WeatherSeabed(WeatherManager _wm, Action seabedtExit, WeatherController _wc)
		: base(_wm)
	{
		_weatherController = _wc;
		m_texSeabed = _wc.m_texSea;
		_speed = _wc.m_fSeabedTweeSpeed;
		_seabedExit = seabedtExit;
	}

	/// <summary>
	/// Entering activates the sea texture, and UpdateState then eases its alpha toward 1 the same
	/// way night does.
	/// </summary>
	public override void EnterState()
	{
		_weatherController.m_seabed = true;
		m_texSeabed.gameObject.SetActive(value: true);
	}

	public override void ExitState()
	{
		// Unlike night, leaving seabed clears only its own flag.
		_weatherController.m_seabed = false;
		if (_seabedExit != null)
		{
			_seabedExit();
		}
	}

	public override void UpdateState()
	{
		if (_weatherController.m_seabed)
		{
			_ = m_texSeabed.alpha;
			m_texSeabed.alpha = Mathf.SmoothDamp(m_texSeabed.alpha, 1f, ref velocity, _speed * Time.deltaTime);
		}
	}
}

/// <summary>
/// New Year toggles the controller's m_newyear flag. The enter delegate is called without a null
/// check, while the exit delegate may be null.
/// </summary>
public class WeatherNewYear : WeatherObject
{
	private WeatherController _weatherController;

	private UITexture[] m_texnewyear;

	private float _speed;

	private float velocity;

	private Action _newyearExit;

	private Action _newyearEnter;

	private WeatherController wc;

	public WeatherNewYear(WeatherManager _wm, Action newyearEnter, Action newyearExit, WeatherController _wc)
		: base(_wm)
	{
		_weatherController = _wc;
		m_texnewyear = _wc.m_texNewYear;
		_newyearExit = newyearExit;
		_newyearEnter = newyearEnter;
		_speed = _wc.m_NewYearSpeed;
	}

	public override void EnterState()
	{
		_weatherController.m_newyear = true;
		_newyearEnter();
	}

	public override void ExitState()
	{
		_weatherController.m_newyear = false;
		if (_newyearExit != null)
		{
			_newyearExit();
		}
	}

	public override void UpdateState()
	{
	}
}
/// <summary>
/// Follows the same pattern with m_background_1: the enter delegate is required and the exit
/// delegate is optional.
/// </summary>
public class WeatheBackGround_1 : WeatherObject
{
	private WeatherController _weatherController;

	private UITexture[] m_texBackground_1;

	private float _speed;

	private Action _Bg1Exit;

	private Action _Bg1Enter;

	public WeatheBackGround_1(WeatherManager _wm, Action bg1Enter, Action bg1Exit, WeatherController _wc)
		: base(_wm)
	{
		_weatherController = _wc;
		m_texBackground_1 = _wc.m_texBackground_1;
		_Bg1Exit = bg1Exit;
		_Bg1Enter = bg1Enter;
		_speed = _wc.changeSpeed_BG;
	}

	public override void EnterState()
	{
		_weatherController.m_background_1 = true;
		_Bg1Enter();
	}

	public override void ExitState()
	{
		_weatherController.m_background_1 = false;
		if (_Bg1Exit != null)
		{
			_Bg1Exit();
		}
	}

	public override void UpdateState()
	{
	}
}
/// <summary>
/// Follows the same pattern with the m_Halloween flag.
/// </summary>
public class Halloween : WeatherObject
{
	private WeatherController _weatherController;

	private UITexture[] m_texHalloween;

	private float _speed;

	private Action _Bg1Exit;

	private Action _Bg1Enter;

	public Halloween(WeatherManager _wm, Action bg1Enter, Action bg1Exit, WeatherController _wc)
		: base(_wm)
	{
		_weatherController = _wc;
		m_texHalloween = _wc.m_texHalloween;
		_Bg1Exit = bg1Exit;
		_Bg1Enter = bg1Enter;
		_speed = _wc.changeSpeed_Halloween;
	}

	public override void EnterState()
	{
		_weatherController.m_Halloween = true;
		_Bg1Enter();
	}

	public override void ExitState()
	{
		_weatherController.m_Halloween = false;
		if (_Bg1Exit != null)
		{
			_Bg1Exit();
		}
	}

	public override void UpdateState()
	{
	}
}
/// <summary>
/// Sets no controller flag and accepts null delegates. Its constructor takes the exit delegate
/// before the enter delegate, unlike the other states.
/// </summary>
public class summer : WeatherObject
{
	private WeatherController _weatherController;

	private UITexture[] m_texHalloween;

	private float _speed;

	private Action _Bg1Exit;

	private Action _Bg1Enter;

	public summer(WeatherManager _wm, WeatherController _wc, Action _exit, Action _enter)
		: base(_wm)
	{
		_weatherController = _wc;
		_Bg1Enter = _enter;
		_Bg1Exit = _exit;
		m_texHalloween = _wc.m_texHalloween;
		_speed = _wc.changeSpeed_Halloween;
	}

	public override void EnterState()
	{
		if (_Bg1Enter != null)
		{
			_Bg1Enter();
		}
	}

	public override void ExitState()
	{
		if (_Bg1Exit != null)
		{
			_Bg1Exit();
		}
	}

	public override void UpdateState()
	{
	}
}
