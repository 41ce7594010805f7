/*
 * Keeps one shared log writer for the whole program. log_start opens or reopens it, log_output
 * writes lines to it, log_end closes it, and log_file_backup moves the old file aside before each
 * new file is created. The writer, line count, file name and encoding are static state shared by
 * all callers, and writing and closing hold one mutex. Lines are written only after log_start
 * succeeds and while log_output_flg is true. After log_count_max lines the file is backed up and a
 * new one starts under the same name.
 */
using System;
using System.Windows.Forms;
using System.Text;
using System.IO;
using System.Threading;

namespace DuplicateFileMerge
{
	/// <summary>
	/// ログ出力関連クラス。
	/// <para>ログの途中分割も可能。(一定のログ行数ごとに別ファイルに保存)</para>
	/// </summary>

	internal class common_log
	{
		/// <summary>
		/// start marks the first opening and change a reopening; the value also picks the start or
		/// end message written.
		/// </summary>
		public enum log_start_kind : int
		{
			start = 0,
			change
		}

		// 1つのログファイルに対する最大ログ数
		public static int log_count_max = 500;

		// ログ記録レベル
		public static int log_level = 2;
		public static int log_level_max = 5;

		// 記録を有効にするかどうか？
		public static bool log_output_flg = false;

		// ログファイルの自動バックアップを行うかどうか？
		public static bool backup_flg = true;

		// ログファイルの詳細バックアップを行うかどうか？
		public static bool backup_detail_flg = false;

		// ログファイルの詳細バックアップ用のパラメータ
		public static common_file.Backup_Param b_para = new common_file.Backup_Param ();

		// ログライター宣言
		private static StreamWriter log_writer = null;
		// 1ファイルのログ記録数
		private static int log_count = 0;
		// ログファイル名
		private static string log_file_name = "err.log";
		// ログを記録する時のencode方式
		private static Encoding log_encode = System.Text.Encoding.Default;

		// 排他用ミューテックス
		private static Mutex mut = new Mutex ();

		/// <summary>
		/// log_startの引数付きのパターン
		/// <para>log_encodeをDefaultに与える</para>
		/// </summary>
		/// <param name="kind">ログファイル初回作成か変更かを指定する</param>
		/// <param name="new_file_name">ログファイル名を変更する時に、その名前を指定する</param>

		public static bool log_start (int kind,string new_file_name)
		{
			return (log_start (kind, new_file_name,System.Text.Encoding.Default));
		}

		/// <summary>
		/// ログを記録する為のStreamWriterを作成する。
		/// <para>初回起動時、ログファイル名変更時に使用する。</para>
		/// <para>kindで記録を行う種類を指定する。</para>
		/// <para>ちなみに乗っ取り対応してないから気をつけるのじゃ。</para>
		/// </summary>
		/// <param name="kind">ログファイル初回作成か変更かを指定する</param>
		/// <param name="new_file_name">ログファイル名を変更する時に、その名前を指定する</param>
		/// <param name="encode">ログファイルの文字列形式を指定する。指定しなければWindows標準になる。</param>

		public static bool log_start (int kind, string new_file_name ,Encoding encode)
		{
			// Returns true only when a writer was opened; calling again with the same name and
			// encoding while the log is open changes nothing and returns false.
			bool ret = false;
			string old_file_name;
			bool param_change = false;

			// The old name is kept for the change message and for reading the encoding of the
			// existing log when none is given.
			old_file_name= log_file_name;

			// A change closes the writer first, with the replacement message, so it is reopened
			// below even if name and encoding are unchanged.
			if (kind == (int)log_start_kind.change) {
				log_end ((int)log_start_kind.change);
			}

			// ログファイル名が指定された場合、ログ送出先を再指定
			if (new_file_name != null && new_file_name != string.Empty
				&& new_file_name != old_file_name) {
				log_file_name = new_file_name;
				param_change = true;
			}
			if (log_encode != encode) {
				log_encode = encode;
				param_change = true;
			}
			if (log_writer == null || param_change == true) {
				if (log_writer != null) {
					log_end ((int)log_start_kind.change);
				}

				// エンコードを取得
				Encoding w_encode;
				// With a null encoding, the encoding is read from the old log file, or the system
				// default is used if that fails.
				if (log_encode == null) {
					try {
						// 収集ファイルを開く
						string settingFilePath = Path.GetFullPath (old_file_name);
						w_encode = common_file.get_file_encode_default (settingFilePath);
					} catch {
						w_encode = System.Text.Encoding.Default;
					}
				} else {
					w_encode = log_encode;
				}

				// ログファイルをバックアップ
				log_file_backup ();
				// The old file has just been renamed or deleted, so a new empty file is created;
				// on failure the writer stays null and log_output writes nothing.
				try {
					// ログファイルを開く
					string Path_f= Path.GetFullPath (log_file_name);
					log_writer = new StreamWriter (Path_f, false, w_encode);
					log_count = 0;
					if (kind == (int)log_start_kind.start) {
						// This start line is a level 1 message, so it is only written if
						// log_output_flg is already true.
						log_output (1, "--ログ収集開始(" + DateTime.Now + ")--");
					} else if (kind == (int)log_start_kind.change) {
						log_output (1, DateTime.Now + "--ログファイル名変更(" +
							old_file_name + "→" + new_file_name + ")--");
					}
					ret= true;
				} catch {
					MessageBox.Show ("ログファイルの生成に失敗しました。設定を確認してください。"
			 		,"ログファイル生成エラー"
			  		, MessageBoxButtons.OK
					);
				}
			}
			return (ret);
		}

		/// <summary>
		/// ログ記録終了時のStreamWriterのクローズ
		/// <para>ログ記録を終了する時に実行する</para>
		/// </summary>

		public static bool log_end ()
		{
			return( log_end((int)log_start_kind.start));
		}

		/// <summary>
		/// log_endとは違い、引数付きでログ終了文を変える事が出来る。
		/// <para>kindで序文を変える。</para>
		/// </summary>
		/// <param name="kind">終了メッセージの種類</param>

		static public bool log_end (int kind)
		{
			bool ret = false;
			// The mutex keeps log_output on other threads away from the writer while it closes.
			mut.WaitOne ();
			try {
				if (log_writer != null) {
					if (kind == (int)log_start_kind.start) {
						// log_output takes the same mutex again on this thread; a Mutex can be
						// re-entered by the thread that owns it, so this does not block.
						log_output (1,"--ログ収集終了(" + DateTime.Now + ")--");
					} else if (kind == (int)log_start_kind.change) {
						log_output (1,"--ログファイルの置き換え(" + DateTime.Now + ")--");
					}

					// 一応クリアして終了
					try {
						log_writer.Close ();
					} catch {
						MessageBox.Show (
							"ログファイルのクローズに失敗しました。"
						, "ログファイルクローズエラー"
						, MessageBoxButtons.OK
						);
					}
					// A null writer is what log_output and log_start test to see that the log is
					// closed.
					log_writer = null;
				}
			} finally {
				mut.ReleaseMutex ();
			}
			return (ret);
		}

		/// <summary>
		/// 初期化済みのログライターにログ出力。
		/// <para>level:ログ出力レベル</para>
		/// <para>str:出力したいメッセージ</para>
		/// </summary>
		/// <para>1.ログライターがnullならログ出力を抑制</para>
		/// <para>2.nullでなければログ出力。最大ログ数を超えたら新規にログファイル作成。</para>

		public static bool log_output (int level , string str)
		{
			return (log_output(level,str,false));
		}

		/// <summary>
		/// log_outputとは違い、日付文字列をログ記録の前に付ける事が出来る。
		/// </summary>
		/// <param name ="level">ログ記録レベル</param>
		/// <param name="str">記録する文字列</param>
		/// <param name="time_flg">true:日付文字列を付ける/ false:付けない</param>

		public static bool log_output (int level, string str ,bool time_flg)
		{
			bool ret = false;

			mut.WaitOne ();
			try {
				// A message is kept only when its level is at most log_level, e.g. with log_level
				// 2 levels 1 and 2 are written and 3 is dropped.
				if (log_writer != null && log_output_flg) {
					if (log_level >= level) {
						// The check runs before the write, so with log_count_max 500 the new file
						// starts on the call that finds a count of 501.
						if (log_count > log_count_max) {
							// Cleared before the backup, because the end line log_end writes goes
							// through this method again and would otherwise start another
							// roll-over.
							log_count = 0;
							// The new file takes the encoding of the one it replaces, which log_start
							// read from the old log when it was given none.
							Encoding w_encode = log_writer.Encoding;
							try {
								// log_file_backup closes the writer and sets it to null, which is
								// why its encoding is read first.
								log_file_backup ();
								// ログを開く
								string Path_f = Path.GetFullPath (log_file_name);
								log_writer = new StreamWriter (Path_f, false, w_encode);
								ret = true;
							} catch {
								// Logging stops until log_start succeeds again; the return still
								// runs finally, so the mutex is released.
								log_writer = null;
								MessageBox.Show ("ログファイル切り替え時、ファイルの生成に失敗しました。"
			 					, "ログエラー"
			  					, MessageBoxButtons.OK
								);
								return (false);
							}
						} else {
							ret = true;
						}
						if (ret == true) {
							if (time_flg == true) {
								str = DateTime.Now + ":" + str;
							}
							//ログファイルに書き込み
							log_writer.WriteLine (str);
							log_count++;

							//大事なログの場合は直ぐに書きこむ
							if (level <= 2) {
								// Levels 1 and 2 go to the file at once; other levels wait in the
								// writer's buffer until a flush or close.
								log_writer.Flush ();
							}

						}
					}
				}
			} finally {
				mut.ReleaseMutex ();
			}
			return (ret);
		}

		/// <summary>
		/// ログファイルをバックアップする。
		/// <para>バックアップは _oldを付けて行う。</para>
		/// <para>ログファイルを小分けにはしない仕様。</para>
		/// </summary>

		public static bool log_file_backup ()
		{
			bool ret = false;

			// ログライタが開いていたら無条件に閉じる
			if (log_writer != null) {
				// The writer is closed, with the normal end line, before the file is moved or
				// deleted.
				try {
					log_end ();
				} catch {
					MessageBox.Show (
						"ログファイルのクローズに失敗しました。"
					, "ログファイルクローズエラー"
					, MessageBoxButtons.OK
					);
				}
			}
			// ログファイルのバックアップ
			try {
				// An existing log is renamed with common.backup_extension appended, passed to
				// common_file.file_backup with b_para when detailed backup is on, or deleted when
				// backup is off; a missing file still returns true.
				string Path_f = Path.GetFullPath (log_file_name);
				if (File.Exists (Path_f)) {
					if (backup_flg == true) {
						if (backup_detail_flg == true) {
							common_file.file_backup (Path_f, b_para);
						} else {
							common_file.file_rename (Path_f, Path_f + common.backup_extension);
						}
					} else {
						common_file.file_delete (Path_f, true);
					}
				}
				ret = true;
			} catch {
				MessageBox.Show (
					"ログファイルの置き換えに失敗しました。"
				, "ログファイル置き換えエラー"
				, MessageBoxButtons.OK
				);
			}
			return (ret);
		}
	}
}
