/*
 * Hands every cloud found under the clouds parent the shared position parent and Y curve once at
 * start. It then spins the main button background every frame, at a speed whose sign
 * ChangeRotateDirection sets at random.
 */
using UnityEngine;

public class MainInterfaceAnim : MonoBehaviour {

	public Transform m_tranCloudsParent;
	public AnimationCurve m_cloudsRandomYCurve;
	public Transform m_tranMainBtnBG;

	// Use this for initialization
	void Start () {
		Transform posParent = m_tranCloudsParent.Find("CloudsPos");
		CloudPlayer[] allCloud = m_tranCloudsParent.GetComponentsInChildren<CloudPlayer>(true);
		if(allCloud == null)
		{
			return;
		}

		int count = allCloud.Length;
		while(--count > -1)
		{
			allCloud[count].Init(posParent, m_cloudsRandomYCurve);
		}
	}

    float speed = 1.7f;

    public void ChangeRotateDirection()
    {
        speed = 1.7f * (Random.Range(10, -10) > 0 ? 1 : -1);
    }

	// Update is called once per frame
	void Update () {
		m_tranMainBtnBG.Rotate(Vector3.forward, speed * Time.deltaTime);
    }
}
