/*
 * Builds the on-map visual for a cell's content from the shared item prefab. Init looks up the
 * named children (Title, Icon, Effect, Buff, ChatBox), hides the optional ones, labels the item
 * from NPC data and picks the icon sprite by Type. The fighting flag lives in the name label's
 * colour tween: enabling it animates the name, and disabling it restores the starting colour. Hero
 * extends this class and reuses the same lookups.
 */
using UnityEngine;

public partial class CoopMazeMap
{
    public class Item : MonoBehaviour
    {
        public Grid.Type type { get; protected set; }
        /// <summary>
        /// True for Mob, EliteATK, EliteHP and Boss; this relies on their enum values being
        /// consecutive.
        /// </summary>
        public bool isMonster { get { return type >= Grid.Type.Mob && type <= Grid.Type.Boss; } }
        public LitJson.JsonData data { get; protected set; }
        public GameObject title { get; protected set; }
        public UISprite spriteIcon { get; protected set; }
        public UILabel labelName { get; protected set; }
        public UILabel labelLevel { get; protected set; }
        public GameObject battleEffect { get; protected set; }
        public TweenColor nameTweener { get; protected set; }
        public ChatBox objChat { get; protected set; }

        protected GameObject objBuff;
        protected UISprite sprBuffATK;
        protected UISprite sprBuffHP;
        protected UILabel labelBuffValue;
        protected TweenColor tweenColor;

        public virtual bool fighting
        {
            // There is no separate field: the tween's enabled state is the fighting state.
            // Anything that disables nameTweener therefore also ends the fight as far as this
            // property reports.
            get { return nameTweener.enabled; }
            set
            {
                nameTweener.enabled = value;
                if(!value) labelName.color = nameTweener.from;
            }
        }

        /// <summary>
        /// Must run before any other member is used, because every UI reference stays null until
        /// these Find calls succeed.
        /// </summary>
        public void Init(Grid.Type type, LitJson.JsonData data)
        {
            title = transform.Find("Title").gameObject;
            spriteIcon = transform.Find("Icon").GetComponentInChildren<UISprite>();
            labelName = transform.Find("Title/Name").GetComponentInChildren<UILabel>();
            labelLevel = transform.Find("Title/Level").GetComponentInChildren<UILabel>();
            battleEffect = transform.Find("Effect").gameObject;
            battleEffect.SetActive(false);
            objBuff = transform.Find("Buff").gameObject;
            sprBuffATK = objBuff.transform.Find("ATK").GetComponent<UISprite>();
            sprBuffHP = objBuff.transform.Find("HP").GetComponent<UISprite>();
            labelBuffValue = objBuff.transform.Find("Label").GetComponent<UILabel>();
            tweenColor = spriteIcon.GetComponent<TweenColor>();
            objBuff.SetActive(false);
            tweenColor.enabled = false;
            nameTweener = labelName.GetComponent<TweenColor>();
            nameTweener.enabled = false;
            objChat = transform.Find("ChatBox").GetComponent<ChatBox>();
            objChat.gameObject.SetActive(false);

            this.type = type;
            this.data = data;
            // Without NPC data, as for a hero before Hero.Init fills in its own, the name and
            // level title stays hidden.
            if (data == null)
            {
                title.SetActive(false);
            }
            else
            {
                labelName.text = data["NpcName"].ToString();
                labelLevel.text = "Lv." + data["HeroLevel"].ToString();
            }

            // Blank has no case, so its icon keeps the prefab's sprite.
            switch (type)
            {
                case Grid.Type.Treasure: spriteIcon.spriteName = "treasure_new"; break;
                case Grid.Type.Elixir: spriteIcon.spriteName = "icon_elixir"; break;
                case Grid.Type.Gamble: spriteIcon.spriteName = "icon_ice"; break;
                case Grid.Type.Mob: spriteIcon.spriteName = "chess_piece_4"; break;
                case Grid.Type.EliteATK: spriteIcon.spriteName = "chess_piece_elite"; break;
                case Grid.Type.EliteHP: spriteIcon.spriteName = "chess_piece_elite"; break;
                case Grid.Type.Boss: spriteIcon.spriteName = "chess_piece_boss"; break;
            }

            // Every type except Mob and Blank is drawn at 80% by scaling the icon's parent.
            if(type != Grid.Type.Mob && type != Grid.Type.Blank)
            {
                spriteIcon.transform.parent.localScale = new Vector3(0.8f, 0.8f, 1);
            }

            spriteIcon.MakePixelPerfect();
        }
    }
}
