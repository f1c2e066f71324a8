using UnityEngine;

/// <summary>
/// 敌人对象带ID(用于卡牌替换)
/// </summary>
public class EnemyObjectID : MonoBehaviour {
	
	/// <summary>
	/// 对象类型，0-CardObject，1-RuneObject
	/// </summary>
	public int objectType{get;set;}
	
	/// <summary>
	/// 数据ID
	/// </summary>
	public string ID {get;set;}
	
    /// <summary>
    /// 卡牌信息
    /// </summary>
    public CardData cd;

    /// <summary>
    /// 符文信息
    /// </summary>
    public RuneData rd;
    /// <summary>
	/// 在替换列表中位置
	/// </summary>
	public int Index {get;set;}
}
