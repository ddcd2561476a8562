/*
 * Offers a paid purchase that switches ads off and adds gold, then runs the opener's optional
 * callback when the window closes by purchase or by skip. ReInit looks up the store product behind
 * the buy button, writes both localized prices into the description and wires the button's
 * purchase results to the handlers here. The buy click handler here only opens the purchase fader,
 * and both success and failure hide that fader again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Purchasing;

public class RemoveAdsWindowUIController : BaseUIController
{
    Product _product;

    /// <summary>
    /// Gold added on a successful purchase, on top of switching ads off.
    /// </summary>
    int _rewardAmount = 250;
    UnityAction _callback;

    public override bool OpenForm(EventData e)
    {
        TryRescale();
        // The callback is optional; without the key it is null, and both close paths skip it.
        _callback = e.Data.ContainsKey("callback") ? (UnityAction)e.Data["callback"] : null;
        return true;
    }

    void Start()
    {
        ReInit();

        if (!Dynamic)
        {
            gameObject.SetActive(false);
        }
    }

    public void RemoveAdsBuyOnClick()
    {
        if (_product != null && _product.availableToPurchase)
        {
            EventData showFaderEvent = new EventData("OnOpenFormNeededEvent");
            showFaderEvent.Data["form"] = UIConsts.FORM_ID.PURCHASE_FADER;
            GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(showFaderEvent);
        }
        else
        {
            Debug.Log("Product is not available.");
        }
    }

    public void RemoveAdsSkipOnClick()
    {
        Hide();

        if (_callback != null)
        {
            _callback();
        }
    }

    public override void ReInit()
    {
        base.ReInit();

        string buyId = HelperFunctions.GetChildGameObject(gameObject, "RemoveAdsBuy").GetComponent<IAPButton>().productId;
        _product = IAPButton.IAPButtonStoreManager.Instance.GetProduct(buyId);

        // Fallback price texts, used when the store returns no product or an empty localized
        // price.
        string removeAdsCost = "2.99";
        string price10K = "9.99";

        var get10KGoldProduct = IAPButton.IAPButtonStoreManager.Instance.GetProduct("com.melletix.crateofgold");
        if (get10KGoldProduct != null)
        {
            var localized10kPrice = get10KGoldProduct.metadata.localizedPriceString;
            if (localized10kPrice != null && localized10kPrice != string.Empty)
            {
                price10K = localized10kPrice;
            }
        }



        if (_product != null && _product.metadata.localizedPriceString != string.Empty)
        {
            removeAdsCost = _product.metadata.localizedPriceString;
        }

        transform.Find("RemoveAdsDescription").GetComponent<Text>().text = string.Format(Localer.GetText("RemoveAdsWindowDescription"), removeAdsCost, price10K);

        GameObject buyRemovingButtons = HelperFunctions.GetChildGameObject(gameObject, "RemoveAdsBuy");
        buyRemovingButtons.SetActive(false);

        IAPButton buyRemovingButtonComponent = buyRemovingButtons.GetComponent<IAPButton>();
        // New event objects replace any listeners set in the inspector, so each ReInit leaves
        // exactly one success handler and one failure handler.
        buyRemovingButtonComponent.onPurchaseComplete = new IAPButton.OnPurchaseCompletedEvent();
        buyRemovingButtonComponent.onPurchaseComplete.RemoveAllListeners();
        buyRemovingButtonComponent.onPurchaseComplete.AddListener(OnPurchaseSuccess);
        buyRemovingButtonComponent.onPurchaseFailed = new IAPButton.OnPurchaseFailedEvent();
        buyRemovingButtonComponent.onPurchaseFailed.RemoveAllListeners();
        buyRemovingButtonComponent.onPurchaseFailed.AddListener(OnPruchaseFailed);

        buyRemovingButtons.SetActive(true);
    }

    public void OnPurchaseSuccess(Product product)
    {
        MusicManager.playSound("buy_item_from_shop");

        Debug.Log("Purchased:" + product + "; transactionID=" + product.transactionID, gameObject);
        GameManager.Instance.EventManager.CallOnHidePurchaseFaderEvent(null);

        // The gold and the ads flag are updated before Hide, so the callback already sees the new
        // user settings.
        GameManager.Instance.Settings.User.AddGold(_rewardAmount);
        GameManager.Instance.Settings.User.ShowAds = false;

        Hide();

        if (_callback != null)
        {
            _callback();
        }
    }

    public void OnPruchaseFailed(Product product, PurchaseFailureReason e)
    {
        // Failure only removes the fader; this window stays open so the player can retry or skip.
        Debug.Log("product=" + product + "; reason=" + e.ToString(), gameObject);
        GameManager.Instance.EventManager.CallOnHidePurchaseFaderEvent(null);
    }
}
