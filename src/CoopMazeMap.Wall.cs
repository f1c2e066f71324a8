/*
 * A wall segment whose blocking state is simply whether its object is active. Init hides it, and
 * CoopMazeMap.Init turns it on from the map data.
 */
using UnityEngine;

public partial class CoopMazeMap
{
    public class Wall : MonoBehaviour
    {
        public UISprite sprite { get; protected set; }
        public bool block { get { return gameObject.activeSelf; } }

        public void Init(int x, int y, bool vert)
        {
            sprite = GetComponentInChildren<UISprite>();
            sprite.depth = vert ? 1 : (y * WIDTH + x + 2);
            gameObject.SetActive(false);
        }
    }
}
