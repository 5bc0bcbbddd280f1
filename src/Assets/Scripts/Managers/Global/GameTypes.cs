/// <summary>
/// Shared game types: a one-argument callback, currencies, farm items, farm events, and a
/// currency-and-amount pair, ItemCost.
/// </summary>
public delegate void GenericCallback<T>(T arg);

public enum InGameCurrency {coin, gem, tickC, tickG}

public enum FarmItem {
	doll, vaccine, sunny, cleaner, dog, saving,
	food1, food2, food3, food4,
	festiveTree1 = food2	//every food from here on keeps the food1 flag
}

public enum FarmEventEnum {none, rain, snow, famine, hygene, wolf}

public struct ItemCost {
	public InGameCurrency currency;
	public int amount;

	public ItemCost(InGameCurrency currency, int amount) {
		this.currency = currency;
		this.amount = amount;
	}
}
