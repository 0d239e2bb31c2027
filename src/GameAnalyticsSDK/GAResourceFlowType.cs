/*
 * Lists resource flow directions, Source or Sink, with Undefined as the default.
 */
namespace GameAnalyticsSDK
{
	public enum GAResourceFlowType
	{
		Undefined,
		Source,
		Sink
	}
	
}
