/*
 * Drifts a cloud widget across a band given by Start, End, Up and Down marker children, looping
 * forever. Init reads the markers only for CurveMove clouds, optionally places the cloud at a
 * random point with its height drawn through the curve, then BeginMove tweens it to End and Reset
 * sends it back to Start after a random pause.
 */
using UnityEngine;

public class CloudPlayer : MonoBehaviour {

    public bool m_bRandomPos = true;
    public CloudType m_cloudType;

    float    m_nStartX;
    float    m_nEndX;
    float    m_nUpY;
    float    m_nDownY;
    float    m_fFastest = 280;
    float    m_fLowest = 720;

    /// <summary>
    /// Maps a uniform random value to a height fraction, shaping how clouds spread between Down and
    /// Up.
    /// </summary>
    AnimationCurve m_randomYCurve;
    bool m_bTestSpeedUp = false;
    int m_nSpeedUpTimes = 10;

    public void Init(Transform posSign, AnimationCurve randomYCurve)
    {
        switch (m_cloudType)
        {
            case CloudType.CurveMove:
                m_randomYCurve = randomYCurve;

                m_nStartX = posSign.Find("Start").localPosition.x;
                m_nEndX = posSign.Find("End").localPosition.x;
                m_nUpY = posSign.Find("Up").localPosition.y;
                m_nDownY = posSign.Find("Down").localPosition.y;
                if (m_bRandomPos)
                {
                    Vector3 pos = transform.localPosition;
                    pos.x = m_nStartX + UnityEngine.Random.Range(0, 1f) * (m_nEndX - m_nStartX);
                    pos.y = m_nDownY + m_randomYCurve.Evaluate(UnityEngine.Random.Range(0, 1f)) * (m_nUpY - m_nDownY);
                    transform.localPosition = pos;
                }
                BeginMove();
                break;
        }
    }

    void BeginMove()
    {
        // Timed callbacks can fire after the object is destroyed; Unity's null check on this stops
        // them there.
        if (!this)
            return;
        Vector3 pos = transform.localPosition;
        // Duration grows from 280 at Up to 720 at Down, so higher clouds drift faster, then
        // shrinks with the distance left: halfway up and a quarter across gives 500 × 0.75 = 375.
        float len = m_fLowest - (pos.y - m_nDownY) / (m_nUpY - m_nDownY) * (m_fLowest - m_fFastest);
        len *= (m_nEndX - pos.x) / (m_nEndX - m_nStartX);
        if (m_bTestSpeedUp)
            len /= m_nSpeedUpTimes;
        pos.x = m_nEndX;
        TweenPosition tp = TweenPosition.Begin(gameObject, len, pos);
        tp.onFinished = Reset;
    }

    void Reset(UITweener t)
    {
        if (!this)
            return;
        Vector3 pos = transform.localPosition;
        pos.x = m_nStartX;
        if (m_bRandomPos)
            pos.y = m_nDownY + m_randomYCurve.Evaluate(UnityEngine.Random.Range(0, 1f)) * (m_nUpY - m_nDownY);
        transform.localPosition = pos;
        // The pause before the next pass is random, up to 3 for random-position clouds, which also
        // get a small tilt, and up to 25 otherwise.
        float before = 25;
        if (m_bRandomPos)
        {
            before = 3;
            transform.localEulerAngles = new Vector3(UnityEngine.Random.Range(-5f, 5f), UnityEngine.Random.Range(-5f, 5f), UnityEngine.Random.Range(-2f, 2f));
        }
        before = UnityEngine.Random.Range(0, before);
        if (m_bTestSpeedUp)
            before /= m_nSpeedUpTimes;
        GameClient.Instance.NextTick(BeginMove, before);
    }
}
