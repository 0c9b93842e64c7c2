/*
 * Holds the outcome of an update check, with the version and download details it fetched.
 */
namespace KlothoTracker
{
	public class CheckForUpdateResult
	{
		/// <summary>
		/// Each read builds a new instance with all defaults, so Success is false.
		/// </summary>
		public static CheckForUpdateResult Failed {
			get {
				return new CheckForUpdateResult ();
			}
		}

		public bool Success { get; set; }

		public bool ShouldUpdate { get; set; }

		public string VersionText { get; set; }

		public int RetrievedMajorVersion { get; set; }

		public int RetrievedMinorVersion { get; set; }

		public string DownloadUrl { get; set; }

		public bool ManualDownloadRequired { get; set; }
	}
}
