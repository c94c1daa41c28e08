// Stand-in for the app store (the in-app purchase plugin behind PurchaseService): it quotes the
// products listed in it (store.json beside it, and any a test lists) and answers unpaid; no product
// is ever bought here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace AppStore
{
    public static class Store
    {
        /// <summary>
        /// The products the store lists, by product id, as the plugin's JSON describes each
        /// (productId, currency, price, formattedPrice): those of store.json, and any a test lists.
        /// </summary>
        public static readonly Dictionary<string, string> Products = Listed();

        /// <summary>
        /// The JSON of a listed product, else null.
        /// </summary>
        public static string GetProduct(string productId)
        {
            string json;
            return productId != null && Products.TryGetValue(productId, out json) ? json : null;
        }

        /// <summary>
        /// Asks to buy the product: the store answers unpaid.
        /// </summary>
        public static bool Buy(string productId)
        {
            return false;
        }

        private static Dictionary<string, string> Listed()
        {
            Dictionary<string, string> products = new Dictionary<string, string>();
            string path = Path.Combine(AppContext.BaseDirectory, "store.json");
            if (File.Exists(path))
            {
                foreach (JsonElement product in JsonDocument.Parse(File.ReadAllText(path)).RootElement.EnumerateArray())
                    products[product.GetProperty("productId").GetString()] = product.GetRawText();
            }
            return products;
        }
    }
}
