/*
 * One required-artifact slot that can lift its text above its siblings and, when clicked, start
 * sending a spare copy of the artifact to a social-network friend. The artifact is identified from
 * the popup trigger's text id.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArtifactsRequireddSlot : MonoBehaviour
{
    public Transform TextTransform;

    public Text CountText;
    public CanvasGroup TextGroup;

    public Image CountBackImage;
    public Image ItemImage;
    public Image SilhouetteImage;
    public PopupTrigger PopupTrigger;
    public Image GiftImage;

    public void MoveText()
    {
        // The text is moved to the grandparent, keeping its world position, and made the last
        // sibling so it draws above the slots.
        TextTransform.SetParent(this.transform.parent.parent, true);
        TextTransform.SetAsLastSibling();
    }

    public void FBShareButtonOnClick()
    {      
        PopupTrigger.HidePopup();
        // The artifact type is parsed from the popup trigger's TextId, so that id must name an
        // inventory item.
        GameData.ItemType type = GameData.GetInventoryItemFromString(PopupTrigger.TextId);
        if (Singleton<GameManager>.Instance.Facebook.IsLoggedIn())
        {           
            int count = Singleton<GameManager>.Instance.Player.GetArtefactItemsCount(type);
            // Nothing happens unless the player is logged in and holds at least two of this
            // artifact; a single copy is never offered.
            if (count > 1)
            {
                // Hides the grandparent form before another window is opened.
                transform.parent.parent.SendMessage("Hide");
                var eventDataFB1 = new EventData("OnOpenFormNeededEvent");
                if (Singleton<GameManager>.Instance.Player.TradeTickets > 0)
                {
                    // With trade tickets and at least one invited friend, the friend picker opens
                    // in send-artifact mode, limited to one recipient and carrying the artifact
                    // type.
                    if (Singleton<GameManager>.Instance.Facebook.InvitedFriendsCount() > 0)
                    {
                        eventDataFB1.Data["form"] = UIConsts.FORM_ID.SELECTFRIENDS_WINDOW;
                        eventDataFB1.Data["WindowMode"] = SelectFriendsUIController.WindowMode.SendArtifact;
                        eventDataFB1.Data["MaxSelect"] = 1;
                        eventDataFB1.Data["ArtifactType"] = type;
                        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eventDataFB1);
                    }
                    else
                    {
                        EventData eventData = new EventData("OnOpenFormNeededEvent");
                        eventData.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;
                        eventData.Data["type"] = "information_dialog";                        
                        eventData.Data["parameter"] = Localer.GetText("FB_NoInvitedFriends");
                        // If no friend has been invited, confirming the information dialog opens
                        // the friend picker in invite mode instead.
                        eventData.Data["callbackYes"] = new UnityEngine.Events.UnityAction(() => 
                        {
                            var eventDataFB2 = new EventData("OnOpenFormNeededEvent");
                            eventDataFB2.Data["form"] = UIConsts.FORM_ID.SELECTFRIENDS_WINDOW;
                            eventDataFB2.Data["WindowMode"] = SelectFriendsUIController.WindowMode.SendInvite;
                            eventDataFB2.Data["NoFriendsMessage"] = Localer.GetText("FB_NoFriendsArtifacts");
                            Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eventDataFB2);
                        });

                        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eventData);
                    }
                }
                else
                {
                    // Without trade tickets the same event object is reused to show an information
                    // dialog.
                    eventDataFB1.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;
                    eventDataFB1.Data["type"] = "information_dialog";
                    eventDataFB1.Data["parameter"] = Localer.GetText("FB_NoTradeTickets");
                    Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eventDataFB1);
                }
            }
        }
    }

    public void GiftImageOnClick()
    {     
        // The gift image gives the same behaviour as the share button.
        FBShareButtonOnClick();        
    }
}
