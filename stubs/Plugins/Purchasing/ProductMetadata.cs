/*
 * Stand-in for Unity IAP's ProductMetadata (UnityEngine.Purchasing): a product's store listing.
 * The stand-in store knows no prices, so the localized price is empty and the game shows its own.
 */
namespace UnityEngine.Purchasing
{
	public class ProductMetadata
	{
		public string localizedPriceString { get; private set; }

		internal ProductMetadata(string localizedPriceString)
		{
			this.localizedPriceString = localizedPriceString;
		}
	}
}
