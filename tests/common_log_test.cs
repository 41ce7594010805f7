/*
 * Tests common_log, whose settings and open file are static and shared by every test, so each test
 * sets log_output_flg and log_count_max itself and puts log_output_flg back at the end. The tests
 * cover rolling the log over to an _old file when the line count passes the maximum, renaming the
 * log, starting and ending the log while another thread writes, and backing up the log file.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;

namespace DuplicateFileMerge
{
	public class common_log_test : temp_dir_test
	{
		[Fact]
		public void log_rolls_over_and_keeps_a_backup()
		{
			string path = Path.Combine(dir, "err.log");
			string renamed = Path.Combine(dir, "run.log");
			common_log.log_output_flg = true;
			common_log.log_count_max = 2;
			File.WriteAllText(path, "earlier run");

			// Starting the log moves the earlier file to err.log_old.
			Assert.True(common_log.log_start((int)common_log.log_start_kind.start, path, Encoding.UTF8));
			Assert.Equal("earlier run", File.ReadAllText(path + "_old"));
			Assert.True(common_log.log_output(1, "a"));
			Assert.True(common_log.log_output(2, "b"));
			// Level 3 is not written here, and the call returns false.
			Assert.False(common_log.log_output(3, "hidden"));
			// The fourth line passes the maximum: the file is closed and kept as _old.
			Assert.True(common_log.log_output(1, "c", true));
			// The change kind moves the open log to the new name and notes the move in both files.
			Assert.True(common_log.log_start((int)common_log.log_start_kind.change, renamed));
			Assert.False(common_log.log_end());

			string[] old_lines = File.ReadAllLines(path + "_old");
			// The _old file holds the start line, a, b and the end line, while c went into the new
			// file.
			Assert.Equal(4, old_lines.Length);
			Assert.StartsWith("--ログ収集開始(", old_lines[0]);
			Assert.Equal(new string[] { "a", "b" }, new string[] { old_lines[1], old_lines[2] });
			Assert.StartsWith("--ログ収集終了(", old_lines[3]);

			string[] lines = File.ReadAllLines(path);
			Assert.Equal(2, lines.Length);
			Assert.EndsWith(":c", lines[0]);
			Assert.StartsWith("--ログファイルの置き換え(", lines[1]);

			string[] new_lines = File.ReadAllLines(renamed);
			Assert.Equal(2, new_lines.Length);
			Assert.EndsWith("--ログファイル名変更(" + path + "→" + renamed + ")--", new_lines[0]);
			Assert.StartsWith("--ログ収集終了(", new_lines[1]);

			common_log.log_output_flg = false;
		}

		[Fact]
		public void log_rolls_over_with_the_encoding_it_read()
		{
			string path = Path.Combine(dir, "err.log");
			common_log.log_output_flg = true;
			common_log.log_count_max = 2;

			// With a null encoding the rollover still works: b is the third line of _old, after
			// the start line and a, and c opens the new file.
			Assert.True(common_log.log_start((int)common_log.log_start_kind.start, path, null));
			Assert.True(common_log.log_output(1, "a"));
			Assert.True(common_log.log_output(1, "b"));
			Assert.True(common_log.log_output(1, "c"));
			common_log.log_end();

			Assert.Equal("b", File.ReadAllLines(path + "_old")[2]);
			Assert.Equal("c", File.ReadAllLines(path)[0]);
			common_log.log_output_flg = false;
		}

		[Fact]
		public void log_end_waits_for_a_line_being_written()
		{
			string path = Path.Combine(dir, "err.log");
			common_log.log_output_flg = true;
			// The maximum is never reached, so no rollover takes part in the race.
			common_log.log_count_max = int.MaxValue;
			Exception error = null;
			bool done = false;
			Thread writer = new Thread(() =>
			{
				try { while (!done) { common_log.log_output(1, "x"); } }
				catch (Exception e) { error = e; }
			});

			writer.Start();
			// A thread keeps writing while the log is started and ended 1000 times; no exception
			// may reach the writer.
			for (int i = 0; i < 1000; i++)
			{
				common_log.log_start((int)common_log.log_start_kind.start, path, Encoding.UTF8);
				common_log.log_end();
			}
			done = true;
			writer.Join();

			Assert.Null(error);
			common_log.log_output_flg = false;
		}

		[Fact]
		public void log_backup_follows_its_settings()
		{
			string path = Path.Combine(dir, "err.log");
			common_log.log_start((int)common_log.log_start_kind.start, path, Encoding.UTF8);
			common_log.backup_detail_flg = true;
			common_log.b_para.add_str_place = (int)common_file.Backup_Param.add_place_kind.file_name_rear;
			common_log.b_para.add_str = "_bk";

			Assert.True(common_log.log_file_backup());
			// With detailed backup, "_bk" goes after the file name and before the extension.
			Assert.True(File.Exists(Path.Combine(dir, "err_bk.log")));

			common_log.backup_detail_flg = false;
			common_log.backup_flg = false;
			File.WriteAllText(path, "x");
			Assert.True(common_log.log_file_backup());
			// With backup turned off, the log file is removed and no backup is made.
			Assert.False(File.Exists(path));
			// The flag is static, so it is turned back on for the other tests.
			common_log.backup_flg = true;
		}
	}
}
