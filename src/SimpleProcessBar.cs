/*
 * Scales a bar's front image along one axis to show a fraction; for example, 0.4 with MaxLength
 * 200 sets the scale to 80.
 */
using UnityEngine;

public class SimpleProcessBar : MonoBehaviour
{
    public bool IsVertical;
    public float MaxLength;

    public Transform FrontBackground;

    // Use this for initialization
    void Start()
    {
        // Falls back to this object's own transform when no front image is assigned.
        if (FrontBackground == null)
        {
            FrontBackground = GetComponent<Transform>();
        }
    }

    public void SetProcess(float _process)
    {
        float length = _process * MaxLength;
        Vector3 scale = FrontBackground.localScale;
        if (IsVertical)
        {
            scale.y = length;
        }
        else
        {
            scale.x = length;
        }
        FrontBackground.localScale = scale;
    }
}
