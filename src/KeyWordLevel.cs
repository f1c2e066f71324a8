/*
 * Copies one keyword level's fields from JSON. Id is parsed as an int, and every other value,
 * including AffectValue and AffectValue2, is kept as its raw string.
 */
using LitJson;
using UnityEngine;

/// <summary>
/// 关联圣物等级
/// </summary>
public class KeyWordLevel
{
    //Launchtype -- 1首关即触发 2通关本关卡触发 3挑战当前关卡触发 4解锁本关时触发
    //Launchcondition -- 1击杀Boss vs 击杀怪物数量
    //Desc作用描述
    public int ID;
    public string Name;
    public string Launchtype;
    public string Launchcondition;
    public string AffectValue;
    public string AffectValue2;
    public string Description;

    private JsonData Data;
    public KeyWordLevel(JsonData _data)
    {
        // Null input leaves every string field null and ID at 0.
        if (_data == null)
        {
            return;
        }
        Data = _data;

        ID = int.Parse(Data["Id"].ToString());
        Name = Data["Name"].ToString();
        Launchtype = Data["Launchtype"].ToString();
        Launchcondition = Data["Launchcondition"].ToString();
        AffectValue = Data["AffectValue"].ToString();
        AffectValue2 = Data["AffectValue2"].ToString();
        Description = Data["Desc"].ToString();
    }
}
