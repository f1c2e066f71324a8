/*
 * Scrolls the floor strip upward at m_fSpeed units per real second. As each position object in
 * m_pos rises to m_fThreashold, the person is re-parented onto it and an enter effect plays. When
 * the strip reaches local y 1920, the object destroys itself and calls AniOver on the DungeonMain
 * two parents up.
 */
using UnityEngine;

public class AniFloor : MonoBehaviour {
	public GameObject m_objFloors;
	public GameObject m_objperson;

	/// <summary>
	/// Positions are visited in array order; Start places the person on entry 0, and Update
	/// continues from index 1.
	/// </summary>
	public GameObject[] m_pos = new GameObject[19];

	public float m_fSpeed = 320;
	public float m_fThreashold;
	private float m_fSTime;
	private int index = 1;
	private bool m_bFinish;
	
	void Start () {
		m_fSTime = Time.realtimeSinceStartup;
		m_objperson.transform.parent = m_pos[0].transform;
		m_objperson.transform.localScale = Vector3.one;
		m_objperson.transform.localPosition = new Vector3(0,0,0);
	}

	void Update () {
		// Frame time comes from real time, so timeScale does not affect it; the stamp updates
		// before the finish check.
		float fApp = Time.realtimeSinceStartup - m_fSTime;
		m_fSTime = Time.realtimeSinceStartup;
		if (m_bFinish) {
			return;
		}
		// At most one position is taken per frame, even if several have already crossed the
		// threshold.
		if(index < m_pos.Length && m_pos[index].transform.position.y >= m_fThreashold)
		{
			m_objperson.transform.parent = m_pos[index].transform;
			m_objperson.transform.localScale = Vector3.one;
			m_objperson.transform.localPosition = new Vector3(0,0,0);
			Effect.Create("LegionBattle/fx_legionbattle_enter", delegate(Effect effect) {
				if(effect != null)
				{
					effect.transform.parent = m_objperson.transform;
					effect.transform.localScale = new Vector3(0.5f,0.5f,0.5f);
					effect.transform.localPosition = new Vector3(0, 30, 0);
				}
			});
			index++;
		}
		m_objFloors.transform.localPosition = new Vector3(m_objFloors.transform.localPosition.x, m_objFloors.transform.localPosition.y + m_fSpeed * fApp, m_objFloors.transform.localPosition.z);
		if(m_objFloors.transform.localPosition.y >= 1920)
		{
			m_bFinish = true;
			Destroy(gameObject);
			// Destroy takes effect at the end of the frame, so the parent lookup and AniOver call
			// still run.
			transform.parent.transform.parent.GetComponent<DungeonMain>().AniOver();
		}
	}
}
