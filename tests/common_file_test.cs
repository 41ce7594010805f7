/*
 * Tests the common_file helpers against real files and folders under the test folder dir. The
 * tests cover counting entries with progress reports and cancellation, checking file names for
 * characters Windows does not allow, converting and formatting sizes, reading sizes and write
 * times, detecting and naming text encodings, and renaming, deleting, backing up and running
 * files. Each test builds its own files, so the tests do not depend on one another.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace DuplicateFileMerge
{
	public class common_file_test : temp_dir_test
	{
		/// <summary>
		/// Writes raw bytes and returns the full path, for content such as byte order marks that
		/// plain text cannot express.
		/// </summary>
		private string make_bytes(string name, byte[] bytes)
		{
			string path = Path.Combine(dir, name);
			File.WriteAllBytes(path, bytes);
			return path;
		}

		[Fact]
		public void files_are_counted_with_progress_and_cancel()
		{
			make_file("1.txt", "");
			make_file("2.txt", "");
			make_file("3.txt", "");
			make_file("a/1.txt", "");
			make_file("a/2.txt", "");
			make_file("b/1.txt", "");
			// The tree holds seven files and two subfolders, a and b, so five entries sit at the
			// top level.
			string file = make_file("b/2.txt", "");

			List<common_form.ProgressBar_info> progress = new List<common_form.ProgressBar_info>();
			// Recursive counting gives 9, the seven files plus the two folders; progress is
			// reported five times, counting up from 1, each time with a maximum of 6.
			Assert.Equal(9, common_file.file_count_proc(dir, true, (info) => progress.Add(info)));
			Assert.Equal(new int[] { 1, 2, 3, 4, 5 }, progress.ConvertAll((info) => info.value));
			Assert.All(progress, (info) => Assert.Equal(6, info.maxvalue));
			// Without recursion only the five top-level entries are counted.
			Assert.Equal(5, common_file.file_count_proc(dir, false));
			// Listing a file next to its own folder adds one more, so the file is counted twice: 9
			// + 1 = 10.
			Assert.Equal(10, common_file.file_count_proc(new List<string>() { dir, file }, true));
			// A path that does not exist still counts as one entry.
			Assert.Equal(1, common_file.file_count_proc(Path.Combine(dir, "missing"), true));

			BackgroundWorker bg_worker = new BackgroundWorker();
			bg_worker.WorkerSupportsCancellation = true;
			// Cancellation is requested before the count starts, so the count returns 0 and marks
			// the event arguments as cancelled.
			bg_worker.CancelAsync();
			DoWorkEventArgs e = new DoWorkEventArgs(null);
			Assert.Equal(0, common_file.file_count_proc(bg_worker, e, new List<string>() { dir }, true, null));
			Assert.True(e.Cancel);
		}

		[Fact]
		public void unsupported_file_name_characters_are_reported()
		{
			int err_bit = 0;
			// Each bit matches one character of the list printed below, in order: ':' is bit 1 and
			// '?' is bit 4, which gives 0x12; mask 0x01 leaves '/' unchecked, so the slash in the
			// name is not reported.
			Assert.False(common_file.file_name_unsupported_check("a/b:c?d", 0x01, ref err_bit));
			Assert.Equal(0x12, err_bit);
			err_bit = 0;
			Assert.True(common_file.file_name_unsupported_check("abc", 0, ref err_bit));

			Assert.Equal("x:Windowsでファイル名に使用できない文字列が含まれています。\n\t未サポートの文字：{ '/', ':', '*', '\"', '?', '<', '>', '|' }\n\t含まれる文字：{ ':', '?' }",
				common_file.file_name_unsupported_str_make("x:", 0, 0x12));
			// Mask 0x81 drops bits 0 and 7, '/' and '|', from the listed characters, and the found
			// bit 0x01 is masked away, so the second part of the message is missing.
			Assert.Equal("Windowsでファイル名に使用できない文字列が含まれています。\n\t未サポートの文字：{ ':', '*', '\"', '?', '<', '>' }",
				common_file.file_name_unsupported_str_make("", 0x81, 0x01));
		}

		[Fact]
		public void sizes_and_times_of_files()
		{
			// Units are powers of 1024: 3 × 1024⁴ = 3298534883328 and 2 × 1024 = 2048; the unit
			// name is case-sensitive, so "kb" gives 0.
			Assert.Equal(3298534883328L, common_file.unit_size_to_filesize(3, "TB"));
			Assert.Equal(2048L, common_file.unit_size_to_filesize(2, "KB"));
			Assert.Equal(0L, common_file.unit_size_to_filesize(2, "kb"));

			// Up to 10240 the size stays in bytes; 10241 becomes 10 KB with the fraction dropped,
			// 15 × 1048576 is 15 MB, and gigabytes show two decimals.
			Assert.Equal("10240  B", common_file.filesize_str(10240));
			Assert.Equal("10 KB", common_file.filesize_str(10241));
			Assert.Equal("15 MB", common_file.filesize_str(15728640));
			Assert.Equal("1.00 GB", common_file.filesize_str(1073741825));
			Assert.Equal("12  B", common_file.filesize_str("12"));
			// The string overload returns an empty string for text that is not a number and for
			// empty text.
			Assert.Equal(string.Empty, common_file.filesize_str("12a"));
			Assert.Equal(string.Empty, common_file.filesize_str(string.Empty));

			string path = make_file("a.txt", "hello");
			DateTime write_time = new DateTime(2020, 1, 2, 3, 4, 5);
			File.SetLastWriteTime(path, write_time);
			Assert.Equal("5", common_file.file_size_get(path));
			// An empty file and a missing file both give an empty string instead of "0".
			Assert.Equal(string.Empty, common_file.file_size_get(make_file("empty.txt", "")));
			Assert.Equal(string.Empty, common_file.file_size_get(Path.Combine(dir, "missing")));

			long size = 0;
			DateTime time = DateTime.MinValue;
			Assert.True(common_file.file_info_get(path, ref size, ref time));
			Assert.Equal(5L, size);
			Assert.Equal(write_time, time);

			string size_str = null;
			time = DateTime.MinValue;
			Assert.True(common_file.size_and_time_get(path, ref size_str, ref time, false));
			Assert.Equal("5", size_str);
			Assert.Equal(write_time, time);
			Directory.SetLastWriteTime(dir, write_time);
			// For a folder the size text is empty, but the folder's write time is still returned.
			Assert.True(common_file.size_and_time_get(dir, ref size_str, ref time, false));
			Assert.Equal(string.Empty, size_str);
			Assert.Equal(write_time, time);
		}

		[Fact]
		public void text_encodings_are_detected_and_named()
		{
			Assert.Equal(Encoding.UTF8, common_file.get_file_encode(make_bytes("utf8_bom", new byte[] { 0xef, 0xbb, 0xbf, 0x41 })));
			Assert.Equal(Encoding.Unicode, common_file.get_file_encode(make_bytes("utf16", new byte[] { 0xff, 0xfe, 0x41, 0x00 })));
			Assert.Equal(Encoding.BigEndianUnicode, common_file.get_file_encode(make_bytes("utf16be", new byte[] { 0xfe, 0xff, 0x00, 0x41 })));
			// The four-byte UTF-32 mark FF FE 00 00 begins with the UTF-16 mark FF FE, yet it is
			// detected as UTF-32.
			Assert.Equal(Encoding.UTF32, common_file.get_file_encode(make_bytes("utf32", new byte[] { 0xff, 0xfe, 0x00, 0x00 })));
			Assert.Equal("utf-32BE", common_file.get_file_encode(make_bytes("utf32be", new byte[] { 0x00, 0x00, 0xfe, 0xff })).WebName);
			// "AB" in UTF-16 is 41 00 42 00 with no byte order mark, and it is still detected as
			// Unicode.
			Assert.Equal(Encoding.Unicode, common_file.get_file_encode(make_bytes("utf16_no_bom", Encoding.Unicode.GetBytes("AB"))));
			Assert.Equal(Encoding.ASCII, common_file.get_file_encode(make_file("ascii", "plain text")));
			Encoding jis = Encoding.GetEncoding("iso-2022-jp");
			Assert.Equal(jis, common_file.get_file_encode(make_bytes("jis", jis.GetBytes("日本語テキスト"))));
			Encoding euc = Encoding.GetEncoding("EUC-JP");
			Assert.Equal(euc, common_file.get_file_encode(make_bytes("euc", euc.GetBytes("日本語テキスト"))));
			Assert.Equal(Encoding.UTF8, common_file.get_file_encode(make_bytes("utf8", Encoding.UTF8.GetBytes("日本語テキスト"))));
			// The control byte 0x01 makes the content unrecognized, so null is returned, just as
			// for a missing file.
			Assert.Null(common_file.get_file_encode(make_bytes("binary", new byte[] { 0x41, 0x01, 0x42 })));
			Assert.Null(common_file.get_file_encode(Path.Combine(dir, "missing")));
			// The default variant falls back to Encoding.Default where detection gives nothing.
			Assert.Equal(Encoding.Default, common_file.get_file_encode_default(Path.Combine(dir, "missing")));

			// The label list and the encoding list are kept parallel, so one index selects a pair.
			Assert.Equal(common_file.encode_str_list.Count, common_file.encode_code_list.Count);
			Assert.Equal("EUC", common_file.get_encode_str(euc));
			// A null encoding is named AUTO.
			Assert.Equal("AUTO", common_file.get_encode_str(null));
			Assert.Equal("Unicode(UTF-16)", common_file.get_encode_str(4));
			Assert.Equal(1, common_file.get_encode_index(jis));
		}

		[Fact]
		public void encode_labels_are_looked_up()
		{
			Assert.Equal(8, common_file.get_encode_index("UTF-8"));
			Assert.Equal(10, common_file.get_encode_index("自動判別"));
			// An unknown label gives index 0, and with the second argument true it throws
			// ArgumentException instead.
			Assert.Equal(0, common_file.get_encode_index("none"));
			Assert.Throws<ArgumentException>(() => common_file.get_encode_index("none", true));

			Assert.Equal(Encoding.UTF8, common_file.get_encode("UTF-8"));
			// With 2 as the second argument, a label that starts with => still resolves to
			// BigEndianUnicode.
			Assert.Equal(Encoding.BigEndianUnicode, common_file.get_encode("=>BigEndianUnicode(UTF-16)", 2));
			Assert.Null(common_file.get_encode("AUTO", true));
			// Both automatic labels give null, so the caller detects the encoding itself.
			Assert.Null(common_file.get_encode("自動判別", false));
			Assert.Throws<ArgumentException>(() => common_file.get_encode("none", true));
			Assert.Equal(Encoding.ASCII, common_file.get_encode(2));
		}

		[Fact]
		public void files_and_folders_are_renamed()
		{
			string src = make_file("a.txt", "NEW");
			string dest = Path.Combine(dir, "b.txt");
			Assert.True(common_file.rename_proc(src, dest, false));
			Assert.False(File.Exists(src));
			// Renaming a folder fails while the folder does not exist and succeeds once it has
			// been created.
			Assert.False(common_file.rename_proc(Path.Combine(dir, "sub"), Path.Combine(dir, "sub2"), true));
			Directory.CreateDirectory(Path.Combine(dir, "sub"));
			Assert.True(common_file.rename_proc(Path.Combine(dir, "sub"), Path.Combine(dir, "sub2"), true));
			Assert.True(Directory.Exists(Path.Combine(dir, "sub2")));

			// An existing target is replaced, or kept as a backup _old.
			src = make_file("c.txt", "C");
			Assert.True(common_file.file_rename(src, dest));
			Assert.Equal("C", File.ReadAllText(dest));
			src = make_file("d.txt", "D");
			bool wait_flg = false;
			// wait_flg is passed by reference; here the earlier target is kept as dest + "_old"
			// while the new content takes the name.
			Assert.True(common_file.file_rename(src, dest, true, ref wait_flg));
			Assert.Equal("D", File.ReadAllText(dest));
			Assert.Equal("C", File.ReadAllText(dest + "_old"));
			Assert.False(File.Exists(src));
		}

		[Fact]
		public void files_and_folders_are_deleted()
		{
			string file = make_file("a.txt", "a");
			File.SetAttributes(file, FileAttributes.ReadOnly);
			// The read-only attribute does not stop the deletion.
			Assert.True(common_file.delete_proc(file, (int)common_file.msg_disp_kind.non, false, false));
			Assert.False(File.Exists(file));

			string folder = Path.Combine(dir, "f");
			File.SetAttributes(make_file("f/g/b.txt", "b"), FileAttributes.ReadOnly);
			File.SetAttributes(Path.Combine(folder, "g"), FileAttributes.Directory | FileAttributes.ReadOnly);
			string kept = make_file("kept.txt", "k");
			// Read-only files inside read-only subfolders are removed with their folder, and a
			// missing path in the list does not make the call fail; the sibling file is left
			// alone.
			Assert.True(common_file.delete_proc(new List<string>() { folder, Path.Combine(dir, "missing") }, (int)common_file.msg_disp_kind.non, true));
			Assert.False(Directory.Exists(folder));
			Assert.True(File.Exists(kept));
			// A single missing path returns false.
			Assert.False(common_file.delete_proc(Path.Combine(dir, "missing"), (int)common_file.msg_disp_kind.non, false, true));

			Directory.CreateDirectory(folder);
			// Given a folder, this call returns false; DeleteDirectory removes the folder, and a
			// second call fails once it is gone.
			Assert.False(common_file.file_delete_or_recycler(folder, false));
			Assert.True(common_file.DeleteDirectory(folder, (int)common_file.msg_disp_kind.non));
			Assert.False(common_file.DeleteDirectory(folder, (int)common_file.msg_disp_kind.non));
			Assert.True(common_file.file_delete(kept, true));
			Assert.False(File.Exists(kept));
			// A missing path gives an empty result, not an exception.
			Assert.Empty(common_file.file_Tracking_proc(Path.Combine(dir, "missing")));
		}

		[Fact]
		public void parent_folders_are_made()
		{
			string path = Path.Combine(dir, "a", "b", "c.txt");
			// Every missing parent folder is created, here both a and a/b.
			Assert.True(common_file.parent_dir_make(path));
			Assert.True(Directory.Exists(Path.Combine(dir, "a", "b")));
			// A root has no parent to make, so the call returns false.
			Assert.False(common_file.parent_dir_make(Path.GetPathRoot(dir)));
		}

		[Fact]
		public void files_are_backed_up_in_generations()
		{
			string path = Path.Combine(dir, "a.txt");
			common_file.Backup_Param b_para = new common_file.Backup_Param();
			b_para.add_str = "_bk";
			b_para.add_str_place = (int)common_file.Backup_Param.add_place_kind.file_name_rear;
			b_para.genaration_flg = true;
			b_para.max_generation_count = 2;
			b_para.generation_rool_flg = true;
			// Each round writes a new a.txt and backs it up; the original is moved, not copied.
			for (int i = 1; i <= 5; i++)
			{
				File.WriteAllText(path, i.ToString());
				Assert.True(common_file.file_backup(path, b_para));
			}
			// After five rounds with at most two generations only three copies remain: the newest,
			// 5, in a_bk.txt, 4 in a_bk0.txt and 3 in a_bk2.txt, with no a_bk1.txt.
			Assert.False(File.Exists(path));
			Assert.Equal("5", File.ReadAllText(Path.Combine(dir, "a_bk.txt")));
			Assert.Equal("4", File.ReadAllText(Path.Combine(dir, "a_bk0.txt")));
			Assert.False(File.Exists(Path.Combine(dir, "a_bk1.txt")));
			Assert.Equal("3", File.ReadAllText(Path.Combine(dir, "a_bk2.txt")));
			// Backing up a file that no longer exists still returns true.
			Assert.True(common_file.file_backup(path, b_para));
		}

		[Fact]
		public void backup_names_follow_the_place_kind()
		{
			string path = Path.Combine(dir, "a.txt");
			bool wait_flg = false;
			File.WriteAllText(path, "1");
			// The extension place appends "_old" to the whole name, a.txt_old, and without
			// generations a second backup overwrites the first.
			Assert.True(common_file.file_backup(path, (int)common_file.Backup_Param.add_place_kind.extension, "_old", false, 0, false, ref wait_flg));
			File.WriteAllText(path, "2");
			Assert.True(common_file.file_backup(path, (int)common_file.Backup_Param.add_place_kind.extension, "_old", false, 0, false, ref wait_flg));
			Assert.Equal("2", File.ReadAllText(path + "_old"));
			File.WriteAllText(path, "3");
			Assert.True(common_file.file_backup(path, (int)common_file.Backup_Param.add_place_kind.file_name_flont, "_old", false, 0, false, ref wait_flg));
			// The front place puts the added text before the name, giving _olda.txt.
			Assert.Equal("3", File.ReadAllText(Path.Combine(dir, "_olda.txt")));

			// Without a place, or without generation room, the file is only deleted.
			File.WriteAllText(path, "4");
			Assert.True(common_file.file_backup(path, (int)common_file.Backup_Param.add_place_kind.non, "_old", true, 2, true, ref wait_flg));
			Assert.False(File.Exists(path));
			// The two files left are the earlier backups, a.txt_old and _olda.txt.
			Assert.Equal(2, Directory.GetFiles(dir).Length);
		}

		[Fact]
		public void empty_folders_are_removed()
		{
			Directory.CreateDirectory(Path.Combine(dir, "a", "b"));
			make_file("c/keep.txt", "k");
			Directory.CreateDirectory(Path.Combine(dir, "c", "d"));

			// Three folders go: a/b, then a once it is empty, and c/d; c keeps its file, and dir
			// itself stays.
			Assert.Equal(3, common_file.empty_dir_delete_all(dir, false, true));
			Assert.False(Directory.Exists(Path.Combine(dir, "a")));
			Assert.False(Directory.Exists(Path.Combine(dir, "c", "d")));
			Assert.True(File.Exists(Path.Combine(dir, "c", "keep.txt")));
			// A missing folder removes nothing and returns 0.
			Assert.Equal(0, common_file.empty_dir_delete_all(Path.Combine(dir, "missing"), true, true));
			// Folder c still holds keep.txt, and dir_del throws an IOException for it.
			Assert.ThrowsAny<IOException>(() => common_file.dir_del(new DirectoryInfo(Path.Combine(dir, "c")), true));
		}

		[Fact]
		public void paths_are_opened_or_run()
		{
			// Open the X display now: under Mono it fails when a child exits while the first control opens it
			new TextBox().Dispose();
			string output = Path.Combine(dir, "out.txt");
			// The script appends its first argument as one line to out.txt, so every run leaves a
			// line.
			string script = make_file("run.sh", "#!/bin/sh\necho \"$1\" >> \"" + output + "\"\n");
			Process.Start("chmod", "+x \"" + script + "\"").WaitForExit();

			// Spaces around the command do not stop it from running with the argument "one".
			Assert.True(common_file.command_exec(" " + script + " ", "one"));
			// Runs the script with no argument, which writes an empty line; the empty entry and
			// the missing path do not make the call throw.
			common_file.execute_proc(new List<string>() { script, string.Empty, Path.Combine(dir, "missing") }, (int)common_file.msg_disp_kind.non, false);
			// The runs finish on their own, so the test polls for up to about five seconds, 50 ×
			// 100 ms, until two lines exist.
			for (int i = 0; i < 50 && (!File.Exists(output) || File.ReadAllLines(output).Length < 2); i++)
			{
				Thread.Sleep(100);
			}
			string[] lines = File.ReadAllLines(output);
			// The two runs may finish in either order, so the lines are sorted before comparing.
			Array.Sort(lines);
			Assert.Equal(new string[] { "", "one" }, lines);
		}

		[Fact]
		public void text_file_is_shown_in_a_text_box()
		{
			TextBox t_box = new TextBox();
			string path = make_file("a.txt", "日本語\nline");
			// With a null encoding the file's encoding is detected, and the Japanese text
			// survives.
			Assert.True(common_file.textBox_file_print(path, null, t_box));
			Assert.Equal("日本語\nline", t_box.Text);
			// A missing file still returns true and leaves the box empty.
			Assert.True(common_file.textBox_file_print(Path.Combine(dir, "missing"), Encoding.UTF8, t_box));
			Assert.Equal(string.Empty, t_box.Text);
		}
	}
}
