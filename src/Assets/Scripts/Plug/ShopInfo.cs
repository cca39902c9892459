/*
 * Keeps the purchase state of each sellable item, which is one item per character except Novice
 * plus one theme pack. The state is held in memory and mirrored to PlayerPrefsCrypt under "shop_"
 * plus the product ID, as 1 or 0. Load reads the stored flags, Reset clears both copies, and
 * SetBuyItem maps a store product ID to its item. Novice has no item and always counts as owned.
 */
using System.Collections.Generic;

// 테마 묶음 상품
public enum THEME_PACK
{
    ThemePack01,
}

// 상점 상품과 구매 여부 (저장은 PlayerPrefsCrypt)
public static class ShopInfo
{
    public class ItemInfo
    {
        public string ProductID;
        public bool IsBuy;

        public ItemInfo(string productID)
        {
            ProductID = productID;
        }
    }

    private const string PRODUCT_PREFIX = "com.ixralor.castleofduck.";

    // Novice는 처음부터 가지고 있어 팔지 않는다
    private static Dictionary<CHARACTER_TYPE, ItemInfo> _characters = new Dictionary<CHARACTER_TYPE, ItemInfo>
    {
        { CHARACTER_TYPE.Knight, new ItemInfo(PRODUCT_PREFIX + "knight") },
        { CHARACTER_TYPE.Wizard, new ItemInfo(PRODUCT_PREFIX + "wizard") },
        { CHARACTER_TYPE.Sorceress, new ItemInfo(PRODUCT_PREFIX + "sorceress") },
        { CHARACTER_TYPE.Alchemist, new ItemInfo(PRODUCT_PREFIX + "alchemist") },
        { CHARACTER_TYPE.Launcher, new ItemInfo(PRODUCT_PREFIX + "launcher") },
    };
    private static ItemInfo _themePack = new ItemInfo(PRODUCT_PREFIX + "themepack01");

    public static void Load()
    {
        foreach (ItemInfo item in AllItems())
        {
            // A missing key reads as 0, and any stored value other than 1 reads as not bought.
            item.IsBuy = PlayerPrefsCrypt.GetInt("shop_" + item.ProductID, 0) == 1;
        }
    }

    public static void Reset()
    {
        foreach (ItemInfo item in AllItems())
        {
            item.IsBuy = false;
            PlayerPrefsCrypt.SetInt("shop_" + item.ProductID, 0);
        }
    }

    public static bool IsBuyItem(CHARACTER_TYPE type)
    {
        ItemInfo item = GetItem(type);
        // Of the character types without an item, only Novice counts as owned, and any other
        // returns false.
        return item == null ? type == CHARACTER_TYPE.Novice : item.IsBuy;
    }

    public static bool IsBuyItem(THEME_PACK pack)
    {
        return GetItem(pack).IsBuy;
    }

    public static ItemInfo GetItem(CHARACTER_TYPE type)
    {
        ItemInfo item;
        return _characters.TryGetValue(type, out item) ? item : null;
    }

    public static ItemInfo GetItem(THEME_PACK pack)
    {
        // The argument is ignored, so every THEME_PACK value maps to the single pack item.
        return _themePack;
    }

    // 구매 또는 복원된 상품을 저장한다. 모르는 상품이면 false
    public static bool SetBuyItem(string productID)
    {
        // Linear, exact ordinal match on the product ID, and the first match wins. A null or
        // unknown ID matches nothing and returns false.
        foreach (ItemInfo item in AllItems())
        {
            if (item.ProductID != productID)
            {
                continue;
            }
            item.IsBuy = true;
            PlayerPrefsCrypt.SetInt("shop_" + item.ProductID, 1);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Yields the character items in dictionary order, then the theme pack.
    /// </summary>
    private static IEnumerable<ItemInfo> AllItems()
    {
        foreach (ItemInfo item in _characters.Values)
        {
            yield return item;
        }
        yield return _themePack;
    }
}
