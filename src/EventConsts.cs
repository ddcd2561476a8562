/*
 * Event ids as constants, for EventData created with a name that has to match the EventManager
 * event it is raised through.
 */
public class EventConsts
{
	public const string OnResourceCollectedEvent = "OnResourceCollectedEvent";
	public const string OnNeedAddItemToBagEvent = "OnNeedAddItemToBagEvent";
	public const string OnHideWindowEvent = "OnHideWindowEvent";
	public const string OnNeedUpdateBlacksmithBubbleEvent = "OnNeedUpdateBlacksmithBubbleEvent";
}
