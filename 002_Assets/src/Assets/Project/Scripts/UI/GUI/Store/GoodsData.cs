public class GoodsData
{
	public int index;				// 索引
	public int isMonthCard;			// 是否为月卡
	public string productPoint;		// 兑换比例
	public string productDefaultCurrency;		// 默认货币
	public string productDefaultPrice;			// 默认价格
	public string payID;			// 支付方式
	public string productIap;		// 产品价格(1元，6元等)
	public string productId;		// 产品ID
	public string productName;		// 产品名字
}
