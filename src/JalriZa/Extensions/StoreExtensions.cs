using TelraTia.PackDefinitionModule;
using TelraTia.UnityIAP;
using TelraTia.UnityIAP.Products;
using System.Collections.Generic;

namespace JalriZa.Extensions
{
    /// <summary>
    /// Decides whether characters are locked, using store purchases, ember purchases and pack
    /// definitions.
    /// </summary>
    public static class StoreExtensions
    {
        private const string PURCHAE_WITH_EMBER = "EmberPurchase_{0}";
        private const string EMBER_PRICE = "EmberPurchaseAmount_{0}";
        private const string EMBER_CHARACTER_KEY = "{0}_PURCHASED_WITH_EMBERS";

        /// <summary>
        /// Cache for locked items.
        /// </summary>
        private static Dictionary<eCharacterId, bool> m_IsItemLockedCache = new Dictionary<eCharacterId, bool>();

        /// <summary>
        /// Gets the telemetry user type.
        /// Returns paid if any product has been purchased
        /// Returns trial otherwise
        /// </summary>
        public static string TelemetryUserType
        {
            get { return IsPaidUser() ? "Paid" : "Trial"; }
        }

        public static bool IsPaidUser()
        {
            return StoreUtility.IsAnyProductPurchased();
        }

        /// <summary>
        /// Checks if the item has been purchased and caches it.
        /// Note that this will not update the cache if the store
        /// changes status. You must call UpdateLockedItemCache to
        /// ensure the cache is updated.
        /// </summary>
        public static bool IsItemLocked(this eCharacterId characterId)
        {
            bool result = false;
            if (m_IsItemLockedCache.ContainsKey(characterId))
            {
                result = m_IsItemLockedCache[characterId];
            }
            else
            {
                UpdateLockedItemCache();
                // An id that is not in eCharacterId.ALL is still missing after the refresh. It
                // reports unlocked (false), and every later call refreshes the whole cache again.
                m_IsItemLockedCache.TryGetValue(characterId, out result);
            }
            return result;
        }

        public static void UpdateLockedItemCache()
        {
            foreach (eCharacterId character in eCharacterId.ALL)
            {
                bool isLocked = CheckItemLocked(character);

                if (m_IsItemLockedCache.ContainsKey(character))
                {
                    m_IsItemLockedCache[character] = isLocked;
                }
                else
                {
                    m_IsItemLockedCache.Add(character, isLocked);
                }
            }
        }

        /// <summary>
        /// Gets a list of unlocked characters.
        /// </summary>
        public static List<eCharacterId> GetUnlockedCharacters()
        {
            List <eCharacterId> result = new List<eCharacterId>();
            foreach (eCharacterId character in eCharacterId.ALL)
            {
                if (!IsItemLocked(character))
                {
                    result.Add(character);
                }
            }
            return result;
        }

        /// <summary>
        /// Gets a list of locked characters.
        /// </summary>
        public static List<eCharacterId> GetLockedCharacters()
        {
            List<eCharacterId> result = new List<eCharacterId>();
            foreach (eCharacterId character in eCharacterId.ALL)
            {
                if (IsItemLocked(character))
                {
                    result.Add(character);
                }
            }

            return result;
        }


        /// <summary>
        /// Initializes all keys for the character ember packs.
        /// </summary>
        public static void InitializeCharacterEmberPacks()
        {
            for (int i = 0; i < eCharacterId.ALL.Count; ++i)
            {
                // Registers each ember-purchase save key for cloud sync. This has to run before
                // those keys are saved if they are to sync.
                SaveManager.Instance.AddCloudKey(string.Format(EMBER_CHARACTER_KEY, eCharacterId.ALL[i]), true);
            }
        }

        /// <summary>
        /// Checks if the character can be purchased with embers.
        /// </summary>
        public static bool IsPurchasedWithEmbers(this eCharacterId characterId)
        {
            return ConfigurationManager.Instance.GetBoolValue(string.Format(PURCHAE_WITH_EMBER, characterId), false);
        }

        /// <summary>
        /// Gets the ember cost of a character.
        /// </summary>
        public static int GetEmberCost(this eCharacterId characterId)
        {
            // Falls back to 3000 embers when the configuration has no value.
            return ConfigurationManager.Instance.GetIntValue(string.Format(EMBER_PRICE, characterId), 3000);
        }

        public static float GetMoneyCost(this eCharacterId characterId)
        {
			var product = Store.Instance.GetProduct((string)characterId);
			// Returns 0 when the store has no product for this character, so a 0 can mean either
			// free or unknown.
			return product == null ? 0F : (float)product.Price;
        }

        /// <summary>
        /// Purchases the character with embers.
        /// </summary>
        public static void PurchaseCharacterWithEmbers(this eCharacterId characterId)
        {
            SaveManager.Instance.Save(string.Format(EMBER_CHARACTER_KEY, characterId), true);
        }

        /// <summary>
        /// Resets the character ember purchase.
        /// </summary>
        public static void ResetCharacterEmberPurchase(this eCharacterId characterId)
        {
            SaveManager.Instance.Save(string.Format(EMBER_CHARACTER_KEY, characterId), false);
        }

        /// <summary>
        /// Checks if the passed item is in the purchase state.
        /// </summary>
        private static bool IsItemPurchased(string itemId)
        {
            if (!string.IsNullOrEmpty(itemId))
            {
                StoreProduct product = Store.Instance.GetProduct(itemId);
                if (product != null)
                    return product.IsPurchased;
            }
            return false;
        }

        private static bool IsItemPurchased(eCharacterId characterId)
        {
            // Unlocked if the store product is purchased or the ember save flag is true.
            return IsItemPurchased(characterId.ToString()) || IsCharacterEmberPackUnlocked((string)characterId);
        }
        /// <summary>
        /// Checks if the character ember pack is unlocked.
        /// </summary>
        private static bool IsCharacterEmberPackUnlocked(string packName)
        {
            return SaveManager.Instance.Load(string.Format(EMBER_CHARACTER_KEY, packName), false);
        }

        private static bool IsItemLocked(string itemId)
        {
            return !IsPackFree(itemId) && !IsItemPurchased(itemId);
        }

        private static bool IsPackFree(string packName)
        {
            Pack currentPack = PackDefinition.Instance.GetPackForItem(packName);
            if (currentPack != null)
                return currentPack.IsDefaultPack || currentPack.IsFree;

            return false;
        }

        private static bool IsPackFree(eCharacterId characterId)
        {
            bool isFree = IsPackFree(characterId.ToString());
            if (IsPurchasedWithEmbers(characterId))
            {
                // A character sold for embers at a configured cost of 0 counts as free.
                isFree |= GetEmberCost(characterId) == 0;
            }
            return isFree;
        }
        /// <summary>
        /// Checks if an item is locked.
        /// </summary>
        private static bool CheckItemLocked(eCharacterId characterId)
        {
            // Locked requires all three: not free or purchased by character id, and also not free
            // or purchased by the plain string id. If any one of these says unlocked, the
            // character is unlocked.
            bool locked = !IsPackFree(characterId) && !IsItemPurchased(characterId);
            locked &= IsItemLocked(characterId.ToString());
            return locked;
        }
    }
}
