// Stand-in for the Plugin.StoreReview package: review requests are counted.
using System.Threading;
using System.Threading.Tasks;

namespace Plugin.StoreReview
{
	public interface IStoreReview
	{
		Task RequestReview(bool testMode);
	}

	public static class CrossStoreReview
	{
		static int requests;

		public static IStoreReview Current { get; } = new StoreReviewImplementation();

		// Driver: how many reviews the app has requested.
		public static int Requests => requests;

		sealed class StoreReviewImplementation : IStoreReview
		{
			public Task RequestReview(bool testMode)
			{
				Interlocked.Increment(ref requests);
				return Task.CompletedTask;
			}
		}
	}
}
