/*
 * Handles a click on a link inside a processed HTML description. It first closes any open
 * EntryDetailsPopup. For "card:" links it shows the card details window; for any other link it
 * opens a new EntryDetailsPopup on the dialogue layer and initialises it with the link text.
 */
using UnityEngine;
using HTMLEngine;
using System;


	public class HTMLLinkNotifier_Entry : MonoBehaviour
	{
        private void onLinkClicked(GameObject sender)
        {
            // Closing the current popup first means only the popup for the new link remains.
            EntryDetailsPopup popup = UISystem.Instance.FindMessageBox<EntryDetailsPopup>();
            if (popup != null)
            {
                popup.Cancel();
            }

            NGUILinkText link = sender.GetComponent<NGUILinkText>();

            if (link.linkText.StartsWith("card"))
            {
                // Strips "card:" to get the card id passed to the card database.
                string name = link.linkText.Replace("card:", "");
                CardData data = Singleton<CardDataBase>.Instance.GetCardForID(name);

                CardRuneDetailsWindow.ShowBaseCard(data, 0);

                return;

            }
            string resPath = "GUI/CrystalAbyss/EntryDetailsPopup";
            UISystem.Instance.CreateMessageBox(
                             resPath,
                             UILayer.ZOrder.Layer_Dialogue,
                             delegate(UIMessageBox layer)
                             {
                                 // The new message box is cast to EntryDetailsPopup and handed the
                                 // full link text, so its Init picks the skill or keyword route.
                                 popup = layer as EntryDetailsPopup;
                                 popup.Init(link.linkText);
                             }
                            );
        }

	}
