/*
 * Callbacks a listener receives when one background task finishes and when a whole cycle finishes.
 */
namespace EvriDor
{
	public interface ITMABackgroundQueueListener
	{
		void BackgroundTaskDidFinish(MIVATIXBackgroundTask task);

		void BackgroundCycleDidFinish();
	}
}
