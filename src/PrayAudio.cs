/*
 * Looks up the attached AudioSource and plays it when init is called.
 */
using UnityEngine;

public class PrayAudio :MonoBehaviour {
	public AudioSource m_objAudio;
	public void init(){
		m_objAudio = GetComponent<AudioSource>();
		m_objAudio.Play();
	}
}
