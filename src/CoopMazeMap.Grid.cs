/*
 * Each map cell stores its column and row, picks a random floor sprite, and holds at most one Item
 * child built from its Type. Create replaces that child with a new one, Clear removes it, and Next
 * returns the neighbouring cell, or null past the map edge. A Slain cell ignores Create until
 * Clear resets it.
 */
using UnityEngine;

public partial class CoopMazeMap
{
    public class Grid : MonoBehaviour
    {
        public enum Type
        {
            Blank = 1,
            Treasure,
            Elixir,
            Gamble,
            Mob,
            EliteATK,
            EliteHP,
            Boss,
            Slain
        }
        public int x { get; protected set; }
        public int y { get; protected set; }
        /// <summary>
        /// The index is row-major: cell (3, 2) gives 2 * 10 + 3 = 23. CoopMazeMap.Init uses the
        /// same numbering for its Grids, Monster and Stance lists.
        /// </summary>
        public int index { get { return y * WIDTH + x; } }
        public Type type { get; protected set; }
        public UISprite ground { get; protected set; }
        public LitJson.JsonData mosterData { get; set; }
        public Item item { get; protected set; }
        private CoopMazeMap parent { get { return GetComponentInParent<CoopMazeMap>(); } }

        public void Init(int x, int y)
        {
            this.x = x;
            this.y = y;
            ground = GetComponentInChildren<UISprite>();
            ground.depth = 0;
            ground.spriteName = "floor_" + Random.Range(1, 8).ToString();
        }

        public void Create(Type type)
        {
            // Slain is sticky, so even Create(Blank) is ignored here. Only a direct Clear, which
            // CoopMazeMap.Init calls first, can reset the cell.
            if(this.type >= Type.Slain)
            {
                return;
            }
            Clear();
            this.type = type;
            if (type > Type.Blank && type < Type.Slain)
            {
                var obj = Instantiate(parent.itemPrefab);
                obj.transform.parent = transform;
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localScale = Vector3.one;
                obj.SetActive(true);

                item = obj.AddComponent<Item>();
                item.Init(type, mosterData);
                // The item's z is minus the cell index, and Hero.Enter puts a hero at -(index +
                // 1), so a hero and an item on the same cell never share a depth.
                item.transform.localPosition = new Vector3(0, 0, -(y * WIDTH + x));
            }
        }

        public void Clear()
        {
            type = Type.Blank;
            if (item != null)
            {
                Destroy(item.gameObject);
            }
            item = null;
        }

        public Grid Next(Direction direct)
        {
            int tx = x;
            int ty = y;
            switch (direct)
            {
                case Direction.Left: --tx; break;
                case Direction.Right: ++tx; break;
                case Direction.Up: --ty; break;
                case Direction.Down: ++ty; break;
            }

            if (tx < 0 || tx >= WIDTH || ty < 0 || ty >= HEIGHT)
            {
                return null;
            }
            return parent.grids[tx, ty];
        }
    }
}
