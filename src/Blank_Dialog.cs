/*
 * Acts as a guide step with no content of its own: on Init it sets the guide system's
 * StrengthSteps flag to true only for guide 3 at steps 1 to 7, and false otherwise. At step 17 it
 * also starts the newbie task guide.
 */
#pragma warning disable 0219
using UnityEngine;
using static GameServer;
using LitJson;

// 空的新手引导对话框，用于处理
public class Blank_Dialog : StepDialog
{
    public override void Init(Dialogue param)
    {
        base.Init(param);

        // 用于控制新手引导UI图片隐藏/显示
        if ((param.guideId == 3 && param.stepId <= 7))
        {
            Singleton<GuideSystem>.Instance.StrengthSteps = true;
        }
        else
        {
            Singleton<GuideSystem>.Instance.StrengthSteps = false;
        }
        // 最后一条对话   
        if (param.stepId == 17)
        {
            Singleton<GuideSystem>.Instance.NewBieTaskGuide();
        }
    }
}
