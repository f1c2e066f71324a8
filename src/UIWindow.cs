/*
 * Base for stacked full-screen UI windows: the navigation system calls Load when a window opens,
 * WindowAtop when it becomes the top of the stack, and WindowDown when another window covers it.
 * Subclasses react through the virtual hooks, and Destroy guards against running unload twice.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public abstract class UIWindow : UILayer
{
    public override Type type
    {
        get { return Type.Window; }
    }
    /// <summary>
    /// 当前在栈中的下标 0代表底部
    /// </summary>
    public int Index
    {
        get; protected set;
    }

    public Color exchangeColor { get; set; }
    /// <summary>
    /// 透明模式 可以看到下一层的界面，而不会清除下一层的Sprite 和 大部分变量
    /// 例如在地下城里面  会打开一个 透明的设置界面，可以看到地下城，但是地下城不会刷新
    /// </summary>
    public bool transparent
    {
        get;private set;
    }

    public bool startTransferEffect
    {
        get; private set;
    }
    public void Load(UISystem.Navigation op)
    {
        // Removes any UIAnchor so it no longer acts on this window.
        if (GetComponent<UIAnchor>() != null)
        {
            GameObject.DestroyImmediate(GetComponent<UIAnchor>());
        }
        inited = false;
        isAtop = false;
        // OnLoad runs before the navigation flags are copied, so inside it transparent still holds
        // its earlier value.
        this.OnLoad(op);
        resetSprite = op.resetSprite;
        transparent = op.transparent;
        startTransferEffect = op.startTransferEffect;
        if (op.startLoading)
        {
            UISystem.Instance.StartLoading(gameObject);
        }
        else
        {
            UISystem.Instance.OnNewWindowReady(this);
        }
    }
    public void Destroy()
    {
        // Makes Destroy idempotent: OnUnload runs at most once per instance.
        if (destroyed)
        {
            return;
        }
        destroyed = true;
        OnUnload();
    }
    protected abstract void OnLoad(UISystem.Navigation op);

    protected virtual void OnUnload()
    {

    }
    public bool isTopWindow
    {
        get
        {
            return UISystem.Instance.TopWindow == this;
        }
    }

    public bool isAtop
    {
        get; private set;
    }
    /// <summary>
    /// LoadComplete后将触发此函数
    /// </summary>
    public void WindowAtop(UISystem.Navigation op)
    {
        UIWindow prev = null;
        // Lays out the whole stack. Window 0 sits at z 0. Any later window is placed at z 1000*i
        // and shown only if the window before it is transparent; otherwise it is moved to
        // hidePosition. For windows 0, 1 and 2 with only 1 transparent: 0 is shown, 1 is hidden,
        // and 2 is shown at z 2000.
        UISystem.Instance.EachWindow((i, window) =>
        {
            window.Index = i;
            if (i == 0)
            {
                window.transform.localPosition = new Vector3(0, 0, 1000f * i);
                prev = window;
                window.OnIndexChanged(true);
            }
            else
            {
                //透明的准备位置
                if (prev.transparent)
                {
                    window.transform.localPosition = new Vector3(0, 0, 1000f * i);
                    window.OnIndexChanged(true);
                }
                else
                {
                    window.transform.localPosition = hidePosition;
                    window.OnIndexChanged(false);
                }
            }
            prev = window;
        });
        isAtop = true;
        
        // 如果界面是新创建的，重置面板的状态
        if (op.status == UISystem.Navigation.Status.Create)
        {
            // Turning each UIPanel (inactive ones included) off and back on re-runs its enable
            // logic, which resets panels on a newly created window.
            foreach (var comp in GetComponentsInChildren<UIPanel>(true))
            {
                var c = (comp as Behaviour);
                c.enabled = false;
                c.enabled = true;
            }
        }
        OnAtop(op);
        
        //如果是关闭界面，栈顶界面刷新
        if (op.status == UISystem.Navigation.Status.WindowTop)
        {
            // Stores this window in op.next before OnRefresh, so the hook can read which window is
            // now on top.
            op.next = this;
            OnRefresh(op);
            if (op.startLoading)
            {
                UISystem.Instance.StartLoading(gameObject);
            }
        }
    }
    public void WindowDown(UISystem.Navigation op)
    {
        isAtop = false;
        op.previous = this;
        OnHide(op);
    }



    protected virtual void OnAtop(UISystem.Navigation op)
    {

    }
    protected virtual void OnRefresh(UISystem.Navigation op)
    {

    }
    protected virtual void OnHide(UISystem.Navigation op)
    {

    }

    protected virtual void OnIndexChanged(bool isShow)
    {

    }

    public virtual void OnEscape()
    {
        UISystem.Instance.Backward(this.gameObject);
    }
}
