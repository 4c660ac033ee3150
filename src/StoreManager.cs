using UnityEngine;
using UnityEngine.Purchasing;
using System;

/// <summary>
/// Billing wrapper: starts the store with the jam packs and premium, buys one and credits what was
/// paid for.
/// </summary>
public class StoreManager : MonoBehaviour, IStoreListener
{
    #region Static members
    public static StoreManager instance;
    #endregion

    #region Public members
    /// <summary>
    /// Jam pack product ids and, at the same index, the jams each credits.
    /// </summary>
    public string[] packs = { "jams_small", "jams_medium", "jams_large" };
    public int[] packJams = { 20, 50, 120 };
    #endregion

    #region Private members
    const string premium = "premium";

    IStoreController controller;
    Action<bool> callback;
    #endregion

    #region MonoBehaviour
    void Awake()
    {
        // Singleton: the first instance survives scene loads and later copies are destroyed.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);

            ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach (string pack in packs)
            {
                builder.AddProduct(pack, ProductType.Consumable);
            }
            builder.AddProduct(premium, ProductType.NonConsumable);
            UnityPurchasing.Initialize(this, builder);
        }
        else if (instance != this)
            Destroy(gameObject);
    }
    #endregion

    /// <summary>
    /// Buys a product; the callback receives true once it is paid and credited, false otherwise.
    /// </summary>
    public void Buy(string product, Action<bool> callback)
    {
        this.callback = callback;
        controller.InitiatePurchase(product);
    }

    #region IStoreListener
    public void OnInitialized(IStoreController controller)
    {
        this.controller = controller;
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        string product = e.purchasedProduct.definition.id;
        if (product == premium)
        {
            // Saved right away: AdManager reads premium and nothing else sets it.
            GameManagerImpl.SetPremium();
            GameManagerImpl.instance.Save();
        }
        else
        {
            GameManager.AddJams(packJams[Array.IndexOf(packs, product)]);
        }
        Report(true);
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        Report(false);
    }
    #endregion

    void Report(bool success)
    {
        Action<bool> callback = this.callback;
        this.callback = null;
        if (callback != null) callback(success);
    }
}
