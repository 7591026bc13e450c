// Stand-in for Unity's store (UnityEngine.Purchasing), only what MyIAPManager and MainMenu call. There
// is no store on this machine: initialisation fails. Only a test's own call to
// OpenStoreForTest makes a store with prices, and only its paying argument makes purchases complete.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
  public enum ProductType { Consumable, NonConsumable }
  public enum InitializationFailureReason { PurchasingUnavailable }
  public enum PurchaseFailureReason { PaymentDeclined }
  public enum PurchaseProcessingResult { Complete, Pending }

  public interface IPurchasingModule { }

  public interface IExtensionProvider { }

  public interface IStoreListener
  {
    void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    void OnInitializeFailed(InitializationFailureReason error);
    PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
    void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
  }

  public interface IStoreController
  {
    ProductCollection products { get; }
    void InitiatePurchase(string productId);
  }

  public class StandardPurchasingModule : IPurchasingModule
  {
    public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
  }

  public class ConfigurationBuilder
  {
    internal readonly List<string> ids = new List<string>();

    public static ConfigurationBuilder Instance(IPurchasingModule module) { return new ConfigurationBuilder(); }
    public ConfigurationBuilder AddProduct(string id, ProductType type) { ids.Add(id); return this; }
  }

  public class ProductDefinition
  {
    public string id;
  }

  public class ProductMetadata
  {
    public string localizedPriceString;
  }

  public class Product
  {
    public ProductDefinition definition;
    public ProductMetadata metadata;
  }

  public class ProductCollection
  {
    internal List<Product> all;

    public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
  }

  public class PurchaseEventArgs
  {
    public Product purchasedProduct;
  }

  public static class UnityPurchasing
  {
    private static Dictionary<string, string> prices;
    private static bool paying;

    /// <summary>For tests: the next initialisation finds a store with these prices, which completes
    /// purchases only when paying.</summary>
    public static void OpenStoreForTest(Dictionary<string, string> productPrices, bool pays)
    {
      prices = productPrices;
      paying = pays;
    }

    public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
    {
      if (prices == null)
      {
        listener.OnInitializeFailed(InitializationFailureReason.PurchasingUnavailable);
        return;
      }
      ProductCollection products = new ProductCollection
      {
        all = builder.ids.Select(id => new Product { definition = new ProductDefinition { id = id }, metadata = new ProductMetadata { localizedPriceString = prices[id] } }).ToList()
      };
      listener.OnInitialized(new Store { listener = listener, products = products }, null);
    }

    internal static void Reset() { prices = null; paying = false; }

    private class Store : IStoreController
    {
      internal IStoreListener listener;
      public ProductCollection products { get; internal set; }

      public void InitiatePurchase(string productId)
      {
        Product product = products.WithID(productId);
        if (paying) listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
        else listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
      }
    }
  }
}
