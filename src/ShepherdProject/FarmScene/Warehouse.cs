/*
 * Compares total capacity, summed over every BD02 building, with the summed counts of server items
 * that no exchange rate targets. Any item named as an exchange rate's target counts as a shop item
 * and is left out of the count.
 */
using ZallaDexLogin;

public static class Warehouse
{
    // The warehouse (building BD02, 50 a rank) holds the products: the player's items that the shop does not sell
    public static bool isFull
    {
        get
        {
            int capacity = 0;
            for (int i = 0; i < GameServer.BuildList.Length; i++)
            {
                if (GameServer.BuildList[i].type == "BD02")
                    capacity += GameServer.BuildList[i].rank * 50;
            }
            // With no warehouse building there is no limit, so isFull is false.
            if (capacity == 0)
                return false;

            int stored = 0;
            SimpleJSON.JSONClass items = GameServer.ItemList;
            for (int i = 0; i < items.Count; i++)
            {
                if (!IsShopItem(items.getKeyAt(i)))
                    stored += items[i].AsInt;
            }
            // For example, BD02 buildings at ranks 1 and 2 give capacity 150, and 150 stored
            // products already count as full.
            return stored >= capacity;
        }
    }

    static bool IsShopItem(string key)
    {
        for (int i = 0; i < GameServer.ExchangeRate.Length; i++)
        {
            if (GameServer.ExchangeRate[i].to == key)
                return true;
        }
        return false;
    }
}
