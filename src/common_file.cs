/*
 * Static file-system helpers for a Windows Forms tool: counting entries under paths with progress
 * and cancellation, checking names for characters Windows rejects, formatting sizes, guessing a
 * text file's encoding, and renaming, copying, moving, backing up, deleting and opening paths.
 * Most operations catch their own exceptions, show a MessageBox and return false, while
 * UnauthorizedAccessException is usually rethrown to the caller. Deletion and execution share one
 * pattern: a path that no longer exists may be looked up on other drives through
 * file_Tracking_proc, and a msg_disp_kind level per path decides which dialogs appear. Encodings
 * are resolved through two parallel lists whose indexes must line up.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using Microsoft.VisualBasic.FileIO;
using System.ComponentModel;
using System.Threading;

namespace DuplicateFileMerge
{
    /// <summary>
    /// Every member is static except dir_info_copy, which is an instance method; the lists and
    /// arrays below are shared by all callers.
    /// </summary>
    class common_file
    {
        /// <summary>
        /// Characters checked by the name functions; position i is tested with bit 1 &lt;&lt; i, so
        /// this order must match file_name_unsupported_bit (slash at index 0 is 0x0001, vertical
        /// bar at index 7 is 0x0080).
        /// </summary>
        public static char[] win_ng_chr = { '/', ':', '*', '"', '?', '<', '>', '|' };

        /// <summary>
        /// Flags used both to exclude characters from a check (with_out_bit / out_bit) and to
        /// report the ones found (err_bit); bit_all covers all eight, so passing it as the
        /// exclusion mask skips every test.
        /// </summary>
        public enum file_name_unsupported_bit
        {
            bit_non = 0x0000,
            bit_slash = 0x0001,
            bit_colon = 0x0002,
            bit_asterisk = 0x0004,
            bit_double_quotation = 0x0008,
            bit_question = 0x0010,
            bit_less = 0x0020,
            bit_greater = 0x0040,
            bit_vertical_bar = 0x0080,
            bit_all = 0x00ff
        }

        /// <summary>
        /// Levels are compared with &gt;=, so each level includes the behaviour of those below it:
        /// err_only and up show error summaries, all_nomal and up also ask for confirmation and
        /// list paths that do not exist, and all_ather only changes which of those lists a path
        /// goes into.
        /// </summary>
        public enum msg_disp_kind
        {
            non = 0,
            err_only = 1,
            all_nomal = 2,
            all_ather = 3
        }

        /// <summary>
        /// ファイルサイズ単位の定義
        /// </summary>
        public static string[] Unit_of_File_Size_str = { "B", "KB", "MB", "GB", "TB" };

        /// <summary>
        /// ファイルサイズ単位の定義
        /// </summary>
        /// <remarks>
        /// ディスク容量表示では1000 だが、ソフトウェアでは 1024 が適切
        /// </remarks>
        public enum Unit_of_FileSize
        {
            /// <summary>
            /// Each value equals both the index into Unit_of_File_Size_str and the power of
            /// Kilo_Size that the unit stands for, e.g. G_Byte = 3 means 1024^3 bytes.
            /// </summary>
            Byte = 0,
            K_Byte = 1,
            M_Byte = 2,
            G_Byte = 3,
            T_Byte = 4
        };

        /// <summary>
        /// Multiplier per unit step used by unit_size_to_filesize; filesize_str uses literal 1024
        /// values and does not read this field.
        /// </summary>
        public static int Kilo_Size = 1024;

        /// <summary>
        /// ファイル数のカウントアップ処理
        /// </summary>
        /// <param name="path_list"></param>
        /// <param name="sub_count_flg"></param>
        /// <returns></returns>
        public static int file_count_proc(List<string> path_list, bool sub_count_flg)
        {
            // Passes a null callback, and the chain below passes no BackgroundWorker, so this path
            // never reports progress or checks for cancellation.
            return file_count_proc(path_list, sub_count_flg, null);
        }

        /// <summary>
        /// ファイル数のカウントアップ処理
        /// </summary>
        /// <param name="path_list"></param>
        /// <param name="sub_count_flg"></param>
        /// <returns></returns>
        public static int file_count_proc(List<string> path_list, bool sub_count_flg, common_form.SetProgressBar1Callback callback)
        {
            // No BackgroundWorker is given, so cancellation is never polled on this path.
            return file_count_proc(null, null, path_list, sub_count_flg, callback);
        }

        /// <summary>
        /// ファイル数のカウントアップ処理
        /// </summary>
        /// <param name="path_list"></param>
        /// <param name="sub_count_flg"></param>
        /// <returns></returns>
        public static int file_count_proc(BackgroundWorker bgWorker, DoWorkEventArgs e, List<string> path_list, bool sub_count_flg, common_form.SetProgressBar1Callback callback)
        {
            // Sums the per-path counts; each path gets its own top-level call, so a progress
            // callback restarts from position 1 for every path in the list.
            int all_file_cnt = 0;

            foreach (string tmp_path in path_list)
            {
                all_file_cnt += file_count_proc(bgWorker, e, tmp_path, sub_count_flg, callback);
            }

            return all_file_cnt;
        }

        /// <summary>
        /// ファイル数のカウントアップ処理
        /// </summary>
        /// <param name="path"></param>
        /// <param name="sub_count_flg"></param>
        /// <returns></returns>
        public static int file_count_proc(string path, bool sub_count_flg)
        {
            // fast_flg true marks this as the top-level call, the only level that reports
            // progress.
            return file_count_main_proc(null, null, path, sub_count_flg, null, true);
        }

        /// <summary>
        /// ファイル数のカウントアップ処理
        /// </summary>
        /// <param name="path"></param>
        /// <param name="sub_count_flg"></param>
        /// <returns></returns>
        public static int file_count_proc(string path, bool sub_count_flg, common_form.SetProgressBar1Callback callback)
        {
            return file_count_main_proc(null, null, path, sub_count_flg, callback, true);
        }

        public static int file_count_proc(BackgroundWorker bgWorker, DoWorkEventArgs e, string path, bool sub_count_flg, common_form.SetProgressBar1Callback callback)
        {
            // Entry point for background work: when bgWorker is set, cancellation is polled before
            // each directory entry.
            return file_count_main_proc(bgWorker, e, path, sub_count_flg, callback, true);
        }

        /// <summary>
        /// ファイル数をカウントアップする
        /// </summary>
        /// <param name="path"></param>
        /// <param name="sub_count_flg"></param>
        /// <returns></returns>
        private static int file_count_main_proc(BackgroundWorker bgWorker, DoWorkEventArgs e, string path, bool sub_count_flg, common_form.SetProgressBar1Callback callback, bool fast_flg)
        {
            // Counts every file and directory entry below path, with directories counted as
            // entries themselves, or returns 1 when path is a file. Example: a folder holding
            // a.txt, b.txt and sub, with sub holding two files, gives 3 entries plus 2 from sub =
            // 5 when sub_count_flg is true, or 3 when it is false.
            int file_cnt = 0;

            if (File.Exists(path))
            {
                return 1;
            }
            else
            {
                int all_cnt = 0;
                int pos_cnt = 0;
                string[] entries;
                try
                {
                    entries = System.IO.Directory.GetFileSystemEntries(path, "*");
                }
                catch
                {
                    // GetFileSystemEntries throws for a directory that does not exist or cannot be
                    // read; such a path is counted as one entry instead of failing the whole
                    // count.
                    return 1;
                }
                file_cnt = entries.Length;
                // The callback's maximum is the entry count plus one while positions run from 1 to
                // the entry count, e.g. 4 entries report positions 1 to 4 out of 5.
                all_cnt = file_cnt + 1;
                if (sub_count_flg)
                {
                    foreach (string entry in entries)
                    {
                        if (bgWorker != null)
                        {
                            // Cancellation sets e.Cancel and returns 0 from the current level;
                            // enclosing levels only notice at their next entry, so the value
                            // reaching the caller after cancellation is not a full count.
                            if (bgWorker.CancellationPending)
                            {
                                e.Cancel = true;
                                return 0;
                            }
                        }
                        // fast_flg is true only in the top-level call and recursion passes false,
                        // so progress follows the immediate entries of the starting directory, not
                        // nested ones.
                        if (fast_flg && callback != null)
                        {
                            callback(new common_form.ProgressBar_info(0, all_cnt, ++pos_cnt));
                        }
                        // Only directories recurse; files were already counted through
                        // entries.Length.
                        if( System.IO.Directory.Exists( entry ) == true )
                        {
                            file_cnt += file_count_main_proc(bgWorker, e, entry, sub_count_flg, callback, false);
                        }
                    }
                }
            }

            return file_cnt;
        }

        /// <summary>
        /// Windowsでファイル名に使用できない文字列が含まれているかをチェックする
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool file_name_unsupported_check(string str, int with_out_bit, ref int err_bit)
        {
            // Tests str for each character in win_ng_chr unless its bit is in with_out_bit, OR-ing
            // each found bit into err_bit. err_bit is never cleared here, so bits already set by
            // the caller also make the result false. Example: "a:b?" with with_out_bit 0x0010
            // skips '?', finds ':' and returns false with err_bit 0x0002.
            int bit = ((int)common_file.file_name_unsupported_bit.bit_slash);

            for (int i = 0; i < common_file.win_ng_chr.Length; i++)
            {
                // A skipped character still shifts the bit so that later indexes keep their
                // matching flag.
                if (bit == (with_out_bit & bit)) {
                    bit = bit << 1;
                    continue;
                }

                int ret = str.IndexOf(common_file.win_ng_chr[i]);

                if (-1 != ret)
                {
                    err_bit |= bit;
                }

                bit = bit << 1;
            }

            if (err_bit > 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Windowsでファイル名に使用できない文字のメッセージ文を作成
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string file_name_unsupported_str_make(string header_str, int out_bit, int err_bit)
        {
            // Builds a two-part message: the first brace list names every character not excluded
            // by out_bit, and a second list, added only when some found bit is among them, names
            // the characters found. Example: out_bit 0 and err_bit 0x0002 list all eight
            // characters, then a second list holding only ':'.
            string win_title = header_str + "Windowsでファイル名に使用できない文字列が含まれています。\n\t未サポートの文字：{ ";
            string win_err_title = string.Empty;
            bool first_flg = true;
            bool first_err_flg = true;
            int bit = ((int)common_file.file_name_unsupported_bit.bit_slash);

            foreach (char ch in common_file.win_ng_chr)
            {
                if (bit == (out_bit & bit))
                {
                    bit = bit << 1;
                    continue;
                }

                if (!first_flg)
                {
                    win_title += ", ";
                }
                win_title = win_title + "'" + ch + "'";

                first_flg = false;

                // Bits set in both err_bit and out_bit are never listed, because excluded
                // characters are skipped before this test.
                if (bit == (err_bit & bit))
                {
                    if (first_err_flg)
                    {
                        win_err_title += "\n\t含まれる文字：{ ";
                    }
                    else
                    {
                        win_err_title += ", ";
                    }

                    win_err_title = win_err_title + "'" + ch + "'";

                    first_err_flg = false;
                }

                bit = bit << 1;
            }

            win_title = win_title + " }";

            // The closing brace of the found list is added here, and only when at least one found
            // character was written.
            if (win_err_title != string.Empty)
            {
                win_title = win_title + win_err_title + " }";
            }

            return win_title;
        }

        public static long unit_size_to_filesize(int size, string unit)
        {
            // Multiplies size by Kilo_Size raised to the index of unit in Unit_of_File_Size_str;
            // matching is exact and case-sensitive, and an unknown unit yields 0. Example: size 5
            // with "MB" finds index 2 and gives 5 × 1024² = 5,242,880.
            long unit_size = 0L;

            for (int i = 0; i < common_file.Unit_of_File_Size_str.Length; i++)
            {
                if (common_file.Unit_of_File_Size_str[i].Equals(unit))
                {
                    // The power is cast to long before the multiply, so the product is computed in
                    // 64 bits; 5 with "TB" gives 5,497,558,138,880.
                    unit_size = size * (long)Math.Pow(common_file.Kilo_Size, i);
                    break;
                }
            }

            return unit_size;
        }

        /// <summary>
        /// ファイルサイズの見やすい表現を生成する
        /// </summary>
        /// <param name="size"></param>
        /// <returns></returns>
        public static string filesize_str(string size)
        {
            // Empty text, or text that long.Parse rejects, gives an empty string instead of an
            // error; valid numbers are formatted by the long overload.
            if (size == string.Empty)
            {
                return string.Empty;
            }

            long size_tmp;

            try
            {
                size_tmp = long.Parse(size);
            }
            catch
            {
                return string.Empty;
            }
            return filesize_str(size_tmp);
        }

        /// <summary>
        /// ファイルサイズの見やすい表現を生成する
        /// </summary>
        /// <param name="size"></param>
        /// <returns></returns>
        public static string filesize_str(long size)
        {
            // Picks the unit by strict thresholds: above 1 GiB shows GB with two decimals, above
            // 10 MiB whole MB, above 10 KiB whole KB, otherwise raw bytes. Example: 5,000,000 is
            // not above 10,485,760 but is above 10,240, so it prints 4882 KB through integer
            // division.
            string str_size = string.Empty;
            int size_int = 0;
            float size_float = 0f;

            // The product is computed as an int (1,073,741,824) and compared with the long;
            // exactly 1 GiB is not above it and falls through to the MB branch as 1024 MB.
            if (1024 * 1024 * 1024 < size)
            {
                size_float = size / (1024f * 1024 * 1024);
                str_size = size_float.ToString("f2") + " GB";
            }
            else
            {
                // The MB and KB branches truncate, so 10 MiB plus one byte shows as 10 MB.
                if (10 * 1024 * 1024 < size)
                {
                    size_int = (int)(size / (1024 * 1024));
                    str_size = size_int.ToString() + " MB";
                }
                else
                {
                    if (10 * 1024 < size)
                    {
                        size_int = (int)(size / (1024));
                        str_size = size_int.ToString() + " KB";
                    }
                    else
                    {
                        // Two spaces give the byte suffix the same width as the two-letter units;
                        // zero and negative sizes also land here.
                        str_size = size.ToString() + "  B";
                    }
                }
            }

            return str_size;
        }

        /// <summary>
        /// ファイルサイズを取得する
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string file_size_get(string path)
        {
            // Returns the length as decimal text, or an empty string when path is not a file, the
            // lookup failed, or the file is empty: file_info_get leaves file_size at 0 for a path
            // that is not a file, and the > 0 test turns that into an empty result.
            DateTime stFileTime = DateTime.MinValue;

            long file_size = 0;
            string file_size_str = string.Empty;

            bool ret_flg = common_file.file_info_get(path, ref file_size, ref stFileTime);

            if (ret_flg && file_size > 0)
            {
                file_size_str = file_size.ToString();
            }

            return file_size_str;
        }

        /// <summary>
        /// Fills size and last-write time only when path is an existing file; for any other path it
        /// still returns true and leaves both ref values as they were. An exception shows an
        /// access-error dialog and returns false.
        /// </summary>
        public static bool file_info_get(string path, ref long size, ref DateTime time)
        {
            try
            {
                if (System.IO.File.Exists(path))
                {
                    System.IO.FileInfo fileInfo = new System.IO.FileInfo(path);

                    size = fileInfo.Length;
                    time = fileInfo.LastWriteTime;

                    fileInfo = null;
                }
            }
            catch
            {
                MessageBox.Show("「" + path + "」へのアクセスに失敗しました。", "ファイルアクセスエラー", MessageBoxButtons.OK);

                return false;
            }

            return true;
        }

        /// <summary>
        /// ファイルサイズと更新日時の取得
        /// </summary>
        /// <param name="path"></param>
        /// <param name="size"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        public static bool size_and_time_get(string path, ref string size, ref DateTime time, bool disp_flg)
        {
            // Like file_info_get but also accepts directories: a file sets its byte length as
            // text, a directory sets only its time and an empty size, and a path that is neither
            // returns true with the ref values untouched. disp_flg only controls the failure
            // dialog; an exception returns false either way.
            try
            {
                if (System.IO.File.Exists(path))
                {
                    System.IO.FileInfo fileInfo = new System.IO.FileInfo(path);
                    size = fileInfo.Length.ToString();
                    time = fileInfo.LastWriteTime;
                    fileInfo = null;
                }
                else if (System.IO.Directory.Exists(path))
                {
                    System.IO.DirectoryInfo directoryInfo = new System.IO.DirectoryInfo(path);
                    time = directoryInfo.LastWriteTime;
                    size = string.Empty;
                    directoryInfo = null;
                }
            }
            catch
            {
                if (disp_flg)
                {
                    MessageBox.Show("「" + path + "」にアクセスできませんでした。", "ファイルアクセスエラー", MessageBoxButtons.OK);
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// ファイルのエンコード種類を取得する（指定なしの場合は端末のデフォルト）
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static Encoding get_file_encode_default(string path)
        {
            // Falls back to Encoding.Default whenever detection gives null, which covers a path
            // that is not a file and content the heuristics cannot decide.
            Encoding encode = common_file.get_file_encode(path);
            if (encode == null)
            {
                encode = Encoding.Default;
            }

            return encode;
        }

        /// <summary>
        /// ファイルのエンコード種類を取得する（指定なしの場合はnull）
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static Encoding get_file_encode(string path)
        {
            // Reads the whole file into memory, checks for a byte-order mark first and only then
            // runs the content heuristics in GetEncode; a path that is not a file gives null.
            // Exceptions from ReadAllBytes are not caught here and reach the caller.
            if (!File.Exists(path))
            {
                return null;
            }

            Encoding encode = null;
            byte[] bufferReadAll = File.ReadAllBytes(path);

            encode = DetectEncodingFromBOM(bufferReadAll);

            if (encode == null)
            {
                encode = GetEncode(bufferReadAll);
            }

            bufferReadAll = null;

            return encode;
        }

        private static Encoding DetectEncodingFromBOM(byte[] bytes)
        {
            // Checks the standard byte-order marks and returns null when none matches. The length
            // guards are staged so each test reads only bytes that exist: the two-byte marks need
            // 2 bytes, the UTF-8 mark 3 and the UTF-32 big-endian mark 4.
            if (bytes.Length < 2)
            {
                return null;
            }

            if (bytes[0] == 0xfe && bytes[1] == 0xff)
            {
                return Encoding.BigEndianUnicode;
            } 
            else if (bytes[0] == 0xff && bytes[1] == 0xfe)
            {
                // FF FE starts both UTF-16 and UTF-32 little-endian marks; two following zero
                // bytes select UTF-32, and a 2- or 3-byte file starting FF FE is taken as UTF-16.
                return (4 <= bytes.Length && bytes[2] == 00 && bytes[3] == 00) ? Encoding.UTF32 : Encoding.Unicode;
            }

            if (bytes.Length < 3)
            {
                return null;
            }

            if (bytes[0] == 0xef && bytes[1] == 0xbb && bytes[2] == 0xbf)
            {
                return Encoding.UTF8;
            }

            if (bytes.Length < 4)
            {
                return null;
            }

            // 00 00 FE FF is tested last because it is the only four-byte mark; the big-endian
            // UTF-32 encoding is fetched by name.
            if (bytes[0] == 0x00 && bytes[1] == 0x00 &&
                bytes[2] == 0xfe && bytes[3] == 0xff)
            {
                return Encoding.GetEncoding("utf-32be");
            }

            return null;
        }

        /// <summary>
        /// Escape byte that starts the sequences searched for in GetEncode; it also rules out the
        /// ASCII result.
        /// </summary>
        private const byte ESC = 0x1B;

        private static Encoding GetEncode(byte[] bytes)
        {
            // Guesses an encoding from content in fixed stages, each able to return early: a
            // control-byte scan, a pure 7-bit check, an escape-sequence search, then a contest
            // between Shift-JIS-shaped, EUC-shaped and UTF-8-shaped byte patterns. null means no
            // stage decided.
            int length = bytes.Length;

            byte b1, b2, b3, b4;

            bool isEUCJP = false;
            bool isJIS = false;

            for (int i = 0; i < length; i++)
            {
                b1 = bytes[i];
                // A byte of 0x06 or less, 0x7F or 0xFF sets isEUCJP, which makes the method return
                // null after the scan. A 0x00 followed by a byte of 0x7F or less returns UTF-16
                // little-endian at once, since that pair shape is how ASCII characters look in
                // that encoding; a 0x00 in the last position only sets the flag.
                if (b1 <= 0x06 || b1 == 0x7F || b1 == 0xFF)
                {
                    isEUCJP = true;
                    if (b1 == 0x00 && i < length - 1 && bytes[i + 1] <= 0x7F)
                    {
                        return Encoding.Unicode;
                    }
                }
            }

            if (isEUCJP)
            {
                return null;
            }

            // Data with no ESC byte and no byte of 0x80 or more is reported as ASCII; the first
            // such byte clears isJIS and ends the scan.
            isJIS = true;

            for (int i = 0; i < length; i++)
            {
                b1 = bytes[i];
                if (b1 == ESC || 0x80 <= b1)
                {
                    isJIS = false;
                    break;
                }
            }

            if (isJIS)
            {
                return Encoding.ASCII;
            }

            // Looks for ESC followed by specific byte sequences, each of which returns
            // iso-2022-jp. The loop stops two bytes before the end so b2 and b3 always exist, and
            // the four- and six-byte forms check the remaining length before reading further.
            for (int i = 0; i < length - 2; i++)
            {
                b1 = bytes[i];
                b2 = bytes[i + 1];
                b3 = bytes[i + 2];

                if (b1 == ESC)
                {
                    if (b2 == 0x24 && b3 == 0x40)
                    {
                        return Encoding.GetEncoding("iso-2022-jp");
                    }
                    else if (b2 == 0x24 && b3 == 0x42)
                    {
                        return Encoding.GetEncoding("iso-2022-jp");
                    }
                    else if (b2 == 0x28 && (b3 == 0x42 || b3 == 0x4A))
                    {
                        return Encoding.GetEncoding("iso-2022-jp");
                    }
                    else if (b2 == 0x28 && b3 == 0x49)
                    {
                        return Encoding.GetEncoding("iso-2022-jp");
                    }
                    else
                    {
                        if (i < length - 3)
                        {
                            b4 = bytes[i + 3];
                            if (b2 == 0x24 && b3 == 0x28 && b4 == 0x44)
                            {
                                return Encoding.GetEncoding("iso-2022-jp");
                            }
                            else if (
                                i < length - 5
                                && b2 == 0x26 && b3 == 0x40
                                && b4 == 0x1B && bytes[i + 4] == 0x24 && bytes[i + 5] == 0x42)
                            {
                                return Encoding.GetEncoding("iso-2022-jp");
                            }
                        }
                    }
                }
            }

            // Each counter adds the byte length of every pair or triple matching its pattern and
            // jumps past it, so the three totals are separate passes over the same data, measured
            // in bytes.
            int sjis = 0, euc = 0, utf8 = 0;
            for (int i = 0; i < length - 1; i++)
            {
                b1 = bytes[i];
                b2 = bytes[i + 1];

                // Shift-JIS-shaped pair: a lead byte in 0x81–0x9F or 0xE0–0xFC followed by a trail
                // byte in 0x40–0x7E or 0x80–0xFC.
                if (((0x81 <= b1 && b1 <= 0x9F) || (0xE0 <= b1 && b1 <= 0xFC))
                    && ((0x40 <= b2 && b2 <= 0x7E) || (0x80 <= b2 && b2 <= 0xFC)))
                {
                    sjis += 2;
                    i++;
                }
            }
            for (int i = 0; i < length - 1; i++)
            {
                b1 = bytes[i];
                b2 = bytes[i + 1];

                // EUC-shaped units: two bytes both in 0xA1–0xFE, 0x8E followed by 0xA1–0xDF, or a
                // three-byte unit starting with 0x8F.
                if ((0xA1 <= b1 && b1 <= 0xFE && 0xA1 <= b2 && b2 <= 0xFE) || (b1 == 0x8E && (0xA1 <= b2 && b2 <= 0xDF)))
                {
                    euc += 2;
                    i++;
                }
                else if (i < length - 2)
                {
                    b3 = bytes[i + 2];

                    if ((b1 == 0x8F && (0xA1 <= b2 && b2 <= 0xFE) && (0xA1 <= b3 && b3 <= 0xFE)))
                    {
                        euc += 3;
                        i += 2;
                    }
                }
            }
            for (int i = 0; i < length - 1; i++)
            {
                b1 = bytes[i];
                b2 = bytes[i + 1];

                // UTF-8-shaped units: a 0xC0–0xDF lead with one continuation byte, or a 0xE0–0xEF
                // lead with two; four-byte sequences are not counted.
                if ((0xC0 <= b1 && b1 <= 0xDF) && (0x80 <= b2 && b2 <= 0xBF))
                {
                    utf8 += 2;
                    i++;
                }
                else if (i < length - 2)
                {
                    b3 = bytes[i + 2];

                    if ((0xE0 <= b1 && b1 <= 0xEF) && (0x80 <= b2 && b2 <= 0xBF) && (0x80 <= b3 && b3 <= 0xBF))
                    {
                        utf8 += 3;
                        i += 2;
                    }
                }
            }

            // The winner must beat both other scores strictly; a tie at the top, including all
            // three being zero, returns null. Example: E3 81 82 scores sjis 2 (E3 81 taken as a
            // pair), euc 0 and utf8 3, so UTF-8 is returned.
            if (euc > sjis && euc > utf8)
            {
                return Encoding.GetEncoding("EUC-JP");
            }
            else if (sjis > euc && sjis > utf8)
            {
                // The Shift-JIS score returns Encoding.Default, so the actual code page follows
                // the system default.
                return Encoding.Default;
            }
            else if (utf8 > euc && utf8 > sjis)
            {
                return Encoding.UTF8;
            }

            return null;
        }

        /// <summary>
        /// Display names that pair index for index with encode_code_list; the lookups below
        /// translate between the two lists by position, so an entry added to one must be added at
        /// the same position in the other. The last name, AUTO, pairs with null, which
        /// textBox_file_print treats as detect-on-read.
        /// </summary>
        public static List<string> encode_str_list = new List<string>(new string[] { 
            "default(Shift-JIS)" 
            , "ISO-2022-JP(JIS)" //; JIS X 0208、JIS X 0212、JIS X 0201、JIS新旧文字種が混交した場合
            , "ASCII"            //; 7ビットASCII
            , "BigEndianUnicode(UTF-16)"
            , "Unicode(UTF-16)"
            , "UTF-32"
            , "UTF-32(BigEndian)"
            , "UTF-7"
            , "UTF-8"
            , "EUC"              //; JIS X 0208、JIS X 0212 相当
            , "AUTO"             //; 自動判別
        });

        /// <summary>
        /// Created when the class is first used, so the encodings fetched by name must be available
        /// at that point; the final null is the AUTO slot.
        /// </summary>
        public static List<Encoding> encode_code_list = new List<Encoding>(new Encoding[] { 
            Encoding.Default
            , Encoding.GetEncoding("iso-2022-jp")
            , Encoding.ASCII    
            , Encoding.BigEndianUnicode
            , Encoding.Unicode
            , Encoding.UTF32
            , Encoding.GetEncoding("utf-32be")
            , Encoding.UTF7
            , Encoding.UTF8
            , Encoding.GetEncoding("EUC-JP")
            , null
        });

        public static int get_encode_index(string str)
        {
            // Lenient form: an unknown name maps to index 0 without an exception.
            return get_encode_index(str, false);
        }

        public static int get_encode_index(string str, bool throw_exception)
        {
            // Exact, case-sensitive match on the display name; the Japanese label for automatic
            // detection checked next also maps to the last (AUTO) index. Any other unknown name
            // maps to 0, or throws ArgumentException when throw_exception is set.
            int index = encode_str_list.IndexOf(str);

            if (index < 0)
            {
                if (str.Equals("自動判別"))
                {
                    index = encode_str_list.Count - 1;
                }
                else
                {
                    index = 0;

                    if (throw_exception)
                    {
                        string mes = "encode_ng : " + str;
                        throw new System.ArgumentException(mes, "original");
                    }
                }
            }

            return index;
        }

        public static int get_encode_index(Encoding encode)
        {
            // List.IndexOf compares with Equals, so an equal Encoding is found even when it is not
            // the stored instance, and null matches the AUTO slot. Anything else shows a dialog
            // naming encode.BodyName and falls back to index 0.
            int index = encode_code_list.IndexOf(encode);

            if (index < 0)
            {
                MessageBox.Show("エンコードの取得に失敗しました。（" + encode.BodyName + "）\nデフォルトで処理を行います。", "エンコード取得エラー", MessageBoxButtons.OK);
                index = 0;
            }

            return index;
        }

        public static Encoding get_encode(string str, int index)
        {
            // Non-throwing form: an unknown name shows a dialog instead.
            return get_encode(str, index, false);
        }

        public static Encoding get_encode(string str, int index, bool throw_exception)
        {
            Encoding encode = Encoding.Default;
            int code_index = 0;

            // Only the part of str from index onward is matched, so a caller can pass text with a
            // fixed-length prefix. Example: ("enc=UTF-8", 4) matches "UTF-8" at position 8 and
            // returns Encoding.UTF8; "AUTO" and the Japanese automatic-detection label both return
            // null. Unknown text returns Encoding.Default after a dialog, or throws when
            // throw_exception is set.
            String sub_str = str.Substring(index);

            if (-1 != (code_index = encode_str_list.IndexOf(sub_str)))
            {
                encode = encode_code_list[code_index];
            }
            else
            {
                if (sub_str.Equals("自動判別"))
                {
                    encode = null;
                }
                else
                {
                    if (throw_exception)
                    {
                        string mes = "encode_ng : " + sub_str;
                        throw new System.ArgumentException(mes, "original");
                    }
                    else
                    {
                        MessageBox.Show("エンコードの取得に失敗しました。（" + str + "）\nデフォルトで処理を行います。", "エンコード取得エラー", MessageBoxButtons.OK);
                    }
                }
            }

            return encode;
        }

        public static Encoding get_encode(string str)
        {
            // Matches the whole string, with dialogs instead of exceptions.
            return get_encode(str, 0);
        }

        public static Encoding get_encode(string str, bool throw_exception)
        {
            return get_encode(str, 0, throw_exception);
        }

        public static Encoding get_encode(int index)
        {
            // The range is checked against encode_str_list but the value is read from
            // encode_code_list, which works because both lists have the same length. Index 10
            // returns null (AUTO); an out-of-range index shows a dialog and returns
            // Encoding.Default.
            Encoding encode = Encoding.Default;
            if (encode_str_list.Count > index && index >= 0)
            {
                encode = encode_code_list[index];
            }
            else
            {
                MessageBox.Show("エンコードの取得に失敗しました。（インデックス：" + index.ToString() + "）\nデフォルトで処理を行います。", "エンコード取得エラー", MessageBoxButtons.OK);
            }

            return encode;
        }

        public static string get_encode_str(Encoding encode)
        {
            // Reverse lookup of the display name. null finds the AUTO slot, so encode.ToString in
            // the failure dialog is only reached for a non-null encoding that is not listed, which
            // then yields the first name.
            string encode_str = encode_str_list[0];
            int code_index = 0;

            if (-1 != (code_index = encode_code_list.IndexOf(encode)))
            {
                encode_str = encode_str_list[code_index];
            }
            else
            {
                MessageBox.Show("エンコードの取得に失敗しました。（" + encode.ToString() + "）\nデフォルトで処理を行います。", "エンコード取得エラー", MessageBoxButtons.OK);
            }

            return encode_str;
        }

        public static string get_encode_str(int index)
        {
            // An out-of-range index shows a dialog and returns the first display name.
            string encode_str = encode_str_list[0];
            if (encode_str_list.Count > index && index >= 0)
            {
                encode_str = encode_str_list[index];
            }
            else
            {
                MessageBox.Show("エンコードの取得に失敗しました。（" + index.ToString() + "）\nデフォルトで処理を行います。", "エンコード取得エラー", MessageBoxButtons.OK);
            }

            return encode_str;
        }

        /// <summary>
        /// ファイル名の変更処理
        /// </summary>
        /// <param name="src_path"></param>
        /// <param name="dest_path"></param>
        /// <returns></returns>
        public static bool rename_proc(string src_path, string dest_path, bool disp_flg)
        {
            // Moves a file or directory to dest_path, choosing File.Move or Directory.Move by what
            // src_path currently is. A source that does not exist returns false without a dialog;
            // a failed move shows one only when disp_flg is set. File.Move does not overwrite, so
            // an existing file at dest_path makes the move fail.
            try
            {
                if (File.Exists(src_path))
                {
                    File.Move(src_path, dest_path);
                }
                else if (Directory.Exists(src_path))
                {
                    Directory.Move(src_path, dest_path);
                }
                else
                {
                    return false; // 対象ファイルがない場合はエラー
                }
            }
            catch
            {
                if (disp_flg)
                {
                    MessageBox.Show("ファイル名の変更（" + src_path + " → " + dest_path + "）に失敗しました。", "リネームエラー", MessageBoxButtons.OK);
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// ファイル名の変更（リネーム）処理
        /// </summary>
        /// <param name="src_file"></param>
        /// <param name="dest_file"></param>
        /// <returns></returns>
        public static bool file_rename(string src_file, string dest_file)
        {
            // dmy_wait_flg is a local false, so this overload never waits before deleting an
            // existing destination.
            bool dmy_wait_flg = false;
            return file_rename(src_file, dest_file, false, ref dmy_wait_flg);
        }

        /// <summary>
        /// ファイル名の変更（リネーム）処理
        /// </summary>
        /// <param name="src_file"></param>
        /// <param name="dest_file"></param>
        /// <returns></returns>
        public static bool file_rename(string src_file, string dest_file, bool backup_flg, ref bool wait_flg)
        {
            // trash_flg is fixed to false here, so an existing destination is backed up or deleted
            // but never recycled.
            return file_rename(src_file, dest_file, false, backup_flg, ref wait_flg);
        }

        /// <summary>
        /// ファイル名の変更（リネーム）処理
        /// </summary>
        /// <param name="src_file"></param>
        /// <param name="dest_file"></param>
        /// <returns></returns>
        public static bool file_rename(string src_file, string dest_file, bool trash_flg, bool backup_flg, ref bool wait_flg)
        {
            string err_str = string.Empty;

            // Clears an existing destination first in one of three ways: recycle it (trash_flg),
            // rename it to a backup with common.backup_extension appended and no generations
            // (backup_flg), or delete it. A failed backup stops the rename; the recycle and delete
            // calls report failures through their own dialogs, and File.Move below then fails if
            // the destination is still there.
            if (File.Exists(dest_file))
            {
                if (trash_flg)
                {
                    file_recycler(dest_file);
                }
                else
                {
                    if (backup_flg)
                    {
                        if (!common_file.file_backup(dest_file, (int)Backup_Param.add_place_kind.extension, common.backup_extension, false, 0, false, ref wait_flg))
                            return false;
                    }
                    else
                    {
                        // Polls every 100 ms while wait_flg is true; because it is passed by ref,
                        // another thread clearing the caller's variable ends the wait, and if
                        // nothing clears it this call keeps blocking.
                        while (wait_flg)
                        {
                            System.Threading.Thread.Sleep(100);
                        }
                        common_file.file_delete(dest_file, true);
                    }
                }
            }

            try
            {
                // A move failure is reported through one dialog naming both paths, and the method
                // returns false.
                File.Move(src_file, dest_file);
            }
            catch
            {
                err_str = "ファイルリネーム時にエラーが発生しました。\n「" + src_file + "」→「" + dest_file + "」";
            }

            if (err_str != string.Empty)
            {
                MessageBox.Show(err_str, "ファイルアクセスエラー", MessageBoxButtons.OK);
                return false;
            }

            return true;
        }

        /// <summary>
        /// ファイル削除処理
        /// </summary>
        /// <param name="del_path"></param>
        /// <param name="recycler_flg"></param>
        /// <returns></returns>
        public static bool delete_proc(string del_path, int disp_kind, bool recycler_flg, bool tracking_flg)
        {
            // Wraps one path in a list; per-directory confirmation dialogs are enabled when
            // disp_kind is all_nomal or higher.
            List<string> list_del_path = new List<string>();
            bool ret = false;

            list_del_path.Add(del_path);

            bool del_msg_flg = disp_kind >= (int)msg_disp_kind.all_nomal;
            ret = delete_proc(list_del_path, disp_kind, del_msg_flg, recycler_flg, tracking_flg);

            return ret;
        }

        /// <summary>
        /// ファイル削除処理
        /// </summary>
        /// <param name="del_path"></param>
        /// <returns></returns>
        public static bool delete_proc(List<string> del_path, int disp_kind, bool tracking_flg)
        {
            // Never uses the recycle bin; del_msg_flg follows disp_kind as in the single-path
            // form.
            bool del_msg_flg = (disp_kind >= (int)msg_disp_kind.all_nomal);
            return delete_proc(del_path, disp_kind, del_msg_flg, false, tracking_flg);
        }

        /// <summary>
        /// ファイル削除処理
        /// </summary>
        /// <param name="del_path"></param>
        /// <param name="recycler_flg"></param>
        /// <returns></returns>
        public static bool delete_proc(List<string> del_path, int disp_kind, bool del_msg_flg, bool recycler_flg, bool tracking_flg)
        {
            // Expands one disp_kind into a per-path list with as many entries as del_path, which
            // the main overload indexes in step with the paths.
            List<int> disp_kind_list = new List<int>();
            for (int i = 0; i < del_path.Count; i++)
            {
                disp_kind_list.Add(disp_kind);
            }

            return delete_proc(del_path, disp_kind_list, del_msg_flg, recycler_flg, tracking_flg);
        }

        /// <summary>
        /// ファイル削除処理
        /// </summary>
        /// <param name="del_path"></param>
        /// <param name="disp_kind_list"></param>
        /// <param name="recycler_flg"></param>
        /// <returns></returns>
        public static bool delete_proc(List<string> del_path, List<int> disp_kind_list, bool del_msg_flg, bool recycler_flg, bool tracking_flg)
        {
            // Works in three phases: sort paths into existing ones (check_del_path, with their
            // levels in check_disp_kind) and ones that do not exist, optionally replacing the
            // latter with a single same-named match on another drive; summarise the missing paths
            // and confirm; then delete each entry and report access failures. Returns true when at
            // least one delete reported success, and false when the user declines or nothing is
            // deletable.
            bool ret = false;

            string del_path_str;

            string not_exist_str = string.Empty;
            string str_not_existence = string.Empty;
            string access_err_str = string.Empty;

            bool all_disp = false;
            bool nomal_disp = false;

            List<string> check_del_path = new List<string>();
            List<int> check_disp_kind = new List<int>();

            int i;

            for (i = 0; i < del_path.Count; i++)
            {
                del_path_str = del_path[i];

                // all_disp is set when any path's level is err_only or higher and nomal_disp when
                // any is all_nomal or higher, so one verbose entry turns on the summary and
                // confirmation dialogs for the whole batch.
                if (disp_kind_list[i] >= (int)msg_disp_kind.err_only)
                {
                    all_disp = true;

                    if (disp_kind_list[i] >= (int)msg_disp_kind.all_nomal)
                    {
                        nomal_disp = true;
                    }
                }

                if (!Directory.Exists(del_path_str) && !File.Exists(del_path_str))
                {
                    bool trk_ret_flg = false;
                    if (tracking_flg)
                    {
                        // A replacement found on exactly one other drive is taken without asking
                        // for levels below all_nomal, and after a Yes otherwise. Example:
                        // D:\x\a.txt not existing while E:\x\a.txt exists queues E:\x\a.txt. Two
                        // or more matches are only listed, at all_nomal and up, and the path is
                        // dropped.
                        List<string> trk_ret = file_Tracking_proc(del_path_str);
                        if (trk_ret.Count == 1)
                        {
                            if (disp_kind_list[i] < (int)msg_disp_kind.all_nomal
                                || DialogResult.Yes == MessageBox.Show("「" + del_path_str + "」はありませんが、「"
                                    + trk_ret[0].Substring(0, 1) + "」ドライブに同名ファイルがあります。\nドライブ名が変更された可能性があります。\n「"
                                    + trk_ret[0] + "」を削除しますか？", "実行確認", MessageBoxButtons.YesNo))
                            {
                                check_del_path.Add(trk_ret[0]);
                                check_disp_kind.Add(disp_kind_list[i]);
                                trk_ret_flg = true;
                            }
                        }
                        else if (2 <= trk_ret.Count)
                        {
                            if ((int)msg_disp_kind.all_nomal <= disp_kind_list[i])
                            {
                                string drv_list = string.Empty;
                                for (int j = 0; j < trk_ret.Count; j++)
                                {
                                    drv_list += "\n・" + trk_ret[j];
                                }
                                MessageBox.Show("「" + del_path_str + "」はありませんが、複数のドライブに同名ファイルがあります。\n個別に実行してください。\n\n【見つかったファイル】" + drv_list, "削除エラー", MessageBoxButtons.OK);
                            }
                        }

                        trk_ret.Clear();
                    }

                    // An unresolved path is collected under all_ather or all_nomal in separate
                    // lists; at the non and err_only levels it is dropped silently.
                    if (!trk_ret_flg)
                    {
                        if ((int)msg_disp_kind.all_ather == disp_kind_list[i])
                        {
                            str_not_existence += del_path_str + "\n";
                        }
                        else if ((int)msg_disp_kind.all_nomal == disp_kind_list[i])
                        {
                            not_exist_str += del_path_str + "\n";
                        }
                    }
                }
                else
                {
                    check_del_path.Add(del_path_str);
                    check_disp_kind.Add(disp_kind_list[i]);
                }
            }

            string err_str = string.Empty;

            // The text about paths that do not exist is only built when some path is at all_nomal
            // or higher.
            if (nomal_disp)
            {
                if (string.Empty != str_not_existence)
                {
                    err_str += "以下はファイル内の文字列で、現在の環境では存在していないため実行はできません。パス表記でない可能性があります。\n【対象ファイル】\n"
                             + str_not_existence + "\n";
                }

                if (string.Empty != not_exist_str)
                {
                    err_str += "以下は現在の環境では存在していないため実行はできません。\n【対象ファイル】\n"
                             + not_exist_str + "\n";
                }

                if (string.Empty != access_err_str)
                {
                    err_str += "以下はアクセスできませんでした。環境を確認してください。\n【対象ファイル】\n"
                             + access_err_str + "\n";
                }
            }

            // When that text was built, the user may continue with the remaining deletable paths,
            // or, if none remain, the method stops after a notice. Without that text, an empty
            // deletion list ends the call quietly with false.
            if (string.Empty != err_str)
            {
                if (nomal_disp != false)
                {
                    if (0 < check_del_path.Count)
                    {
                        if (DialogResult.No == MessageBox.Show(err_str + "削除処理を継続しますか？", "削除情報", MessageBoxButtons.YesNo))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        MessageBox.Show(err_str + "削除できるファイルはありません。", "削除エラー", MessageBoxButtons.OK);
                        return false;
                    }
                }
            }
            else if (0 == check_del_path.Count)
            {
                return false;
            }

            string del_str;

            del_str = "以下のファイルを削除します。よろしいですか？\n【対象ファイル】\n";
            for (i = 0; i < check_del_path.Count; i++)
            {
                del_str = del_str + check_del_path[i] + "\n";
            }

            // The list confirmation is skipped entirely when no path is at all_nomal, so quieter
            // levels delete without asking.
            if (!nomal_disp || DialogResult.Yes == MessageBox.Show(del_str, "ファイルの削除", MessageBoxButtons.YesNo))
            {
                FileAttributes attributes;
                bool parent_err_set_flg;

                for (i = 0; i < check_del_path.Count; i++)
                {
                    try
                    {
                        // GetAttributes throws for a path that disappeared since the existence
                        // check; that goes to the catch below like any other failure.
                        attributes = System.IO.File.GetAttributes(check_del_path[i]);
                        if (FileAttributes.Directory == (attributes & FileAttributes.Directory))
                        {
                            del_str = "「";
                            del_str += check_del_path[i];
                            del_str += "」はディレクトリですが、削除しますか？";

                            // Directories get a second, per-directory confirmation when
                            // del_msg_flg is set, on top of the list confirmation above.
                            if (!del_msg_flg || DialogResult.Yes == MessageBox.Show(del_str, "ディレクトリの削除", MessageBoxButtons.YesNo))
                            {
                                //フォルダの削除
                                if (recycler_flg)
                                {
                                    // Recycling goes through the Visual Basic FileSystem API,
                                    // which shows only its error dialogs; success is assumed once
                                    // it returns without throwing.
                                    Microsoft.VisualBasic.FileIO.FileSystem.DeleteDirectory(
                                                        check_del_path[i],
                                                        Microsoft.VisualBasic.FileIO.UIOption.OnlyErrorDialogs,
                                                        Microsoft.VisualBasic.FileIO.RecycleOption.SendToRecycleBin);
                                    ret = true;
                                }
                                else
                                {
                                    // Permanent removal uses DeleteDirectory with this path's own
                                    // level, which decides whether its failure dialog appears.
                                    if (common_file.DeleteDirectory(check_del_path[i], check_disp_kind[i]))
                                    {
                                        ret = true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // file_delete_or_recycler may show its own dialog on failure; an
                            // UnauthorizedAccessException it rethrows lands in the catch below.
                            if (common_file.file_delete_or_recycler(check_del_path[i], recycler_flg))
                            {
                                ret = true;
                            }
                        }
                    }
                    catch
                    {
                        // A failure is not listed when the path contains an earlier path of this
                        // list followed by a backslash, because that earlier directory was
                        // processed first. Example: with C:\a handled before C:\a\b.txt,
                        // GetAttributes on the second path throws but nothing is added to
                        // access_err_str.
                        parent_err_set_flg = false;
                        for (int j = 0; j < i; j++)
                        {
                            if (-1 != (check_del_path[i]).IndexOf(check_del_path[j] + "\\"))
                            {
                                parent_err_set_flg = true;
                                break;
                            }
                        }
                        if (!parent_err_set_flg)
                        {
                            access_err_str += check_del_path[i] + "\n";
                        }
                    }
                }

                // Access failures are shown when any path is at err_only or higher.
                if (all_disp)
                {
                    if (string.Empty != access_err_str)
                    {
                        MessageBox.Show("以下のファイルにアクセスできませんでした。\n【対象ファイル】\n"
                                         + access_err_str, "削除エラー", MessageBoxButtons.OK);
                    }
                }
            }

            check_del_path.Clear();

            return ret;
        }

        /// <summary>
        /// ディレクトリの削除処理
        /// </summary>
        /// <param name="stDirPath"></param>
        /// <returns></returns>
        public static bool DeleteDirectory(string stDirPath, int disp_kind)
        {
            // 指定されたディレクトリのDirectoryInfoオブジェクトの作成
            System.IO.DirectoryInfo hDirectoryInfo = new System.IO.DirectoryInfo(stDirPath);
            // The DirectoryInfo is only a path holder until used, so a directory that does not
            // exist is reported by the overload below.
            return DeleteDirectory(hDirectoryInfo, disp_kind);
        }

        /// <summary>
        /// ディレクトリの削除処理
        /// </summary>
        /// <param name="hDirectoryInfo"></param>
        /// <returns></returns>
        public static bool DeleteDirectory(System.IO.DirectoryInfo hDirectoryInfo, int disp_kind)
        {
            // Clears read-only flags bottom-up so the recursive Delete(true) can remove
            // everything: files here are set to Normal, subdirectories are handled and deleted
            // recursively, then this directory's read-only flag is cleared before deleting it.
            // Results of the recursive calls are ignored; each shows its own dialog, and
            // Delete(true) here then attempts whatever remains of the tree.
            try
            {
                System.IO.FileInfo[] aryFileInfo = hDirectoryInfo.GetFiles();

                foreach (System.IO.FileInfo hFileInfo in aryFileInfo)
                {
                    // IsReadOnlyプロパティがTrue？
                    if ((hFileInfo.Attributes & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly)
                        hFileInfo.Attributes = System.IO.FileAttributes.Normal;

                }
                // サブディレクトリを削除する。再帰を使用。
                System.IO.DirectoryInfo[] aryDirectoryInfo = hDirectoryInfo.GetDirectories();

                foreach (System.IO.DirectoryInfo hDirectoryInfoWk in aryDirectoryInfo)
                {
                    DeleteDirectory(hDirectoryInfoWk, disp_kind);
                }

                // IsReadOnlyプロパティがTrue？
                if ((hDirectoryInfo.Attributes & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly)
                {
                    // Setting Attributes to Directory alone also drops hidden, system and any
                    // other flags on this directory.
                    hDirectoryInfo.Attributes = System.IO.FileAttributes.Directory;
                }

                try
                {
                    // One retry after 100 ms; a second failure reaches the outer catch and returns
                    // false.
                    hDirectoryInfo.Delete(true);
                }
                catch
                {
                    Thread.Sleep(100);
                    hDirectoryInfo.Delete(true);
                }

            }
            catch
            {
                // The dialog appears only at err_only and higher and names the directory being
                // processed, which may be a subdirectory reached through recursion.
                if( disp_kind >= (int)msg_disp_kind.err_only )
                {
                    MessageBox.Show("ディレクトリ削除エラー。「" + hDirectoryInfo.FullName + "」を処理中。", "エラー", MessageBoxButtons.OK);
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// 他のドライブから同じパスのファイルorフォルダを探索する
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static List<string> file_Tracking_proc(string path)
        {
            // Re-roots path on every other logical drive and returns the candidates that exist as
            // a file or directory; A:\, B:\ and the path's own root are never probed. Example:
            // D:\data\x.txt with drives C:\, D:\ and E:\ probes C:\data\x.txt and E:\data\x.txt. A
            // path without a root has an empty root, so each drive root is simply prefixed.
            string first_err_path = string.Empty;
            List<string> tracking_path = new List<string>();

            string root_str = Path.GetPathRoot(path);

            string[] drive_list = Directory.GetLogicalDrives();
            foreach (string tmp_path in drive_list)
            {
                if (tmp_path.Equals("A:\\") || tmp_path.Equals("B:\\") || tmp_path.Equals(root_str))
                {
                    // ルートがAドライブかBドライブ、または検索始点と同一ならば、処理を行わない
                    continue;
                }
                else
                {
                    // 取得したフォルダ名にチェック対象のフォルダ名を合体させた文字列を作る
                    first_err_path = tmp_path + path.Substring(root_str.Length);
                    
                    // ファイルorフォルダの存在を確認
                    if (Directory.Exists(first_err_path) || File.Exists(first_err_path))
                    {
                        tracking_path.Add(first_err_path);
                    }
                }
            }

            return tracking_path;
        }

        /// <summary>
        /// Total number of attempts at copying metadata, not extra retries: with 2, a first failure
        /// asks whether to try again and a second failure shows a final error.
        /// </summary>
        private static int copy_retry_count = 2;
        private static bool file_info_copy(string src_path, string dest_path)
        {
            // Copies timestamps, the access-control list and attributes from src to dest. The
            // destination's read-only flag is cleared first so its times and ACL can be written,
            // and the source's attributes, which may include read-only, are applied last for the
            // same reason. UnauthorizedAccessException is rethrown untouched; other errors ask
            // OK/Cancel to retry until the attempts run out.
            bool ret = false;

            for (int retry_count = 0; retry_count < copy_retry_count; retry_count++)
            {

                System.IO.FileInfo src_file_info = new FileInfo(src_path);
                System.IO.FileInfo dest_file_info = new FileInfo(dest_path);

                FileAttributes attributes = src_file_info.Attributes;

                try
                {
                    dest_file_info.Refresh();

                    dest_file_info.Attributes = dest_file_info.Attributes & ~FileAttributes.ReadOnly;
                    dest_file_info.CreationTime = src_file_info.CreationTime;
                    dest_file_info.LastAccessTime = src_file_info.LastAccessTime;
                    dest_file_info.LastWriteTime = src_file_info.LastWriteTime;
                    dest_file_info.SetAccessControl(src_file_info.GetAccessControl());

                        dest_file_info.Attributes = attributes;

                    ret = true;
                }
                catch (System.UnauthorizedAccessException)
                {
                    throw;
                }
                catch (System.Exception E)
                {
                    if ((retry_count + 1) >= copy_retry_count)
                    {
                        string err_str = "「"+ src_path + "」のファイル属性のコピーに失敗しました。(" + E.Message + ")";
                        MessageBox.Show(err_str, "ファイルコピー（属性コピー）エラー", MessageBoxButtons.OK);
                        return false;
                    }

                    string check_str = "「"+ src_path + "」のファイル属性のコピーに失敗しました。(" + E.Message + ")\n再実行しますか？";
                    if (DialogResult.Cancel == MessageBox.Show(check_str, "ファイルコピー（属性コピー）エラー", MessageBoxButtons.OKCancel))
                    {
                        return false;
                    }

                    continue;
                }
                // break leaves the loop after success; continue after a retry request starts a
                // fresh attempt with new FileInfo objects.
                break;
            }

            return ret;
        }

        private bool dir_info_copy(string src_path, string dest_path)
        {
            // Same retry pattern as file_info_copy for directories, copying times and the ACL but
            // not attributes. It is declared without static, so it can only be called through an
            // instance of common_file.
            bool ret = false;

            for (int retry_count = 0; retry_count < copy_retry_count; retry_count++)
            {

                System.IO.DirectoryInfo src_file_info = new DirectoryInfo(src_path);
                System.IO.DirectoryInfo dest_file_info = new DirectoryInfo(dest_path);

                try
                {
                    dest_file_info.Refresh();

                    dest_file_info.LastAccessTime = src_file_info.LastAccessTime;
                    dest_file_info.LastWriteTime = src_file_info.LastWriteTime;
                    dest_file_info.CreationTime = src_file_info.CreationTime;
                    dest_file_info.SetAccessControl(src_file_info.GetAccessControl());

                    ret = true;
                }
                catch (System.UnauthorizedAccessException)
                {
                    throw;
                }
                catch (System.Exception E)
                {
                    if ((retry_count + 1) >= copy_retry_count)
                    {
                        string err_str = "「"+ src_path + "」のディレクトリ属性のコピーに失敗しました。(" + E.Message + ")";
                        MessageBox.Show(err_str, "ディレクトリコピー（属性コピー）エラー", MessageBoxButtons.OK);
                        return false;
                    }

                    string check_str = "「"+ src_path + "」のディレクトリ属性のコピーに失敗しました。(" + E.Message + ")\n再実行しますか？";
                    if (DialogResult.Cancel == MessageBox.Show(check_str, "ディレクトリコピー（属性コピー）エラー", MessageBoxButtons.OKCancel))
                    {
                        return false;
                    }

                    continue;
                }
                break;
            }

            return ret;
        }

        public static bool file_and_info_copy(string src_path, string dest_path, bool parent_make_flg)
        {
            // Copies the file and then its metadata; the result is that of file_info_copy.
            // File.Copy is called without overwrite, so an existing destination fails with a
            // dialog and false, and a source that is not a file gets its own dialog. The parent
            // directory is created first when parent_make_flg is set.
            bool ret = false;

            if (File.Exists(src_path) == true)
            {
                try
                {
                    if (parent_make_flg && !parent_dir_make(dest_path))
                    {
                        return false;
                    }

                    File.Copy(src_path, dest_path);
                }
                catch (System.UnauthorizedAccessException)
                {
                    throw;
                }
                catch (System.Exception E)
                {
                    string err_str = "「"+ src_path + "」のファイルのコピーに失敗しました。(" + E.Message + ")";
                    MessageBox.Show(err_str, "ファイルコピー（属性コピー）エラー", MessageBoxButtons.OK);
                    return false;
                }
                ret = file_info_copy(src_path, dest_path);
            }
            else
            {
                string err_str = "コピー元のファイル「" + src_path + "」が存在しません。";
                MessageBox.Show(err_str, "ファイルコピーエラー", MessageBoxButtons.OK);
                return false;
            }

            return ret;
        }

        public static bool file_move_and_info_copy(string src_path, string dest_path, bool parent_make_flg)
        {
            // Performs a move as copy then delete, so the destination carries the source's
            // timestamps and ACL. ret becomes true once the copy succeeded, whatever file_delete
            // returns; a failed delete leaves both files and shows file_delete's own dialog.
            bool ret = false;

            try
            {
                if (file_and_info_copy(src_path, dest_path, parent_make_flg))
                {
                    file_delete(src_path, true);
                    ret = true;
                }
            }
            catch (System.UnauthorizedAccessException)
            {
                throw;
            }
            catch (System.Exception E)
            {
                string err_str = "「"+ src_path + "」のファイルの移動に失敗しました。\n(" + E.Message + ")";
                MessageBox.Show(err_str, "ファイル移動エラー", MessageBoxButtons.OK);
                return false;
            }

            return ret;
        }

        public static bool parent_dir_make(string path)
        {
            // Creates the missing ancestors of path: recursion climbs until a parent exists, then
            // each level is created on the way back. Example: for C:\x\y\z.txt with only C:\
            // present, C:\x is created, then C:\x\y. Any exception returns false, and a parent
            // that already exists returns true with no change.
            try
            {
                System.IO.DirectoryInfo parent_info = System.IO.Directory.GetParent(path);
                if (!parent_info.Exists)
                {
                    parent_dir_make(parent_info.FullName);
                    parent_info.Create();
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        public static bool file_delete_or_recycler(string path, bool recycler_flg)
        {
            // Returns false without any dialog when path is not an existing file, directories
            // included; otherwise the result of recycling or forced deletion.
            bool ret = false;

            if (System.IO.File.Exists(path))
            {
                if (recycler_flg)
                {
                    ret = file_recycler(path);
                }
                else
                {
                    ret = file_delete(path, true);
                }
            }

            return ret;
        }

        public static bool file_delete(string path, bool forced_flg)
        {
            // forced_flg clears only the read-only attribute before deleting.
            // UnauthorizedAccessException is rethrown to the caller; any other failure shows a
            // dialog and returns false.
            bool ret = false;

            try
            {
                if (forced_flg)
                {
                    System.IO.FileInfo fileInfo = new System.IO.FileInfo(path);
                    fileInfo.Attributes = fileInfo.Attributes & ~FileAttributes.ReadOnly;
                    fileInfo = null;
                }

                System.IO.File.Delete(path);
                ret = true;
            }
            catch (System.UnauthorizedAccessException)
            {
                throw;
            }
            catch (System.Exception E)
            {
                string check_str = "「" + path + "」を削除することができませんでした。\n" + E.Message;
                MessageBox.Show(check_str, "ファイル削除エラー", MessageBoxButtons.OK);
            }

            return ret;
        }

        public static bool file_recycler(string path)
        {
            // Sends the file to the recycle bin through the Visual Basic FileSystem API, which
            // shows only its error dialogs; UnauthorizedAccessException is rethrown, and any other
            // failure shows a dialog and returns false.
            bool ret = false;

            try
            {
                Microsoft.VisualBasic.FileIO.FileSystem.DeleteFile(path,
                    Microsoft.VisualBasic.FileIO.UIOption.OnlyErrorDialogs,
                    Microsoft.VisualBasic.FileIO.RecycleOption.SendToRecycleBin);
                ret = true;
            }
            catch (System.UnauthorizedAccessException)
            {
                throw;
            }
            catch (System.Exception E)
            {
                string check_str = "「" + path + "」をごみ箱に移動することができませんでした。\n" + E.Message;
                MessageBox.Show(check_str, "ごみ箱移動エラー", MessageBoxButtons.OK);
                return false;
            }
            return ret;
        }

        public class Backup_Param
        {
            public enum add_place_kind
            {
                non = 0,
                extension,
                file_name_flont,
                file_name_rear
            }

            /// <summary>
            /// Holds an add_place_kind value as an int, matched by filename_str_add against the
            /// enum's values.
            /// </summary>
            public int add_str_place;
            public string add_str;
            public bool genaration_flg;
            /// <summary>
            /// Highest generation number; numbered backups use slots 0 through this value.
            /// </summary>
            public int max_generation_count;
            /// <summary>
            /// When set, the numbered slots are reused in rotation instead of the backup failing
            /// once all are taken.
            /// </summary>
            public bool generation_rool_flg;
        }

        public static bool file_backup(string path, Backup_Param b_para)
        {
            // Uses a local false wait flag, so this form never waits before the final rename.
            bool dmy_wait_flg = false;
            return common_file.file_backup(path, b_para.add_str_place, b_para.add_str, b_para.genaration_flg, b_para.max_generation_count, b_para.generation_rool_flg, ref dmy_wait_flg);
        }

        public static bool file_backup(string path, int add_place, string add_str, bool generation_flg, int max_generation_count, bool generation_rool_flg, ref bool wait_flg)
        {
            // Renames path to a backup name from filename_str_add after making room there: without
            // generations an old backup is deleted, with generations it is shifted into the first
            // free numbered slot from 0 to max_generation_count. A source that is not a file needs
            // no backup and returns true; any failure returns false, and
            // UnauthorizedAccessException is rethrown.
            if(!File.Exists(path))
            {
                return true;
            }

            string bkup_path = common_file.filename_str_add(path, add_place, add_str);

            try
            {
                // Nothing needs shifting when the plain backup name is free; an empty backup name,
                // from an empty add_str or an unknown placement, goes through the branch below
                // instead.
                if ( (bkup_path != string.Empty) && !File.Exists(bkup_path) )
                {
                    // バックアップ先が存在しない場合は何もしない
                }
                else
                {
                    int file_no = 0;

                    // Generation numbering needs generation_flg and a positive maximum; otherwise
                    // the old backup is simply deleted.
                    if (generation_flg && 0 < max_generation_count)
                    {
                        // バックアップ先が存在する場合
                        int keta = 0;
                        // keta is the digit count for max_generation_count, the smallest i with
                        // max < 10^i. Example: max 5 gives 1 digit ("d1"); max 10 gives 2 digits,
                        // so slots are named 00 to 10.
                        for (int i = 1; ; i++)
                        {
                            double tmp = Math.Pow(10, i);
                            if (max_generation_count < tmp)
                            {
                                keta = i;
                                break;
                            }
                        }

                        string n_str = "d" + keta.ToString();
                        string bkup_path_tmp = string.Empty;

                        // バックアップの空き容量を確認
                        do
                        {
                            // Finds the lowest free number from 0 up to the maximum. Example with
                            // add_str ".bak", extension placement and max 3: for a.txt the slots
                            // are a.txt.bak0 to a.txt.bak3, and if bak0 and bak1 exist, file_no
                            // stops at 2.
                            bkup_path_tmp = common_file.filename_str_add(path, add_place, add_str + file_no.ToString(n_str));
                            if (!File.Exists(bkup_path_tmp))
                            {
                                break;
                            }
                            file_no++;
                        } while (file_no <= max_generation_count);

                        // With every slot taken, file_no ends at max + 1; rotation then reuses
                        // slot 0 after deleting it, and without rotation the backup fails with a
                        // dialog.
                        if (file_no > max_generation_count)
                        {
                            if (generation_rool_flg)
                            {
                                // 世代を超えた場合は最古データを削除
                                file_no = 0;
                                bkup_path_tmp = common_file.filename_str_add(path, add_place, add_str + file_no.ToString(n_str));
                                common_file.file_delete(bkup_path_tmp, true);
                            }
                            else
                            {
                                string check_str = "「"+ path + "」ファイルのバックアップ時、世代最大数「" + max_generation_count + "」を超えました。";
                                MessageBox.Show(check_str, "ファイルバックアップエラー", MessageBoxButtons.OK);
                                return false;
                            }
                        }

                        // The current plain backup moves into the chosen slot; when the plain name
                        // is empty, the slot itself becomes the rename target for path.
                        if (bkup_path != string.Empty)
                        {
                            File.Move(bkup_path, bkup_path_tmp);
                        }
                        else
                        {
                            bkup_path = bkup_path_tmp;
                        }

                        // After filling slot n, rotation deletes slot n + 1, wrapping from max to
                        // 0, so a free slot sits just after the newest and the lowest-free search
                        // resumes there. Example with max 3: filling bak2 deletes bak3; filling
                        // bak3 deletes bak0.
                        if (generation_rool_flg)
                        {
                            file_no++;
                            if (max_generation_count < file_no)
                            {
                                file_no = 0;
                            }

                            bkup_path_tmp = common_file.filename_str_add(path, add_place, add_str + file_no.ToString(n_str));

                            if (File.Exists(bkup_path_tmp))
                            {
                                common_file.file_delete(bkup_path_tmp, true);
                            }
                        }
                    }
                    else
                    {
                        // Without generations an existing plain backup is deleted so that path can
                        // take its name.
                        if (bkup_path != string.Empty)
                        {
                            common_file.file_delete(bkup_path, true);
                        }
                    }
                }

                // Waits before touching path itself while the caller's wait_flg stays true,
                // polling every 100 ms.
                while (wait_flg)
                {
                    System.Threading.Thread.Sleep(100);
                }

                // An empty backup name means the source is deleted rather than kept. Either
                // failing fails the backup.
                if (bkup_path != string.Empty)
                {
                    if (!common_file.file_rename(path, bkup_path))
                        return false;
                }
                else
                {
                    if (!common_file.file_delete(path, true))
                        return false;
                }
            }
            catch (System.UnauthorizedAccessException)
            {
                throw;
            }
            catch (System.Exception E)
            {
                // The dialog names path and bkup_path even when the exception came from shifting
                // numbered backups.
                string check_str = "バックアップファイルリネーム時にエラーが発生しました。\n「"+ path + "」→「" + bkup_path + "」\n" + E.Message;
                MessageBox.Show(check_str, "ファイルアクセスエラー", MessageBoxButtons.OK);
                return false;
            }

            return true;
        }

        private static string filename_str_add(string path, int add_place, string add_str)
        {
            // Builds the backup name: extension appends add_str to the full path (a.txt becomes
            // a.txt.bak), file_name_flont prefixes the file name (C:\d\a.txt with old_ becomes
            // C:\d\old_a.txt), and file_name_rear inserts it before the extension (with _old,
            // C:\d\a_old.txt). An empty add_str or any other placement returns an empty string,
            // which file_backup treats as delete instead of keep.
            string ret_str = string.Empty;

            if (add_str != string.Empty)
            {
                if ((int)Backup_Param.add_place_kind.extension == add_place)
                {
                    ret_str = path + add_str;
                }
                else if ((int)Backup_Param.add_place_kind.file_name_flont == add_place)
                {
                    string add_dir = System.IO.Directory.GetParent(path).FullName;
                    string file_name = System.IO.Path.GetFileName(path);
                    ret_str = System.IO.Path.Combine(add_dir, add_str + file_name);
                }
                else if ((int)Backup_Param.add_place_kind.file_name_rear == add_place)
                {
                    string add_dir = System.IO.Directory.GetParent(path).FullName;
                    string directory = System.IO.Path.GetFileNameWithoutExtension(path);
                    string extension = System.IO.Path.GetExtension(path);
                    ret_str = System.IO.Path.Combine(add_dir, directory + add_str + extension);
                }
            }

            return ret_str;
        }

        public static int empty_dir_delete_all(string dir_path, bool del_flg, bool force_flg)
        {
            // Removes directories that are empty or hold only removable empty subdirectories and
            // returns how many were deleted. The starting directory itself is removed only when
            // del_flg is set, while every recursive call passes true; a directory holding files
            // stays. Example: R holding an empty A and a B with one file gives A deleted, B and R
            // kept, result 1.
            bool ret_flg = true;
            int del_cnt = 0;
            
            // 指定したディレクトリの構造体を取得
            DirectoryInfo dirInfo = new DirectoryInfo(dir_path);
            
            System.IO.FileInfo[] Files = null;
            DirectoryInfo[] ChildDirs = null;

            try
            {
                // 指定したディレクトリが存在するか？
                if (dirInfo.Exists)
                {
                    // 空のディレクトリのみ、削除した場合は、
                    // ディレクトリが削除されて空のディレクトリになった
                    // 親ディレクトリも削除する
                    Files = dirInfo.GetFiles();
                    ChildDirs = dirInfo.GetDirectories();

                    // Files is read once and not refreshed after recursion, since the recursion
                    // only removes directories.
                    if (Files.Length == 0 && ChildDirs.Length == 0)
                    {
                        if (del_flg && dir_del(dirInfo, force_flg))
                        {
                            del_cnt++;
                        }
                    }
                    else
                    {
                        // 存在するディレクトリ（サブディレクトリを削除する）
                        if (ChildDirs.Length > 0)
                        {
                            foreach (DirectoryInfo d in ChildDirs)
                            {
                                try
                                {
                                    del_cnt += empty_dir_delete_all(d.FullName, true, force_flg);
                                }
                                catch
                                {
                                    ret_flg = false;
                                }
                            }

                            // サブディレクトリの内容を更新するため、取得しなおす
                            // これをすると下位のサブフォルダが削除されているかわかる
                            ChildDirs = null;
                            // Re-reading the subdirectories after recursion shows whether all of
                            // them were removed.
                            ChildDirs = dirInfo.GetDirectories();

                            if (ret_flg && Files.Length == 0 && ChildDirs.Length == 0)
                            {
                                // ここに来るということは
                                // 今回の再帰の入り口のフォルダは子フォルダを持っていて
                                // しかもその子フォルダはすべて削除できた（子フォルダは空）という状態
                                if (del_flg && dir_del(dirInfo, force_flg))
                                {
                                    del_cnt++;
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                // Exceptions at the starting directory reach the caller; inside recursion they are
                // caught by the parent's loop, where they only clear ret_flg so the parent is
                // kept.
                throw;
            }
            finally
            {
                Files = null;
                ChildDirs = null;
            }

            return del_cnt;
        }

        public static bool dir_del(DirectoryInfo dir_info, bool force_flg)
        {
            // Removes an empty directory with a non-recursive Delete, so a directory with content
            // throws. The method returns true on success and otherwise lets the exception through,
            // so it does not return false. force_flg clears only the read-only flag first.
            bool ret_flg = false;

            if (force_flg)
            {
                dir_info.Attributes = dir_info.Attributes & ~FileAttributes.ReadOnly;
            }

            try
            {
                dir_info.Delete();
                ret_flg = true;
            }
            catch
            {
                throw;
            }

            return ret_flg;
        }

        /// <summary>
        /// パスを経由したコマンドの実行（ファイルorフォルダのオープン含む）
        /// </summary>
        /// <param name="exec_path"></param>
        /// <param name="tracking_flg"></param>
        /// <returns></returns>
        public static void execute_proc(List<string> exec_path, int disp_kind, bool tracking_flg)
        {
            // Applies one display level to every path.
            List<int> disp_kind_list = new List<int>();
            for (int i = 0; i < exec_path.Count; i++)
            {
                disp_kind_list.Add(disp_kind);
            }
            execute_proc(exec_path, disp_kind_list, tracking_flg);
        }

        /// <summary>
        /// パスを経由したコマンドの実行（ファイルorフォルダのオープン含む）
        /// </summary>
        /// <param name="exec_path"></param>
        /// <param name="tracking_flg"></param>
        /// <returns></returns>
        public static void execute_proc(List<string> exec_path, List<int> disp_kind_list, bool tracking_flg)
        {
            // Opens or runs each path through command_exec, skipping empty strings. A path that
            // does not exist may be redirected to a single same-named match on another drive, as
            // in delete_proc; otherwise it is collected for one summary, shown when any path is at
            // err_only or higher.
            string str_not_existence = string.Empty;
            string not_exist_str = string.Empty;
            string access_err_str = string.Empty;

            bool all_disp = false;

            int i;
            for (i = 0; i < exec_path.Count; i++)
            {
                string del_path_str = exec_path[i];

                if (string.Empty == del_path_str)
                {
                    continue;
                }

                if (disp_kind_list[i] >= (int)msg_disp_kind.err_only)
                {
                    all_disp = true;
                }

                try
                {
                    if (!Directory.Exists(del_path_str) && !File.Exists(del_path_str))
                    {
                        bool trk_ret_flg = false;
                        if (tracking_flg)
                        {
                            List<string> trk_ret = file_Tracking_proc(del_path_str);
                            if (trk_ret.Count == 1)
                            {
                                // Below all_nomal the redirected path runs without asking; the
                                // prompt names the other drive by the first character of its path.
                                if (disp_kind_list[i] < (int)msg_disp_kind.all_nomal
                                    || DialogResult.Yes == MessageBox.Show("「" + del_path_str + "」はありませんが、「"
                                        + trk_ret[0].Substring(0, 1) + "」ドライブに同名ファイルがあります。\nドライブ名が変更された可能性があります。\n「"
                                        + trk_ret[0] + "」を実行しますか？", "実行確認", MessageBoxButtons.YesNo))
                                {
                                    common_file.command_exec(trk_ret[0], string.Empty);

                                    trk_ret_flg = true;
                                }
                            }
                            else if (2 <= trk_ret.Count)
                            {
                                if ((int)msg_disp_kind.all_nomal <= disp_kind_list[i])
                                {
                                    string drv_list = string.Empty;
                                    for (int j = 0; j < trk_ret.Count; j++)
                                    {
                                        drv_list += "\n・" + trk_ret[j];
                                    }
                                    MessageBox.Show("「" + del_path_str + "」はありませんが、複数のドライブに同名ファイルがあります。\n個別に実行してください。\n\n【見つかったファイル】" + drv_list, "実行エラー", MessageBoxButtons.OK);
                                }
                            }

                            trk_ret.Clear();
                        }

                        // Every level other than all_ather goes into not_exist_str here, including
                        // non and err_only; whether the list is shown still depends on all_disp.
                        if (!trk_ret_flg)
                        {
                            if ((int)msg_disp_kind.all_ather == disp_kind_list[i])
                            {
                                str_not_existence += del_path_str + "\n";
                            }
                            else
                            {
                                not_exist_str += del_path_str + "\n";
                            }
                        }
                    }
                    else
                    {
                        // command_exec handles its own failures with a dialog and a false result
                        // that is not read here; only exceptions escaping the tracking or
                        // existence checks reach access_err_str.
                        common_file.command_exec(del_path_str, string.Empty);
                    }
                }
                catch
                {
                    access_err_str += del_path_str + "\n";
                }
            }

            if (all_disp)
            {
                string err_str = string.Empty;
                if (string.Empty != str_not_existence)
                {
                    err_str += "以下はファイル内の文字列で、現在の環境では存在していないため実行はできません。パス表記でない可能性があります。\n【対象ファイル】\n"
                             + str_not_existence + "\n";
                }

                if (string.Empty != not_exist_str)
                {
                    err_str += "以下は現在の環境では存在していないため実行はできません。\n【対象ファイル】\n"
                             + not_exist_str + "\n";
                }

                if (string.Empty != access_err_str)
                {
                    err_str += "以下はアクセスできませんでした。環境を確認してください。\n【対象ファイル】\n"
                             + access_err_str + "\n";
                }

                if (string.Empty != err_str)
                {
                    MessageBox.Show(err_str, "実行エラー", MessageBoxButtons.OK);
                }
            }
        }

        public static bool command_exec(string cmd, string param)
        {
            bool ret_flg = true;

            // Trims both strings and refuses an empty command with a dialog. Otherwise
            // Process.Start runs cmd with param, letting the shell open documents and folders by
            // association; a failure shows a dialog and returns false.
            string cmd_trim = cmd.Trim();
            string param_trim = param.Trim();

            if (cmd_trim == string.Empty)
            {
                MessageBox.Show("コマンドが指定されていません。", "コマンド実行エラー", MessageBoxButtons.OK);
                return false;
            }

            // A folder goes to EXPLORER.EXE, quoted, only when param is empty, the folder has a
            // parent directory name, and that parent has entries matching the folder name followed
            // by ".*". A drive root has no parent directory name and always takes the plain
            // Process.Start branch.
            try
            {
                // フォルダオープン処理
                if ( param==string.Empty && Directory.Exists(cmd_trim) && Path.GetDirectoryName(cmd_trim) != null
                     && Directory.GetFileSystemEntries(Path.GetDirectoryName(cmd_trim), Path.GetFileName(cmd_trim) + ".*").Length > 0 )
                {
                    // ファイルの拡張子対策
                    Process.Start("EXPLORER.EXE", "\"" + cmd_trim + "\"");
                }
                else
                {
                    Process.Start(cmd_trim, param_trim);
                }
            }
            catch
            {
                MessageBox.Show("コマンド" + cmd_trim + " " + param_trim + "」の実行に失敗しました。", "コマンド実行エラー", MessageBoxButtons.OK);
                ret_flg = false;
            }

            return ret_flg;
        }

        public static bool textBox_file_print(string path, Encoding encode, TextBox t_box)
        {
            // Clears the box, then fills it with up to MaxLength characters read in a single Read
            // call, decoding with encode or, when it is null (the AUTO choice), with the detected
            // or default encoding. A path that is not a file leaves the box empty and still
            // returns true; a read error shows a dialog and returns false, and the reader is
            // closed in finally either way.
            bool ret = true;

            t_box.Text = string.Empty;

            if (File.Exists(path))
            {
                int read_size = t_box.MaxLength;

                StreamReader sr = null;

                try
                {
                    if (encode == null)
                    {
                        encode = common_file.get_file_encode_default(path);
                    }
                    sr = new StreamReader(path, encode);

                    char[] buff = new char[read_size];

                    sr.Read(buff, 0, read_size);

                    t_box.Text = new String(buff);

                    buff = null;
                }
                catch (System.Exception e)
                {
                    ret = false;
                    string check_str = "「" + path + "」の読み込みに失敗しました。\n" + e.Message;
                    MessageBox.Show(check_str, "ファイル読み込みエラー", MessageBoxButtons.OK);
                }
                finally
                {
                    if (sr != null)
                    {
                        sr.Close();
                        sr = null;
                    }
                }

                // Repaints the box at once; reached only when the file existed.
                t_box.Update();
            }

            return ret;
        }
    }
}
