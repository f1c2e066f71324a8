/*
 * Turns JSON dialogue rows, or ready Dialogue objects, into entries in a shared static queue, then
 * shows them one at a time in a guide dialog box. Show takes the next entry and opens a box for
 * it, and that box's callback calls Show again. The chain ends by calling the caller's callback
 * with 1 once the queue is empty. The static layer field holds the box now on screen, so the next
 * Show can destroy it first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public static class DialogueShowController
{
    private static Queue<Dialogue> m_queDialogues = new Queue<Dialogue>();

    private static GameObject m_pobjDialogueLayer = null;

    public static void Add(JsonData dialogs)
    {
        for(int i = 0; i < dialogs.Count; i++)
        {
            Dialogue dialog = new Dialogue();
            dialog.content = dialogs[i]["Dialogue"].ToString();

            // An Orientations value of 1 puts the speaker on the left, and any other number puts
            // it on the right; int.Parse throws if the value is not numeric.
            if (int.Parse(dialogs[i]["Orientations"].ToString()) == 1)
            {
                dialog.leftPerson = dialogs[i]["Icon"].ToString();
                dialog.leftName = dialogs[i]["NPC"].ToString();
                // The "player_name" marker is swapped for the user's nickname, and the icon gets a
                // sex prefix: Sex 0 gives "m_", so icon "hero" becomes "m_hero", and any other
                // value gives "f_hero".
                if (dialog.leftName == "player_name")
                {
                    dialog.leftPerson = (UserData.Instance.Info.Sex == 0 ? "m_" : "f_") + dialog.leftPerson;
                    dialog.leftName = UserData.Instance.Info.NickName;
                }
            }
            else
            {
                dialog.rightPerson = dialogs[i]["Icon"].ToString();
                dialog.rightName = dialogs[i]["NPC"].ToString();
                if (dialog.rightName == "player_name")
                {
                    dialog.rightPerson = (UserData.Instance.Info.Sex == 0 ? "m_" : "f_") + dialog.rightPerson;
                    dialog.rightName = UserData.Instance.Info.NickName;
                }
            }

            m_queDialogues.Enqueue(dialog);
        }
    }

    public static void Add(Dialogue dialog)
    {
        m_queDialogues.Enqueue(dialog);
    }

    public static void Show(System.Action<int> cb)
    {
        // Removes the previous box before the next one opens.
        if (m_pobjDialogueLayer != null)
        {
            UISystem.Instance.DestroyGuideDialog();
        }

        m_pobjDialogueLayer = null;

        // An empty queue ends the chain, including on the very first call.
        if (m_queDialogues.Count == 0)
        {
            if (cb != null)
                cb(1);
            return;
        }

        Dialogue dialog = m_queDialogues.Dequeue();

        UISystem.Instance.CreateDialogGuideBox("Guide/White_Dialog", delegate(StepDialog layer)
        {
            m_pobjDialogueLayer = layer.gameObject;
            layer.GetComponent<StepDialog>().Init(dialog);

            // Closing this box re-enters Show with the same cb, so entries appear in queue order
            // and cb fires once, after the last one.
            layer.GetComponent<StepDialog>().SetCallback(delegate(int id)
            {
                Show(cb);
            });
        });
    }
}
