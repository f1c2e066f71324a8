/*
 * Plays a visual effect backed by a ParticleSystem or a UISpriteAnimation, plus a sound looked up
 * by the object's name. The static Create methods load a prefab asynchronously, instantiate it
 * (following reference prefabs), and call Play. Update fires the trigger callback at
 * m_fTriggerTime and the completion callback at m_fPreparation, and finishes the effect when the
 * particles stop or the animation ends. Stop either deactivates the object for reuse or destroys
 * it.
 */
using UnityEngine;

public class Effect : MonoBehaviour
{
    /// <summary>
    /// Receives null when the prefab fails to load.
    /// </summary>
    public delegate void OnEffectCreate(Effect effect);

    public float m_fTriggerTime;
    /// <summary>
    /// Seconds before the completion callback fires; zero or less turns off the timed call, leaving
    /// OnFinished to make it.
    /// </summary>
    public float m_fPreparation = 0.5f;
    public Vector3 m_vec3Scale = Vector3.one;
    public bool uniformScaleForParticle = true;
    public bool doNotDestory { get; set; }

    public float duration { get; protected set; }
    public bool loop { get; protected set; }
    public ParticleSystem m_pobjParticleSystem { get; protected set; }

    public bool m_bReference;
    public GameObject m_pobjRefrencePrefab;

    private UISpriteAnimation m_pobjSpriteAnim;

    protected bool playing = false;
    protected bool hasCallbacked = false;
    protected System.Action m_pfunCallback;

    protected bool hasTriggered = false;
    protected System.Action m_pfunTrigger;

    protected float fstartTime;

    protected bool inited = false;

    public void Play()
    {
        // Create calls Play and Unity's Start calls it again; this guard makes the second call a
        // no-op.
        if(inited) return;
        gameObject.SetActive(true);

        inited = true;
        playing = true;
        hasCallbacked = false;
        hasTriggered = false;

        m_pobjSpriteAnim = GetComponentInChildren<UISpriteAnimation>();
        m_pobjParticleSystem = GetComponent<ParticleSystem>();
        if(m_pobjParticleSystem == null)
            m_pobjParticleSystem = GetComponentInChildren<ParticleSystem>();

        if(m_pobjParticleSystem != null)
        {
            // Stopping first makes the system, children included, restart from the beginning.
            m_pobjParticleSystem.Stop(true);
            m_pobjParticleSystem.Play(true);

            loop = m_pobjParticleSystem.loop;
            duration = m_pobjParticleSystem.duration;
        }
        else if(m_pobjSpriteAnim != null)
        {
            loop = m_pobjSpriteAnim.loop;
            // For example, 12 frames at 24 fps gives 0.5 seconds.
            duration = m_pobjSpriteAnim.frames / (float)m_pobjSpriteAnim.framesPerSecond;
        }

        fstartTime = Time.time;


        // The sound is loaded from "Sound/S" plus the object name; if no such asset exists, no
        // sound plays.
        ResourceSystem.LoadAsync("Sound/S" + name, delegate (Object asset)
        {
            if(asset == null)
                return;
            AudioSystem.PlaySoundEffect(asset as AudioClip, gameObject);
        });
    }

    public void Stop()
    {
        if(!playing)
            return;
        playing = false;

        // Dropping both callbacks keeps a reused instance from firing stale ones.
        m_pfunTrigger = null;
        m_pfunCallback = null;

        // A kept object is only deactivated, and inited is reset so Play can run again.
        if(doNotDestory)
        {
            gameObject.SetActive(false);
            inited = false;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    protected void Start()
    {
        Play();

        if(m_pobjParticleSystem != null)
        {
            // On any layer other than World, the scale is reset, switched to the UI's uniform
            // scale if the particles' world x scale is not 1, and the object is moved 50 units
            // back along local z.
            if(gameObject.layer != LayerMask.NameToLayer("World"))
            {
                transform.localScale = Vector3.one;
                if(!Mathf.Approximately((m_pobjParticleSystem.transform.lossyScale).x, (float)1.0f))
                {
                    transform.localScale = UISystem.Instance.uniformScale;
                }
                Vector3 vPos = transform.localPosition;
                vPos.z -= 50;
                transform.localPosition = vPos;
            }
        }
        else
        {
            if(gameObject.layer != LayerMask.NameToLayer("World"))
            {
                transform.localScale = m_vec3Scale;
            }
            else
            {
                // On the World layer, sprite effects are tilted -30 degrees on x and shrunk to
                // 0.006 of m_vec3Scale.
                transform.localEulerAngles = new Vector3(-30, 0, 0);
                transform.localScale = m_vec3Scale * 0.006f;
                if(m_pobjSpriteAnim != null)
                {
                    m_pobjSpriteAnim.transform.localPosition = Vector3.zero;
                }
            }
        }
    }

    public void SetCallback(System.Action cb)
    {
        m_pfunCallback = cb;
    }

    public void SetTrigger(System.Action cb)
    {
        m_pfunTrigger = cb;
    }

    private void OnFinished()
    {
        // Fires the callback only if the timer in Update has not already fired it.
        if(m_pfunCallback != null && !hasCallbacked)
            m_pfunCallback();
        Stop();
    }

    private void Update()
    {
        // Seconds since Play.
        float fCurtime = (Time.time - fstartTime);
        if(!hasTriggered && m_fTriggerTime > 0 && fCurtime >= m_fTriggerTime)
        {
            hasTriggered = true;
            if(m_pfunTrigger != null)
                m_pfunTrigger();
            m_pfunTrigger = null;
        }
        if(!hasCallbacked && m_fPreparation > 0 && fCurtime >= m_fPreparation)
        {
            hasCallbacked = true;
            if(m_pfunCallback != null)
                m_pfunCallback();
            m_pfunCallback = null;
        }

        if(m_pobjParticleSystem != null && m_pobjParticleSystem.isStopped)
        {
            OnFinished();
            // This return stops OnFinished from running twice in one frame when both a particle
            // system and an animation are present.
            return;
        }
        if(m_pobjSpriteAnim != null && !m_pobjSpriteAnim.isPlaying)
        {
            OnFinished();
        }
    }

    private static Effect Create(Object prefab, Transform parent)
    {
        var effectObject = Instantiate(prefab) as GameObject;
        effectObject.name = prefab.name;
        if(parent)
        {
            Transform trans = effectObject.transform;
            // The scale stays zero until Start sets it when the object is parented.
            trans.localScale = Vector3.zero;
            trans.parent = parent;
            trans.localPosition = Vector3.zero;
            trans.localRotation = Quaternion.identity;
        }
        var effect = effectObject.GetComponent<Effect>();
        if(effect == null)
        {
            effect = effectObject.AddComponent<Effect>();
        }
        else if(effect.m_bReference)
        {
            // A reference prefab swaps in its target and recurses, so chained references resolve
            // to the first prefab that is not a reference.
            prefab = effect.m_pobjRefrencePrefab;
            DestroyImmediate(effectObject);
            return Create(prefab, parent);
        }
        return effect;
    }

    private static Effect Create(Object prefab)
    {
        return Create(prefab, null);
    }

    public static void Create(string effectName, OnEffectCreate cb)
    {
        ResourceSystem.LoadAsync("Effects/" + effectName, delegate (Object prefab)
        {
            if(prefab == null)
            {
                // cb is called here without a null check, so this overload requires a callback.
                cb(null);
                return;
            }

            var effect = Create(prefab);
            effect.Play();
            cb(effect);
        });
    }

    public static void CreateConsoleEffect(string effectName, Transform parent, OnEffectCreate cb)
    {
        ResourceSystem.LoadAsync("Console/effects/" + effectName, delegate (Object prefab)
        {
            if(prefab == null)
            {
                cb(null);
                return;
            }

            var effect = Create(prefab, parent);
            effect.Play();
            if(cb != null)
            {
                cb(effect);
            }
        });
    }
}
