// Stand-in for the ZallaDex in-app billing plug-in (no store): nothing is for sale and buy always ends unpaid;
// only a test's own TestPurchase call can deliver a purchase.
namespace ZalladexIAP
{
    public delegate void IapCallback(string error, string message);

    public class IapController
    {
        public static readonly IapController instance = new IapController();

        IapCallback onPurchased;

        public void Init(string[] skus, IapCallback onInited, IapCallback onPurchased)
        {
            this.onPurchased = onPurchased;
            if (onInited != null) onInited("No store", null);
        }

        public string getPriceString(string sku) { return string.Empty; }

        public void buy(string sku)
        {
            if (onPurchased != null) onPurchased("Not paid", null);
        }

        public void TestPurchase(string sku)
        {
            if (onPurchased != null) onPurchased(null, sku);
        }
    }
}
