namespace Jalrivia.Shared.Storage
{
	/// <summary>
	/// Where a PersistentValue lives: the game's own encrypted KeyValueStorage file, or the
	/// engine's PlayerPrefs.
	/// </summary>
	public enum DataStore
	{
		Secure,
		PlayerPrefsStore
	}

	/// <summary>
	/// A High value of the Secure store is written to disk on every change; other values are
	/// written by the store's periodic save.
	/// </summary>
	public enum Priority
	{
		Critical,
		High
	}

	public interface IPersistentValue
	{
		string Key { get; }
		void DeleteValue();
		void ResetValue();
	}

	/// <summary>
	/// Keys of values kept in storage.
	/// </summary>
	public static class StorageKeys
	{
		public const string DisplayPerformanceInfo = "DisplayPerformanceInfo";
	}
}
