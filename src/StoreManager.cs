/*
 * Wraps Unity IAP for the game. SetupIap registers the given consumable and non-consumable product
 * IDs and starts initialisation. OnInitialized then stores the controller and extensions that
 * PerformIAP and RestoreIAP need; until it has run, both calls report failure at once through
 * their callback. Only one pending callback is kept, in m_done. A new purchase or restore replaces
 * any earlier one, and ProcessPurchase or OnPurchaseFailed hands the result to it. During a
 * restore the callback stays in place so that each restored product reaches it, and it is cleared
 * when the restore itself completes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

/// <summary>
/// Unity IAP front: sets up the products, buys and restores them, and validates receipts. done gets
/// (true, receipt, product) after a purchase and (false, null, product) after a failure.
/// </summary>
public class StoreManager : DGSingleton<StoreManager>, IStoreListener
{
    // Null until the store has initialised.
    public IStoreController iapController;

    /// <summary>
    /// Set together with iapController in OnInitialized, so RestoreIAP can read it once
    /// iapController is known to be non-null.
    /// </summary>
    IExtensionProvider m_extensions;
    string m_googlePublicKey;
    /// <summary>
    /// The single callback still waiting for a store result. It is null when nothing waits, so a
    /// store event that arrives late calls nothing.
    /// </summary>
    Action<bool, JSONObject, Product> m_done;
    /// <summary>
    /// True only between the start of RestoreTransactions and its completion callback. While it is
    /// set, ProcessPurchase keeps m_done so that every restored product reaches the same callback.
    /// </summary>
    bool m_isRestoring;
    bool m_restoredAny;

    public void SetupIap(string googlePublicKey, List<string> consumables, List<string> nonConsumables)
    {
        m_googlePublicKey = googlePublicKey;

        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        for (int i = 0; i < consumables.Count; i++)
        {
            builder.AddProduct(consumables[i], ProductType.Consumable);
        }
        for (int i = 0; i < nonConsumables.Count; i++)
        {
            builder.AddProduct(nonConsumables[i], ProductType.NonConsumable);
        }

        UnityPurchasing.Initialize(this, builder);
    }

    public void PerformIAP(string productId, Action<bool, JSONObject, Product> done)
    {
        // An ID that was not registered in SetupIap gives a null product, so done then receives
        // null as its product.
        Product product = iapController != null ? iapController.products.WithID(productId) : null;
        if (product == null || !product.availableToPurchase)
        {
            done(false, null, product);
            return;
        }

        // This overwrites any callback still pending, so only the latest caller hears the next
        // purchase result.
        m_done = done;
        iapController.InitiatePurchase(product);
    }

    // Restored products arrive through ProcessPurchase, one call of done each; a restore that brings
    // nothing back ends with done(false, null, null).
    public void RestoreIAP(Action<bool, JSONObject, Product> done)
    {
        if (iapController == null)
        {
            done(false, null, null);
            return;
        }

        // All three fields are set before RestoreTransactions starts, so that purchases replayed
        // during the restore are counted and delivered.
        m_done = done;
        m_isRestoring = true;
        m_restoredAny = false;
        // The completion uses the captured done rather than m_done, because m_done is cleared here
        // and may have been replaced by a later PerformIAP. A restore that succeeds but replays no
        // product still reports failure.
        m_extensions.GetExtension<IAppleExtensions>().RestoreTransactions((result) =>
        {
            m_isRestoring = false;
            m_done = null;
            if (!result || !m_restoredAny)
            {
                done(false, null, null);
            }
        });
    }

    public bool ValidatePurchaseReceipt(Product product)
    {
        try
        {
            CrossPlatformValidator validator = new CrossPlatformValidator(Encoding.UTF8.GetBytes(m_googlePublicKey), null, Application.identifier);
            // A failure to build the validator, or to parse or check the receipt, lands in the
            // catch and gives false; it does not throw to the caller.
            validator.Validate(product.receipt);
            return true;
        }
        catch (Exception e)
        {
            Debug.LogError("Invalid receipt: " + e.Message);
            return false;
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        iapController = controller;
        m_extensions = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.LogError("IAP initialize failed: " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        // The callback is copied before m_done is cleared so that it still runs below. Outside a
        // restore, this means one purchase result reaches the caller once.
        Action<bool, JSONObject, Product> done = m_done;
        if (m_isRestoring)
        {
            m_restoredAny = true;
        }
        else
        {
            m_done = null;
        }

        if (done != null)
        {
            done(true, new JSONObject(e.purchasedProduct.receipt), e.purchasedProduct);
        }
        // Complete is returned for restored products as well, so Unity IAP treats each of them as
        // finished.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        Debug.LogError(string.Format("Purchase of {0} failed: {1}", product.definition.id, reason));

        // As in ProcessPurchase, the callback is cleared before it is called, so a second failure
        // event cannot reach the same caller again.
        Action<bool, JSONObject, Product> done = m_done;
        m_done = null;
        if (done != null)
        {
            done(false, null, product);
        }
    }
}
