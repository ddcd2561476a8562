/*
 * Stand-in for Unity IAP's PurchaseFailureReason (UnityEngine.Purchasing): why a purchase failed.
 * The stand-in store refuses every purchase as unpaid.
 */
namespace UnityEngine.Purchasing
{
	public enum PurchaseFailureReason
	{
		PaymentDeclined
	}
}
