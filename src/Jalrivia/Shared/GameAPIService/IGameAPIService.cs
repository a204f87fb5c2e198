using System;

namespace Jalrivia.Shared.GameAPIService
{
	/// <summary>
	/// The backend service as a whole (PlayfabService).
	/// </summary>
	public interface IGameAPIService
	{
	}

	/// <summary>
	/// Per-player settings the backend gives at login: metadata and asset locations, catalog and
	/// store versions, the A/B test the player is in.
	/// </summary>
	public interface IMetadata
	{
		string MetadataBaseURL { get; }
		string AssetBaseURL { get; }
		string MetadataIndexEndpoint { get; }
		string CatalogVersion { get; }
		string StoreVersion { get; }
		string TestName { get; }
		string TestGroup { get; }
		void InitializeForPlayer(Action OnSuccess, Action<GameApiError> OnFail, Func<GameApiError, Action, bool> OnRetry);
	}

	public interface ISegments
	{
		SegmentChangeInfo Segments { get; }
	}
}
