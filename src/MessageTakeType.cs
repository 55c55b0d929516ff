/// <summary>
/// Kinds of thing a message can hand over: currencies, items, dragons, tickets, coupons or ads.
/// </summary>
public enum MessageTakeType
{
	gold,
	diamond,
	item,
	dragon,
	interviewTicket,
	recipeDragon,
	gachaEgg,
	fixedDragon,
	coupon,
	ad,
	goldStageTicket,
	infiniteTowerTicket,
}
