/*
 * Fills two MaterialContract slots with user card ids, hiding the second slot's object whenever
 * its id is empty.
 */
using UnityEngine;

public class MateriaSellItem : MonoBehaviour
{
	public MaterialContract m1;

	public MaterialContract m2;

	public void init(string id1, string id2)
	{
		m1.GetComponent<MaterialContract>().SetCard(id1);
		if (id2 == string.Empty)
		{
			m2.gameObject.SetActive(false);
		}
		else
		{
			m2.GetComponent<MaterialContract>().SetCard(id2);
		}
	}

	private void Start()
	{
	}

	private void Update()
	{
	}
}
