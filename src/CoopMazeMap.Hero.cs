/*
 * A Hero is the Item that represents one player, with its name, level and death flag read from
 * that player's JSON record. StepTo animates a move with a spring and queues later targets until
 * the current leg ends. BattleWith locks the hero, shows the battle effect and schedules EndBattle
 * after the cooldown. When the hero is the local player, each of these state changes refreshes the
 * shared MoveIndicator, so its arrows show only while canMove holds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using LitJson;

public partial class CoopMazeMap
{
    public class Hero : Item
    {
        public string uid { get { return data["Uid"].ToString(); } }
        public string nick { get { return data["NickName"].ToString(); } }
        public string level { get { return data["Level"].ToString(); } }
        public bool isMyself { get; protected set; }
        public Grid grid { get; protected set; }
        private CoopMazeMap parent { get { return GetComponentInParent<CoopMazeMap>(); } }
        private Grid battleTarget { get; set; }
        private System.Action onFinished { get; set; }

        private Queue<Grid> pendingMoves = new Queue<Grid>();

        /// <summary>
        /// This property hides Item.fighting rather than overriding it. Setting fighting through an
        /// Item-typed reference, as done on a battle target, skips this indicator refresh.
        /// </summary>
        private new bool fighting
        {
            get { return base.fighting; }
            set {
                base.fighting = value;
                if (isMyself)
                {
                    parent.indicator.gameObject.SetActive(canMove);
                }
            }
        }

        private bool moving { get; set; }
        private bool die { get; set; }
        private bool winLastFighting { get; set; }
        public bool canMove { get { return !moving && !die && !fighting; } }

        public void Init(LitJson.JsonData data)
        {
            Init(Grid.Type.Blank, null);
            this.data = data;
            isMyself = (uid == UserData.Instance.Info.UID);

            title.SetActive(true);
            // Integer division pairs avatar levels: 0 and 1 pick case 0, 8 and 9 pick case 4, and
            // 10 or more fall to default.
            switch ((int)data["AvatarLv"] / 2)
            {
                case 0: spriteIcon.spriteName = "chess_piece_1"; break;
                case 1: spriteIcon.spriteName = "chess_piece_5"; break;
                case 2: spriteIcon.spriteName = "chess_piece_2"; break;
                case 3: spriteIcon.spriteName = "chess_piece_3"; break;
                case 4:
                    spriteIcon.spriteName = "chess_piece_6";
                    // The Blank type passed to Item.Init skips the 0.8 shrink, so the other pieces
                    // keep the prefab scale; this piece is reset to 1 explicitly.
                    spriteIcon.transform.parent.localScale = Vector3.one;
                    break;
                default: spriteIcon.spriteName = "chess_piece_1"; break;
            }
            spriteIcon.MakePixelPerfect();

            labelLevel.text = "Lv." + level;
            labelName.text = nick;

            if (data["IsDie"].Equals(true))
            {
                Die();
            }
        }

        public void Enter(Grid grid)
        {
            this.grid = grid;
            Vector3 pos = grid.transform.localPosition;
            pos.z = -(grid.y * WIDTH + grid.x + 1);
            transform.localPosition = pos;

            if (isMyself)
            {
                parent.indicator.gameObject.SetActive(canMove);
                parent.indicator.transform.position = new Vector3(transform.position.x, transform.position.y, parent.indicator.transform.position.z);
                for (int i = 0; i < 4; ++i)
                {
                    parent.indicator.Show((Direction)i, parent.CanMove(this, (Direction)i));
                }
            }
        }

        public void StepTo(Grid grid)
        {
            if (grid == this.grid)
            {
                return;
            }

            // Moves that arrive while the hero is dead or fighting are dropped, not queued.
            if (die || fighting)
            {
                return;
            }

            // While a spring is running, the new target is queued, and Moving drains the queue in
            // arrival order.
            if(moving)
            {
                pendingMoves.Enqueue(grid);
                return;
            }

            moving = true;
            if (isMyself)
            {
                parent.indicator.gameObject.SetActive(canMove);
            }
            Moving(grid);

        }

        private void Moving(Grid grid)
        {
            // Each leg springs toward its cell. Enter runs only once the queue is empty, so grid,
            // depth and indicator are updated for the final cell alone.
            SpringPosition.Begin(gameObject, grid.transform.localPosition, 25).onFinished = (spring) =>
            {
                if (pendingMoves.Count > 0)
                {
                    Moving(pendingMoves.Dequeue());
                }
                else
                {
                    moving = false;
                    Enter(grid);
                }
            };
        }

        public void BattleWith(Grid targetGrid, bool win, bool die, int cd, System.Action onFinished)
        {
            battleTarget = targetGrid;
            winLastFighting = win;
            this.die = die;
            this.onFinished = onFinished;
            // Setting fighting, together with die just above, makes canMove false until EndBattle,
            // so StepTo ignores moves during the battle.
            fighting = true;
            Vector3 pos = Vector3.zero;
            // The effect sits 40 units per cell toward the target. Rows grow downward, so y is
            // inverted: a target one row up (targetGrid.y = grid.y - 1) gives pos.y = 40.
            pos.x = (targetGrid.x - grid.x) * 40;
            pos.y = (grid.y - targetGrid.y) * 40;
            battleEffect.transform.localPosition = pos;
            battleEffect.SetActive(true);
            targetGrid.item.fighting = true;
            // cd is in seconds. Revive can end the wait early by cancelling this Invoke and
            // calling EndBattle itself.
            Invoke("EndBattle", cd);
        }

        private void EndBattle()
        {
            // fighting must be cleared before StepTo, because StepTo drops moves while fighting;
            // on a win the hero then advances onto the target cell.
            fighting = false;
            battleTarget.item.fighting = false;
            battleEffect.SetActive(false);
            if (winLastFighting)
            {
                StepTo(battleTarget);
            }
            else if (die)
            {
                Die();
            }
            if (onFinished != null) onFinished();
        }

        private void Die()
        {
            die = true;
            spriteIcon.gameObject.GetComponent<TweenAlpha>().enabled = true;
            labelName.color = nameTweener.to;
            if (isMyself)
            {
                parent.indicator.gameObject.SetActive(canMove);
                parent.parent.OnHeroDie();
            }
        }

        public void Revive()
        {
            // Only a dead hero can revive. A pending battle is finished at once, which also runs
            // its onFinished callback.
            if (!die) return;

            if (fighting)
            {
                CancelInvoke("EndBattle");
                EndBattle();
            }

            die = false;
            if (isMyself) 
            {
                parent.indicator.gameObject.SetActive(canMove);
            }
            spriteIcon.gameObject.GetComponent<TweenAlpha>().enabled = false;
            spriteIcon.alpha = 1;
            labelName.color = nameTweener.from;
        }

        public void Speak(string text)
        {
            objChat.Add(text);
        }

        public void SetBuff(Grid.Type buffType, double value)
        {
            // Only the two elite types carry a buff. value is a fraction and is shown truncated,
            // so 0.155 displays as 15%.
            if (buffType != Grid.Type.EliteATK && buffType != Grid.Type.EliteHP) return;

            objBuff.SetActive(true);
            if(buffType == Grid.Type.EliteATK)
            {
                sprBuffATK.gameObject.SetActive(true);
                sprBuffHP.gameObject.SetActive(false);
                tweenColor.to = Color.red;
            }
            else
            {
                sprBuffATK.gameObject.SetActive(false);
                sprBuffHP.gameObject.SetActive(true);
                tweenColor.to = new Color(0, 0.5f, 1);
            }
            tweenColor.enabled = true;
            labelBuffValue.text = ((int)(value * 100)).ToString() + "%";
        }

        public void ClearBuff()
        {
            objBuff.SetActive(false);
            tweenColor.enabled = false;
            // This resets the icon colour, which the buff tween may have left tinted.
            spriteIcon.color = Color.white;
        }
    }
}
