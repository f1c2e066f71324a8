/*
 * A message box that slides in from the right with a TweenPosition and accepts a click only after
 * the slide-in finishes. After a click it slides out to the left, destroys itself and invokes its
 * stored callback with 1. Its content layout is a prefab loaded by name, and Set forwards setter
 * calls to that content.
 */
using UnityEngine;

public class Slider_MsgBox : UIMessageBox
{
	public TweenPosition m_pobjMessageBox;

	public GameObject m_pobjContent;

	private bool m_bSliderIn;

	public event System.Action OnSliderInEvent;

	protected override void OnLoad(UISystem.Navigation op)
	{
		GetComponent<Collider>().enabled = false;
		// Start x is the screen width scaled to a height of 640, plus 350, in integer arithmetic;
		// for example, 1920×1080 gives 1228800 / 1080 = 1137, plus 350 = 1487.
		m_pobjMessageBox.from = new Vector3(Screen.width * 640 / Screen.height + 350, 0.0f, 0.0f);
		m_pobjMessageBox.to = Vector3.zero;
		m_pobjMessageBox.Reset();
		m_pobjMessageBox.enabled = false;
	}

	protected override void OnPresent()
	{
		m_pobjMessageBox.enabled = true;
		m_pobjMessageBox.Reset();
	}

	public void Init()
	{
		if (m_pobjContent != null)
		{
			m_pobjContent.BroadcastMessage("Init", this, SendMessageOptions.DontRequireReceiver);
		}
	}

	public void Init(string strName)
	{
		ResourceSystem.LoadAsync("GUI/CommonWindows/BonusShowBox/Content/" + strName, delegate(Object prefab)
		{
			if (prefab == null)
			{
				return;
			}
			m_pobjContent = (Object.Instantiate(prefab) as GameObject);
			m_pobjContent.transform.parent = m_pobjMessageBox.transform;
			m_pobjContent.transform.localPosition = new Vector3(0.0f, 0.0f, -5.0f);
			m_pobjContent.transform.localScale = Vector3.one;
			// If the content finishes loading before the slide-in, the collider stays disabled so
			// the box cannot be clicked early.
			if (!m_bSliderIn)
			{
				GetComponent<Collider>().enabled = false;
			}
			Init();
		});
	}

	public override void Destroy(System.Action onFinished)
	{
		if (destroyed)
		{
			return;
		}
		destroyed = true;
		OnUnload();
		Object.Destroy(base.gameObject);
		onFinished();
	}

	public void Set(string functionName, object pobjValue)
	{
		// Calls made before the load callback assigns m_pobjContent are dropped. SendMessage here
		// requires a receiver, so a name the content lacks logs a Unity error.
		if (functionName != null && m_pobjContent != null)
		{
			m_pobjContent.SendMessage(functionName, pobjValue);
		}
	}

	private void OnSliderIn()
	{
		m_bSliderIn = true;
		GetComponent<Collider>().enabled = true;
		if (this.OnSliderInEvent != null)
		{
			this.OnSliderInEvent();
		}
		if (m_pobjContent != null)
		{
			m_pobjContent.SendMessage("OnSliderIn", SendMessageOptions.DontRequireReceiver);
		}
	}

	private void OnSliderOut()
	{
		UISystem.Instance.DestroyMessageBox(base.gameObject, null);
		if (m_pfunCallback != null)
		{
			m_pfunCallback(1);
		}
	}

	public void OnClick()
	{
		GetComponent<Collider>().enabled = false;
		m_pobjMessageBox.enabled = true;
		// Mirrors the slide-in; for example, after entering from 1487 the box now moves from 0 to
		// -1487, and the finished tween calls OnSliderOut.
		m_pobjMessageBox.to = -m_pobjMessageBox.from;
		m_pobjMessageBox.from = Vector3.zero;
		m_pobjMessageBox.Reset();
		m_pobjMessageBox.callWhenFinished = "OnSliderOut";
	}
}
