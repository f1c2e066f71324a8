/*
 * Drives the animated weather backdrops of a menu scene. WeatherController registers one state
 * object per weather name with a WeatherManager and sets up the starting look from NewMenuData's
 * selected weather. Each frame it compares that selection with its cached type and, on a change,
 * has the manager exit the old state and enter the new one. The states call back into this
 * component, which starts coroutines that fade UITexture and UIPanel alphas, move clouds and widen
 * particle shapes. Many objects, such as m_texRainy, m_texSunny and SundyCloud, are touched by
 * several weathers, so whichever coroutine writes last in a frame decides their value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

/// <summary>
/// Inspector-configured MonoBehaviour that owns every backdrop object and all transition
/// coroutines; the WeatherManager created in Awake decides which enter and exit callbacks run.
/// </summary>
public class WeatherController : MonoBehaviour
{
    #region Variables
    [HeaderAttribute("Night:")]
    public bool m_night;
    public UITexture m_texNight;
    public GameObject m_objSnowy;

    [HeaderAttribute("Seabed:")]
    public bool m_seabed;
    public UITexture m_texSea;

    public UITexture ImageSummer;
    [HeaderAttribute("Rainbow:")]
    public bool m_rainbow;
    public UIPanel m_panelRainbow;
    [HeaderAttribute("Sunny:")]
    public bool m_sunny;
    public GameObject SundyCloud;
    public GameObject m_objFixedCloude;
    public GameObject m_objSunnyBG;
    public UITexture m_texLight;
    public UITexture[] m_texSunny;
    [HeaderAttribute("NewYear:")]
    public bool m_newyear;
    public GameObject m_objNewYearBG;
    public GameObject m_objNewYearEffects;
    public UITexture[] m_texNewYear;
    [HeaderAttribute("BackGround_1:")]
    public bool m_background_1;
    public UITexture[] m_texBackground_1;
    [HeaderAttribute("Rain:")]
    public bool m_rainy;
    public GameObject m_objRainy;
    public GameObject CloudyCloud;
    public Transform m_tranStartPos;
    public Transform m_tweenCloudePos;
    public ParticleSystem[] ps;
    /// <summary>
    /// Cached shape modules, one per entry of ps, rebuilt in Awake, so any inspector value is
    /// replaced; writing scale through a module changes the particle system it came from.
    /// </summary>
    public ParticleSystem.ShapeModule[] psModule;
    public UITexture[] m_texRainy;
    /// <summary>
    /// Number of clouds that reached their targets during the current rain exit; it also widens the
    /// arrival distance for each later cloud.
    /// </summary>
    private int arrveCount = 0;
    /// <summary>
    /// Targets for the rain-exit cloud move, refilled from m_tweenCloudePos's children on every
    /// rain exit.
    /// </summary>
    private Transform[] m_cloudeTweenPos;

    #region Parameters
    [Header("Weather Controller Parameter")]
    public float m_fNightTweeSpeed = 10;
    public float m_fSeabedTweeSpeed = 10;
    public float m_rainbowShowSpeed = 800f;
    public float m_rainbowAplhaSpeed = 80f;
    public float m_maxRainbow = 1500f;
    public float m_rainbowDuration = 100f;
    public float changeSpeed = 0.15f;
    public float m_sunyDuration = 100f;
    public float m_NewYearSpeed = 10;
    public float changeSpeed_BG = 2.5f;

    public float cloudeMoveSpeed = 1f;
    public float cloudeMoveinSpeed = 10f;
    public float cloudeOffsetdis = 30f;
    public float m_rainSpeed = 1f;
    public float m_rainMaxSize = 150f;
    public float m_rainMinSize = 20f;
    public float m_rainyDuration = 100f;
    #endregion

    /// <summary>
    /// Target clipRange for the rainbow reveal; x is copied from the panel in OnRainbowEnter, and z
    /// of 1600 lies past the default m_maxRainbow of 1500, so the reveal loop can pass that limit
    /// and end.
    /// </summary>
    Vector4 vec4 = new Vector4(0, 0, 1600, 0);
    [HeaderAttribute("Halloween:")]
    public bool m_Halloween;
    public UITexture[] m_texHalloween;
    public float changeSpeed_Halloween = 2.5f;
    #endregion

    #region Singleton
    public static WeatherController Instance;
    #endregion

    #region State Manager
    /// <summary>
    /// Created and filled in Awake; every weather transition goes through it.
    /// </summary>
    WeatherManager _manager;
    /// <summary>
    /// Last weather value seen from NewMenuData; Update compares against it to spot a new
    /// selection.
    /// </summary>
    WeatherType _currentType;
    /// <summary>
    /// Length of one Rainy, Rainbow, Sunny cycle; with the defaults 100 + 100 + 100 it is 300
    /// seconds, the repeat period for RainyDuration.
    /// </summary>
    float m_totalDuration;
    #endregion
    /// <summary>
    /// Read-only access to the state manager built in Awake, so it is null until Awake has run.
    /// </summary>
    public WeatherManager m_weatherManager
    {
        get
        {
            return _manager;
        }
    }
    #region Unity CallBack
    void Awake()
    {
        // Shape modules must be cached before any Change or exit method runs, since ChangeRainy
        // and RainExitCoroutine index psModule directly.
        psModule = new ParticleSystem.ShapeModule[ps.Length];
        for (int i = 0; i < ps.Length; i++)
        {
            psModule[i] = ps[i].shape;
        }
        _manager = new WeatherManager();
        // A state name must equal the WeatherType member name as text, because Start and Update
        // look states up with ToString().
        _manager.Region("Rainy", new WeatherRainy(_manager, RianyEixt,this));
        _manager.Region("Rainbow", new WeatherRainbow(_manager, OnRainbowEnter, OnRainbowExit));
        _manager.Region("Sunny", new WeatherSunny(_manager, SunnyEnter, SunnyExit,this));
        _manager.Region("Night", new WeatherNight(_manager, NightExit,this));
        _manager.Region("Seabed", new WeatherSeabed(_manager, SeabedExit,this));
        _manager.Region("NewYear", new WeatherNewYear(_manager, NewYearEnter, NewYearExit,this));
        _manager.Region("BackGround_1", new WeatheBackGround_1(_manager, BackGround_1Enter, BackGround_1Exit,this));
        _manager.Region("Halloween", new Halloween(_manager, HalloweenEnter, HalloweenExit,this));
        _manager.Region("summer", new summer(_manager, this,SummerExit, summerEnter));

        // Instance is set only after the manager is built, so any caller that uses Instance in its
        // own Start sees a ready manager.
        Instance = this;
    }

    void Start()
    {
        // Start reads the selected weather straight away, so NewMenuData.Instance must be ready
        // before this component starts.
        NewMenuData.Instance.GetData(this.gameObject);
        m_totalDuration = m_rainbowDuration + m_rainyDuration + m_sunyDuration;
        // Each Change call shows or hides one weather at once, with no fade, and also stores the
        // flag later read by the coroutines. Objects shared by several weathers, such as
        // SundyCloud and m_texSunny, keep the value from the last call that touches them, so
        // reordering these lines changes the first scene.
        ChangeRainy(m_rainy = NewMenuData.Instance.m_mainInterfaceWeather==WeatherType.Rainy);
        // The cycle is started for every weather, but RainyDuration only acts while the cached
        // type is Rainy, and Update cancels it on the first change.
        InvokeRepeating("RainyDuration", 0f, m_totalDuration);
        ChangeNight(m_night = NewMenuData.Instance.m_mainInterfaceWeather == WeatherType.Night);
        ChangeSeabed(m_seabed = NewMenuData.Instance.m_mainInterfaceWeather == WeatherType.Seabed);
        ChangeRainbow(m_rainbow = NewMenuData.Instance.m_mainInterfaceWeather == WeatherType.Rainbow);
        ChangeSuny(m_sunny = NewMenuData.Instance.m_mainInterfaceWeather == WeatherType.Sunny);
        ChangeNewYear(m_newyear = NewMenuData.Instance.m_mainInterfaceWeather == WeatherType.NewYear);
        ChangeBackGround_1(m_background_1 = NewMenuData.Instance.m_mainInterfaceWeather == WeatherType.BackGround_1);
        ChangeHalloween(m_Halloween = NewMenuData.Instance.m_mainInterfaceWeather == WeatherType.Halloween);
        _summer(NewMenuData.Instance.m_mainInterfaceWeather == WeatherType.summer);
        _currentType = NewMenuData.Instance.m_mainInterfaceWeather;
        // Enters the starting state without an exit; ChangeState does nothing until a current
        // state exists, so this call has to come first.
        _manager.SetDefault(_currentType.ToString());
    }
   
    #region Night
    /// <summary>
    /// Instant version of the night look, used only for the first scene in Start.
    /// </summary>
    void ChangeNight(bool show)
    {
        if (show)
        {
            m_texNight.gameObject.SetActive(true);
            m_objSnowy.SetActive(true);
            m_texNight.alpha = 1f;
        }
        else
        {
            m_texNight.gameObject.SetActive(false);
            m_objSnowy.SetActive(false);
            // The hidden branch resets m_texLight, not m_texNight; m_texNight stays at its old
            // alpha while its object is inactive.
            m_texLight.alpha = 0f;
        }
    }
    /// <summary>
    /// Night exit callback: hides the snow at once, then fades the night texture out over several
    /// frames.
    /// </summary>
    void NightExit()
    {
        m_objSnowy.gameObject.SetActive(false);
        StartCoroutine(OnNightExit());
    }
    void SummerExit()
    {
        ImageSummer.gameObject.SetActive(false);
    }
    void summerEnter()
    {
        ImageSummer.gameObject.SetActive(true);
    }
    /// <summary>
    /// SmoothDamp's smooth time is m_fNightTweeSpeed times the frame time, about 10 × 0.0167 ≈ 0.17
    /// s at 60 fps, so the fade changes speed with frame rate. The loop stops once alpha is 0.05 or
    /// below and snaps it to 0, but the night object stays active.
    /// </summary>
    IEnumerator OnNightExit()
    {
        float velocity = 0f;
        while (true)
        {
            m_texNight.alpha = Mathf.SmoothDamp(m_texNight.alpha, 0f, ref velocity, m_fNightTweeSpeed * Time.deltaTime);
            m_objSnowy.SetActive(false);
            if (m_texNight.alpha <= 0.05f)
            {
                m_texNight.alpha = 0f;
                break;
            }
            yield return new WaitForEndOfFrame();
        }
    }
    #endregion

    #region Sea Bed
    void ChangeSeabed(bool show)
    {
        if (show)
        {
            m_texSea.gameObject.SetActive(true);
            m_texSea.alpha = 1f;
        }
        else
        {
            m_texSea.gameObject.SetActive(false);
            m_texSea.alpha = 0f;
        }
    }
    void SeabedExit()
    {
        StartCoroutine(OnSeabedExit());
    }
    /// <summary>
    /// Same damped fade as the night exit, but once alpha is low enough this one also deactivates
    /// the sea texture.
    /// </summary>
    IEnumerator OnSeabedExit()
    {
        float velocity = 0f;
        while (true)
        {
            m_texSea.alpha = Mathf.SmoothDamp(m_texSea.alpha, 0f, ref velocity, m_fSeabedTweeSpeed * Time.deltaTime);
            if (m_texSea.alpha <= 0.05f)
            {
                m_texSea.gameObject.SetActive(false);
                m_texSea.alpha = 0f;
                break;
            }
            yield return new WaitForEndOfFrame();
        }
    }
    #endregion

    #region Rain
    /// <summary>
    /// Instant rain setup for the first scene: clouds go back to local origin and every particle
    /// shape gets an x scale of 20, the width that RainExitCoroutine later grows toward
    /// m_rainMaxSize.
    /// </summary>
    void ChangeRainy(bool show)
    {
        if (show)
        {
            m_objRainy.SetActive(true);
            CloudyCloud.SetActive(true);
            CloudyCloud.transform.localPosition = Vector3.zero;
            for (int i = 0; i < psModule.Length; i++)
            {
                psModule[i].scale = new Vector3(20f, psModule[i].scale.y, 0);
            }
            for (int i = 0; i < m_texRainy.Length; i++)
            {
                m_texRainy[i].alpha = 1f;
            }
        }
        else
        {
            m_objRainy.SetActive(false);
            CloudyCloud.SetActive(false);
            for (int i = 0; i < m_texRainy.Length; i++)
            {
                m_texRainy[i].alpha = 0f;
            }
        }
    }
    /// <summary>
    /// Waits until every cloud started by RianyEixt reports arrival, then hides clouds and rain
    /// together, so the rain ends only after the last cloud has moved.
    /// </summary>
    IEnumerator Reset()
    {
        while (true)
        {
            // This needs every child of m_tweenCloudePos to have a child of CloudyCloud with the
            // same name, because a target with no match is never counted toward arrveCount.
            if (arrveCount == m_tweenCloudePos.childCount)
            {
                CloudyCloud.SetActive(false);
                m_objRainy.SetActive(false);
                break;
            }
            yield return new WaitForEndOfFrame();
        }
    }
    /// <summary>
    /// Rain exit callback: takes a snapshot of the target transforms, starts one move coroutine per
    /// target and a watcher that hides everything once all have arrived.
    /// </summary>
    void RianyEixt()
    {
        int countChild = m_tweenCloudePos.childCount;
        // The counter is cleared before the move coroutines start, so arrivals from an earlier
        // exit do not count.
        arrveCount = 0;
        m_cloudeTweenPos = new Transform[countChild];
        for (int i = 0; i < countChild; i++)
        {
            m_cloudeTweenPos[i] = m_tweenCloudePos.GetChild(i);
        }
        for (int i = 0; i < m_cloudeTweenPos.Length; i++)
        {
            StartCoroutine(RainExitCoroutine(m_cloudeTweenPos[i]));
        }
        StartCoroutine(Reset());
    }
    /// <summary>
    /// Moves the CloudyCloud child that has the same name as pos_B toward pos_B while it fades out,
    /// and widens the rain particle shapes.
    /// </summary>
    IEnumerator RainExitCoroutine(Transform pos_B)
    {
        if (pos_B == null)
        {
            yield return null;
        }
        // int.MaxValue marks no match, so an unmatched target skips the loop and ends at once.
        int index = int.MaxValue;
        for (int i = 0; i < CloudyCloud.transform.childCount; i++)
        {
            if (CloudyCloud.transform.GetChild(i).name.Equals(pos_B.name))
            {
                index = i;
                break;
            }
        }
        while (index != int.MaxValue)
        {
            // The arrival distance grows with each cloud already counted: with cloudeOffsetdis 30
            // and cloudeMoveSpeed 1, the first cloud stops within 30 units and the third within
            // 32.
            if (Vector3.Distance(CloudyCloud.transform.GetChild(index).localPosition, pos_B.localPosition) <= cloudeOffsetdis + (cloudeMoveSpeed * arrveCount))
            {
                arrveCount++;
                index = int.MaxValue;
                yield break;
            }
            for (int i = 0; i < psModule.Length; i++)
            {
                // Every running cloud coroutine widens the same shared modules, so with three
                // clouds moving the x scale grows about three times as fast as m_rainSpeed alone.
                psModule[i].scale = Vector3.MoveTowards(psModule[i].scale, new Vector3(m_rainMaxSize, psModule[i].scale.y, psModule[i].scale.z), m_rainSpeed * Time.deltaTime);
            }

            Transform cloud = CloudyCloud.transform.GetChild(index);
            cloud.localPosition = Vector3.MoveTowards(cloud.localPosition, pos_B.localPosition, cloudeMoveSpeed * Time.deltaTime);

            UITexture mTexture = CloudyCloud.transform.GetChild(index).GetComponent<UITexture>();
            // The alpha fades at m_rainSpeed / 40 per second; with the default of 1 a full fade
            // takes 40 seconds, so a cloud usually arrives before it is clear.
            mTexture.alpha = Mathf.MoveTowards(mTexture.alpha, 0f, m_rainSpeed / 40f * Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }
    }
    #endregion

    #region Rainbow
    /// <summary>
    /// Instant rainbow look for the first scene: full alpha and the clip width at m_maxRainbow when
    /// shown, or a clip width of 0.01 when hidden.
    /// </summary>
    void ChangeRainbow(bool show)
    {
        if (show)
        {
            m_panelRainbow.alpha = 1f;
            m_panelRainbow.clipRange = new Vector4(m_panelRainbow.clipRange.x, 0, m_maxRainbow, 0f);

            SundyCloud.SetActive(true);
            SundyCloud.GetComponent<UIPanel>().alpha = 1f;
            for (int i = 0; i < m_texSunny.Length; i++)
            {
                m_texSunny[i].alpha = 1f;
            }
        }
        else
        {
            m_panelRainbow.alpha = 0f;
            m_panelRainbow.clipRange = new Vector4(m_panelRainbow.clipRange.x, 0, 0.01f, 0f);

            SundyCloud.SetActive(false);
            SundyCloud.GetComponent<UIPanel>().alpha = 0f;
        }
    }
    /// <summary>
    /// Rainbow enter callback: collapses the clip width so the reveal starts from nothing, and
    /// copies the clip x into vec4 so the reveal changes only the width.
    /// </summary>
    void OnRainbowEnter()
    {
        m_panelRainbow.alpha = 0f;
        m_panelRainbow.clipRange = new Vector4(m_panelRainbow.clipRange.x, 0, 0.01f, 0f);
        vec4.x = m_panelRainbow.clipRange.x;
        StartCoroutine(OnRainbowEnterEnumerator());
        StartCoroutine(RainbowEnter());
    }
    /// <summary>
    /// Cross-fades from rain to sun at changeSpeed per second and clears the NewYear and
    /// Background_1 textures each frame. It needs at least one entry in m_texSunny, and it gives up
    /// at once while m_rainy is set.
    /// </summary>
    IEnumerator OnRainbowEnterEnumerator()
    {
        while (true)
        {
            if (m_rainy) break;
            for (int i = 0; i < m_texSunny.Length; i++)
            {
                m_texSunny[i].alpha = Mathf.MoveTowards(m_texSunny[i].alpha, 1f, changeSpeed * Time.deltaTime);
            }
            for (int i = 0; i < m_texRainy.Length; i++)
            {
                m_texRainy[i].alpha = Mathf.MoveTowards(m_texRainy[i].alpha, 0f, changeSpeed * Time.deltaTime);
            }
            for (int i = 0; i < m_texNewYear.Length; i++)
            {
                m_texNewYear[i].alpha = 0f;
            }
            for (int i = 0; i < m_texBackground_1.Length; i++)
            {
                m_texBackground_1[i].alpha = 0f;
            }
            // Clouds and light join once the first sunny texture is at 0.45; the light moves ten
            // times faster, 1.5 per second with the defaults.
            if (m_texSunny[0].alpha >= .45f)
            {
                SundyCloud.SetActive(true);
                SundyCloud.GetComponent<UIPanel>().alpha = Mathf.MoveTowards(SundyCloud.GetComponent<UIPanel>().alpha, 1f, changeSpeed * Time.deltaTime);

                m_texLight.alpha = Mathf.MoveTowards(m_texLight.alpha, 1f, changeSpeed * Time.deltaTime * 10f);
            }
            if (m_texSunny[0].alpha >= .95f)
            {
                break;
            }
            yield return new WaitForEndOfFrame();

        }
    }
    /// <summary>
    /// Grows the clip width toward vec4.z at m_rainbowShowSpeed per second: from 0.01 at 800 per
    /// second it passes 1500 after about 1.9 s and the loop ends. At 80 per second the alpha
    /// reaches 1 within about one frame at 60 fps.
    /// </summary>
    IEnumerator RainbowEnter()
    {
        while (m_panelRainbow.clipRange.z <= m_maxRainbow)
        {
            m_panelRainbow.clipRange = Vector4.MoveTowards(m_panelRainbow.clipRange, vec4, m_rainbowShowSpeed * Time.deltaTime);
            m_panelRainbow.alpha = Mathf.MoveTowards(m_panelRainbow.alpha, 1f, m_rainbowAplhaSpeed * Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }
    }
    /// <summary>
    /// Rainbow exit callback: starts the sun fade-out together with the rainbow fade, so the
    /// rainbow and the sun leave at the same time.
    /// </summary>
    void OnRainbowExit()
    {
        StartCoroutine(SunnyExitEnumerator());
        StartCoroutine(RainbowOut());
    }
    /// <summary>
    /// Fades the rainbow panel first, then collapses the clip width only after alpha is below 0.01,
    /// so the rainbow never shrinks while it is visible.
    /// </summary>
    IEnumerator RainbowOut()
    {
        while (true)
        {
            if (m_panelRainbow.alpha >= 0.01f)
            {
                m_panelRainbow.alpha = Mathf.MoveTowards(m_panelRainbow.alpha, 0f, m_rainbowAplhaSpeed * Time.deltaTime);
            }
            else 
            {
                m_panelRainbow.clipRange = new Vector4(m_panelRainbow.clipRange.x, 0, 0.01f, 0f);
                break;
            }
            yield return new WaitForEndOfFrame();
        }
    }
    #endregion

    #region Suny

    /// <summary>
    /// Instant sunny look for the first scene; it needs m_objFixedCloude to have at least one child
    /// holding a UITexture.
    /// </summary>
    void ChangeSuny(bool show)
    {
        if (show)
        {
            SundyCloud.SetActive(true);
            m_objFixedCloude.SetActive(true);
            m_texLight.alpha = 1f;
            m_objFixedCloude.transform.GetChild(0).GetComponent<UITexture>().alpha = 1f;
            for (int i = 0; i < m_texSunny.Length; i++)
            {
                m_texSunny[i].alpha = 1f;
            }
        }
        else
        {
            SundyCloud.SetActive(false);
            m_objFixedCloude.SetActive(false);
            m_texLight.alpha = 0f;
            m_objFixedCloude.transform.GetChild(0).GetComponent<UITexture>().alpha = 0f;
            for (int i = 0; i < m_texSunny.Length; i++)
            {
                m_texSunny[i].alpha = 0f;
            }
        }
    }
    void SunnyEnter()
    {
        StartCoroutine(SunnyEnterEnumerator());
    }
    /// <summary>
    /// Sunny textures jump straight to full alpha while rain fades at changeSpeed. Clouds and light
    /// come in only while m_sunny is set and m_rainy is not, and the loop ends once the fixed
    /// cloud's first child reaches 0.95, so it can keep running while those flags block it.
    /// </summary>
    IEnumerator SunnyEnterEnumerator()
    {
        while (true)
        {
            for (int i = 0; i < m_texSunny.Length; i++)
            {
                m_texSunny[i].alpha = 1f;
            }
            for (int i = 0; i < m_texRainy.Length; i++)
            {
                m_texRainy[i].alpha = Mathf.MoveTowards(m_texRainy[i].alpha, 0f, changeSpeed * Time.deltaTime);
            }
            for (int i = 0; i < m_texNewYear.Length; i++)
            {
                m_texNewYear[i].alpha = 0f;
            }
            for (int i = 0; i < m_texBackground_1.Length; i++)
            {
                m_texBackground_1[i].alpha = 0f;
            }
            if (m_texSunny[0].alpha >= .25f && !m_rainy && m_sunny)
            {
                SundyCloud.SetActive(true);
                m_objFixedCloude.SetActive(true);
                SundyCloud.GetComponent<UIPanel>().alpha = Mathf.MoveTowards(SundyCloud.GetComponent<UIPanel>().alpha, 1f, changeSpeed * Time.deltaTime);
                m_objFixedCloude.transform.GetChild(0).GetComponent<UITexture>().alpha = Mathf.MoveTowards(m_objFixedCloude.transform.GetChild(0).GetComponent<UITexture>().alpha, 1f, changeSpeed * Time.deltaTime);
                m_texLight.alpha = Mathf.MoveTowards(m_texLight.alpha, 1f, changeSpeed * Time.deltaTime * 10f);
            }
            if (m_objFixedCloude.transform.GetChild(0).GetComponent<UITexture>().alpha >= .95f)
            {
                break;
            }
            yield return new WaitForEndOfFrame();
        }
    }
    void SunnyExit()
    {
        StartCoroutine(SunnyExitEnumerator());
    }
    /// <summary>
    /// Reverses the sunny look, fading sun out and rain back in. It stops at once if m_rainbow or
    /// m_sunny is set, and otherwise stops once the first sunny texture falls to 0.05 or below.
    /// </summary>
    IEnumerator SunnyExitEnumerator()
    {
        while (true)
        {
            if (m_rainbow) break;
            if (m_sunny) break;
            for (int i = 0; i < m_texSunny.Length; i++)
            {
                m_texSunny[i].alpha = Mathf.MoveTowards(m_texSunny[i].alpha, 0f, changeSpeed * Time.deltaTime);
            }
            for (int i = 0; i < m_texRainy.Length; i++)
            {
                m_texRainy[i].alpha = Mathf.MoveTowards(m_texRainy[i].alpha, 1f, changeSpeed * Time.deltaTime);
            }
            SundyCloud.GetComponent<UIPanel>().alpha = Mathf.MoveTowards(SundyCloud.GetComponent<UIPanel>().alpha, 0f, changeSpeed * Time.deltaTime);
            m_objFixedCloude.transform.GetChild(0).GetComponent<UITexture>().alpha = Mathf.MoveTowards(m_objFixedCloude.transform.GetChild(0).GetComponent<UITexture>().alpha, 0, changeSpeed * Time.deltaTime);
            // Clouds are deactivated once the panel alpha is 0.1 or below, before the fade reaches
            // zero.
            if (SundyCloud.GetComponent<UIPanel>().alpha <= 0.1f)
            {
                SundyCloud.SetActive(false);
                m_objFixedCloude.SetActive(false);
            }
            m_texLight.alpha = Mathf.MoveTowards(m_texLight.alpha, 0f, changeSpeed * Time.deltaTime * 10f);
            if (m_texSunny[0].alpha <= .05f)
            {
                break;
            }
            yield return new WaitForEndOfFrame();
        }
    }
    #endregion
    #region NewYear

    /// <summary>
    /// Instant NewYear look for the first scene: it clears the rain, sun and Background_1 textures
    /// so that only the NewYear set shows.
    /// </summary>
    void ChangeNewYear(bool show)
    {
        if (show)
        {
            m_objNewYearEffects.gameObject.SetActive(true);
            for (int i = 0; i < m_texNewYear.Length; i++)
            {
                m_texNewYear[i].alpha = 1f;
            }
            for (int i = 0; i < m_texRainy.Length; i++)
            {
                m_texRainy[i].alpha = 0f;
            }
            for (int i = 0; i < m_texSunny.Length; i++)
            {
                m_texSunny[i].alpha = 0f;
            }
            for (int i = 0; i < m_texBackground_1.Length; i++)
            {
                m_texBackground_1[i].alpha = 0f;
            }
        }
        else
        {
            m_objNewYearEffects.gameObject.SetActive(false);
            for (int i = 0; i < m_texNewYear.Length; i++)
            {
                m_texNewYear[i].alpha = 0f;
            }

        }
    }
    void NewYearEnter()
    {
        StartCoroutine(NewYearEnterEnumerator());
    }
    /// <summary>
    /// Fades NewYear textures in and rain and sun out at changeSpeed, hiding both cloud groups
    /// every frame so that no other coroutine keeps them visible. It needs at least one entry in
    /// m_texNewYear.
    /// </summary>
    IEnumerator NewYearEnterEnumerator()
    {
        m_objNewYearEffects.gameObject.SetActive(true);
        while (true)
        {
            CloudyCloud.SetActive(false);
            SundyCloud.SetActive(false);
            for (int i = 0; i < m_texNewYear.Length; i++)
            {
                m_texNewYear[i].alpha = Mathf.MoveTowards(m_texNewYear[i].alpha, 1f, changeSpeed * Time.deltaTime);
            }
            for (int i = 0; i < m_texRainy.Length; i++)
            {
                m_texRainy[i].alpha = Mathf.MoveTowards(m_texRainy[i].alpha, 0f, changeSpeed * Time.deltaTime);
            }
            for (int i = 0; i < m_texSunny.Length; i++)
            {
                m_texSunny[i].alpha = Mathf.MoveTowards(m_texSunny[i].alpha, 0, changeSpeed * Time.deltaTime);
            }
            if (m_texNewYear[0].alpha >= .99f)
            {
                break;
            }
            yield return new WaitForEndOfFrame();
        }

    }
    void NewYearExit()
    {
        m_objNewYearEffects.gameObject.SetActive(false);
        StartCoroutine(OnNewYearExit());
    }
    /// <summary>
    /// The alphas are set to 0 before the check, so this loop always ends in its first frame.
    /// </summary>
    IEnumerator OnNewYearExit()
    {
        while (true)
        {
            for (int i = 0; i < m_texNewYear.Length; i++)
            {
                m_texNewYear[i].alpha = 0f;
            }
            if (m_texNewYear[0].alpha <= .1f)
            {
                break;
            }
            yield return new WaitForEndOfFrame();
        }
    }
    #endregion
    #region Background_1
    /// <summary>
    /// When show is true the Background_1 textures are first set to 1 and then set back to 0 by the
    /// last loop, so they end at 0 either way.
    /// </summary>
    void ChangeBackGround_1(bool show)
    {
        if (show)
        {
            for (int i = 0; i < m_texBackground_1.Length; i++)
            {
                m_texBackground_1[i].alpha = 1f;
            }
            for (int i = 0; i < m_texNewYear.Length; i++)
            {
                m_texNewYear[i].alpha = 0f;
            }
            for (int i = 0; i < m_texRainy.Length; i++)
            {
                m_texRainy[i].alpha = 0f;
            }
            for (int i = 0; i < m_texSunny.Length; i++)
            {
                m_texSunny[i].alpha = 0f;
            }
            for (int i = 0; i < m_texBackground_1.Length; i++)
            {
                m_texBackground_1[i].alpha = 0f;
            }
        }
        else
        {
            for (int i = 0; i < m_texBackground_1.Length; i++)
            {
                m_texBackground_1[i].alpha = 0f;
            }

        }
    }
    void BackGround_1Enter()
    {
        StartCoroutine(BackGround_1Enumerator());
    }
    /// <summary>
    /// Fades Background_1 in at changeSpeed_BG, 2.5 per second by default (about 0.4 s), while rain
    /// and sun fade out at changeSpeed; it stops once the first Background_1 texture reaches 0.99.
    /// </summary>
    IEnumerator BackGround_1Enumerator()
    {
        while (true)
        {
            CloudyCloud.SetActive(false);
            SundyCloud.SetActive(false);
            for (int i = 0; i < m_texBackground_1.Length; i++)
            {
                m_texBackground_1[i].alpha = Mathf.MoveTowards(m_texBackground_1[i].alpha, 1f, changeSpeed_BG * Time.deltaTime);
            }
            for (int i = 0; i < m_texNewYear.Length; i++)
            {
                m_texNewYear[i].alpha = 0f;
            }
            for (int i = 0; i < m_texRainy.Length; i++)
            {
                m_texRainy[i].alpha = Mathf.MoveTowards(m_texRainy[i].alpha, 0f, changeSpeed * Time.deltaTime);
            }
            for (int i = 0; i < m_texSunny.Length; i++)
            {
                m_texSunny[i].alpha = Mathf.MoveTowards(m_texSunny[i].alpha, 0, changeSpeed * Time.deltaTime);
            }
            if (m_texBackground_1[0].alpha >= .99f)
            {
                break;
            }
            yield return new WaitForEndOfFrame();
        }

    }
    void BackGround_1Exit()
    {
        StartCoroutine(OnBackGround_1Exit());
    }
    /// <summary>
    /// Alphas drop to 0 before the check, so the loop ends in its first frame.
    /// </summary>
    IEnumerator OnBackGround_1Exit()
    {
        while (true)
        {
            for (int i = 0; i < m_texBackground_1.Length; i++)
            {
                m_texBackground_1[i].alpha = 0f;
            }
            if (m_texBackground_1[0].alpha <= .1f)
            {
                break;
            }
            yield return new WaitForEndOfFrame();
        }
    }
    #endregion

    #region Halloween
    /// <summary>
    /// Instant Halloween look for the first scene: full Halloween alpha, with the NewYear, rain,
    /// sun and Background_1 textures cleared.
    /// </summary>
    void ChangeHalloween(bool show)
    {
        if (show)
        {
            for (int i = 0; i < m_texHalloween.Length; i++)
            {
                m_texHalloween[i].alpha = 1f;
            }
            for (int i = 0; i < m_texNewYear.Length; i++)
            {
                m_texNewYear[i].alpha = 0f;
            }
            for (int i = 0; i < m_texRainy.Length; i++)
            {
                m_texRainy[i].alpha = 0f;
            }
            for (int i = 0; i < m_texSunny.Length; i++)
            {
                m_texSunny[i].alpha = 0f;
            }
            for (int i = 0; i < m_texBackground_1.Length; i++)
            {
                m_texBackground_1[i].alpha = 0f;
            }
        }
        else
        {
            for (int i = 0; i < m_texHalloween.Length; i++)
            {
                m_texHalloween[i].alpha = 0f;
            }
        }
    }

    /// <summary>
    /// Halloween enter callback; the coroutine it starts fades Halloween in.
    /// </summary>
    void HalloweenEnter()
    {
        StartCoroutine(Halloween_to_Sunny());
    }
    /// <summary>
    /// Halloween exit callback; the coroutine it starts clears the Halloween textures.
    /// </summary>
    void HalloweenExit()
    {
        StartCoroutine(Sunny_to_Halloween());
    }
    /// <summary>
    /// Fades Halloween in at changeSpeed_Halloween and rain and sun out at changeSpeed, hiding both
    /// cloud groups each frame. It needs at least one entry in m_texHalloween.
    /// </summary>
    IEnumerator Halloween_to_Sunny()
    {
        while (true)
        {
            CloudyCloud.SetActive(false);
            SundyCloud.SetActive(false);
            for (int i = 0; i < m_texHalloween.Length; i++)
            {
                m_texHalloween[i].alpha = Mathf.MoveTowards(m_texHalloween[i].alpha, 1f, changeSpeed_Halloween * Time.deltaTime);
            }
            for (int i = 0; i < m_texNewYear.Length; i++)
            {
                m_texNewYear[i].alpha = 0f;
            }
            for (int i = 0; i < m_texRainy.Length; i++)
            {
                m_texRainy[i].alpha = Mathf.MoveTowards(m_texRainy[i].alpha, 0f, changeSpeed * Time.deltaTime);
            }
            for (int i = 0; i < m_texSunny.Length; i++)
            {
                m_texSunny[i].alpha = Mathf.MoveTowards(m_texSunny[i].alpha, 0, changeSpeed * Time.deltaTime);
            }
            if (m_texHalloween[0].alpha >= .99f)
            {
                break;
            }
            yield return new WaitForEndOfFrame();
        }
    }
    /// <summary>
    /// Alphas drop to 0 before the check, so the loop ends in its first frame.
    /// </summary>
    IEnumerator Sunny_to_Halloween()
    {
        while (true)
        {
            for (int i = 0; i < m_texHalloween.Length; i++)
            {
                m_texHalloween[i].alpha = 0f;
            }
            if (m_texHalloween[0].alpha <= .1f)
            {
                break;
            }
            yield return new WaitForEndOfFrame();
        }
    }
    #endregion
    /// <summary>
    /// Summer has no fade; the image is shown or hidden at once.
    /// </summary>
    void _summer(bool show)
    {
        ImageSummer.gameObject.SetActive(show);
    }
    void Update()
    {
        // A new selection is handled once: the cached type is updated first so that later frames
        // do not repeat the transition.
        if (_currentType != NewMenuData.Instance.m_mainInterfaceWeather)
        {
            _currentType = NewMenuData.Instance.m_mainInterfaceWeather;
            _manager.ChangeState(_currentType.ToString());

            // The rain cycle was started with a string name, so it can be stopped with the same
            // name. CancelInvoke drops the repeating RainyDuration, which is restarted only when
            // the new weather is Rainy.
            StopCoroutine("RainyEnumerator");
            CancelInvoke();
            if (_currentType == WeatherType.Rainy)
            {
                InvokeRepeating("RainyDuration", 0f, m_totalDuration);
            }
            // NewYear and Background_1 hide the fixed cloud and clear leftover rain and sun
            // textures at once, in addition to their own fades.
            if (_currentType == WeatherType.NewYear || _currentType == WeatherType.BackGround_1)
            {
                m_objFixedCloude.SetActive(false);
                for (int i = 0; i < m_texRainy.Length; i++)
                {
                    if (m_texRainy[i].alpha != 0)
                    {
                        m_texRainy[i].alpha = 0f;
                    }
                }
                for (int i = 0; i < m_texSunny.Length; i++)
                {
                    if (m_texSunny[i].alpha != 0)
                    {
                        m_texSunny[i].alpha = 0f;
                    }
                }
            }
        }

        if (_manager != null)
        {
            // Each frame the current state gets its own update, after any transition above, so a
            // newly entered state is updated in the same frame.
            _manager.UpdateState();
        }
    }

    /// <summary>
    /// Called by InvokeRepeating every m_totalDuration seconds; it starts the cycle only while the
    /// cached type is Rainy.
    /// </summary>
    void RainyDuration()
    {
        if (_currentType == WeatherType.Rainy)
        {
            StartCoroutine("RainyEnumerator");
        }
    }
    /// <summary>
    /// Each pass waits m_rainyDuration, then moves the manager to Rainbow, then Sunny, then back to
    /// Rainy. _currentType stays Rainy throughout, so Update does not see a change and does not
    /// cancel the cycle. The loop runs only while m_rainy is set.
    /// </summary>
    IEnumerator RainyEnumerator()
    {
        while (m_rainy)
        {
            yield return new WaitForSeconds(m_rainyDuration);
            _manager.ChangeState(WeatherType.Rainbow.ToString());
            yield return new WaitForSeconds(m_rainbowDuration);
            _manager.ChangeState(WeatherType.Sunny.ToString());
            yield return new WaitForSeconds(m_sunyDuration);
            _manager.ChangeState(WeatherType.Rainy.ToString());
        }
    }
    #endregion
}
/// <summary>
/// Keeps named weather states and the single current one; transitions always run the old state's
/// exit before the new state's enter.
/// </summary>
public class WeatherManager
{
    WeatherObject currentState;
    Dictionary<string, WeatherObject> dic = new Dictionary<string, WeatherObject>();
    /// <summary>
    /// The first state registered under a name is kept; later ones with the same name are ignored.
    /// </summary>
    public void Region(string stateName, WeatherObject state)
    {
        if (!dic.ContainsKey(stateName))
        {
            dic.Add(stateName, state);
        }
    }

    /// <summary>
    /// 设置默认状态
    /// </summary>
    /// <param name="stateName"></param>
    public void SetDefault(string stateName)
    {
        // An unknown name leaves the current state unchanged, and for a known name no exit is
        // called on a previous state.
        if (dic.ContainsKey(stateName))
        {
            currentState = dic[stateName];
            currentState.EnterState();
        }
    }

    /// <summary>
    /// 切换到指定状态
    /// </summary>
    /// <param name="stateName"></param>
    public void ChangeState(string stateName)
    {
        // Changing to the current state does nothing, so repeat requests do not restart its enter
        // coroutines.
        if (currentState == dic[stateName])
        {
            return;
        }
        if (dic.ContainsKey(stateName))
        {
            // With no current state yet the request is dropped, so SetDefault must run before any
            // change.
            if (currentState != null)
            {
                currentState.ExitState();
                currentState = dic[stateName];
                currentState.EnterState();
            }
        }
    }

    /// <summary>
    /// 更新某状态
    /// </summary>
    public void UpdateState()
    {
        if (currentState != null)
        {
            currentState.UpdateState();
        }
    }
}
/// <summary>
/// Base for each weather state; it keeps the manager that owns it and must provide enter, exit and
/// per-frame update steps.
/// </summary>
public abstract class WeatherObject
{
    protected WeatherManager wm;
    public WeatherObject(WeatherManager _wm)
    {
        wm = _wm;
    }

    public abstract void EnterState();
    public abstract void ExitState();
    public abstract void UpdateState();
}
