using UnityEngine;
using LitJson;

/// <summary>
/// Read-only wrapper over one title entry from the server; every property reads the JSON on access,
/// so a missing key fails at read time, not construction.
/// </summary>
public class AppellationInfo
{
    JsonData Appellation;
    /// <summary>
    /// 称号中文名称
    /// </summary>
    public string Name { get { return Appellation["GloryName"].ToString(); } }
    /// <summary>
    /// 称号持久化类型（0:永久,1:可删）
    /// </summary>
    public string IsForever { get { return Appellation["Cycle"].ToString(); } }
    /// <summary>
    /// 可持有类型（0:可持有未装备,1:只能二切一）
    /// </summary>
    public string Hold { get { return Appellation["Hold"].ToString(); } }
    /// <summary>
    /// 可默认类型（1:自动激活默认称号）
    /// </summary>
    public string Default { get { return Appellation["Default"].ToString(); } }
    /// <summary>
    ///  服务器称号英文key
    /// </summary>
    public string EnName { get { return Appellation["Glory"].ToString(); } }
    /// <summary>
    ///称号品质颜色
    /// </summary>
    public string Color { get { return Appellation["Color"].ToString(); } }

    /// <summary>
    /// The JsonData is kept as a reference, not copied.
    /// </summary>
    public AppellationInfo(JsonData data)
    {
        Appellation = data;
    }
}
