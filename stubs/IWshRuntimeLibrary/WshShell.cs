// Stand-in for the Windows Script Host object model (the COM library IWshRuntimeLibrary), which no
// registry serves. It holds only the members Klotho Tracker calls. Save writes the shortcut's
// fields, one "Name=Value" a line, to the shortcut file: a plain text file, not a Windows .lnk.
using System.IO;

namespace IWshRuntimeLibrary
{
	public interface IWshShortcut
	{
		string Arguments { get; set; }
		string Description { get; set; }
		string IconLocation { get; set; }
		string TargetPath { get; set; }
		string WorkingDirectory { get; set; }
		void Save();
	}

	public class WshShell
	{
		public object CreateShortcut(string pathLink)
		{
			return new WshShortcut(pathLink);
		}
	}

	internal class WshShortcut : IWshShortcut
	{
		private string fullName;

		public WshShortcut(string fullName)
		{
			this.fullName = fullName;
		}

		public string Arguments { get; set; }
		public string Description { get; set; }
		public string IconLocation { get; set; }
		public string TargetPath { get; set; }
		public string WorkingDirectory { get; set; }

		public void Save()
		{
			File.WriteAllLines(fullName, new string[] {
				"TargetPath=" + TargetPath,
				"Arguments=" + Arguments,
				"WorkingDirectory=" + WorkingDirectory,
				"IconLocation=" + IconLocation,
				"Description=" + Description
			});
		}
	}
}
