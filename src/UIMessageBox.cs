/*
 * Message-box layer that scales and fades in when presented and reports the user's choice through
 * an int callback: 0 for Cancel, 1 for Confirm, or any value via Return. Closing goes through
 * UISystem.DestroyMessageBox. Load hides the box (zero scale, transparent mask), Present animates
 * it in and calls OnEnter when the tween ends, and Destroy animates it out before destroying the
 * GameObject.
 */
using System;
using UnityEngine;

public class UIMessageBox : UILayer
{
    /// <summary>
    /// The results Cancel and Confirm report, under the names the boxes' callers use.
    /// </summary>
    public enum BoxState { Cancel = 0, Confirm = 1 }
    public enum BoxResult { Cancel = 0, OK = 1 }
    public enum ResultButtonType { Cancel = 0, Confirm = 1 }

    public override Type type
    {
        get { return Type.MessageBox; }
    }

    public UILayer.ZOrder zOrder { get; set; }

    public override bool inited
    {
        get { return true; }
    }

    /// <summary>
    /// When true, the callback fires right after destruction is requested; when false, it is passed
    /// to DestroyMessageBox to run after teardown. Either close path resets the flag to true.
    /// </summary>
    public bool ImmediatelyCallback { get; set; } = true;

    public UIWidget mask;
    /// <summary>
    /// Mask alpha captured in OnLoad, so OnPresent can fade back to it.
    /// </summary>
    protected float origin_alpha = 1;
    public GameObject scaleRoot;

    public const float FadeInOutTime = 0.1f;

    public void Load(UISystem.Navigation op)
    {

        if(GetComponent<UIAnchor>() != null)
        {
            DestroyImmediate(GetComponent<UIAnchor>());
        }
        
            OnLoad(op);

        resetSprite = op.resetSprite;
        if (op.startLoading)
            UISystem.Instance.StartLoading(base.gameObject);
    }

    public virtual void Destroy(Action onFinished)
    {
        // The destroyed flag makes repeated calls no-ops, so OnUnload and the exit tween run once.
        if (destroyed)
            return;

        destroyed = true;
        OnUnload();

        if (scaleRoot == null)
            scaleRoot = gameObject;

        if (mask)
            TweenAlpha.Begin(mask.gameObject, FadeInOutTime, 0f);
        // Shrinks to a tenth of full size over FadeInOutTime, then destroys the GameObject and
        // invokes onFinished.
        TweenScale.Begin(scaleRoot, FadeInOutTime, new Vector3(0.1f, 0.1f, 0.1f)).onFinished = delegate (UITweener tweener) {
            Destroy(this.gameObject);
            onFinished();
            };
    }
    public void Present(UISystem.Navigation op)
    {
        // The z offset is the numeric value of zOrder.
        transform.localPosition = new Vector3(0, 0, (int)zOrder);
        OnPresent();
    }

	protected virtual void OnLoad(UISystem.Navigation op) {
		if( scaleRoot == null )
			scaleRoot = gameObject;
		scaleRoot.transform.localScale = Vector3.zero;

		if( mask )
		{
			origin_alpha = mask.alpha;
			mask.alpha = 0f;
		}
	}

    protected virtual void OnUnload()
    {
    }

    protected virtual void OnPresent()
    {
        if (scaleRoot == null)
            scaleRoot = gameObject;

        if (mask)
        {
            TweenAlpha.Begin(mask.gameObject, FadeInOutTime, origin_alpha);
        }
        TweenScale.Begin(scaleRoot, FadeInOutTime, Vector3.one).onFinished = delegate (UITweener tweener) {
            // The handler is cleared once it fires, so OnEnter runs a single time for this tween.
            tweener.onFinished = null;
            OnEnter();
        };
    }

    protected virtual void OnEnter()
    {
    }

    protected System.Action<int> m_pfunCallback;

	public void SetCallback(System.Action<int> cb, bool immediately)
	{
        ImmediatelyCallback = immediately;
        m_pfunCallback = cb;
	}

    public void SetCallback(System.Action<int> cb)
    {
        m_pfunCallback = cb;
    }

    /// <summary>
    /// Each close path checks destroyed first and clears the callback after use, so the callback
    /// receives one result per close.
    /// </summary>
    public virtual void Cancel()
    {
        if (destroyed)
            return;

        if (ImmediatelyCallback)
        {
            UISystem.Instance.DestroyMessageBox(gameObject, null);
            if (m_pfunCallback != null)
                m_pfunCallback(0);
            m_pfunCallback = null;
        }
        else
        {
            ImmediatelyCallback = true;
            UISystem.Instance.DestroyMessageBox(gameObject, () =>
            {
                if (m_pfunCallback != null)
                    m_pfunCallback(0);
                m_pfunCallback = null;
            });
        }
    }

    public virtual void Confirm()
    {
        if (destroyed)
            return;

        if (ImmediatelyCallback)
        {
            UISystem.Instance.DestroyMessageBox(gameObject, null);
            if (m_pfunCallback != null)
                m_pfunCallback(1);
            m_pfunCallback = null;
        }
        else
        {
            ImmediatelyCallback = true;
            UISystem.Instance.DestroyMessageBox(gameObject, () =>
            {
                if (m_pfunCallback != null)
                    m_pfunCallback(1);
                m_pfunCallback = null;
            });
        }
    }

	protected virtual void Return( int ret )
	{
        if (destroyed)
            return;

		if (ImmediatelyCallback) {
			UISystem.Instance.DestroyMessageBox(gameObject, null);
			if (m_pfunCallback != null)
				m_pfunCallback (ret);
			m_pfunCallback = null;
		} else {
			ImmediatelyCallback = true;
			UISystem.Instance.DestroyMessageBox(gameObject, () => {
				if (m_pfunCallback != null)
					m_pfunCallback (ret);
				m_pfunCallback = null;
			});
		}
	}
}
