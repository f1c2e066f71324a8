/*
 * Shows a skill's name, looked up by id, on the child "Title" label, and on click sends "skill:"
 * plus that id to parent objects through OnLinkClicked.
 */
using UnityEngine;

public class EntryThemeObjectAttribute : MonoBehaviour
{
    public string _themeName { get; set; }
    public string ID { get; set; }

    public void Init(string name, string id)
    {
        SkillData skillData = Singleton<SkillDataBase>.Instance.GetSkillData(id);
        _themeName = skillData.Name;
        transform.Find("Title").GetComponent<UILabel>().text = _themeName;
        ID = id;
    }

    public void OnSelfClick()
    {
        string link = "skill:" + ID;
        SendMessageUpwards("OnLinkClicked", link);
    }
}
