/*
 * Shows whose turn it is and the round number, in one of two ways. If a notice texture is
 * assigned, Switch plays a console notice: a sprite-sheet texture loaded by id, played frame by
 * frame in FixedUpdate, plus two particle effects. Otherwise Switch sets the round label and lets
 * Update move the position value between 0 and 1, and SampleIconPosition turns that value into sun
 * and moon positions on a half circle. DestroyNotice fades the notice texture and destroys the
 * second effect.
 */
using UnityEngine;

public class RoundIndicator : MonoBehaviour
{
    public bool TargetControlSide { get; set; }
    public float m_fRollingSpeed = 3;

    public UILabel m_pobjLabelRound;

    public UISprite m_pobjSpriteSun;
    public UISprite m_pobjSpriteMoon;

    /// <summary>
    /// Radius of the sun's orbit, taken once from the sun's starting distance to the local origin.
    /// </summary>
    private float m_fRadius;
    /// <summary>
    /// Ranges from 0 to 1 and stays clamped there.
    /// </summary>
    private float position;
    private bool rolling;
    private bool inited;

    public UITexture m_noticeAnim;
    const int m_nTotalFrame = 64;
    int m_nCurFrame = -11;
    bool m_bPlayAnim;
    GameObject m_objEffect;

    void Start()
    {
        Init();
    }

    void Init()
    {
        if (inited)
        {
            return;
        }
        inited = true;

        rolling = false;
        position = 0; 

        if (m_pobjSpriteSun)
        {
            m_fRadius = Vector3.Distance(m_pobjSpriteSun.transform.localPosition, Vector3.zero);
        } 
    }

    /// <summary>
    /// In the notice mode, true becomes the "me" id and false becomes "opp", and the round label is
    /// set later by the notice. The rolling mode calls Init first, because Switch may run before
    /// Start.
    /// </summary>
    public void Switch(bool controlSide, int round)
    {
        if (m_noticeAnim)       // new round notice
        {
            ShowNoticeInConsole(controlSide ? "me" : "opp", round, null);
        }
        else                    // old round notice
        {
            Init();
            m_pobjLabelRound.text = round.ToString();
            TargetControlSide = controlSide;
            rolling = true;
        }
    }

    void Update()
    {
        if (!rolling)
        {
            return;
        }

        // Rolling moves toward 1, or toward 0 when TargetControlSide is true. At speed 3 a full
        // swing takes about a third of a second, and it stops at whichever end it reaches.
        float delta = m_fRollingSpeed;
        if (TargetControlSide)
            delta *= -1;

        position += delta * Time.deltaTime;

        if (position > 1)
        {
            rolling = false;
            position = 1;

        }
        else if (position < 0)
        {
            rolling = false;
            position = 0;
        }

        SampleIconPosition();
    }

    void SampleIconPosition()
    {
        if (!m_pobjSpriteSun)
        { return; }

        // Both icons start from straight down and turn about z. At position 0 the sun is at (0,
        // -r) and the moon is turned 180 degrees to (0, r). At position 0.5 both are turned 90
        // degrees and meet at the same side point.
        Vector3 origin = new Vector3(0, -1, 0);

        Quaternion rotSun = Quaternion.Euler(0, 0, position * 180);
        Quaternion rotMoon = Quaternion.Euler(0, 0, (1 - position) * 180);

        Vector3 posSun = rotSun * origin * m_fRadius;
        Vector3 posMoon = rotMoon * origin * m_fRadius;

        m_pobjSpriteSun.transform.localPosition = posSun;
        m_pobjSpriteMoon.transform.localPosition = posMoon;
    }

    /// <summary>
    /// The id "start" maps to "play" for the texture and the dot effect, but the second effect uses
    /// the id unchanged. onFinish is passed to NextTick with a delay argument of 2 once that second
    /// effect exists.
    /// </summary>
    public void ShowNoticeInConsole(string id, int round, System.Action onFinish)
    {
        ResourceSystem.LoadAsync("Console/effects/SequenceFrame/FightNotice_" + (id == "start" ? "play" : id), (asset) =>
        {
            m_noticeAnim.mainTexture = asset as Texture;
        });

        Effect.CreateConsoleEffect("Particles/EF/005_zhandoufenjiexian_dian_" + (id == "start" ? "play" : id), transform, effect =>
        {
            effect.transform.localScale = UISystem.Instance.uniformScale;
            effect.transform.localPosition = new Vector3(0, 0, -150);
        });

        Effect.CreateConsoleEffect ("Particles/EF/005_zhandoufenjiexian_" + id, transform, effect =>
			{
				m_objEffect = effect.gameObject;
				effect.transform.localScale = UISystem.Instance.uniformScale;
				effect.transform.localPosition = new Vector3 (-70, -3, -10);
				GameClient.Instance.NextTick (onFinish, 2);
			});

        GameClient.Instance.NextTick(() =>
        {
            // Unity's overloaded bool on this is false once the component is destroyed, so a
            // delayed callback does nothing after teardown.
            if (!this)
            {
                return;
            }

            m_noticeAnim.gameObject.SetActive(m_bPlayAnim = true);
            // The value is set to -1 so that the first FixedUpdate increment shows frame 0.
            m_nCurFrame = -1;
            m_pobjLabelRound.text = round.ToString();
        }, 0.2f);


    }

    void FixedUpdate()
    {
        if (!m_bPlayAnim)
        {
            return;
        }
        // The sheet is 8 by 8 frames, advanced one per fixed step. Frame 9 gives x = 1/8 and y = 1
        // - 1/8 = 0.875. After frame 63 the texture is hidden and playback stops.
        if (++m_nCurFrame < m_nTotalFrame)
        {
            Rect rect = m_noticeAnim.uvRect;
            rect.x = (m_nCurFrame % 8) / 8.0f;
            rect.y = 1 - (m_nCurFrame / 8) / 8.0f;
            m_noticeAnim.uvRect = rect;
        }
        else
        {
            m_noticeAnim.gameObject.SetActive(m_bPlayAnim = false);
        }
    }

    /// <summary>
    /// Fades the notice texture to alpha 0 over 0.1 seconds, and destroys the effect saved from
    /// ShowNoticeInConsole if it still exists.
    /// </summary>
    public void DestroyNotice()
    {
        if (m_noticeAnim.enabled)
        {
            TweenAlpha.Begin(m_noticeAnim.gameObject, 0.1f, 0f);
        }

        if (m_objEffect)
        {
            Destroy(m_objEffect);
        }
    }
}
