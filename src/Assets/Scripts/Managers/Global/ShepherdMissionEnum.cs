/// <summary>
/// Mission ids, with NA as the first value, which is zero.
/// </summary>
public enum ShepherdMissionEnum {
	NA,
	coin1k, coin2k, coin3k, coin4k, coin5k,
	grow5, grow20, evolve3, evolve15,
	sellAny20, sellWool10, sellMilk10, sellYarn5, sellCheese5,
	breed1, breed3, breed5
}
