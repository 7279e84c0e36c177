/*
 * Outcome of a purchase. The values run from 0 in declaration order.
 */
namespace SYVERIO.Util.Billing
{
	public enum PurchaseState {
		Purchased, 
		Canceled, 
		Refunded
	}
}
