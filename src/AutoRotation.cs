/*
 * Spins the object each frame, adding m_fASpeed degrees per second times movement to its local
 * Euler angles.
 */
using UnityEngine;

public class AutoRotation : MonoBehaviour
{
    public float m_fASpeed = 180.0f;
    public Vector3 movement = Vector3.up;

    void Update()
    {
        Vector3 eulerAngles = this.transform.localEulerAngles;
        eulerAngles += m_fASpeed * this.movement * Time.deltaTime;

        this.transform.localEulerAngles = eulerAngles;
    }
}
