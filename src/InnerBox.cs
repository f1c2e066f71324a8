/*
 * Turns presses on a UI box into clicks on 3D city items, and drags into camera rotation. OnPress
 * raycasts from the city's world camera against the "World" layer and takes the InnerItem on the
 * hit collider or its parent. It keeps that item until release, while OnDrag flags the gesture and
 * rotates the camera.
 */
using UnityEngine;

public class InnerBox : MonoBehaviour
{
    public InnerCameraMotion _motion;
    public InnerCity _city;

    bool isDrag;
    Camera _worldCamera;

    InnerItem item;
    void OnPress(bool isPress)
    {

        if (_worldCamera == null)
        {
            _worldCamera = _city._worldCamera;

        }
        if (item == null)
        {
            RaycastHit hit;
            if (!Physics.Raycast(_worldCamera.ScreenPointToRay(Input.mousePosition), out hit, 9999f, 1 << LayerMask.NameToLayer("World")))
            {
                // A miss on release still clears the drag flag.
                if (!isPress)
                    isDrag = false;
                return;
            }
            item = hit.collider.GetComponent<InnerItem>() == null ? hit.collider.transform.parent.GetComponent<InnerItem>() : hit.collider.GetComponent<InnerItem>();
        }
        if (isPress)
        {
            if (isDrag)
                return;
            item.OnPointerDown();
        }
        else
        {
            // A drag ends without a click.
            if (isDrag)
            {
                item.OnPointerUp();
                item = null;
                isDrag = false;
            }
            else
            {
                // Without a drag, the release clicks the item before releasing it. item is cleared
                // so the next press raycasts anew.
                item.OnPointerClick();
                item.OnPointerUp();
                item = null;
            }
        }
    }

    void OnClick()
    {
        Debug.Log("Click UI");
    }
    void OnDrag(Vector2 delta)
    {
        isDrag = true;
        _motion.DragCamera(delta);
    }
}
