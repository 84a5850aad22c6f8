// Stand-in for the publisher SDK's wallet (PriveLio.Wallet and InventoryItem; the SDK is not
// here): item counts are kept in PlayerPrefs, so they survive a restart; a new player has none.
using System;
using UnityEngine;

namespace PriveLio
{
    public class InventoryItem
    {
        public string id;

        public InventoryItem(string id)
        {
            this.id = id;
        }
    }

    public static class Wallet
    {
        /// <summary>Raised after every change with the item and its new count.</summary>
        public static event Action<InventoryItem, int> itemChangedCallback;

        static Wallet()
        {
            Host.Resetting += () => itemChangedCallback = null;
        }

        static string Key(string id)
        {
            return "PriveLio.Wallet." + id;
        }

        public static int GetItemCount(string id)
        {
            return PlayerPrefs.GetInt(Key(id), 0);
        }

        public static void Gain(string id, int count, string reason)
        {
            Set(id, GetItemCount(id) + count, string.Format("+{0} ({1})", count, reason));
        }

        /// <summary>Grants what the shop item holds.</summary>
        public static void Gain(ShopItem item, string reason)
        {
            Gain(item.grantId, item.grantCount, reason);
        }

        /// <summary>Takes count away; false (and nothing changes) when there are not enough.</summary>
        public static bool Use(string id, int count, string reason)
        {
            int have = GetItemCount(id);
            if (have < count)
            {
                Debug.Log(string.Format("[Wallet] {0}: {1} short of {2} ({3})", id, have, count, reason));
                return false;
            }
            Set(id, have - count, string.Format("-{0} ({1})", count, reason));
            return true;
        }

        public static void Save()
        {
            PlayerPrefs.Save();
        }

        static void Set(string id, int count, string change)
        {
            PlayerPrefs.SetInt(Key(id), count);
            Debug.Log(string.Format("[Wallet] {0} {1} = {2}", id, change, count));
            if (itemChangedCallback != null)
                itemChangedCallback(new InventoryItem(id), count);
        }
    }
}
