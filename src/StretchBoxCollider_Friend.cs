/*
 * Keeps the parent's BoxCollider sized to this object's local scale every frame, with y added to
 * the height, and when m_bSetCenter is set it moves the collider's x center to half the width. For
 * example, a scale of 200 by 40 with y of 10 gives a size of 200 by 50 and a center x of 100.
 */
using UnityEngine;

public class StretchBoxCollider_Friend : MonoBehaviour {

    public bool m_bSetCenter = true;
    public float y;
    private BoxCollider objBoxCollider;

    void Start()
    {
        // Start finds the collider once; if the parent has no BoxCollider, Update does nothing.
        Component[] c = gameObject.transform.parent.GetComponents(typeof(Component));

        for (int i = 0; i < c.Length; i++)
        {
            if (c[i] is BoxCollider)
                objBoxCollider = gameObject.transform.parent.GetComponent<BoxCollider>();
        }
    }

    void Update()
    {
        if (objBoxCollider == null)
            return;

        objBoxCollider.size = new Vector3(gameObject.transform.localScale.x, gameObject.transform.localScale.y + y, objBoxCollider.size.z);
        if(m_bSetCenter)
            objBoxCollider.center = new Vector3(gameObject.transform.localScale.x / 2, objBoxCollider.center.y, objBoxCollider.center.z);

    }

}
