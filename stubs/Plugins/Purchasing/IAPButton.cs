/*
 * Stand-in for Unity IAP's codeless IAPButton (UnityEngine.Purchasing) and its store manager, a
 * billing service. A click on the Button beside it asks the store for productId; the stand-in
 * store answers a frame later, as a store would after its dialog, that the payment was declined:
 * onPurchaseFailed is raised with PurchaseFailureReason.PaymentDeclined and nothing is granted.
 * onPurchaseComplete is never raised here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.Purchasing
{
	public class IAPButton : MonoBehaviour
	{
		[Serializable]
		public class OnPurchaseCompletedEvent : UnityEvent<Product>
		{
		}

		// Unity IAP derives this from UnityEvent<Product, PurchaseFailureReason>; the stand-in engine
		// has no two-argument UnityEvent, so the event keeps its listeners in UnityEventBase itself.
		[Serializable]
		public class OnPurchaseFailedEvent : UnityEventBase
		{
			public void AddListener(Action<Product, PurchaseFailureReason> call)
			{
				AddDelegate(call);
			}

			public void Invoke(Product product, PurchaseFailureReason reason)
			{
				foreach (Delegate call in Snapshot())
				{
					((Action<Product, PurchaseFailureReason>)call)(product, reason);
				}
			}
		}

		/// <summary>The stand-in store: it lists any product asked for and is never paid.</summary>
		public class IAPButtonStoreManager
		{
			private static IAPButtonStoreManager _instance;
			private readonly Dictionary<string, Product> _products = new Dictionary<string, Product>();

			public static IAPButtonStoreManager Instance
			{
				get
				{
					if (_instance == null)
					{
						_instance = new IAPButtonStoreManager();
					}
					return _instance;
				}
			}

			public Product GetProduct(string productID)
			{
				if (string.IsNullOrEmpty(productID))
				{
					return null;
				}
				Product product;
				if (!_products.TryGetValue(productID, out product))
				{
					product = new Product(productID);
					_products[productID] = product;
				}
				return product;
			}

			internal void InitiatePurchase(IAPButton button)
			{
				Product product = GetProduct(button.productId);
				Debug.Log("IAP stand-in: purchase of '" + button.productId + "' asked; no payment is possible here.");
				button.StartCoroutine(button.AnswerUnpaid(product));
			}
		}

		public string productId;
		public bool consumePurchase = true;
		public OnPurchaseCompletedEvent onPurchaseComplete;
		public OnPurchaseFailedEvent onPurchaseFailed;

		void Start()
		{
			Button button = GetComponent<Button>();
			if (button)
			{
				button.onClick.AddListener(PurchaseProduct);
			}
		}

		void PurchaseProduct()
		{
			IAPButtonStoreManager.Instance.InitiatePurchase(this);
		}

		private IEnumerator AnswerUnpaid(Product product)
		{
			yield return null;
			Debug.Log("IAP stand-in: purchase of '" + productId + "' failed: " + PurchaseFailureReason.PaymentDeclined);
			if (onPurchaseFailed != null)
			{
				onPurchaseFailed.Invoke(product, PurchaseFailureReason.PaymentDeclined);
			}
		}
	}
}
