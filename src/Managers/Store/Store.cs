/*
 * Wraps Unity IAP. Start builds the product list from the remove-ads ID and each booster's store
 * and refill IDs, then initializes purchasing with this object as the listener. Until
 * OnInitialized hands over the controller, purchase, metadata and restore calls report failure.
 * PurchaseItem records the ID as in progress, which lets ProcessPurchase tell a purchase the
 * player started from any other product that arrives. It then raises OnPurchaseCompleted or
 * OnItemRestored.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The game's in-app products, bought and restored through the app store's billing.
/// </summary>
public class Store : GenericSingletonMonoBehaviour<Store>, IStoreListener
{
    private const string removeAdsStoreID = "removeAdsStoreID";

    public event Action<string> OnPurchaseCompleted;
    public event Action<string> OnItemRestored;
    public event Action<bool, PurchaseFailureReason> OnPurchaseProcessEnded;
    public event Action<bool> OnRestoreResulted;

    private IStoreController controller;
    private readonly List<string> purchasesInProgress = new List<string>();

    private void Awake()
    {
        base.Awake();
    }

    private void Start()
    {
        var products = new List<KeyValuePair<string, ProductType>>();
        products.Add(new KeyValuePair<string, ProductType>(removeAdsStoreID, ProductType.NonConsumable));
        // Every Booster value, None included, is asked for IDs; empty ones are dropped in
        // AddProduct.
        BoosterParameterController boosterParameters = GenericSingletonMonoBehaviour<BoosterParameterController>.Instance;
        foreach (Booster booster in Enum.GetValues(typeof(Booster)))
        {
            AddProduct(products, boosterParameters.GetBoosterStoreID(booster), ProductType.NonConsumable);
            AddProduct(products, boosterParameters.GetBoosterTokenRefillStoreID(booster), ProductType.Consumable);
        }
        UnityPurchasing.Initialize(this, products);
    }

    /// <summary>
    /// Skips empty IDs and IDs already listed. If two boosters share an ID, one product is added,
    /// with the type of the first.
    /// </summary>
    private static void AddProduct(List<KeyValuePair<string, ProductType>> products, string id, ProductType type)
    {
        if (!string.IsNullOrEmpty(id) && !products.Exists(item => item.Key == id))
        {
            products.Add(new KeyValuePair<string, ProductType>(id, type));
        }
    }

    /// <summary>
    /// Starts buying a product; false when the store can't start it (not ready, or no such product).
    /// </summary>
    public bool PurchaseItem(string id)
    {
        if (controller == null || controller.WithID(id) == null)
        {
            return false;
        }
        // Recorded before the purchase starts, so that ProcessPurchase can match it.
        purchasesInProgress.Add(id);
        controller.InitiatePurchase(id);
        return true;
    }

    public ProductMetadata GetMetaData(string id)
    {
        if (controller == null || controller.WithID(id) == null)
        {
            return null;
        }
        return controller.WithID(id).metadata;
    }

    public void Restore()
    {
        if (controller == null)
        {
            // Not initialized: the restore is reported as failed at once.
            if (OnRestoreResulted != null)
            {
                OnRestoreResulted(false);
            }
            return;
        }
        controller.RestoreTransactions(success =>
        {
            if (OnRestoreResulted != null)
            {
                OnRestoreResulted(success);
            }
        });
    }

    void IStoreListener.OnInitialized(IStoreController controller)
    {
        this.controller = controller;
    }

    void IStoreListener.ProcessPurchase(Product product)
    {
        // Remove returns true only when this ID was in progress, and removes one entry. Any other
        // product is reported as restored.
        if (purchasesInProgress.Remove(product.id))
        {
            if (OnPurchaseCompleted != null)
            {
                OnPurchaseCompleted(product.id);
            }
            if (OnPurchaseProcessEnded != null)
            {
                // On success, the reason argument is always Unknown.
                OnPurchaseProcessEnded(true, PurchaseFailureReason.Unknown);
            }
        }
        else if (OnItemRestored != null)
        {
            OnItemRestored(product.id);
        }
    }

    void IStoreListener.OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        // With a null product, nothing leaves the in-progress list, but the failure is still
        // reported.
        if (product != null)
        {
            purchasesInProgress.Remove(product.id);
        }
        if (OnPurchaseProcessEnded != null)
        {
            OnPurchaseProcessEnded(false, reason);
        }
    }
}
