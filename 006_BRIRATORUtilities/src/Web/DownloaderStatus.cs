namespace BRIRATOR.Utilities.Web
{
	/// <summary>
	/// State of a MultiFileDownloader.
	/// </summary>
	public enum DownloaderStatus
	{
		Ready,
		Downloading,
		Paused,
		Stopped
	}

	/// <summary>
	/// Receives the progress of a download in percent.
	/// </summary>
	public delegate void DownloaderEventHandler(double progress);
}
