using System;
using System.IO;
using Xunit;

// common_log's writer, common_form's selection record and the registry are shared statics.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DuplicateFileMerge
{
	/// <summary>
	/// Gives each test a new folder of its own and removes it afterwards.
	/// </summary>
	public class temp_dir_test : IDisposable
	{
		protected string dir = Path.Combine(Path.GetTempPath(), "dfm_" + Guid.NewGuid().ToString("N"));

		public temp_dir_test()
		{
			Directory.CreateDirectory(dir);
		}

		public void Dispose()
		{
			Directory.Delete(dir, true);
		}

		protected string make_file(string name, string text)
		{
			string path = Path.Combine(dir, name);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, text);
			return path;
		}
	}
}
