namespace Splash
{
	// MatchType's menu order: stocks, time. VictoryManager ranks a stock match under LastStock.
	public enum MatchMode
	{
		Stock,
		Time,
		PointLimit = Stock,
		Stocks = Stock,
		LastStock = Stock
	}
}
