/*
 * Holds a wall sprite whose object Show switches on or off.
 */
using LitJson;
using UnityEngine;


public class MazeWall : MonoBehaviour
{
    public UISprite m_pobjSprite;

    private void Show (bool show)
    {
        m_pobjSprite.gameObject.SetActive(show);
    }
}
