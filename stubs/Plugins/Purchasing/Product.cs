/*
 * Stand-in for Unity IAP's Product (UnityEngine.Purchasing): a product of the stand-in store. It
 * can be offered (availableToPurchase), but no purchase of it is ever paid, so it never carries a
 * transaction.
 */
namespace UnityEngine.Purchasing
{
	public class Product
	{
		internal readonly string id;

		public bool availableToPurchase { get; private set; }
		public ProductMetadata metadata { get; private set; }
		public string transactionID { get; private set; }

		internal Product(string id)
		{
			this.id = id;
			availableToPurchase = true;
			metadata = new ProductMetadata(string.Empty);
			transactionID = null;
		}
	}
}
