/*
 * Rotates Target about its Y axis by horizontal drag, then calls updateUI if set.
 */
using UnityEngine;

public class InnerCameraMotion : MonoBehaviour
{

    public Transform Target;

    public float rotateSpeed;

    public float leftX;

    public float rightX;

    public System.Action updateUI;

    public void DragCamera(Vector2 delta)
    {
        float  posY = Target.localEulerAngles.y - delta.x * Time.deltaTime * rotateSpeed;
        // With rotateSpeed 10, delta.x 30 and deltaTime 0.02, the turn is 6 degrees, clamped to
        // leftX..rightX.
        posY = Mathf.Clamp(posY, leftX, rightX);
        Target.localEulerAngles = new Vector3(0,posY,0);
        if (updateUI != null)
            updateUI();
    }

 
}
