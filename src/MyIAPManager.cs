/*
 * Registers four consumable credit packs and a non-consumable no-ads product with Unity IAP at
 * game start, then answers the store's callbacks. A finished purchase either adds the pack's
 * credits to the player's money or saves the no-ads choice and hides its shop button. A purchase
 * asked for before the store is ready, or one that fails, opens the message window instead. The
 * object survives scene loads and is reached through instance.
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

/// <summary>
/// The online shop's store: credits packs and "no ads". Lives across scenes.
/// </summary>
public class MyIAPManager : MonoBehaviour, IStoreListener
{
  public static MyIAPManager instance;
  public bool initialized;
  public IStoreController controller;
  /// <summary>
  /// Product id to the credits it adds; Awake registers these same keys as consumables.
  /// </summary>
  private readonly Dictionary<string, int> creditsPacks = new Dictionary<string, int>()
  {
    { "5000_credits_pack", 5000 },
    { "10000_credits_pack", 10000 },
    { "15000_credits_pack", 15000 },
    { "20000_credits_pack", 20000 }
  };

  /// <summary>
  /// The game's start, once before the first scene's Start: ads, the store and Facebook.
  /// </summary>
  [RuntimeInitializeOnLoadMethod]
  private static void StartServices()
  {
    AdsManager.Initialize();
    // AddComponent runs Awake right away, which sets instance and starts the store setup.
    new GameObject(nameof (MyIAPManager)).AddComponent<MyIAPManager>();
    FB.Init();
  }

  private void Awake()
  {
    MyIAPManager.instance = this;
    Object.DontDestroyOnLoad((Object) this.gameObject);
    ConfigurationBuilder builder = ConfigurationBuilder.Instance((IPurchasingModule) StandardPurchasingModule.Instance());
    foreach (string id in this.creditsPacks.Keys)
      builder.AddProduct(id, ProductType.Consumable);
    builder.AddProduct("no_ads", ProductType.NonConsumable);
    UnityPurchasing.Initialize((IStoreListener) this, builder);
  }

  public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
  {
    this.controller = controller;
    this.initialized = true;
  }

  public void OnInitializeFailed(InitializationFailureReason error)
  {
    Debug.Log("Store not initialized: " + error.ToString());
  }

  public void PurchaseProduct(string productId)
  {
    // There is no controller until OnInitialized has run.
    if (!this.initialized)
      this.ShowIAPMessageWindow(string.Empty);
    else
      this.controller.InitiatePurchase(productId);
  }

  public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
  {
    string id = e.purchasedProduct.definition.id;
    if (id == "no_ads")
    {
      // Saved under AdsDisabled; the button is looked up under the current scene's Canvas.
      PlayerPrefs.SetString("AdsDisabled", "true");
      AdsManager.DisableAds();
      GameObject.Find("Canvas").transform.FindDeepChild("btn_noads").gameObject.SetActive(false);
    }
    else
    {
      Player.curPlayerInstance.SetMoney(Player.curPlayerInstance.money + this.creditsPacks[id]);
    }
    // Complete tells the store that this purchase is handled.
    return PurchaseProcessingResult.Complete;
  }

  public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
  {
    this.ShowIAPMessageWindow(string.Empty);
  }

  /// <summary>
  /// Opens the menu scene's message window with text, or with a general message when text is empty.
  /// </summary>
  public void ShowIAPMessageWindow(string text)
  {
    Transform window = GameObject.Find("Canvas").transform.FindDeepChild("wnd_Message");
    window.FindDeepChild("txt_Message").GetComponent<Text>().text = text == string.Empty ? LanguageSet.instance.GetUIData("iap_message", "Something went wrong. Please try again later.") : text;
    window.GetComponent<GUI_Animator>().Show();
  }
}
