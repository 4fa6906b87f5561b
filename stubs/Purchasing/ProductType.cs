// Stand-in for Unity IAP (UnityEngine.Purchasing.ProductType): the kinds of products.
namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable
    }
}
