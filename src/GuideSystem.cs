/*
 * Runs the scripted tutorial flows. InitGuideData builds one Guide for each id "1" to "10" whose
 * stored fresh step is still below a set threshold, and fills it with an ordered list of Step
 * objects. Game code reports what happened through OnEvent, which handles one event at a time
 * using eventQueue. Each event goes first to the guide at the head of m_queActiveGuides; newly
 * eligible guides are then queued in GuideComparer order and activated. A Step shows its dialog or
 * award box, waits for its finishCondition, and may first post a FreshStep or LostPoint request to
 * the game server, raising the event again when the reply comes back. A guide counts as complete
 * once it is removed from m_objGuidesData, both for IsGuideComplete and for guides that name it in
 * m_strPrevious.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class GuideSystem: Singleton<GuideSystem>
{
    /// <summary>
    /// Step.Stop raises this after each step ends, passing "&lt;guide id&gt;_&lt;n32Step&gt;"; for
    /// example it passes "1_3" when step 3 of guide 1 stops. The event is checked for null first,
    /// so having no subscribers is fine.
    /// </summary>
    public event Action<string> OnStep;
    /// <summary>
    /// Only the end of InitGuideData sets this, and Clear resets it. While it is false, OnEvent
    /// drops every event and InitGuideData is free to rebuild the data.
    /// </summary>
    public bool m_bInit = false;
    public static bool Guide_1_5 = false;
    public static bool Guide_1_2 = false;
    /// <summary>
    /// InitGuideData reads these display names from the language table before any builder runs.
    /// Steps copy the string when they are built, so later changes here do not reach steps that
    /// already exist.
    /// </summary>
    string m_strNpc_Medis;
    string m_strNpc_Wizard;
    string m_strNpc_Wolf;
    public bool StrengthSteps;

    /// <summary>
    /// True whenever the id is absent from m_objGuidesData. That includes an id that was never
    /// built, any guide InitGuideData skipped because its stored fresh step was already past the
    /// threshold, and every id after Clear.
    /// </summary>
    public bool IsGuideComplete(string guideID)
    {
        return !m_objGuidesData.ContainsKey(guideID);
    }

    /// <summary>
    /// Removing the entry makes IsGuideComplete report the guide as done and unblocks guides whose
    /// m_strPrevious names it. A guide that is already in m_queActiveGuides stays in the queue.
    /// </summary>
    public void RemoveGuide(string id)
    {
        m_objGuidesData.Remove(id); 
    }

    /// <summary>
    /// Counts every queued guide, including guides that are only Prepared and waiting behind the
    /// head, not just the one currently running.
    /// </summary>
    public bool InAnyGuide
    {
        get
        {
            return m_queActiveGuides.Count > 0;
        }
    }

    /// <summary>
    /// Guide.OnStepError calls this after the guide has reset its own step index and emptied its
    /// control queue.
    /// </summary>
    public void OnGuideError()
    {
        UISystem.Instance.BacktoRoot();
    }

    /// <summary>
    /// The PlayerPrefs key is the nickname plus "3", so the flag is per nickname on this device.
    /// The first call for a nickname sets Guide_1_2 to true and stores the key; every later call
    /// sets it to false.
    /// </summary>
    public void NewBieTaskGuide()
    {
        string key = UserData.Instance.Info.NickName + "3";
        if (PlayerPrefs.HasKey(key))
        {
            Guide_1_2 = false;
        }
        else
        {
            Guide_1_2 = true;
            PlayerPrefs.SetString(key, "1");
        }
    }
    /// <summary>
    /// Uses the same key and gives the same outcome as NewBieTaskGuide. Whichever of the two runs
    /// first for a nickname is the one that finds the key missing.
    /// </summary>
    public void NewBieTaskSkipGuide()
    {
        string key = UserData.Instance.Info.NickName + "3";
        if (PlayerPrefs.HasKey(key))
        {
            Guide_1_2 = false;
        }
        else
        {
            Guide_1_2 = true;
            PlayerPrefs.SetString(key, "1");
        }
    }

    #region SwitchableData
    /// <summary>
    /// n32Count++ numbers the steps from 1 in the order they are added. That number is what goes to
    /// the server and into OnStep, while the trailing comments count list positions from 0. Guide 1
    /// ends at step 21, which equals its m_LogicFinish, so the tap on the last step is what posts
    /// "1_21".
    /// </summary>
    private void BuildGuide_1Data()
    {
        //guide_1                             
        int n32Count = 1;                     
        // The Step keeps a reference to its owning Guide, so the dictionary entry must already
        // exist. InitGuideData adds it just before calling this method.
        Step step1 = new Step(m_objGuidesData["1"]);         
        step1.guideId = 1;
        step1.n32Step = n32Count++;           
        step1.strId = "战斗引导第一句";        
        // The portrait key depends on the user's Sex value: 1 picks the first key, and any other
        // value picks the second.
        step1.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_1000_0" : "m_1000_0";                     
        step1.leftName = UserData.Instance.Info.NickName;                         
        step1.opDialog = "Guide/White_Dialog";        
        // This start event is also one of the guide's own start conditions. Guide.Activate enters
        // step 1 with the triggering event, so when EnterMainUI started the guide, this step
        // activates at once.
        step1.startCondition = GuideEvent.EnterMainUI;
        step1.finishCondition = GuideEvent.Tap;       
        m_objGuidesData["1"].AddStep(step1); //0    

        step1 = new Step(m_objGuidesData["1"]);
        step1.n32Step = n32Count++;
        step1.strId = "战斗引导第二句";
        step1.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_1000_0" : "m_1000_0";
        step1.leftName = UserData.Instance.Info.NickName;
        step1.opDialog = "Guide/White_Dialog";
        // With startCondition None, Enter activates the step as soon as the previous step
        // finishes. It reuses the event and wrapper that finished that step.
        step1.startCondition = GuideEvent.None;
        step1.finishCondition = GuideEvent.Tap;
        m_objGuidesData["1"].AddStep(step1); //1

        step1 = new Step(m_objGuidesData["1"]);
        step1.n32Step = n32Count++;
        step1.opDialog = "Guide/Map_Dialog";  
        step1.startCondition = GuideEvent.None;
        step1.finishCondition = GuideEvent.EnterMapSelectorUI;//MapStage/Map1
        // Steps that set n32LastPoint send it to EditLostPoint from Stop when they end. Here steps
        // 3 and 4 both report 4.
        step1.n32LastPoint = 4;
        m_objGuidesData["1"].AddStep(step1); //2 

        step1 = new Step(m_objGuidesData["1"]);
        step1.n32Step = n32Count++;
        step1.opDialog = "Guide/Map_SelectorUI_Dialog";
        step1.startCondition = GuideEvent.None;  
        step1.finishCondition = GuideEvent.EnterMapUI;
        step1.n32LastPoint = 4;
        m_objGuidesData["1"].AddStep(step1); //3

        step1 = new Step(m_objGuidesData["1"]);
        step1.n32Step = n32Count++;
        step1.strId = "战斗引导第三句";
        step1.leftPerson = "2_0";
        step1.leftName = m_strNpc_Wolf;
        step1.opDialog = "Guide/White_Dialog";
        step1.startCondition = GuideEvent.None;
        step1.finishCondition = GuideEvent.Tap;
        m_objGuidesData["1"].AddStep(step1); //4

        step1 = new Step(m_objGuidesData["1"]);
        step1.n32Step = n32Count++;
        step1.strId = "战斗引导第四句";
        step1.rightPerson = "1_4";
        step1.rightName = m_strNpc_Wizard;
        step1.opDialog = "Guide/White_Dialog";
        step1.startCondition = GuideEvent.None;
        step1.finishCondition = GuideEvent.Tap;
        m_objGuidesData["1"].AddStep(step1); //5 

        step1 = new Step(m_objGuidesData["1"]);
        step1.n32Step = n32Count++;
        step1.strId = "战斗引导第五句";
        step1.leftPerson = "2_0";
        step1.leftName = m_strNpc_Wolf;
        step1.opDialog = "Guide/White_Dialog";
        step1.startCondition = GuideEvent.None;
        step1.finishCondition = GuideEvent.Tap;
        m_objGuidesData["1"].AddStep(step1); //6

        step1 = new Step(m_objGuidesData["1"]);
        step1.n32Step = n32Count++;
        step1.strId = "战斗引导第六句";
        step1.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_1000_0" : "m_1000_0";
        step1.leftName = UserData.Instance.Info.NickName;
        step1.opDialog = "Guide/White_Dialog";
        step1.startCondition = GuideEvent.None;
        step1.finishCondition = GuideEvent.Tap;
        m_objGuidesData["1"].AddStep(step1); //7

        step1 = new Step(m_objGuidesData["1"]);
        step1.n32Step = n32Count++;
        step1.strId = "战斗引导第七句";
        step1.rightPerson = "1_4";
        step1.rightName = m_strNpc_Wizard;
        step1.opDialog = "Guide/White_Dialog";
        step1.startCondition = GuideEvent.None;
        step1.finishCondition = GuideEvent.Tap;
        m_objGuidesData["1"].AddStep(step1); //8

        step1 = new Step(m_objGuidesData["1"]);
        step1.n32Step = n32Count++;
        step1.opDialog = "Guide/Dialog_ClickStage1_1"; 
        step1.startCondition = GuideEvent.None;
        step1.finishCondition = GuideEvent.EnterStageUI;
        // Steps 10 and 11 report lost points 5 and 6 when they stop.
        step1.n32LastPoint = 5;
        m_objGuidesData["1"].AddStep(step1);

        step1 = new Step(m_objGuidesData["1"]);
        step1.n32Step = n32Count++;
        step1.opDialog = "Guide/Battle_Dialog"; 
        step1.startCondition = GuideEvent.None;
        step1.finishCondition = GuideEvent.EnterBattleUI;
        step1.n32LastPoint = 6;
        m_objGuidesData["1"].AddStep(step1);

        step1 = new Step(m_objGuidesData["1"]);
        step1.n32Step = n32Count++;  
        step1.strId = "fightGuide2"; 
        step1.opDialog = "Guide/Battle_Mid_Dialog";
        step1.startCondition = GuideEvent.None;
        step1.finishCondition = GuideEvent.Tap;
        // The pause goes through the wrapper passed to Activate, so a null wrapper means nothing
        // is paused. Stop resumes the wrapper because bPauseUIonStart is set.
        step1.bPauseUIonStart = true;
        step1.bResumeUIonFInish = true;
        m_objGuidesData["1"].AddStep(step1);

        step1 = new Step(m_objGuidesData["1"]);
        step1.n32Step = n32Count++;
        step1.strId = "fightGuide3";
        step1.opDialog = "Guide/Battle_Card_Dialog"; 
        // This step is entered while still inactive: Enter returns None, the guide treats that as
        // still running, and the step activates later in Step.OnEvent when AttackerCardEnterWait
        // arrives. Step 14 waits the same way for AttackerCardWaitReady.
        step1.startCondition = GuideEvent.AttackerCardEnterWait;
        step1.finishCondition = GuideEvent.Tap;
        step1.bPauseUIonStart = true;
        step1.bResumeUIonFInish = true;
        m_objGuidesData["1"].AddStep(step1);

        step1 = new Step(m_objGuidesData["1"]);
        step1.n32Step = n32Count++;
        step1.strId = "fightGuide4";
        step1.opDialog = "Guide/Battle_Card_Dialog";
        step1.startCondition = GuideEvent.AttackerCardWaitReady;
        step1.finishCondition = GuideEvent.Tap;
        m_objGuidesData["1"].AddStep(step1);

        step1 = new Step(m_objGuidesData["1"]);
        step1.n32Step = n32Count++;
        step1.strId = "fightGuide5"; 
        step1.opDialog = "Guide/Battle_Card1_Dialog"; 
        step1.startCondition = GuideEvent.None;
        // While this step is active, every event other than ClickWaitingCard is ignored.
        step1.finishCondition = GuideEvent.ClickWaitingCard; //TurnOn CLick Card
        m_objGuidesData["1"].AddStep(step1);

        step1 = new Step(m_objGuidesData["1"]);
        step1.n32Step = n32Count++; 
        step1.strId = "fightGuide6";
        step1.opDialog = "Guide/Battle_Card2_Dialog";
        step1.startCondition = GuideEvent.CardManualEnterBattleArea;
        step1.finishCondition = GuideEvent.ClickButtonManualBattle;
        m_objGuidesData["1"].AddStep(step1);

        step1 = new Step(m_objGuidesData["1"]);
        step1.n32Step = n32Count++;
        step1.strId = "fightGuide7"; 
        step1.opDialog = "Guide/Battle_Card3_Dialog";
        step1.startCondition = GuideEvent.AttackerCardPrepareFight;
        step1.finishCondition = GuideEvent.Tap;
        step1.bPauseUIonStart = true;
        step1.bResumeUIonFInish = true;
        m_objGuidesData["1"].AddStep(step1);

        step1 = new Step(m_objGuidesData["1"]);
        step1.n32Step = n32Count++;
        step1.strId = "fightGuide8"; 
        step1.opDialog = "Guide/Battle_Card3_Dialog";
        step1.startCondition = GuideEvent.DenfenderHPLost;//Defender
        step1.finishCondition = GuideEvent.Tap; 
        step1.bPauseUIonStart = true;
        step1.bResumeUIonFInish = true;
        m_objGuidesData["1"].AddStep(step1);

        step1 = new Step(m_objGuidesData["1"]);
        step1.n32Step = n32Count++;
        step1.strId = "fightGuide9";
        step1.opDialog = "Guide/Battle_Card3_Dialog";
        step1.startCondition = GuideEvent.AttackerCardHPLost; 
        step1.finishCondition = GuideEvent.Tap; 
        step1.bPauseUIonStart = true;
        step1.bResumeUIonFInish = true;
        m_objGuidesData["1"].AddStep(step1);

        step1 = new Step(m_objGuidesData["1"]);
        step1.n32Step = n32Count++;
        // This step has no text id and no portrait. It ends on AttackerCardWaitReady rather than a
        // tap, and the final step then starts at once because its startCondition is None.
        step1.opDialog = "Guide/Box";
        step1.startCondition = GuideEvent.None;
        step1.finishCondition = GuideEvent.AttackerCardWaitReady;
        m_objGuidesData["1"].AddStep(step1);

        step1 = new Step(m_objGuidesData["1"]);
        step1.n32Step = n32Count++;
        step1.strId = "fightGuide11";
        step1.opDialog = "Guide/Battle_Card5_Dialog";
        step1.startCondition = GuideEvent.None;
        step1.finishCondition = GuideEvent.Tap;
        step1.bPauseUIonStart = true;
        step1.bResumeUIonFInish = true;
        m_objGuidesData["1"].AddStep(step1);
    }

    /// <summary>
    /// Guide 2 has 18 steps and needs guide "1" to be complete. Step 9 is the bEditPoint step: when
    /// the stored fresh step is 9 or less, its tap posts "2_10" and the step can finish only after
    /// the server replies. Step 16, the back button, equals m_LogicFinish and posts "2_17".
    /// </summary>
    void BuildGuide_2Data()
    {//guide_2 
        int n32Count = 1;
        Step step2 = new Step(m_objGuidesData["2"]);
        step2.guideId = 2;
        step2.n32Step = n32Count++;
        step2.strId = "卡组引导第一句";
        step2.rightPerson = "1_1";
        step2.rightName = m_strNpc_Wizard;
        step2.opDialog = "Guide/White_Dialog";
        // Guide 2 can also be activated by EnterMainUI. In that case this step stays waiting until
        // EnterMapUI arrives.
        step2.startCondition = GuideEvent.EnterMapUI;
        step2.finishCondition = GuideEvent.Tap;
        m_objGuidesData["2"].AddStep(step2); //0

        step2 = new Step(m_objGuidesData["2"]);
        step2.n32Step = n32Count++;
        step2.strId = "卡组引导第二句";
        step2.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_1000_0" : "m_1000_0";
        step2.leftName = UserData.Instance.Info.NickName;
        step2.opDialog = "Guide/White_Dialog";
        step2.startCondition = GuideEvent.None;
        step2.finishCondition = GuideEvent.Tap;
        m_objGuidesData["2"].AddStep(step2); //1   

        step2 = new Step(m_objGuidesData["2"]);
        step2.n32Step = n32Count++;
        step2.strId = "卡组引导第三句";
        step2.rightPerson = "1_0";
        step2.rightName = m_strNpc_Wizard;
        step2.opDialog = "Guide/White_Dialog";
        step2.startCondition = GuideEvent.None;
        step2.finishCondition = GuideEvent.Tap;
        m_objGuidesData["2"].AddStep(step2); //2  

        step2 = new Step(m_objGuidesData["2"]);
        step2.n32Step = n32Count++;
        step2.strId = "卡组引导第四句";
        step2.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_1000_0" : "m_1000_0";
        step2.leftName = UserData.Instance.Info.NickName;
        step2.opDialog = "Guide/White_Dialog";
        step2.startCondition = GuideEvent.None;
        step2.finishCondition = GuideEvent.Tap;
        m_objGuidesData["2"].AddStep(step2); //3 

        step2 = new Step(m_objGuidesData["2"]);
        step2.n32Step = n32Count++;
        step2.strId = "卡组引导第五句";
        step2.rightPerson = "1_2";
        step2.rightName = m_strNpc_Medis;
        step2.opDialog = "Guide/White_Dialog";
        step2.startCondition = GuideEvent.None;
        step2.finishCondition = GuideEvent.Tap;
        m_objGuidesData["2"].AddStep(step2); //4   

        step2 = new Step(m_objGuidesData["2"]);
        step2.n32Step = n32Count++;
        step2.strId = "卡组引导第六句";
        step2.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_1000_0" : "m_1000_0";
        step2.leftName = UserData.Instance.Info.NickName;
        step2.opDialog = "Guide/White_Dialog";
        step2.startCondition = GuideEvent.None;
        step2.finishCondition = GuideEvent.Tap;
        m_objGuidesData["2"].AddStep(step2); //5   

        step2 = new Step(m_objGuidesData["2"]);
        step2.n32Step = n32Count++;
        step2.strId = "卡组引导第七句";
        step2.rightPerson = "1_4";
        step2.rightName = m_strNpc_Medis;
        step2.opDialog = "Guide/White_Dialog";
        step2.startCondition = GuideEvent.None;
        step2.finishCondition = GuideEvent.Tap;
        m_objGuidesData["2"].AddStep(step2); //6    

        step2 = new Step(m_objGuidesData["2"]);
        step2.n32Step = n32Count++;
        step2.strId = "卡组引导第八句";
        step2.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_1000_0" : "m_1000_0";
        step2.leftName = UserData.Instance.Info.NickName;
        step2.opDialog = "Guide/White_Dialog";
        step2.startCondition = GuideEvent.None;
        step2.finishCondition = GuideEvent.Tap;
        m_objGuidesData["2"].AddStep(step2); //7  

        step2 = new Step(m_objGuidesData["2"]);
        step2.n32Step = n32Count++;
        step2.strId = "卡组引导第九句";
        step2.rightPerson = "1_0";
        step2.rightName = m_strNpc_Medis;
        step2.opDialog = "Guide/White_Dialog";
        step2.startCondition = GuideEvent.None;
        step2.finishCondition = GuideEvent.Tap;
        // On the tap, if the stored point is at most 9 and no award reply has arrived yet, OnEvent
        // posts FreshStep "2_10" instead of finishing. The reply handler may put UserCard entries
        // into the guide's control queue before it raises Tap again.
        step2.bEditPoint = true;
        m_objGuidesData["2"].AddStep(step2); //8

        step2 = new Step(m_objGuidesData["2"]);
        step2.n32Step = n32Count++;
        step2.opDialog = null; 
        step2.startCondition = GuideEvent.None; 
        step2.finishCondition = GuideEvent.Tap; 
        // Because localAwards is set, Activate shows the bonus box instead of a dialog and returns
        // early, and closing the box raises Tap. A Cards value of 3 produces the bonus "Card_3",
        // and "Card_3" is queued only if the control queue is still empty.
        step2.localAwards = JsonMapper.ToObject("{\"Cards\":3}");
        m_objGuidesData["2"].AddStep(step2);

        step2 = new Step(m_objGuidesData["2"]);
        step2.n32Step = n32Count++;
        step2.opDialog = "Guide/Dialog_ClickButtonCardGroup";
        step2.startCondition = GuideEvent.None;
        step2.finishCondition = GuideEvent.EnterCardRuneGroup;
        // Steps 11, 12, 15, 17 and 18 report lost points 8, 9, 10, 11 and 12 from Stop.
        step2.n32LastPoint = 8;
        m_objGuidesData["2"].AddStep(step2);
        step2 = new Step(m_objGuidesData["2"]);
        step2.n32Step = n32Count++;
        step2.opDialog = "Guide/CardSetting_Dialog";
        step2.startCondition = GuideEvent.None;
        step2.finishCondition = GuideEvent.EnterSetCard; 
        step2.bPauseUIonStart = true;
        step2.bResumeUIonFInish = false; 
        step2.n32LastPoint = 9;
        m_objGuidesData["2"].AddStep(step2);
        step2 = new Step(m_objGuidesData["2"]);
        step2.n32Step = n32Count++;
        step2.opDialog = "Guide/Cards_Runes_Cancel_Dialog";
        step2.startCondition = GuideEvent.None;
        step2.finishCondition = GuideEvent.ClickCard; 
        // This value goes straight to the wrapper's Control when the step activates. Nothing is
        // taken from the control queue here.
        step2.controlParam = "EquipCard_31";
        step2.bPauseUIonStart = true;
        step2.bResumeUIonFInish = false;
        m_objGuidesData["2"].AddStep(step2);

         step2 = new Step(m_objGuidesData["2"]);
        step2.n32Step = n32Count++;
        step2.opDialog = "Guide/Cards_Runes_Cancel_Dialog";
        step2.startCondition = GuideEvent.None;
        step2.finishCondition = GuideEvent.ClickCard;
        // Takes one entry off the guide's control queue and passes it to the wrapper's Control; an
        // empty queue or a null wrapper skips this. The entry is whatever was queued first, either
        // by step 9's reply or by step 10's award.
        step2.bControlUIWrapper = true;
        step2.bPauseUIonStart = true;
        step2.bResumeUIonFInish = true;
        m_objGuidesData["2"].AddStep(step2);

        step2 = new Step(m_objGuidesData["2"]);
        step2.n32Step = n32Count++;
        step2.opDialog = "Guide/Dialog_ClickButtonSave";
        step2.startCondition = GuideEvent.None;
        step2.finishCondition = GuideEvent.EnterCardRuneGroup;
        step2.n32LastPoint = 10;
        m_objGuidesData["2"].AddStep(step2);
        step2 = new Step(m_objGuidesData["2"]);
        step2.n32Step = n32Count++;
        step2.opDialog = "Guide/Button_Back";
        step2.startCondition = GuideEvent.None;
        step2.finishCondition = GuideEvent.ClickButtonBack;
        m_objGuidesData["2"].AddStep(step2);
        step2 = new Step(m_objGuidesData["2"]);
        step2.n32Step = n32Count++;
        step2.opDialog = "Guide/Dialog_ClickStage1_2";
        step2.startCondition = GuideEvent.None;
        step2.finishCondition = GuideEvent.EnterStageUI;
        step2.n32LastPoint = 11;
        m_objGuidesData["2"].AddStep(step2);
        step2 = new Step(m_objGuidesData["2"]);
        step2.n32Step = n32Count++;
        step2.opDialog = "Guide/Battle_Dialog";
        step2.startCondition = GuideEvent.None;
        step2.finishCondition = GuideEvent.EnterBattleUI;
        step2.n32LastPoint = 12;
        m_objGuidesData["2"].AddStep(step2);
    }

    /// <summary>
    /// Guide 6 starts on GetPiece and needs guide "5" to be complete and user level 21. The extra
    /// n32Count++ skips number 4, so the steps are numbered 1, 2, 3 and 5. Step 5 equals
    /// m_LogicFinish, and its tap posts "6_5".
    /// </summary>
    void BuildGuide_6Data()
    {//guide_6    
        int n32Count = 1;
        Step step6 = new Step(m_objGuidesData["6"]);    
        step6.guideId = 6; 
        step6.n32Step = n32Count++;
        step6.strId = "碎片引导第一句"; 
        step6.rightPerson = "1_1";
        step6.rightName = m_strNpc_Medis; 
        step6.opDialog = "Guide/White_Dialog";
        step6.startCondition = GuideEvent.GetPiece;
        step6.finishCondition = GuideEvent.Tap;
        m_objGuidesData["6"].AddStep(step6); 

        step6 = new Step(m_objGuidesData["6"]);
        step6.n32Step = n32Count++;
        step6.opDialog = "Guide/Piece1_Dialog";
        step6.startCondition = GuideEvent.None;
        step6.finishCondition = GuideEvent.EnterExchangePieceUI;
        m_objGuidesData["6"].AddStep(step6); 

        step6 = new Step(m_objGuidesData["6"]);
        step6.n32Step = n32Count++;
        step6.strId = "碎片引导第二句"; 
        step6.rightPerson = "1_1";
        step6.rightName = m_strNpc_Medis; 
        step6.opDialog = "Guide/White_Dialog";
        step6.startCondition = GuideEvent.None;
        step6.finishCondition = GuideEvent.Tap;
        m_objGuidesData["6"].AddStep(step6); 

        // Skips step number 4. Only the numbers sent to the server and to OnStep change; list
        // positions stay consecutive.
        n32Count++;
        step6 = new Step(m_objGuidesData["6"]);
        step6.n32Step = n32Count++;
        step6.strId = "碎片引导第三句"; 
        step6.rightPerson = "1_1";
        step6.rightName = m_strNpc_Medis; 
        step6.opDialog = "Guide/White_Dialog";
        step6.startCondition = GuideEvent.None;
        step6.finishCondition = GuideEvent.Tap;
        m_objGuidesData["6"].AddStep(step6); 
    }

    /// <summary>
    /// Guide 3 needs level 7, is triggered by UserLevelUP or EnterMainUI, and sets stepId alongside
    /// n32Step on every step. One number is skipped, so its steps run 1, 2, 3 and then 5 to 12. The
    /// m_LogicFinish of 18 therefore matches none of them, and the closing server update comes from
    /// Guide.OnFinish, which posts "3_17".
    /// </summary>
    void BuildGuide_3Data()
    {   //guide_3  
        int n32Count = 1;  
        Step step3 = new Step(m_objGuidesData["3"]);  
        step3.guideId = 3; 
        step3.n32Step = n32Count++;
        step3.stepId = step3.n32Step;
        step3.strId = "强化引导第一句";
        step3.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_1000_0" : "m_1000_0";
        step3.leftName = UserData.Instance.Info.NickName;
        step3.opDialog = "Guide/White_Dialog";
        // If UserLevelUP activated guide 3, this step waits for EnterMainUI.
        step3.startCondition = GuideEvent.EnterMainUI;
        step3.finishCondition = GuideEvent.Tap;
        m_objGuidesData["3"].AddStep(step3); //0

        step3 = new Step(m_objGuidesData["3"]);
        step3.guideId = 3; 
        step3.n32Step = n32Count++;
        step3.stepId = step3.n32Step;
        step3.strId = "强化引导第二句";
        step3.rightPerson = "1_0";
        step3.rightName = m_strNpc_Medis;
        step3.opDialog = "Guide/White_Dialog";
        step3.startCondition = GuideEvent.None;
        step3.finishCondition = GuideEvent.Tap;
        m_objGuidesData["3"].AddStep(step3); //1
        step3 = new Step(m_objGuidesData["3"]);
        step3.guideId = 3;
        step3.n32Step = n32Count++;
        step3.stepId = step3.n32Step;
        step3.strId = "强化引导第三句";
        step3.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_1000_0" : "m_1000_0";
        step3.leftName = UserData.Instance.Info.NickName;
        step3.opDialog = "Guide/White_Dialog";
        step3.startCondition = GuideEvent.None;
        step3.finishCondition = GuideEvent.Tap;
        m_objGuidesData["3"].AddStep(step3); //2

        step3 = new Step(m_objGuidesData["3"]);
        step3.guideId = 3; 
        // Skips step number 4, so the next step is numbered 5.
        n32Count++;
        step3.n32Step = n32Count++;
        step3.stepId = step3.n32Step;
        step3.strId = "强化引导第四句";
        step3.rightPerson = "1_1";
        step3.rightName = m_strNpc_Medis;
        step3.opDialog = "Guide/White_Dialog";
        step3.startCondition = GuideEvent.None;
        step3.finishCondition = GuideEvent.Tap;
        // While the stored point is 5 or less, the tap first posts "3_6" to the server.
        step3.bEditPoint = true;
        m_objGuidesData["3"].AddStep(step3); //5

        step3 = new Step(m_objGuidesData["3"]);
        step3.guideId = 3; 
        step3.n32Step = n32Count++;
        step3.stepId = step3.n32Step;
        step3.opDialog = null; 
        step3.startCondition = GuideEvent.None; 
        step3.finishCondition = GuideEvent.Tap; 
        // Card_Merger "62_4" is split on '_': the bonus "Cards_62_4" is shown once and "Card_62"
        // is queued 4 times, after one "Card_9" from Cards. The queueing happens only when the
        // control queue was empty. Coins becomes the bonus "Coins_1000_0".
        step3.localAwards = JsonMapper.ToObject("{\"Cards\":\"9\",\"Card_Merger\":\"62_4\",\"Coins\":\"1000\"}");
        m_objGuidesData["3"].AddStep(step3); //6

        step3 = new Step(m_objGuidesData["3"]);
        step3.guideId = 3; 
        step3.n32Step = n32Count++;
        step3.stepId = step3.n32Step;
        step3.opDialog = "Guide/Strength_Dialog";
        step3.startCondition = GuideEvent.None;
        step3.finishCondition = GuideEvent.EnterStrengthRoom;
        m_objGuidesData["3"].AddStep(step3);
        step3 = new Step(m_objGuidesData["3"]);
        step3.guideId = 3;
        step3.n32Step = n32Count++;
        step3.stepId = step3.n32Step;
        step3.opDialog = "Guide/StrengthCard_Dialog";   
        step3.startCondition = GuideEvent.None;
        step3.finishCondition = GuideEvent.EnterStrengthCard; 
        m_objGuidesData["3"].AddStep(step3);
        step3 = new Step(m_objGuidesData["3"]);
        step3.guideId = 3;
        step3.n32Step = n32Count++;
        step3.stepId = step3.n32Step;
        step3.opDialog = "Guide/Strength_SelectCardTarget"; 
        step3.startCondition = GuideEvent.None;
        step3.finishCondition = GuideEvent.EnterSelectInterface; 
        m_objGuidesData["3"].AddStep(step3);  
        step3 = new Step(m_objGuidesData["3"]);
        step3.guideId = 3;
        step3.n32Step = n32Count++;
        step3.stepId = step3.n32Step;
        step3.opDialog = "Guide/Strength_SelectCard1_Dialog";
        step3.startCondition = GuideEvent.None;
        step3.finishCondition = GuideEvent.OnclickAdd; 
        m_objGuidesData["3"].AddStep(step3);  
        step3 = new Step(m_objGuidesData["3"]);
        step3.guideId = 3;
        step3.n32Step = n32Count++;
        step3.stepId = step3.n32Step;
        step3.opDialog = "Guide/Strength_SelectCard2_Dialog";
        step3.startCondition = GuideEvent.None;
        step3.finishCondition = GuideEvent.OnclickStrength;
        m_objGuidesData["3"].AddStep(step3);  

        step3 = new Step(m_objGuidesData["3"]);
        step3.guideId = 3;
        step3.n32Step = n32Count++;
        step3.stepId = step3.n32Step;
        step3.strId = "强化引导第五句";
        step3.leftPerson = "1_1";
        step3.leftName = m_strNpc_Medis;
        step3.opDialog = "Guide/White_Dialog";
        // Waits, inactive, until FinishStrengthCard arrives and then shows the closing line.
        step3.startCondition = GuideEvent.FinishStrengthCard; 
        step3.finishCondition = GuideEvent.Tap;
        m_objGuidesData["3"].AddStep(step3);
    }

    /// <summary>
    /// Guide 4 needs level 6. Its 13 steps include a bEditPoint step at 4, which posts "4_5". The
    /// save step, step 9, equals m_LogicFinish, so its EnterCardRuneGroup event posts "4_13" before
    /// the step can finish. Steps 10 to 13 run after ChangeFreshStep has written 13.
    /// </summary>
    void BuildGuide_4Data()
    { //guide_4   
        int n32Count = 1; 
        Step step4 = new Step(m_objGuidesData["4"]);
        step4.guideId = 4; 
        step4.n32Step = n32Count++;
        step4.strId = "符文引导第一句"; 
        step4.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_1000_0" : "m_1000_0";
        step4.leftName = UserData.Instance.Info.NickName;
        step4.opDialog = "Guide/White_Dialog";
        step4.startCondition = GuideEvent.EnterMainUI;
        step4.finishCondition = GuideEvent.Tap;
        m_objGuidesData["4"].AddStep(step4); //0 

        step4 = new Step(m_objGuidesData["4"]);
        step4.n32Step = n32Count++; 
        step4.strId = "符文引导第二句";
        step4.rightPerson = "1_1";
        step4.rightName = m_strNpc_Medis;
        step4.opDialog = "Guide/White_Dialog";
        step4.startCondition = GuideEvent.None;
        step4.finishCondition = GuideEvent.Tap;
        m_objGuidesData["4"].AddStep(step4); //1

        step4 = new Step(m_objGuidesData["4"]);
        step4.n32Step = n32Count++;
        step4.strId = "符文引导第三句";
        step4.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_1000_0" : "m_1000_0";
        step4.leftName = UserData.Instance.Info.NickName;
        step4.opDialog = "Guide/White_Dialog";
        step4.startCondition = GuideEvent.None;
        step4.finishCondition = GuideEvent.Tap;
        m_objGuidesData["4"].AddStep(step4); //2

        step4 = new Step(m_objGuidesData["4"]);
        step4.n32Step = n32Count++;
        step4.strId = "符文引导第四句";
        step4.rightPerson = "1_2";
        step4.rightName = m_strNpc_Medis;
        step4.opDialog = "Guide/White_Dialog";
        step4.startCondition = GuideEvent.None;
        step4.finishCondition = GuideEvent.Tap;
        // While the stored point is 4 or less, the tap first posts "4_5".
        step4.bEditPoint = true;
        m_objGuidesData["4"].AddStep(step4); //3
        step4 = new Step(m_objGuidesData["4"]);
        step4.opDialog = null; 
        step4.n32Step = n32Count++;
        step4.startCondition = GuideEvent.None; 
        step4.finishCondition = GuideEvent.Tap; 
        // Runes 11 gives the bonus "Rune_11". If the control queue is empty, it also queues
        // "Rune_11" for step 8.
        step4.localAwards = JsonMapper.ToObject("{\"Runes\":11}");
        m_objGuidesData["4"].AddStep(step4); 

        step4 = new Step(m_objGuidesData["4"]);
        step4.n32Step = n32Count++;
        step4.opDialog = "Guide/Dialog_ClickButtonMainCardGroup";
        step4.startCondition = GuideEvent.None;
        step4.finishCondition = GuideEvent.EnterCardRuneGroup;
        m_objGuidesData["4"].AddStep(step4);
        step4 = new Step(m_objGuidesData["4"]);
        step4.n32Step = n32Count++;
        step4.opDialog = "Guide/Dialog_ClickButtonSetRune";
        step4.startCondition = GuideEvent.None;
        step4.finishCondition = GuideEvent.EnterSetRune; 
        step4.bPauseUIonStart = true;
        step4.bResumeUIonFInish = false; 
        m_objGuidesData["4"].AddStep(step4);
        step4 = new Step(m_objGuidesData["4"]);
        step4.n32Step = n32Count++;
        step4.opDialog = "Guide/Cards_Runes_Cancel_Dialog";
        step4.startCondition = GuideEvent.None;
        step4.finishCondition = GuideEvent.ClickRune;
        // Dequeues the entry that step 4's reply or step 5's award queued and hands it to the
        // wrapper.
        step4.bControlUIWrapper = true;
        step4.bPauseUIonStart = true;
        step4.bResumeUIonFInish = true;
        m_objGuidesData["4"].AddStep(step4);
        step4 = new Step(m_objGuidesData["4"]);
        step4.n32Step = n32Count++;
        step4.opDialog = "Guide/Dialog_ClickButtonSave";
        step4.startCondition = GuideEvent.None;
        step4.finishCondition = GuideEvent.EnterCardRuneGroup;
        m_objGuidesData["4"].AddStep(step4);  
        step4 = new Step(m_objGuidesData["4"]);
        step4.n32Step = n32Count++;
        step4.strId = "符文引导第五句";
        step4.rightPerson = "1_1";
        step4.rightName = m_strNpc_Medis;
        step4.opDialog = "Guide/White_Dialog";
        step4.startCondition = GuideEvent.None;
        step4.finishCondition = GuideEvent.Tap;
        m_objGuidesData["4"].AddStep(step4);
        step4 = new Step(m_objGuidesData["4"]);
        step4.n32Step = n32Count++;
        step4.strId = "符文引导第六句";
        step4.rightPerson = "1_1";
        step4.rightName = m_strNpc_Medis;
        step4.opDialog = "Guide/White_Dialog";
        step4.startCondition = GuideEvent.None;
        step4.finishCondition = GuideEvent.Tap;
        m_objGuidesData["4"].AddStep(step4); //10
        step4 = new Step(m_objGuidesData["4"]);
        step4.n32Step = n32Count++;
        step4.opDialog = "Guide/Rune_Detail_Dialog";
        step4.startCondition = GuideEvent.None;
        // ClickRune ends this step as well. Step 8 also waited for ClickRune, so each click event
        // is used by whichever step is active when it arrives.
        step4.finishCondition = GuideEvent.ClickRune;
        m_objGuidesData["4"].AddStep(step4); //11
        step4 = new Step(m_objGuidesData["4"]);
        step4.n32Step = n32Count++;
        step4.strId = "符文引导第七句";
        step4.rightPerson = "1_1";
        step4.rightName = m_strNpc_Medis;
        step4.opDialog = "Guide/White_Dialog";
        step4.startCondition = GuideEvent.None;
        step4.finishCondition = GuideEvent.Tap;
        m_objGuidesData["4"].AddStep(step4); //12
    }

    /// <summary>
    /// Guide 5 needs level 21 and has 17 steps. Step 3 sets bEditPoint, but Step.OnEvent exempts
    /// guide 5 step 3 from the server call, so a tap finishes it directly. Step 16 equals
    /// m_LogicFinish and posts "5_16".
    /// </summary>
    void BuildGuide_5Data()
    {//guide_5          
        int n32Count = 1;
        Step step5 = new Step(m_objGuidesData["5"]);
        step5.guideId = 5;
        step5.n32Step = n32Count++;
        step5.strId = "冥想引导第一句"; 
        step5.rightPerson = "1_0";
        step5.rightName = m_strNpc_Medis;
        step5.opDialog = "Guide/White_Dialog";  
        step5.startCondition = GuideEvent.EnterMainUI;
        step5.finishCondition = GuideEvent.Tap;
        m_objGuidesData["5"].AddStep(step5); //0

        step5 = new Step(m_objGuidesData["5"]);
        step5.n32Step = n32Count++;
        step5.strId = "冥想引导第二句";
        step5.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_1000_0" : "m_1000_0";
        step5.leftName = UserData.Instance.Info.NickName;
        step5.opDialog = "Guide/White_Dialog";
        step5.startCondition = GuideEvent.None;
        step5.finishCondition = GuideEvent.Tap;
        m_objGuidesData["5"].AddStep(step5); //1

        step5 = new Step(m_objGuidesData["5"]);
        step5.n32Step = n32Count++;
        step5.strId = "冥想引导第三句";
        step5.rightPerson = "1_0";
        step5.rightName = m_strNpc_Medis;
        step5.opDialog = "Guide/White_Dialog";
        // bEditPoint has no server effect here because of the guide 5, step 3 exemption in
        // Step.OnEvent.
        step5.bEditPoint = true;
        step5.startCondition = GuideEvent.None;
        step5.finishCondition = GuideEvent.Tap;
        m_objGuidesData["5"].AddStep(step5); //2
        step5 = new Step(m_objGuidesData["5"]);
        step5.n32Step = n32Count++;
        step5.opDialog = null; 
        step5.startCondition = GuideEvent.None; 
        step5.finishCondition = GuideEvent.Tap; 
        // Shown as the bonus "Coins_6000_0". Coins add nothing to the control queue.
        step5.localAwards = JsonMapper.ToObject("{\"Coins\":6000}");
        m_objGuidesData["5"].AddStep(step5); 

        step5 = new Step(m_objGuidesData["5"]);
        step5.n32Step = n32Count++;
        step5.opDialog = "Guide/Dialog_ClickMainMenu";
        step5.startCondition = GuideEvent.None;
        step5.finishCondition = GuideEvent.CilckMainMenu;
        step5.bPauseUIonStart = true;
        // Pauses the wrapper on start, and Stop resumes it because bPauseUIonStart is set.
        step5.bResumeUIonFInish = false; 
        m_objGuidesData["5"].AddStep(step5);

        step5 = new Step(m_objGuidesData["5"]);
        step5.n32Step = n32Count++;
        step5.opDialog = "Guide/ClickMuse_Dialog";
        step5.startCondition = GuideEvent.None;
        step5.finishCondition = GuideEvent.EnterMuse;
        step5.bPauseUIonStart = true;
        step5.bResumeUIonFInish = false; 
        m_objGuidesData["5"].AddStep(step5);

        step5 = new Step(m_objGuidesData["5"]);
        step5.n32Step = n32Count++;
        step5.strId = "冥想引导第四句";
        step5.rightPerson = "1_0";
        step5.rightName = m_strNpc_Medis;
        step5.opDialog = "Guide/White_Dialog";
        step5.startCondition = GuideEvent.None;
        step5.finishCondition = GuideEvent.Tap;
        step5.bPauseUIonStart = true;
        step5.bResumeUIonFInish = false; 
        m_objGuidesData["5"].AddStep(step5);
         step5 = new Step(m_objGuidesData["5"]);
        step5.n32Step = n32Count++;
        step5.opDialog = "Guide/ClickMuse1_Dialog";
        step5.bPauseUIonStart = true;
        step5.startCondition = GuideEvent.None;
        step5.finishCondition = GuideEvent.GetMuseResult;
        m_objGuidesData["5"].AddStep(step5);

        step5 = new Step(m_objGuidesData["5"]);
        step5.n32Step = n32Count++;
        step5.strId = "冥想引导第五句";
        step5.rightPerson = "1_0";
        step5.rightName = m_strNpc_Medis;
        step5.opDialog = "Guide/White_Dialog";
        step5.bPauseUIonStart = true;
        step5.startCondition = GuideEvent.None;
        step5.finishCondition = GuideEvent.Tap;
        m_objGuidesData["5"].AddStep(step5);

        step5 = new Step(m_objGuidesData["5"]);
        step5.n32Step = n32Count++;
        step5.strId = "冥想引导第六句";
        step5.rightPerson = "1_0";
        step5.rightName = m_strNpc_Medis;
        step5.opDialog = "Guide/White_Dialog";
        step5.bPauseUIonStart = true;
        step5.startCondition = GuideEvent.None;
        step5.finishCondition = GuideEvent.Tap;
        m_objGuidesData["5"].AddStep(step5);

        step5 = new Step(m_objGuidesData["5"]);
        step5.n32Step = n32Count++;
        step5.strId = "冥想引导第七句";
        step5.rightPerson = "1_0";
        step5.rightName = m_strNpc_Medis;
        step5.opDialog = "Guide/White_Dialog";
        step5.bPauseUIonStart = true;
        step5.startCondition = GuideEvent.None;
        step5.finishCondition = GuideEvent.Tap;
        m_objGuidesData["5"].AddStep(step5);

        step5 = new Step(m_objGuidesData["5"]);
        step5.n32Step = n32Count++;
        step5.strId = "冥想引导第八句";
        step5.rightPerson = "1_0";
        step5.rightName = m_strNpc_Medis;
        step5.opDialog = "Guide/White_Dialog";
        step5.startCondition = GuideEvent.None;
        step5.bPauseUIonStart = true;
        step5.finishCondition = GuideEvent.Tap;
        m_objGuidesData["5"].AddStep(step5);

        step5 = new Step(m_objGuidesData["5"]);
        step5.n32Step = n32Count++;
        step5.opDialog = "Guide/ClickMuse1_Dialog";
        step5.startCondition = GuideEvent.None;
        step5.bPauseUIonStart = true;
        step5.finishCondition = GuideEvent.GetMuseResult;
        m_objGuidesData["5"].AddStep(step5);

        step5 = new Step(m_objGuidesData["5"]);
        step5.n32Step = n32Count++;
        step5.strId = "冥想引导第九句";
        step5.rightPerson = "1_1";
        step5.rightName = m_strNpc_Medis;
        step5.opDialog = "Guide/White_Dialog";
        step5.bPauseUIonStart = true;
        step5.startCondition = GuideEvent.None;
        step5.finishCondition = GuideEvent.Tap;
        m_objGuidesData["5"].AddStep(step5);
        step5 = new Step(m_objGuidesData["5"]);
        step5.n32Step = n32Count++;
        step5.opDialog = "Guide/ClickMuseHandler_Dialog";
        step5.bPauseUIonStart = true;
        step5.startCondition = GuideEvent.None;
        step5.finishCondition = GuideEvent.ClickButtonMuseHandle;
        m_objGuidesData["5"].AddStep(step5); 
        step5 = new Step(m_objGuidesData["5"]);
        step5.n32Step = n32Count++;
        // With no opDialog, Activate re-enables control instead of opening a dialog, and Stop
        // destroys no dialog for this step.
        step5.startCondition = GuideEvent.None;
        step5.finishCondition = GuideEvent.ClickMuseHandleResult;
        step5.bPauseUIonStart = true;
        m_objGuidesData["5"].AddStep(step5); 
        step5 = new Step(m_objGuidesData["5"]);
        step5.n32Step = n32Count++;
        step5.strId = "冥想引导第十句";
        step5.rightPerson = "1_1";
        step5.rightName = m_strNpc_Medis;
        step5.opDialog = "Guide/White_Dialog";
        step5.startCondition = GuideEvent.None;
        step5.finishCondition = GuideEvent.Tap;
        m_objGuidesData["5"].AddStep(step5);
    }

    /// <summary>
    /// Guide 7 starts on MazeStageUnlock and has no start UI path, so Guide.Activate sends LoadMap
    /// "2" to the top window instead of navigating. Step number 6 is skipped, giving steps 1 to 5
    /// and 7. Step 7 equals m_LogicFinish and posts "7_7".
    /// </summary>
    void BuildGuide_7Data()
    { //guide_7      
        int n32Count = 1;
        Step step7 = new Step(m_objGuidesData["7"]);
        step7.guideId = 7;
        step7.n32Step = n32Count++;
        step7.strId = "mazeGuide4";
        step7.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_1000_0" : "m_1000_0";
        step7.leftName = UserData.Instance.Info.NickName;
        step7.opDialog = "Guide/White_Dialog";
        step7.startCondition = GuideEvent.MazeStageUnlock;
        step7.finishCondition = GuideEvent.Tap;
        step7.bPauseUIonStart = true;
        step7.bResumeUIonFInish = false;
        m_objGuidesData["7"].AddStep(step7); //0

        step7 = new Step(m_objGuidesData["7"]);
        step7.n32Step = n32Count++;
        step7.strId = "mazeGuide5";
        step7.rightPerson = "1_4";
        step7.rightName = m_strNpc_Medis;
        step7.opDialog = "Guide/White_Dialog";
        step7.startCondition = GuideEvent.None;
        step7.finishCondition = GuideEvent.Tap;
        step7.bPauseUIonStart = true;
        step7.bResumeUIonFInish = true;
        m_objGuidesData["7"].AddStep(step7); //1
        step7 = new Step(m_objGuidesData["7"]);
        step7.n32Step = n32Count++;
        step7.strId = "mazeGuide6"; 
        step7.opDialog = "Guide/ClickMazeButton_Dialog";
        step7.startCondition = GuideEvent.None;
        step7.finishCondition = GuideEvent.EnterMaze;
        m_objGuidesData["7"].AddStep(step7); //2 
        step7 = new Step(m_objGuidesData["7"]);
        step7.n32Step = n32Count++;
        step7.strId = "mazeGuide7"; 
        step7.opDialog = "Guide/ClickMazeEntrance_Dialog";
        step7.startCondition = GuideEvent.None;
        step7.finishCondition = GuideEvent.EnterMazeEntrance; 
        m_objGuidesData["7"].AddStep(step7); //3  
        step7 = new Step(m_objGuidesData["7"]);
        step7.n32Step = n32Count++;
        step7.strId = "mazeGuide8";
        step7.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_1000_0" : "m_1000_0";
        step7.leftName = UserData.Instance.Info.NickName;
        step7.opDialog = "Guide/White_Dialog";
        step7.startCondition = GuideEvent.None;
        step7.finishCondition = GuideEvent.Tap; 
        m_objGuidesData["7"].AddStep(step7); //4  

        // Skips step number 6.
        n32Count++;
        step7 = new Step(m_objGuidesData["7"]);
        step7.n32Step = n32Count++;
        step7.strId = "mazeGuide9";
        step7.rightPerson = "1_0";
        step7.rightName = m_strNpc_Medis;
        step7.opDialog = "Guide/White_Dialog";
        step7.startCondition = GuideEvent.None;
        step7.finishCondition = GuideEvent.Tap;
        m_objGuidesData["7"].AddStep(step7); //5   
    }

    /// <summary>
    /// Guide 8 needs guide "7" to be complete, starts on MazeStairsExplore and has 3 steps. Step 3
    /// equals m_LogicFinish and posts "8_3".
    /// </summary>
    void BuildGuide_8Data()
    {   //guide_8    
        int n32Count = 1;
        Step step8 = new Step(m_objGuidesData["8"]);
        step8.guideId = 8;
        step8.n32Step = n32Count++;
        step8.strId = "mazeGuide1";
        step8.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_1000_0" : "m_1000_0";
        step8.leftName = UserData.Instance.Info.NickName;
        step8.opDialog = "Guide/White_Dialog";
        step8.startCondition = GuideEvent.MazeStairsExplore;
        step8.finishCondition = GuideEvent.Tap;
        m_objGuidesData["8"].AddStep(step8); //0
        step8 = new Step(m_objGuidesData["8"]);
        step8.n32Step = n32Count++;
        step8.strId = "mazeGuide2";
        step8.rightPerson = "1_0";
        step8.rightName = m_strNpc_Medis;
        step8.opDialog = "Guide/White_Dialog";
        step8.startCondition = GuideEvent.None;
        step8.finishCondition = GuideEvent.Tap;
        m_objGuidesData["8"].AddStep(step8);
        step8 = new Step(m_objGuidesData["8"]);
        step8.n32Step = n32Count++;
        step8.strId = "mazeGuide3"; 
        step8.leftPerson = UserData.Instance.Info.Sex == 1 ? "m_1000_0" : "m_1000_0"; 
        step8.leftName = UserData.Instance.Info.NickName;
        step8.opDialog = "Guide/White_Dialog";
        step8.startCondition = GuideEvent.None;
        step8.finishCondition = GuideEvent.Tap;
        m_objGuidesData["8"].AddStep(step8);
    }

    /// <summary>
    /// Guide 9 needs level 11 and has 10 steps. Step 9 equals m_LogicFinish, so it posts "9_9"
    /// before it can finish, and step 10 runs afterwards.
    /// </summary>
    void BuildGuide_9Data()
    { //guide_9
        int n32Count = 1;
        Step step9 = new Step(m_objGuidesData["9"]);
        step9.guideId = 9;
        step9.n32Step = n32Count++;
        step9.strId = "arenaGuide1";
        step9.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_1000_0" : "m_1000_0";
        step9.leftName = UserData.Instance.Info.NickName;
        step9.opDialog = "Guide/White_Dialog";
        step9.startCondition = GuideEvent.EnterMainUI;
        step9.finishCondition = GuideEvent.Tap;
        m_objGuidesData["9"].AddStep(step9); //0
        step9 = new Step(m_objGuidesData["9"]);
        step9.n32Step = n32Count++;
        step9.strId = "arenaGuide2";
        step9.rightPerson = "1_0";
        step9.rightName = m_strNpc_Medis;
        step9.opDialog = "Guide/White_Dialog";
        step9.startCondition = GuideEvent.None;
        step9.finishCondition = GuideEvent.Tap;
        m_objGuidesData["9"].AddStep(step9);
        step9 = new Step(m_objGuidesData["9"]);
        step9.n32Step = n32Count++;
        step9.strId = "arenaGuide3"; 
        step9.leftPerson = UserData.Instance.Info.Sex == 1 ? "f_0_2" : "m_0_2"; 
        step9.leftName = UserData.Instance.Info.NickName;
        step9.opDialog = "Guide/White_Dialog";
        step9.startCondition = GuideEvent.None;
        step9.finishCondition = GuideEvent.Tap;
        m_objGuidesData["9"].AddStep(step9);
        step9 = new Step(m_objGuidesData["9"]);
        step9.n32Step = n32Count++;
        step9.opDialog = "Guide/ClickArenaButton_DialogNew"; 
        step9.startCondition = GuideEvent.None;
        // Finishes on CilckMainMenu. The arena button step follows and ends on EnterArena.
        step9.finishCondition = GuideEvent.CilckMainMenu;
        m_objGuidesData["9"].AddStep(step9);
        step9 = new Step(m_objGuidesData["9"]);
        step9.n32Step = n32Count++; 
        step9.opDialog = "Guide/ClickArenaButton_Dialog";
        step9.startCondition = GuideEvent.None;
        step9.finishCondition = GuideEvent.EnterArena;
        m_objGuidesData["9"].AddStep(step9);
        step9 = new Step(m_objGuidesData["9"]);
        step9.n32Step = n32Count++;
        step9.strId = "arenaGuide5";
        step9.rightPerson = "1_0";
        step9.rightName = m_strNpc_Medis;
        step9.opDialog = "Guide/White_Dialog";
        step9.startCondition = GuideEvent.None;
        step9.finishCondition = GuideEvent.Tap;
        m_objGuidesData["9"].AddStep(step9);
        step9 = new Step(m_objGuidesData["9"]);
        step9.n32Step = n32Count++;
        step9.strId = "arenaGuide6";
        step9.rightPerson = "1_0";
        step9.rightName = m_strNpc_Medis;
        step9.opDialog = "Guide/White_Dialog";
        step9.startCondition = GuideEvent.None;
        step9.finishCondition = GuideEvent.Tap;
        m_objGuidesData["9"].AddStep(step9);
        step9 = new Step(m_objGuidesData["9"]);
        step9.n32Step = n32Count++;
        step9.opDialog = "Guide/ClickRankButton_Dialog";
        step9.startCondition = GuideEvent.None;
        step9.finishCondition = GuideEvent.EnterRankBattleInterface;//Rank Battle Start UI 
        m_objGuidesData["9"].AddStep(step9);
        step9 = new Step(m_objGuidesData["9"]);
        step9.n32Step = n32Count++;
        step9.strId = "arenaGuide8";
        step9.rightPerson = "1_0";
        step9.rightName = m_strNpc_Medis;
        step9.opDialog = "Guide/White_Dialog";
        step9.startCondition = GuideEvent.None;
        step9.finishCondition = GuideEvent.Tap;
        m_objGuidesData["9"].AddStep(step9);
        step9 = new Step(m_objGuidesData["9"]);
        step9.n32Step = n32Count++;
        step9.strId = "arenaGuide9";
        step9.rightPerson = "1_0";
        step9.rightName = m_strNpc_Medis;
        step9.opDialog = "Guide/White_Dialog";
        step9.startCondition = GuideEvent.None;
        step9.finishCondition = GuideEvent.Tap;
        m_objGuidesData["9"].AddStep(step9);
    }

    /// <summary>
    /// Guide 10 needs guide "2" to be complete and starts on LackOfCost. All 4 steps carry guideId
    /// 10, and step 4 equals m_LogicFinish and posts "10_4".
    /// </summary>
    private void BuildGuide_10Data()
    {
        int n32Count = 1;
        Step step1 = new Step(m_objGuidesData["10"]);
        step1.guideId = 10;
        step1.n32Step = n32Count++;
        step1.strId = "cost引导第一句";
        step1.opDialog = "Guide/Cost1_Dialog";
        step1.startCondition = GuideEvent.LackOfCost;
        step1.finishCondition = GuideEvent.Tap;
        // Step 1 pauses the wrapper on start, and its own Stop resumes it because Stop keys the
        // resume on bPauseUIonStart. The pause therefore does not carry into steps 2 to 4.
        step1.bPauseUIonStart = true;
        m_objGuidesData["10"].AddStep(step1);

        step1 = new Step(m_objGuidesData["10"]);
        step1.guideId = 10;
        step1.n32Step = n32Count++;
        step1.strId = "cost引导第二句";
        step1.opDialog = "Guide/Cost2_Dialog";
        step1.startCondition = GuideEvent.None;
        step1.finishCondition = GuideEvent.Tap;
        m_objGuidesData["10"].AddStep(step1);

        step1 = new Step(m_objGuidesData["10"]);
        step1.guideId = 10;
        step1.n32Step = n32Count++;
        step1.strId = "cost引导第三句";
        step1.opDialog = "Guide/Cost2_Dialog";
        step1.startCondition = GuideEvent.None;
        step1.finishCondition = GuideEvent.Tap;
        m_objGuidesData["10"].AddStep(step1);

        step1 = new Step(m_objGuidesData["10"]);
        step1.guideId = 10;
        step1.n32Step = n32Count++;
        step1.strId = "cost引导第四句";
        step1.opDialog = "Guide/Cost3_Dialog";
        step1.startCondition = GuideEvent.None;
        step1.finishCondition = GuideEvent.Tap;
        step1.bResumeUIonFInish = true;
        m_objGuidesData["10"].AddStep(step1);
    }
    #endregion

    /// <summary>
    /// Performs the same test as InAnyGuide.
    /// </summary>
    public bool hasActiveGuide()
    {
        return m_queActiveGuides.Count > 0;
    }

    /// <summary>
    /// Runs only once until Clear is called. It wipes all guide state, loads the three NPC names
    /// the builders copy, and then builds only the guides whose stored fresh step is below a
    /// per-guide threshold. For example, a stored point of 16 for guide "2" fails 16 &lt; 16, so
    /// guide 2 is never added. IsGuideComplete("2") is then true, which lets guide 10 start.
    /// </summary>
    public void InitGuideData()
    {
        if (m_bInit == true)
            return;
        // Clear also sets m_bInit back to false; InitGuideData sets it again at the end.
        this.Clear();
        m_strNpc_Medis = LanguageSystem.Instance.IDTable.GetUIString("npc_Medis");
        m_strNpc_Wizard = LanguageSystem.Instance.IDTable.GetUIString("魔法精灵");
        m_strNpc_Wolf = LanguageSystem.Instance.IDTable.GetUIString("森林狼");
        //Guide 1       
        # region  StartUIPath
        if (UserData.Instance.Info.GetFreshStep("1") < 20)
        {
            // Each guide goes into the dictionary before its BuildGuide method runs, because the
            // builders look it up by id.
            Guide guide1 = new Guide();
            guide1.m_strGuideID = "1";
            guide1.m_strPrevious = null; 
            // m_n32Priority serves two purposes: it is the minimum user level that Guide.OnEvent
            // checks, and it is the sort key used by GuideComparer.
            guide1.m_n32Priority = 1;
            guide1.AddCondition(GuideEvent.EnterMainUI);
            guide1.m_strStartUIPath = "MainInterface/MainInterface";
            // When step number m_LogicFinish finishes, Step.OnEvent posts m_StepMax. OnFinish
            // posts it again if the stored point is still lower.
            guide1.m_LogicFinish = 21;
            guide1.m_StepMax = 21;
            
            this.m_objGuidesData.Add(guide1.m_strGuideID, guide1);
            BuildGuide_1Data();
        }
        if (UserData.Instance.Info.GetFreshStep("2") < 16)
        {
            //Guide 2
            Guide guide2 = new Guide();
            guide2.m_strGuideID = "2";
            guide2.m_n32Priority = 1;
            // Guide 2 is held back until guide 1 is no longer in m_objGuidesData.
            guide2.m_strPrevious = "1";
            guide2.AddCondition(GuideEvent.EnterMainUI);
            guide2.AddCondition(GuideEvent.EnterMapUI);
            guide2.m_strStartUIPath = "MapStage/MapUI";
            guide2.m_LogicFinish = 16;
            guide2.m_StepMax = 17;
            this.m_objGuidesData.Add(guide2.m_strGuideID, guide2);
            BuildGuide_2Data();
        }
        if (UserData.Instance.Info.GetFreshStep("3") < 12)
        {
            //Guide 3
            Guide guide3 = new Guide();
            guide3.m_strGuideID = "3";
            guide3.m_strPrevious = null;
            if (GameClient.Instance.m_strLanguage == "en")
                guide3.m_n32Priority = 7;
            else
                guide3.m_n32Priority = 7;
            guide3.AddCondition(GuideEvent.UserLevelUP);
            guide3.AddCondition(GuideEvent.EnterMainUI);
            guide3.m_strStartUIPath = "MainInterface/MainInterface";
            guide3.m_LogicFinish = 18;
            guide3.m_StepMax = 17;
            this.m_objGuidesData.Add(guide3.m_strGuideID, guide3);
            BuildGuide_3Data();
        }
        if (UserData.Instance.Info.GetFreshStep("4") < 9)
        {
            Guide guide4 = new Guide();
            guide4.m_strGuideID = "4";
            guide4.m_strPrevious = null;
            guide4.m_n32Priority = 6;
            guide4.AddCondition(GuideEvent.UserLevelUP);
            guide4.AddCondition(GuideEvent.EnterMainUI);
            guide4.m_strStartUIPath = "MainInterface/MainInterface";
            guide4.m_LogicFinish = 9;
            guide4.m_StepMax = 13;
            this.m_objGuidesData.Add(guide4.m_strGuideID, guide4);
            BuildGuide_4Data();
        }
        if (UserData.Instance.Info.GetFreshStep("5") < 16)
        {
            Guide guide5 = new Guide();
            guide5.m_strGuideID = "5";
            guide5.m_strPrevious = null;
            // The user must reach level 21 before guide 5 can start.
            guide5.m_n32Priority = 21;
            guide5.AddCondition(GuideEvent.UserLevelUP);
            guide5.AddCondition(GuideEvent.EnterMainUI);
            guide5.m_strStartUIPath = "MainInterface/MainInterface";
            guide5.m_LogicFinish = 16;
            guide5.m_StepMax = 16;
            this.m_objGuidesData.Add(guide5.m_strGuideID, guide5);
            BuildGuide_5Data();
        }
        if (UserData.Instance.Info.GetFreshStep("6") < 5)
        {
            Guide guide6 = new Guide();
            guide6.m_strGuideID = "6";
            guide6.m_strPrevious = "5";
            guide6.m_n32Priority = 21;
            // With no start UI path, Guide.Activate does no window navigation for guide 6.
            guide6.AddCondition(GuideEvent.GetPiece);
            guide6.m_LogicFinish = 5;
            guide6.m_StepMax = 5;
            this.m_objGuidesData.Add(guide6.m_strGuideID, guide6);
            BuildGuide_6Data();
        }
        if (UserData.Instance.Info.GetFreshStep("7") < 7)
        {
            Guide guide7 = new Guide();
            guide7.m_strGuideID = "7";
            guide7.m_strPrevious = null;
            guide7.m_n32Priority = 1; 
            guide7.AddCondition(GuideEvent.MazeStageUnlock);
            guide7.m_LogicFinish = 7;
            guide7.m_StepMax = 7;
            this.m_objGuidesData.Add(guide7.m_strGuideID, guide7);
            BuildGuide_7Data();
        }
        if (UserData.Instance.Info.GetFreshStep("8") < 3)
        {
            Guide guide8 = new Guide();
            guide8.m_strGuideID = "8";
            guide8.m_strPrevious = "7";
            guide8.m_n32Priority = 1;
            guide8.AddCondition(GuideEvent.MazeStairsExplore);
            guide8.m_LogicFinish = 3;
            guide8.m_StepMax = 3;
            this.m_objGuidesData.Add(guide8.m_strGuideID, guide8);
            BuildGuide_8Data();
        }
        if (UserData.Instance.Info.GetFreshStep("9") < 9)
        {
            Guide guide9 = new Guide();
            guide9.m_strGuideID = "9";
            guide9.m_strPrevious = null;
            guide9.m_n32Priority = 11;
            guide9.AddCondition(GuideEvent.UserLevelUP);
            guide9.AddCondition(GuideEvent.EnterMainUI);
            guide9.m_strStartUIPath = "MainInterface/MainInterface";
            guide9.m_LogicFinish = 9;
            guide9.m_StepMax = 9;
            this.m_objGuidesData.Add(guide9.m_strGuideID, guide9);
            BuildGuide_9Data();
        }
        if (UserData.Instance.Info.GetFreshStep("10") < 4)
        {
            Guide guide10 = new Guide();
            guide10.m_strGuideID = "10";
            guide10.m_strPrevious = "2";
            guide10.m_n32Priority = 1;
            guide10.AddCondition(GuideEvent.LackOfCost);
            guide10.m_LogicFinish = 4;
            guide10.m_StepMax = 4;
            this.m_objGuidesData.Add(guide10.m_strGuideID, guide10);
            BuildGuide_10Data();
        }
        #endregion
        // This is set last, so if building throws, m_bInit stays false and OnEvent keeps ignoring
        // events.
        m_bInit = true;
    }

    /// <summary>
    /// Resets everything InitGuideData built, empties the active queue, destroys the guide dialog
    /// and calls EnableControl(true). The running step's Stop is not called here.
    /// </summary>
    public void Clear()
    {
        m_objGuidesData.Clear();
        m_queActiveGuides.Clear();
        UISystem.Instance.DestroyGuideDialog();
        UISystem.Instance.EnableControl(true);
        m_bInit = false;
    }

    /// <summary>
    /// Logs the response data only when there was no network error and the server reported success.
    /// </summary>
    private void OnAckEditFresh(GameServer.Response res)
    {
        if (res.NetError || res.Success == false)
        {
            return;
        }
        DebugLog.Log("EditFresh " + res.Data.ToJson());
    }

    /// <summary>
    /// Holds the guides that are not yet complete, keyed by id. An entry is removed when its guide
    /// finishes through the active queue, or through RemoveGuide.
    /// </summary>
    private Dictionary<string, Guide> m_objGuidesData = new Dictionary<string, Guide>();
    /// <summary>
    /// Holds guides that are Prepared or running, in activation order. Only the head receives
    /// forwarded events, and each later guide is activated once the guides ahead of it are
    /// dequeued.
    /// </summary>
    private Queue<Guide> m_queActiveGuides = new Queue<Guide>();

    /// <summary>
    /// None means the event changed nothing or the step is waiting; Active means a guide or step
    /// has started; Finish means it completed.
    /// </summary>
    public enum Result
    {
        None,
        Active,
        Finish,
    }


    public class Event
    {
        public GuideEvent condition;
        public IUIWrapper wrapper;
        public bool processed;
    }

    /// <summary>
    /// One entry in a guide's script. It stays inactive until Enter or OnEvent sees its
    /// startCondition. It then shows opDialog or its localAwards box, and finishes when
    /// finishCondition arrives, sometimes only after a FreshStep request to the server.
    /// </summary>
    public class Step : Dialogue
    {
        //-------------------------------------------------
        // Member
        //-------------------------------------------------
        public int n32Step;
        /// <summary>
        /// When set, the first finishCondition event sends a FreshStep request. The step finishes
        /// only on a later pass, after the reply has set m_bAwardReceived.
        /// </summary>
        public bool bEditPoint;
        /// <summary>
        /// Prefab path of the guide dialog. Null means no dialog is created, and control is
        /// re-enabled instead.
        /// </summary>
        public string opDialog;
        /// <summary>
        /// When set, Activate hands the wrapper one entry from the parent guide's control queue.
        /// </summary>
        public bool bControlUIWrapper;
        /// <summary>
        /// Awards shown locally when the step activates. When this is set, Activate returns right
        /// after showing them, so controlParam, bControlUIWrapper and opDialog are not applied.
        /// </summary>
        public JsonData localAwards;
        public string controlParam;
        /// <summary>
        /// None activates the step as soon as it is entered; any other value makes it wait.
        /// </summary>
        public GuideEvent startCondition;
        /// <summary>
        /// The wrapper from the activating event. It is used to pause and resume, and it is passed
        /// back when the step raises finishCondition again.
        /// </summary>
        private IUIWrapper uiWrapper;
        public bool bPauseUIonStart;
        public bool bResumeUIonFInish;
        /// <summary>
        /// Activate sets this and Stop clears it. Enter and OnEvent report Finish when Activate has
        /// already cleared it.
        /// </summary>
        private bool m_bActive;
        /// <summary>
        /// Set by the FreshStep reply handler, so the bEditPoint request is not repeated once the
        /// reply has arrived.
        /// </summary>
        public bool m_bAwardReceived;
        private Guide m_pobjParent;
        private GameObject m_objDialog;
        /// <summary>
        /// -1 means the request sends n32Step + 1; for example, step 9 of guide 2 sends "2_10".
        /// </summary>
        public int nEditPoint = -1;
        /// <summary>
        /// -1 means Stop sends no lost point.
        /// </summary>
        public int n32LastPoint = -1;
        /// <summary>
        /// None makes Activate stop the step immediately.
        /// </summary>
        public GuideEvent finishCondition = GuideEvent.Tap;

        //-------------------------------------------------
        // Method
        //-------------------------------------------------
        public Step(Guide parent)
        {
            m_pobjParent = parent;
        }

        /// <summary>
        /// Guide.StepOver calls this with the event that ended the previous step or activated the
        /// guide. A step whose startCondition is None or matches that event activates now.
        /// Otherwise it returns None and waits for OnEvent.
        /// </summary>
        public Result Enter(
            GuideEvent incomingEvent,
            IUIWrapper wrapper)
        {
            if (startCondition == GuideEvent.None || startCondition == incomingEvent)
            {
                Activate(wrapper);
                // Activate stops the step itself when finishCondition is None. So m_bActive being
                // false here means the step already finished, and StepOver should move on.
                return m_bActive == false ? Result.Finish : Result.Active;
            }
            return Result.None;
        }

        public Result OnEvent(
            GuideEvent incomingEvent,
            IUIWrapper wrapper)
        {
            // An inactive step is still waiting for its start event, and any other event leaves it
            // waiting.
            if (m_bActive == false)
            {
                if (incomingEvent == startCondition)
                {
                    Activate(wrapper);
                    return m_bActive == false ? Result.Finish : Result.Active;
                }

                return Result.None;
            }

            if (incomingEvent != finishCondition)
                return Result.None;

            // Instead of finishing, the step asks the server for the next point and returns None.
            // OnAckEditFreshForAward then raises finishCondition again, and that second pass skips
            // this block because m_bAwardReceived is now true. If the stored point is already
            // above n32Step, no request is made and the step falls through.
            if (bEditPoint && m_bAwardReceived == false)
            {   //保护
                if (UserData.Instance.Info.GetFreshStep(m_pobjParent.m_strGuideID) <= n32Step)
                {
                    // Guide 5 step 3 is exempt and falls through to the normal finish.
                    if (!(m_pobjParent.m_strGuideID == "5" && n32Step == 3))
                    {
                        WWWForm form = new WWWForm();
                        string pointparam = "";
                        if (nEditPoint == -1)
                        {
                            // Example: guide 2, n32Step 9 and nEditPoint -1 send "2_10".
                            pointparam = (n32Step + 1).ToString();
                        }
                        else
                        {
                            pointparam = nEditPoint.ToString();
                        }
                        form.AddField("FreshStep", m_pobjParent.m_strGuideID + "_" + pointparam);
                        GameServer.Instance.Request("user.php?do=EditFresh", form, OnAckEditFreshForAward);
                        UISystem.Instance.StartLoading();

                        return Result.None;
                    }

                }
            }

            // At the guide's m_LogicFinish step, the server is told the guide is at m_StepMax
            // before the step may finish. A successful reply stores m_StepMax and raises
            // finishCondition again. A failed reply leaves the step active until the event arrives
            // again.
            if (m_pobjParent.m_LogicFinish == n32Step && UserData.Instance.Info.GetFreshStep(m_pobjParent.m_strGuideID) < m_pobjParent.m_StepMax)
            {
                WWWForm form = new WWWForm();
                form.AddField("FreshStep", m_pobjParent.m_strGuideID + "_" + m_pobjParent.m_StepMax.ToString());
                UISystem.Instance.StartLoading();
                GameServer.Instance.Request("user.php?do=EditFresh", form,
                    delegate(GameServer.Response res)
                    {
                        UISystem.Instance.OnLoadOK();
                        if (res.Success == false)
                        {
                            return;
                        }
                        ChangeFreshStep(m_pobjParent.m_StepMax);
                        Singleton<GuideSystem>.Instance.OnEvent(finishCondition, uiWrapper);
                    });
                return Result.None;
            }
            Stop();
            return Result.Finish;
        }

        /// <summary>
        /// Handles the reply to the bEditPoint request. On failure, loading ends and the step stays
        /// active. On success it records the award, stores n32Step + 1, queues "UserCard_x" and
        /// "UserRune_x" for each '_'-separated id in the reply, and raises finishCondition again so
        /// OnEvent can finish the step.
        /// </summary>
        private void OnAckEditFreshForAward(GameServer.Response res)
        {
            UISystem.Instance.OnLoadOK();
            if (res.Success == false)
            {
                return;
            }
            m_bAwardReceived = true;
            ChangeFreshStep(n32Step + 1);

            if (res.Data.Contains("Cards"))
            {
                // A reply value such as "5_7" produces two queue entries, "UserCard_5" and then
                // "UserCard_7".
                string[] strings = res.Data["Cards"].ToString().Split('_');
                for (int i = 0; i < strings.Length; ++i)
                {
                    m_pobjParent.m_queUIControllList.Enqueue("UserCard_" + strings[i]);

                }
            }
            if (res.Data.Contains("Runes"))
            {
                string[] strings = res.Data["Runes"].ToString().Split('_');
                for (int i = 0; i < strings.Length; ++i)
                {
                    m_pobjParent.m_queUIControllList.Enqueue("UserRune_" + strings[i]);
                }
            }

            // This goes through GuideSystem.OnEvent, so it waits behind any event already being
            // processed.
            Singleton<GuideSystem>.Instance.OnEvent(finishCondition, uiWrapper); 
        }

        /// <summary>
        /// The order matters here. The pause comes first; then either the award box runs and
        /// returns early, or the control calls run and are followed by the dialog. A
        /// finishCondition of None stops the step at the very end.
        /// </summary>
        private void Activate(IUIWrapper wrapper)
        {
            m_bActive = true;
            uiWrapper = wrapper;
            if (bPauseUIonStart && uiWrapper != null)
            {
                uiWrapper.Pause();
            }

            if (localAwards != null)
            {
                // Local awards fill the control queue only when nothing is queued yet, so entries
                // from a server reply take precedence over the local list.
                bool bEnqueue = m_pobjParent.m_queUIControllList.Count == 0;
                if (localAwards.Contains("Cards"))
                {
                    string[] strings = localAwards["Cards"].ToString().Split('_');
                    for (int i = 0; i < strings.Length; ++i)
                    {
                        BonusShow.AddBonus("Card_" + strings[i]);
                        if (bEnqueue)
                        {
                            m_pobjParent.m_queUIControllList.Enqueue("Card_" + strings[i]);
                        }
                    }
                }
                if (localAwards.Contains("Card_Merger"))
                {
                    string[] strings = localAwards["Card_Merger"].ToString().Split('_');
                    BonusShow.AddBonus("Cards_" + strings[0] + "_" + strings[1]);
                    // strings[1] is parsed as the number of copies of "Card_" plus strings[0] to
                    // queue. For "62_4" the loop runs 4 times.
                    for (int i = 0; i < int.Parse(strings[1]); ++i)
                    {
                        if (bEnqueue)
                        {
                            m_pobjParent.m_queUIControllList.Enqueue("Card_" + strings[0]);
                        }
                    }
                }
                if (localAwards.Contains("Runes"))
                {
                    string[] strings = localAwards["Runes"].ToString().Split('_');
                    for (int i = 0; i < strings.Length; ++i)
                    {
                        BonusShow.AddBonus("Rune_" + strings[i]);
                        if (bEnqueue)
                        {
                            m_pobjParent.m_queUIControllList.Enqueue("Rune_" + strings[i]);
                        }
                    }
                }

                if (localAwards.Contains("Coins"))
                {
                    // Shown as "Coins_<amount>_0". Coins add nothing to the control queue.
                    BonusShow.AddBonus("Coins_" + localAwards["Coins"].ToString() + "_0");//临时解决 节省表格字段
                }
                // BonusShow.Show receives MessageBoxCallback, which raises finishCondition for
                // this step.
                BonusShow.Show(MessageBoxCallback);
                UISystem.Instance.EnableControl(true);
                return;
            }

            if (!string.IsNullOrEmpty(controlParam) && uiWrapper != null)
            {
                uiWrapper.Control(controlParam);
            }

            // Uses up one queued entry per activation, for example "Card_3" queued by an earlier
            // award step.
            if (bControlUIWrapper && uiWrapper != null && m_pobjParent.m_queUIControllList.Count > 0)
            {
                uiWrapper.Control(m_pobjParent.m_queUIControllList.Dequeue());
            }

            if (opDialog != null)
            {
                // Both branches set up the dialog the same way. ConsoleMode only selects which
                // UISystem method creates it.
                if (!GameClient.Instance.ConsoleMode)
                {
                    UISystem.Instance.CreateDialogGuideBox(opDialog,
                    delegate(StepDialog layer)
                    {
                        // The dialog object is kept so Stop can clear it. Init receives this step,
                        // and the callback sends the dialog's result to MessageBoxCallback.
                        m_objDialog = layer.gameObject;
                        m_objDialog.GetComponent<StepDialog>().stepId = n32Step.ToString();
                        m_objDialog.GetComponent<StepDialog>().Init(this);
                        m_objDialog.GetComponent<StepDialog>().SetCallback(MessageBoxCallback);
                        m_objDialog.BroadcastMessage("OnSkip_Guide_id", m_pobjParent.m_strGuideID);
                    });
                }
                else
                {
                    UISystem.Instance.CreateDialogGuideBoxForConsole(opDialog,
                   delegate(StepDialog layer)
                   {
                       m_objDialog = layer.gameObject;
                       m_objDialog.GetComponent<StepDialog>().stepId = n32Step.ToString();
                       m_objDialog.GetComponent<StepDialog>().Init(this);
                       m_objDialog.GetComponent<StepDialog>().SetCallback(MessageBoxCallback);
                       m_objDialog.BroadcastMessage("OnSkip_Guide_id", m_pobjParent.m_strGuideID);
                   });
                }
            }
            else
            {
                UISystem.Instance.EnableControl(true);
            }

            // A step with finishCondition None stops here at once. Enter or OnEvent then reports
            // Finish because m_bActive is false.
            if (finishCondition == GuideEvent.None)
            {
                Stop();
            }
        }

        /// <summary>
        /// The ret value is ignored, so every call is treated as finishCondition for this step and
        /// passed to GuideSystem.OnEvent.
        /// </summary>
        private void MessageBoxCallback(int ret)
        {
            Singleton<GuideSystem>.Instance.OnEvent(finishCondition, uiWrapper);
        }

        /// <summary>
        /// Undoes Activate: it resumes the wrapper if this step paused it, calls
        /// EnableControl(false), destroys the guide dialog if one was requested, reports
        /// n32LastPoint, and fires OnStep. The lost point request does not wait for its reply,
        /// which OnAckLostPoint only logs.
        /// </summary>
        private void Stop()
        {
            m_bActive = false;
            if (bPauseUIonStart && uiWrapper != null)
            {
                uiWrapper.Resume();
            }
            uiWrapper = null;
            //步骤引导不屏蔽交互
            UISystem.Instance.EnableControl(false);
            if (opDialog != null)
            {
                UISystem.Instance.DestroyGuideDialog();
                m_objDialog = null;
            }

            if (n32LastPoint != -1)
            {   //断线都算
                WWWForm form = new WWWForm();
                form.AddField("LostPoint", n32LastPoint.ToString());
                GameServer.Instance.Request("user.php?do=EditLostPoint", form, OnAckLostPoint);
            }
            // Example: when step 3 of guide 1 stops, this raises OnStep("1_3").
            if (Singleton<GuideSystem>.Instance.OnStep != null)
                Singleton<GuideSystem>.Instance.OnStep(m_pobjParent.m_strGuideID + "_" + n32Step.ToString());
        }

        void OnAckLostPoint(GameServer.Response res)
        {
            DebugLog.Log("Receive Lost Point " + n32LastPoint);
        }

        /// <summary>
        /// The step's reply handlers and Guide.OnFinish use this to write the stored point under
        /// this step's guide id.
        /// </summary>
        public void ChangeFreshStep(int step)
        {
            UserData.Instance.Info.SetFreshStep(m_pobjParent.m_strGuideID, step);
        }
      
    }

    /// <summary>
    /// A guide becomes eligible in OnEvent when one of its start events arrives, its m_strPrevious
    /// guide is complete and the user level reaches m_n32Priority. GuideSystem then marks it
    /// Prepared, queues it and calls Activate. From then on, events go to the step at
    /// m_n32CurrStep.
    /// </summary>
    public class Guide
    {
        //-------------------------------------------------
        // Member
        //-------------------------------------------------
        public string m_strGuideID;
        /// <summary>
        /// Id of a guide that must already be gone from m_objGuidesData. Null or empty means there
        /// is no such requirement.
        /// </summary>
        public string m_strPrevious;
        public int m_n32Priority;
        /// <summary>
        /// The window that Activate navigates to. Empty means no navigation.
        /// </summary>
        public string m_strStartUIPath;

        public int m_LogicFinish;
        public int m_StepMax;
        /// <summary>
        /// Zero-based index into m_listSteps. Activate sets it to -1 so that StepOver's increment
        /// lands on 0.
        /// </summary>
        public int m_n32CurrStep;

        public List<Step> m_listSteps;

        /// <summary>
        /// Shared by all steps of the guide: award handlers and server-reply handlers fill it, and
        /// each step with bControlUIWrapper takes one entry.
        /// </summary>
        public Queue<string> m_queUIControllList = new Queue<string>();

        //-------------------------------------------------
        // Property
        //-------------------------------------------------
        public bool Active
        {
            get { return m_bActive; }
        }

        /// <summary>
        /// GuideSystem sets this when it queues the guide, and Activate clears it. While it is set,
        /// the eligibility scan skips a guide that is already waiting in the queue.
        /// </summary>
        public bool Prepared
        {
            get { return m_bPrepared; }
            set { m_bPrepared = value; }
        }

        //-------------------------------------------------
        // Method
        //-------------------------------------------------
        public void AddStep(Step step)
        {
            if (m_listSteps == null)
            {
                m_listSteps = new List<Step>();
            }
            m_listSteps.Add(step);
        }

        public void OnStepError()
        {
            m_bActive = false;
            m_bPrepared = false;
            m_n32CurrStep = 0;
            // The control queue is emptied. The UI then goes back to the root.
            m_queUIControllList.Clear();
            Singleton<GuideSystem>.Instance.OnGuideError();
        }

        /// <summary>
        /// Duplicates are ignored, so adding the same event twice has no effect.
        /// </summary>
        public void AddCondition(GuideEvent condition)
        {
            if (!m_listStartConditions.Contains(condition))
            { m_listStartConditions.Add(condition); }
        }

        /// <summary>
        /// Enters the first step, and any steps that finish immediately, before navigating. It then
        /// moves the UI toward m_strStartUIPath: the current window, a parent reached through
        /// BackwardTo, the root if that matches, or else a newly created window. None from the
        /// first step is reported as Active, because the guide is running even if step 1 is still
        /// waiting for its own start event.
        /// </summary>
        public Result Activate(
            GuideEvent incomingEvent,
            IUIWrapper wrapper)
        {
            m_bActive = true;
            m_bPrepared = false;
            m_n32CurrStep = -1;
            Result ret = StepOver(incomingEvent, wrapper);
            if (ret == Result.None)
            {
                ret = Result.Active;
            }

            if (!string.IsNullOrEmpty(m_strStartUIPath))
            {
                if (UISystem.Instance.InWindow(m_strStartUIPath))
                {//在对应的UI  
                    return ret;
                }
                else if (UISystem.Instance.BackwardTo(m_strStartUIPath) != null)
                {//在对应UI的子界面 可以进行返回操作
                    return ret;
                }
                else
                {
                    UISystem.Instance.BacktoRoot();
                    if (UISystem.Instance.IsRootWindow(m_strStartUIPath))
                    {
                        return ret;
                    }
                    else
                    {//可能有些不在listbook里面的UI
                        string preFabpath = m_strStartUIPath;
                        // Example: "MainInterface/MainInterface" becomes
                        // "GUI/MainInterface/MainInterface". A path that already starts with
                        // "GUI/" is used unchanged.
                        if (!m_strStartUIPath.StartsWith("GUI/"))
                            preFabpath = "GUI/" + preFabpath;
                        UISystem.Instance.CreateWindow(preFabpath);
                    }
                }
            }
            else
            {//临时的兼容方案
                // Only guide 7 takes this branch, sending LoadMap with "2" to the top window.
                if (m_strGuideID == "7")
                    UISystem.Instance.TopWindow.SendMessage("LoadMap", "2");

            }
            return ret;
        }

        /// <summary>
        /// Serves two roles. While the guide is inactive, it only tests eligibility and returns
        /// Active or None without changing any state. While the guide is active, it forwards the
        /// event to the current step and turns that step's Finish into a StepOver.
        /// </summary>
        public Result OnEvent(GuideEvent condition, IUIWrapper wrapper)
        {
            if (m_bActive == false)
            {
                if (!m_listStartConditions.Contains(condition))
                {
                    return Result.None;
                }

                if (!string.IsNullOrEmpty(m_strPrevious))
                {
                    if (Singleton<GuideSystem>.Instance.IsGuideComplete(m_strPrevious) == false)
                    {
                        return Result.None;
                    }
                }

                // Example: guide 5 has m_n32Priority 21, so a user at level 20 gets None here.
                if (UserData.Instance.Info.Level < m_n32Priority)
                {
                    return Result.None;
                }
                return Result.Active;
            }

            Result ret = m_listSteps[m_n32CurrStep].OnEvent(condition, wrapper);
            if (ret == Result.Finish)
            {
                ret = StepOver(condition, wrapper);
            }

            // A running guide reports only None or Finish to GuideSystem, which dequeues it on
            // Finish.
            if (ret == Result.Active)
            {
                ret = Result.None;
            }
            return ret;
        }

        /// <summary>
        /// Moves to the next step and enters it with the same event and wrapper; a step that
        /// finishes during Enter is passed over in the same loop. Running off the end calls
        /// OnFinish and returns Finish. Example: with 3 steps and m_n32CurrStep at 2, the increment
        /// gives 3, which is not below 3, so the guide finishes.
        /// </summary>
        private Result StepOver(GuideEvent condition, IUIWrapper wrapper)
        {
            Result ret = Result.None;
            do
            {
                ++m_n32CurrStep;
                if (m_n32CurrStep >= m_listSteps.Count)
                {
                    OnFinish();
                    return Result.Finish;
                }
                ret = m_listSteps[m_n32CurrStep].Enter(condition, wrapper);
            } while (ret == Result.Finish); //只有当前是最后一步并且立即结束 的时候 才会有此Finish的返回值

            return ret;
        }

        /// <summary>
        /// Posts m_StepMax if the stored point is still below it, and retries every 3 seconds
        /// through NextTick on failure. The guide has already been reported finished, so it is not
        /// held back while the request is pending.
        /// </summary>
        private void OnFinish()
        { //最后一步的 finish
            Step lastStep = m_listSteps[m_listSteps.Count - 1];
            if (UserData.Instance.Info.GetFreshStep(m_strGuideID) < m_StepMax)
            {
                WWWForm form = new WWWForm();
                form.AddField("FreshStep", m_strGuideID + "_" + m_StepMax.ToString());
                GameServer.Instance.Request("user.php?do=EditFresh", form,
                    delegate(GameServer.Response res)
                    {
                        if (res.Success == false)
                        {
                            DebugLog.Log("EditFresh failed when guide finish! Retry in 3 seconds");
                            GameClient.Instance.NextTick(OnFinish, 3.0f);
                            return;
                        }
                        // The write goes through the last step because ChangeFreshStep is defined
                        // on Step. Every step of this guide writes under the same guide id.
                        lastStep.ChangeFreshStep(m_StepMax);
                    });
            }
        }

        // private:
        //-------------------------------------------------
        // Member
        //-------------------------------------------------
        private List<GuideEvent> m_listStartConditions = new List<GuideEvent>();

        private bool m_bActive;
        private bool m_bPrepared;
    }

    //-------------------------------------------------
    // Member
    //-------------------------------------------------

    public void OnEvent(
        GuideEvent condition)
    {
        // Overload with a null wrapper, so steps activated through it have nothing to pause or
        // control.
        OnEvent(condition, null);
    }

    /// <summary>
    /// Handles one event at a time. An event raised while another is being processed, for example
    /// from a reply handler or dialog callback running inside this loop, is queued and handled in
    /// the outer loop's next pass. Each pass forwards the event to the running guide, queues newly
    /// eligible guides in comparer order, and activates queued guides until one stays running.
    /// </summary>
    public void OnEvent(
        GuideEvent condition,
        IUIWrapper wrapper)
    {
        if (m_bInit == false)
            return;
        if (m_objGuidesData.Count == 0)
        {
            return;
        }

      
        eventQueue.Enqueue(new EventInstance(condition, wrapper));
        // The event is dequeued only after it has been processed, so a nested call sees a count
        // above one and returns at once.
        if(eventQueue.Count > 1)
        {
            return;
        }

        while(eventQueue.Count > 0)
        {
            EventInstance e = eventQueue.Peek();
            condition = e.condition;
            wrapper = e.wrapper;

            if (m_queActiveGuides.Count > 0)
            {
                Guide guide = m_queActiveGuides.Peek();
                // On Finish the guide is dequeued and removed from the dictionary. That also marks
                // it complete for the m_strPrevious checks later in this same pass.
                if (guide.OnEvent(condition, wrapper) == Result.Finish)
                {
                    UISystem.Instance.EnableControl(true);
                    m_queActiveGuides.Dequeue(); //++再往前走   
                    m_objGuidesData.Remove(guide.m_strGuideID);
                }
            }
            // The same event that finished one guide can make other guides eligible here,
            // including guides that were waiting on the one just removed.
            SortList<Guide> guidesToActivate = new SortList<Guide>(new GuideComparer());
            foreach (var p in m_objGuidesData)
            {
                // Active and Prepared guides are skipped, so no guide is queued twice.
                if (!p.Value.Active && !p.Value.Prepared
                    && p.Value.OnEvent(condition, wrapper) == Result.Active)
                {
                    guidesToActivate.Add(p.Value);
                }
            }
            foreach (var guide in guidesToActivate)
            {
                guide.Prepared = true;
                m_queActiveGuides.Enqueue(guide);
            }
            // Activation stops at the first guide that stays running; guides behind it remain
            // Prepared in the queue.
            while (m_queActiveGuides.Count > 0 &&
                    m_queActiveGuides.Peek().Active == false)
            {
                if (m_queActiveGuides.Peek().Activate(condition, wrapper) == Result.Finish)  //奖励显示对话结束后调用Finish
                {                                   //或者stop导致activate调用onfinish
                    m_queActiveGuides.Dequeue();
                }
            }
            eventQueue.Dequeue(); 
        }
     
    }

    /// <summary>
    /// Returns false only when all of these hold: the head guide's current step has bEditPoint, the
    /// stored fresh step is not above the zero-based index m_n32CurrStep, and the step's award
    /// reply has not arrived. Every other case returns true, including when no guide is queued.
    /// </summary>
    public bool GetCurStepReward()
    {   //主界面
        if (m_queActiveGuides.Count == 0)
        {
            return true;
        }
        Guide guide1 = m_queActiveGuides.Peek();
        if (guide1 == null)
        {
            return true;
        }
        if (guide1.m_listSteps[guide1.m_n32CurrStep].bEditPoint)
        {
            if (UserData.Instance.Info.GetFreshStep(guide1.m_strGuideID) > guide1.m_n32CurrStep)
            {
                return true;
            }
            else
            {
                return guide1.m_listSteps[guide1.m_n32CurrStep].m_bAwardReceived;
            }
        }
        return true;
    }

    /// <summary>
    /// True only when the guide at the head of the active queue is guide "1".
    /// </summary>
    public bool IsBattleGuide()
    {
        if (m_queActiveGuides.Count < 1)
        {
            return false;
        }
        Guide guide1 = m_queActiveGuides.Peek();
        if (guide1 == null)
        {
            return false;
        }
        if (guide1.m_strGuideID == "1")
        {
            return true;
        }
        return false;
    }

    //-------------------------------------------------

    class GuideComparer : IComparer<Guide>
    {
        /// <summary>
        /// Subtracts priorities, so a guide with a lower m_n32Priority compares as smaller. For
        /// example, 1 against 6 gives -5.
        /// </summary>
        public int Compare(Guide a, Guide b)
        {
            return a.m_n32Priority - b.m_n32Priority;
        }
    }

    /// <summary>
    /// Holds one pending OnEvent call in eventQueue, so nested calls keep their own condition and
    /// wrapper.
    /// </summary>
    class EventInstance
    {
        public GuideEvent condition;
        public IUIWrapper wrapper;

        public EventInstance(GuideEvent condition, IUIWrapper wrapper)
        {
            this.condition = condition;
            this.wrapper = wrapper;
        }
    }

    /// <summary>
    /// Holds events only while OnEvent is running. Its head is the event currently being processed.
    /// </summary>
    Queue<EventInstance> eventQueue = new Queue<EventInstance>();
}
