/*
 * Billing result codes. With no explicit values, OK is 0 and Error is 6.
 */
namespace SYVERIO.Util.Billing
{
	public enum ResponseCode {
		OK, 
		UserCanceled, 
		ServiceUnavailable, 
		BillingUnavailable, 
		ItemUnavailable, 
		DeveloperError, 
		Error
	}
}
