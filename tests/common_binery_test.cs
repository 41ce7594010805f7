/*
 * Checks that common_binery.binary_str_get renders a file's bytes as uppercase hex pairs followed
 * by spaces, cut to a character limit, and throws FileNotFoundException for a missing file.
 */
using System.IO;
using Xunit;

namespace DuplicateFileMerge
{
	public class common_binery_test : temp_dir_test
	{
		[Fact]
		public void file_is_shown_as_hex()
		{
			string path = Path.Combine(dir, "a.bin");
			byte[] bytes = new byte[20];
			for (int i = 0; i < bytes.Length; i++)
			{
				// The cast wraps past 0xFF, so for i from 0 to 19 the file holds F0 to FF and then
				// 00 to 03.
				bytes[i] = (byte)(i + 0xf0);
			}
			File.WriteAllBytes(path, bytes);

			// With a block of 64 the whole file is read in one block, and the true flag puts a
			// line break after the 16th byte.
			Assert.Equal("F0 F1 F2 F3 F4 F5 F6 F7 F8 F9 FA FB FC FD FE FF\r\n00 01 02 03 ", common_binery.binary_str_get(path, 3 * 21, 64, true));
			// Each block read costs 3 more: two blocks of 8 leave room for 14 bytes.
			Assert.Equal("F0 F1 F2 F3 F4 F5 F6 F7 F8 F9 FA FB FC FD ", common_binery.binary_str_get(path, 3 * 16, 8, false));
			Assert.Throws<FileNotFoundException>(() => common_binery.binary_str_get(Path.Combine(dir, "x"), 30, 8, false));
		}
	}
}
