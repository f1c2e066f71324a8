/*
 * Lays out one square of a grid map from a JSON tile record and draws its building, name label,
 * tip marker and road pieces. A manager calls SetData on each tile. SetData places the tile at
 * grid position times Space, then runs initBuildings to size, offset, tint and label the building.
 * SetDefault fills an empty slot instead. InitRoads is called separately, after the other tiles
 * exist, because it asks the manager for each outgoing neighbour and reads that tile's status.
 * Clicking a building raises OnClickTile with the grid position, but only for status "2".
 */
using System;
using LitJson;
using UnityEngine;


public class EvilWaveMapTile : MonoBehaviour
    {
        /// <summary>
        /// Grid spacing in local units, used by both SetData and SetDefault to place the tile.
        /// </summary>
        public const float Space = 180;

        public UITexture background;

        public UISprite building;

        public UISprite[] roads;

        public Color NormalColor;

        public Color DisableColor;

        public UISprite Border;

        public UILabel SmallTitle;

        public UILabel BigTitle;

        public Transform tipSprite;

        public Vector3 BigImgScale = new Vector3(230f, 230f, 1f);

        public Vector3 SmallImgScale = new Vector3(170f, 170f, 1f);

        [HideInInspector]
        public Vector2Int gridPosition;
        
        /// <summary>
        /// Entry road as a single [x, y] pair; only elements 0 and 1 are read.
        /// </summary>
        private JsonData RoadIn;

        /// <summary>
        /// Array of [x, y] target cells, one per outgoing road.
        /// </summary>
        private JsonData RoadOut;

        private string buildPlace;

        /// <summary>
        /// Raw status string from the tile record. "0" hides the tile, "1" and "3" grey out and
        /// disable the building, and any other value shows it in NormalColor. Only "2" lets a click
        /// raise OnClickTile.
        /// </summary>
        private string status;

        [HideInInspector]
        public string Status
        {
            get { return status; }
        }

        private string buildingId;

        private string buildSize;

        private string buildingName;

        public event ClickMapTileEventHandle OnClickTile;

        private EvilWaveTileManager manager;
        public string BuildingName
        {
            get { return buildingName; }
        }

        public void SetData(JsonData tileData,EvilWaveTileManager manager)
        {
            this.manager = manager;
            // Unlike BuildId, BuildPlace, BuildSize and Name, the keys x, y, enter, out and status
            // are read without a Contains check, so the record has to supply them.
            var position = new Vector2Int((int)tileData["x"], (int)tileData["y"]);
            gridPosition = position;
            name = "tile_" + gridPosition.x + "_" + gridPosition.y;
            if (tileData.Contains("BuildId"))
            {
                buildingId = tileData["BuildId"].ToString();
            }
            if (tileData.Contains("BuildPlace"))
            {
                buildPlace = tileData["BuildPlace"].ToString();
            }
            RoadIn = tileData["enter"];
            RoadOut = tileData["out"];
            status = tileData["status"].ToString();
            buildSize = tileData.Contains("BuildSize") ? tileData["BuildSize"].ToString() : "1";
            buildingName = tileData.Contains("Name") ? tileData["Name"].ToString() : "";
            // Example: grid (2,3) is placed at (360, 540, 0).
            transform.localPosition = new Vector3(gridPosition.x * Space, gridPosition.y * Space, 0);
            initBuildings();
        }

        private void initBuildings()
        {
            //显示背景或者建筑
            if (buildingId != null)
            {
                // With no BuildId the sprite keeps the name it already had, and IsBigBuilding then
                // measures that sprite. This is why spriteName is set before the size check.
                building.spriteName = buildingId;
            }

            // Depth is x - 2y, so cells lower and further right draw on top: (3,1) gets 1 and
            // (0,-2) gets 4.
            building.depth = (gridPosition.x + (-gridPosition.y * 2));
            var isBigBuilding = IsBigBuilding();
            if (isBigBuilding)
            {
                building.transform.localScale = BigImgScale;
                // The collider size is in the building's local units and is scaled with it. For a
                // big building 0.8 × 230 gives 184 units; for a small one 0.6 × 170 and 0.7 × 170
                // give 102 by 119.
                building.transform.GetComponent<BoxCollider>().size = new Vector3(0.8f,0.8f,1);
            }
            else
            {
                building.transform.localScale = SmallImgScale;
                building.transform.GetComponent<BoxCollider>().size = new Vector3(0.6f,0.7f,1);
            }
            // Only BuildPlace values "1" to "5" move the building, each keeping its current z. Any
            // other value, including null, leaves it at its prefab position.
            switch (buildPlace)
            {
                case "1": //中
					building.transform.localPosition = new Vector3(0, -10, building.transform.localPosition.z);
                    break;
                case "2": //左上
				building.transform.localPosition = new Vector3(-32f, 27.692308f , building.transform.localPosition.z);
                    break;
                case "3": //右上 
				building.transform.localPosition = new Vector3(32, 27.692308f , building.transform.localPosition.z);
                    break;
                case "4": //左下 
				building.transform.localPosition = new Vector3(-32, -54 , building.transform.localPosition.z);
                    break;
                case "5": //右下 
				building.transform.localPosition = new Vector3(32, -54, building.transform.localPosition.z);
                    break;

            }
            // Status "0" deactivates the whole tile GameObject, but the title and tip code below
            // still runs on the inactive objects.
            switch (status)
            {
                case "1":
                case "3":
                    building.color = DisableColor;
                    tipSprite.gameObject.SetActive(false);
                    building.GetComponent<UIButton>().enabled = false;
                    building.GetComponent<UIButtonSound>().enabled = false;
                    break;
                case "0":
                    //没有建筑
                    gameObject.SetActive(false);
                    tipSprite.gameObject.SetActive(false);
                    break;
                default:
                    building.color = NormalColor;
                    tipSprite.gameObject.SetActive(true);
                    break;
            }
            // pos is read after the placement switch, so the tip and titles follow the BuildPlace
            // offset. Example: a small building at place "1" sits at (0,-10), its tip at y 75 and
            // its title at y -47.
            var pos = building.transform.localPosition;
            if (isBigBuilding)
            {
                BigTitle.gameObject.SetActive(true);
                BigTitle.text = buildingName;
				BigTitle.transform.localPosition = GetTitlePosition(isBigBuilding, BigTitle.transform.localPosition);
                SmallTitle.gameObject.SetActive(false);
                tipSprite.localPosition = new Vector3(pos.x, pos.y + 95, tipSprite.localPosition.z);
            }
            else
            {
                BigTitle.gameObject.SetActive(false);
                SmallTitle.text = buildingName;
                SmallTitle.gameObject.SetActive(true);
				SmallTitle.transform.localPosition = GetTitlePosition(isBigBuilding, SmallTitle.transform.localPosition);
                tipSprite.localPosition = new Vector3(pos.x, pos.y + 85, tipSprite.localPosition.z);
            }
        }

		/// <summary>
		/// Returns the building's position moved down 51 units for big buildings or 37 for small
		/// ones, with z taken from the title's own position rawPos.
		/// </summary>
		private Vector3 GetTitlePosition(bool IsBigBuilding, Vector3 rawPos)
		{
			var pos = building.transform.localPosition;

			if (IsBigBuilding) 
			{
				pos = pos + new Vector3(0f, -51f, 0f);
				pos.z = rawPos.z;
				return pos;
			}

			pos = pos + new Vector3 (0f, -37f, 0f);
			pos.z = rawPos.z;

			return pos;
		}

        /// <summary>
        /// A building is big when its atlas sprite's inner rectangle is wider than 320; exactly 320
        /// counts as small.
        /// </summary>
        private bool IsBigBuilding()
        {
            if (building.GetAtlasSprite().inner.width <= 320)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fills the roads slots in order. Slot 0 gets the entry road if there is one, each
        /// outgoing road takes the next slot until the slots run out, and leftover slots are
        /// hidden. Sprite names join buildPlace and the direction index. Example: place "2" with a
        /// road toward the cell above gives "road2_" plus the value of MapDirection.top.
        /// </summary>
        public void InitRoads()
        {
            string spriteName;
            int roadIndex = 0;
            //路口
             if(RoadIn.Count>0) {
                    spriteName = "road" + buildPlace + "_" + GetDirectionIndex(new Vector2Int((int)RoadIn[0],(int)RoadIn[1]));
                    roads[roadIndex].spriteName = spriteName;
                     roads[roadIndex].gameObject.SetActive(true);
                     roadIndex++;
             }
             foreach(JsonData road in RoadOut) {
                 Vector2Int targetPos = new Vector2Int((int)road[0],(int)road[1]);
                  spriteName = "road" + buildPlace + "_" + GetDirectionIndex(targetPos);
                roads[roadIndex].spriteName = spriteName;

                var tile = manager.GetTile(targetPos.x,targetPos.y);
                // An outgoing road is hidden when the target cell has no tile or that tile's
                // status is "0"; the entry road is shown whenever it exists.
                if (tile == null || tile.status == "0")
                {
                    roads[roadIndex].gameObject.SetActive(false);
                }
                else
                {
                    roads[roadIndex].gameObject.SetActive(true);
                }
                roadIndex++;
                // Stops once every slot is used, so outgoing roads beyond roads.Length are
                // dropped.
                if(roadIndex>=roads.Length) {
                    break;
                }
             }
             for (int i = roadIndex; i < roads.Length; i++) {
                 roads[roadIndex++].gameObject.SetActive(false);
             }
        }

        /// <summary>
        /// Only orthogonal neighbours resolve. Same x compares y for top or bottom, and same y
        /// compares x for right or left. A diagonal target, or the tile's own cell, logs an error
        /// and returns -1, which then appears in the sprite name as "_-1".
        /// </summary>
        private int GetDirectionIndex(Vector2Int targetPos)
        {
            if (gridPosition.x == targetPos.x)
            {
                if(gridPosition.y<targetPos.y) {
                    return (int)MapDirection.top;
                } else if (gridPosition.y > targetPos.y) {
                    return (int)MapDirection.bottom;
                }
            }
            else if (gridPosition.y == targetPos.y)
            {
                if(gridPosition.x<targetPos.x) {
                    return (int)MapDirection.right;
                } else if (gridPosition.x > targetPos.x) {
                    return (int)MapDirection.left;
                }
            }
            DebugLog.LogError("地图路径出错");
            return -1;
        }

        /// <summary>
        /// Places an empty cell at pos with the building hidden and its button and sound disabled.
        /// status stays unset, so OnClickBuilding raises nothing for this tile.
        /// </summary>
        public void SetDefault(Vector2Int pos)
        {
            name = "tile_" + pos.x + "_" + pos.y;
            gridPosition = pos;

            transform.localPosition = new Vector3(gridPosition.x * Space, gridPosition.y * Space, 0);
            building.enabled = false;
            tipSprite.gameObject.SetActive(false);
            building.GetComponent<UIButton>().enabled = false;
            building.GetComponent<UIButtonSound>().enabled = false;
        }

        /// <summary>
        /// The ?. skips the invoke when nothing is subscribed.
        /// </summary>
        public void OnClickBuilding()
        {
            if (status == "2")
            {
                OnClickTile?.Invoke(gridPosition);
            }
        }

        public delegate void ClickMapTileEventHandle(Vector2Int pos);

    }
