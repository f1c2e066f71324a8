/*
 * Turns the four child buttons Left, Right, Up and Down into direction clicks. NGUI's
 * UIButtonMessage calls OnClickIndicator with the clicked object, which is matched to a Direction
 * by array position and sent up the hierarchy as OnClickHeroMove.
 */
using UnityEngine;

public partial class CoopMazeMap
{
    public class MoveIndicator : MonoBehaviour
    {
        /// <summary>
        /// Slot order follows Direction's values, which Show relies on when it casts a Direction to
        /// an index.
        /// </summary>
        private UIButtonMessage[] vecDirects = new UIButtonMessage[4];

        public void Init()
        {
            vecDirects[0] = transform.Find("Left").gameObject.AddComponent<UIButtonMessage>();
            vecDirects[1] = transform.Find("Right").gameObject.AddComponent<UIButtonMessage>();
            vecDirects[2] = transform.Find("Up").gameObject.AddComponent<UIButtonMessage>();
            vecDirects[3] = transform.Find("Down").gameObject.AddComponent<UIButtonMessage>();
            for (int i = 0; i < 4; ++i)
            {
                vecDirects[i].target = gameObject;
                vecDirects[i].functionName = "OnClickIndicator";
            }
        }

        private void OnClickIndicator(GameObject obj)
        {
            // Clicks are ignored while the local hero is moving, fighting or dead.
            if (!GetComponentInParent<CoopMazeMap>().me.canMove)
            {
                return;
            }
            for (int i = 0; i < 4; ++i)
            {
                if (vecDirects[i].gameObject == obj)
                {
                    SendMessageUpwards("OnClickHeroMove", (Direction)i, SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        public void Show(Direction direct, bool show)
        {
            vecDirects[(int)direct].gameObject.SetActive(show);
        }
    }
}
