// Stand-in for the publisher SDK's billing (PriveLio.Store.UncleBill, UncleBillContext and
// ShopItem; the SDK and the app stores are not here). The catalogue is read from Store.json next
// to this file (copied to the build output). Purchases answer unpaid unless a test sets
// UncleBill.AnswerPaid.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace PriveLio
{
    public class ShopItem
    {
        public string id;
        public string price;
        public string priceId;
        public bool consumable;
        // Wallet.Gain(ShopItem) 로 지급되는 아이템과 개수
        public string grantId;
        public int grantCount;

        public string GetPrice()
        {
            return price;
        }

        public string GetPriceID()
        {
            return priceId;
        }
    }

    public class UncleBillContext
    {
        List<ShopItem> items;

        public UncleBillContext()
        {
            string path = Path.Combine(AppContext.BaseDirectory, "stubs", "PriveLio", "Store.json");
            var options = new JsonSerializerOptions { IncludeFields = true };
            items = JsonSerializer.Deserialize<List<ShopItem>>(File.ReadAllText(path), options);
        }

        /// <summary>The catalogue entry, or null for an id the store does not sell.</summary>
        public ShopItem GetShopItemByID(string id)
        {
            return items.Find(item => item.id == id);
        }
    }
}

namespace PriveLio.Store
{
    public static class UncleBill
    {
        /// <summary>
        /// Test switch only: the game never sets it. When true, AskForBuy answers paid. It is
        /// cleared by Host.Reset.
        /// </summary>
        public static bool AnswerPaid;

        static UncleBill()
        {
            Host.Resetting += () => { AnswerPaid = false; IsRich = false; };
        }

        /// <summary>True once a purchase has been paid in this run (never, unless a test set AnswerPaid).
        /// Kept in memory only, so no saved setting can make a player paid.</summary>
        public static bool IsRich { get; private set; }

        /// <summary>Answers at once: unpaid (false), or paid when AnswerPaid is set.</summary>
        public static void AskForBuy(string priceId, bool consumable, Action<bool> callback)
        {
            bool paid = AnswerPaid;
            Debug.Log(string.Format("[Store] buy {0} ({1}): {2}", priceId, consumable ? "consumable" : "non-consumable", paid ? "paid" : "unpaid"));
            if (paid) IsRich = true;
            callback(paid);
        }
    }
}
