/*
 * Lists severity levels, from Undefined up to Critical, for error events.
 */
namespace GameAnalyticsSDK
{
	public enum GAErrorSeverity
	{
		Undefined,
		Debug,
		Info,
		Warning,
		Error,
		Critical
	}
	
}
