namespace Splash
{
	// MatchType's menu order: stocks, time.
	public enum MatchMode
	{
		Stock,
		Time,
		LastStock,
		PointLimit,
		Stocks = Stock
	}
}
