/*
 * Plain data for one guide dialogue step: the text, the left and right speaker portraits and
 * names, two flags that default to true, a button sprite name, start and finish function-name
 * lists, and the step and guide ids.
 */
#pragma warning disable 0414

using System;
using System.Collections.Generic;
using Random = System.Random;

using UnityEngine;
using LitJson;

// 简易数据载体，中间数据
public class Dialogue
{
    public string strId;

    public string content;

    public string leftPerson;
    public string leftName;

    public string rightPerson;
    public string rightName;

    public bool b_topWindow = true;
    public bool b_Callback = true;

    public string uiSpriteName_btn;

    public List<string> startFuns;
    public List<string> finishFuns;

    public int stepId;
    public int guideId;

}
