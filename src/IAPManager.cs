/*
 * The game's side of the store (GameManager.Instance.IAPManager): whether the player owns the
 * purchase that removes ads, as the store reports it (a completed transaction for that product). Purchases
 * themselves go through the store's buttons (IAPButton).
 */
using UnityEngine.Purchasing;

public class IAPManager
{
	/// <summary>
	/// Product id of the purchase that removes ads, as the options and remove-ads windows name it.
	/// </summary>
	public const string REMOVE_ADS_PRODUCT_ID = "com.melletix.removeads";

	public IAPManager()
	{
	}

	/// <summary>
	/// True once the store reports a completed purchase of the removal of ads.
	/// </summary>
	public bool AdsRemoved()
	{
		Product product = IAPButton.IAPButtonStoreManager.Instance.GetProduct(REMOVE_ADS_PRODUCT_ID);
		return product != null && !string.IsNullOrEmpty(product.transactionID);
	}
}
