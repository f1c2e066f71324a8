/*
 * Fades a widget in and out along m_ShinyCurve while spinning it from a random angle at a rising
 * speed. Play ignores calls until one second after the fade finishes. Setting m_bPlayNow triggers
 * Play on the next Update and clears the flag.
 */
using UnityEngine;

public class StarPlayer : MonoBehaviour {
	// 新手引导点击空白处文字显示效果
	public AnimationCurve m_ShinyCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 8f), new Keyframe(0.3f, 1f), new Keyframe(0.7f, 1f), new Keyframe(1f, 0f, -8f, 0f));
	public float m_fDuration = 1.5f;
	public float m_fStartRotateSpeed = 30f;
	public float m_fRotateSpeedUp = 5f;
	public bool m_bPlayNow = false;
	private bool m_bIsPlaying = false;
	private float m_fRotateSpeed;
	// Use this for initialization
	void Start () {
		GetComponent<UIWidget>().alpha = 0f;
	}
	
	public void Play()
	{
		if(m_bIsPlaying)
		{
			return;
		}

		m_bIsPlaying = true;
		m_fRotateSpeed = m_fStartRotateSpeed;

		transform.localEulerAngles = new Vector3(0,0,Random.Range(0f,360f));

		TweenAlpha tween = TweenAlpha.Begin(gameObject, m_fDuration, 1f);
		tween.animationCurve = m_ShinyCurve;
		tween.onFinished = delegate(UITweener t){
			GameClient.Instance.NextTick(delegate(){
				m_bIsPlaying = false;
			},1f);
		};
	}
	
	// Update is called once per frame
	void Update () {
		if(m_bIsPlaying)
		{
			transform.Rotate(Vector3.forward, m_fRotateSpeed * Time.deltaTime);
			// The speed grows by m_fRotateSpeedUp each frame, not each second; at the defaults, 60
			// frames raise it from 30 to 330 degrees per second.
			m_fRotateSpeed += m_fRotateSpeedUp;
		}
		if(m_bPlayNow)
		{
			m_bPlayNow = false;

			Play();
		}
	}
}
