// Stand-in for SevenZipSharp's SevenZipExtractor, which NuGet does not serve and which needs the
// Windows 7z.dll. It holds only the members KlothoTrackerUpdater calls and hands the work to the
// NuGet package SharpCompress, which opens rar, zip, 7z and tar archives by their signature.
using System.IO;
using SharpCompress.Archives;
using SharpCompress.Common;

namespace SevenZip
{
	public class SevenZipExtractor
	{
		private Stream archiveStream;

		public SevenZipExtractor(Stream archiveStream)
		{
			this.archiveStream = archiveStream;
		}

		// Extracts every entry under the given folder, keeping the folders of the archive.
		public void ExtractArchive(string directory)
		{
			using(IArchive archive = ArchiveFactory.Open(archiveStream))
			{
				archive.WriteToDirectory(directory, new ExtractionOptions { ExtractFullPath = true, Overwrite = true });
			}
		}
	}
}
