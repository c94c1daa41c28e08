// Stand-in for the app store (the in-app purchase plugin behind PurchaseService): it quotes the
// products listed in it and answers unpaid; no product is ever bought here.
using System.Collections.Generic;

namespace AppStore
{
    public static class Store
    {
        /// <summary>
        /// The products the store lists, by product id, as the plugin's JSON describes each
        /// (productId, currency, price, formattedPrice). Empty unless a test lists one.
        /// </summary>
        public static readonly Dictionary<string, string> Products = new Dictionary<string, string>();

        /// <summary>
        /// The JSON of a listed product, else null.
        /// </summary>
        public static string GetProduct(string productId)
        {
            string json;
            return productId != null && Products.TryGetValue(productId, out json) ? json : null;
        }
    }
}
