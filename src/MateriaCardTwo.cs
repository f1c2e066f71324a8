/*
 * Shows one or two materials side by side, both as cards or both as runes, and passes each slot to
 * a PreyCardRune.
 */
using UnityEngine;

public class MateriaCardTwo : MonoBehaviour
{
	public PreyCardRune Materia_1;
	public PreyCardRune Materia_2;

	private void OnClick()
	{
	}

	private void Awake()
	{
		UIPanel panel = base.transform.GetComponent<UIPanel>();
		if (panel != null)
		{
			Destroy(panel);
		}
	}

	public void SetCard(string id_1, string id_2)
	{
		Materia_1.SetCard(id_1);
		// An empty second id hides the second slot, so a single material shows alone.
		if (id_2 == string.Empty)
		{
			Materia_2.gameObject.SetActive(false);
		}
		else
		{
			Materia_2.gameObject.SetActive(true);
			Materia_2.SetCard(id_2);
		}
	}

	public void SetRune(string id_1, string id_2)
	{
		Materia_1.SetRune(id_1);
		if (id_2 == string.Empty)
		{
			Materia_2.gameObject.SetActive(false);
		}
		else
		{
			Materia_2.gameObject.SetActive(true);
			Materia_2.SetRune(id_2);
		}
	}
}
