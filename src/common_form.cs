/*
 * Static helpers for a Windows Forms UI: they seed a TextBox with a number, track which ListView
 * item was selected last, reorder and read ListBox items, build and search a folder TreeView, open
 * file and folder pickers, fill a ComboBox and carry progress bar values. The TreeView helpers
 * share one scheme: a folder node gets an empty placeholder child so it shows an expand glyph, and
 * any later fill clears that placeholder before adding real subfolders. Lookup goes by
 * TreeNode.FullPath, so node texts must be path segments. The selection tracker keeps static state
 * between calls, and the nested message box class installs a per-thread CBT hook around each
 * MessageBox.Show to relabel its buttons.
 */
using System;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.IO;
using System.Timers;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace DuplicateFileMerge
{
	class common_form
	{
		#region フォーム操作関数
		/// <summary>
		/// TextBoxを数値で初期化する
		/// </summary>
		/// <param name="t_box">対象のTextBox</param>
		/// <param name="init_value">初期値</param>
		/// <returns>セットした数値</returns>
		public static int init_textBox_value(TextBox t_box, int init_value)
		{
			// Returns init_value both for an empty box and for text int.Parse rejects, and writes
			// that value back into the box; otherwise the parsed number is returned and the text
			// stays. Example: "abc" with init_value 10 leaves "10" in the box and returns 10.
			int rtn_value = init_value;

			if (t_box.Text == string.Empty)
			{
				t_box.Text = init_value.ToString();
			}
			else
			{
				try
				{
					rtn_value = int.Parse(t_box.Text);
				}
				catch
				{
					t_box.Text = init_value.ToString();
				}
			}

			return rtn_value;
		}

		/// <summary>
		/// Static, so this selection history is shared by every ListView passed to
		/// last_select_index_get; it holds selected indices in the order they were first seen.
		/// </summary>
		private static List<int> select_index_list = new List<int>();
		/// <summary>
		/// Selection count seen on the previous call; comparing against it tells whether items were
		/// added to or removed from the selection.
		/// </summary>
		private static int select_count = 0;
		/// <summary>
		/// ListViewの選択された最後のIndexを返す
		/// </summary>
		/// <param name="l_view">対象のListView</param>
		/// <returns>Indexが-1の場合は選択されていない</returns>
		public static int last_select_index_get(ListView l_view)
		{
			// Must run on every selection change so the stored history tracks the control. When
			// the count is unchanged, as when a click swaps one selected item for another, both
			// branches are skipped and -1 is returned with the history left as is.
			int last_index = -1;

			if (l_view.SelectedItems.Count > select_count)
			{
				// Growth: each selected index not yet recorded is appended, and the result is the
				// last such index in SelectedItems order. Example: history [2], selection now 2, 5
				// and 7 gives history [2, 5, 7] and returns 7.
				for (int i = 0; i < l_view.SelectedItems.Count; i++)
				{
					if (select_index_list.IndexOf(l_view.SelectedItems[i].Index) == -1)
					{
						select_index_list.Add(l_view.SelectedItems[i].Index);
						last_index = l_view.SelectedItems[i].Index;
					}
				}
			}
			else if (l_view.SelectedItems.Count < select_count)
			{
				// Shrink: recorded indices no longer selected are dropped; i is stepped back after
				// RemoveAt so the element that slid into position i is not skipped.
				for (int i = 0; i < select_index_list.Count; i++)
				{
					bool check_match = false;
					for (int j = 0; j < l_view.SelectedItems.Count; j++)
					{
						if (select_index_list[i] == l_view.SelectedItems[j].Index)
						{
							check_match = true;
							break;
						}
					}
					if (check_match == false)
					{
						select_index_list.RemoveAt(i);
						i--;
					}
				}

				if (select_index_list.Count > 0)
				{
					// The newest surviving entry wins. Example: history [2, 5, 7] with item 7
					// deselected becomes [2, 5] and returns 5; an emptied selection returns -1.
					last_index = select_index_list[select_index_list.Count - 1];
				}
			}

			select_count = l_view.SelectedItems.Count;

			return last_index;

		}
		/// <summary>
		/// ListBoxのアイテムを上にずらす
		/// </summary>
		/// <param name="l_box">対象のListBox</param>
		/// <returns>正常終了はtrue</returns>
		public static bool listBox_order_up(ListBox l_box)
		{
			bool rtn = false;

			// SelectedIndex is -1 with no selection and 0 for the top item, so both cases return
			// false without moving anything.
			int select_index = l_box.SelectedIndex;
			if (select_index > 0)
			{
				// The item is reinserted as its ToString text, so a non-string item comes back as
				// a string; the selection moves with it so repeated calls keep walking the same
				// entry.
				string item_text = l_box.Items[select_index].ToString();
				l_box.Items.RemoveAt(select_index);
				l_box.Items.Insert(select_index - 1, item_text);
				l_box.SelectedIndex = select_index - 1;

				rtn = true;
			}

			return rtn;
		}
		/// <summary>
		/// ListBoxのアイテムを下にずらす
		/// </summary>
		/// <param name="l_box">対象のListBox</param>
		/// <returns>正常終了はtrue</returns>
		public static bool listBox_order_down(ListBox l_box)
		{
			bool rtn = false;

			int select_index = l_box.SelectedIndex;
			if(select_index >= 0)
			{
				// The bottom item cannot move further down; that case and an absent selection
				// return false.
				if ((select_index + 1) < l_box.Items.Count)
				{
					string item_text = l_box.Items[select_index].ToString();
					l_box.Items.RemoveAt(select_index);
					l_box.Items.Insert(select_index + 1, item_text);
					l_box.SelectedIndex = select_index + 1;

					rtn = true;
				}
			}
			return rtn;
		}
		/// <summary>
		/// ListBoxの内容を文字列リストにして返す
		/// </summary>
		/// <param name="l_box">対象のListBox</param>
		/// <param name="lower_flg">小文字変換の有無</param>
		/// <returns>処理後の文字列リスト</returns>
		public static List<String> listBox_list_get(ListBox l_box, bool lower_flg)
		{
			List<String> rtn = new List<string>();

			// The foreach casts each item to string, so a ListBox holding other item types throws
			// InvalidCastException here.
			foreach (string item_text in l_box.Items)
			{
				if (lower_flg == true)
				{
					rtn.Add(item_text.ToLower());
				}
				else
				{
					rtn.Add(item_text);
				}
			}

			return rtn;

		}
		#endregion

		#region TreeView関連
		/// <summary>
		/// TreeView初期化時の初期化
		/// </summary>
		/// <param name="t_view">対象のTreeView</param>
		/// <param name="path">初期表示するパス</param>
		/// <param name="system_omit">システムフォルダ無視</param>
		/// <param name="hidden_omit">隠しフォルダ無視</param>
		public static void node_init_set(TreeView t_view, string path, bool system_omit, bool hidden_omit)
		{
			// Clearing first means any earlier tree, including drive nodes from node_drive_set, is
			// replaced by a single root for path.
			t_view.Nodes.Clear();

			TreeNode node = new TreeNode(path);
			// Placeholder child; child_node_set clears it at once and fills in the real folders.
			node.Nodes.Add(new TreeNode());
			t_view.Nodes.Add(node);

			child_node_set(node, path, system_omit, hidden_omit);

		}
		/// <summary>
		/// TreeNodeの子ノードをセットする
		/// </summary>
		/// <param name="node">対象のTreeNode</param>
		/// <param name="path">取得するフォルダのパス</param>
		/// <param name="system_omit">システムフォルダ無視</param>
		/// <param name="hidden_omit">隠しフォルダ無視</param>
		public static void child_node_set(TreeNode node, string path, bool system_omit, bool hidden_omit)
		{
			// Clearing removes the placeholder or any earlier children, so calling this twice on
			// one node does not duplicate entries.
			node.Nodes.Clear();

			try
			{
				DirectoryInfo direct = new DirectoryInfo(path);

				if (direct.Exists == true)
				{
					foreach (DirectoryInfo d in direct.GetDirectories())
					{
						// A folder is skipped when an omit flag is set and its matching attribute
						// bit is present; with both flags false every subfolder is listed.
						if (system_omit == false || (FileAttributes.System != (d.Attributes & FileAttributes.System)))
						{
							if (hidden_omit == false || (FileAttributes.Hidden != (d.Attributes & FileAttributes.Hidden)))
							{
								TreeNode dnode = new TreeNode(d.Name);
								dnode.Nodes.Add(new TreeNode());
								node.Nodes.Add(dnode);

								// Recurses through the whole subtree at once, so every descendant
								// folder is read before this call returns.
								child_node_set(dnode, d.FullName, system_omit, hidden_omit);
							}
						}
					}
				}

			}
			catch (UnauthorizedAccessException)
			{
			}
			catch (Exception err)
			{
				// A folder that cannot be read is silently left with no children; other I/O errors
				// stop listing at this node and are reported in a dialog, while the caller's loop
				// over sibling folders goes on.
				MessageBox.Show(
					err.Message,
					"ディスクアクセスエラー",
					MessageBoxButtons.OK);
			}
		}
		/// <summary>
		/// TreeView内のパスに該当するノードを取得する
		/// </summary>
		/// <param name="nodes">探すノードリスト</param>
		/// <param name="path">探すノードのパス</param>
		/// <returns>見つかったノード、見つからなかった場合はnull</returns>
		public static TreeNode get_node(TreeNodeCollection nodes, string path)
		{
			TreeNode getnode = null;
			// Depth-first search. The first node whose FullPath equals path wins, using an
			// ordinal, case-sensitive string compare. A root node such as "C:\" already ends with
			// the separator, so FullPath doubles it below that root: "C:\a" is also tried as "C:\\a".
			int sep_at = path.IndexOf(Path.DirectorySeparatorChar);
			string root_full_path = (sep_at == -1) ? path : path.Insert(sep_at, Path.DirectorySeparatorChar.ToString());
			foreach (TreeNode node in nodes)
			{
				if (node.FullPath == path || node.FullPath == root_full_path)
				{
					getnode = node;
					break;
				}
				else
				{
					// Children are searched only after this node fails to match; the first hit at
					// any depth ends every enclosing loop through the break below.
					getnode = get_node(node.Nodes, path);
					if (getnode != null)
					{
						break;
					}
				}
			}
			return getnode;
		}
		/// <summary>
		/// TreeView内のパスに該当するノードを選択する
		/// </summary>
		/// <param name="t_view">対象となるTreeView</param>
		/// <param name="path">探すノードのパス</param>
		/// <returns>見つかったら選択したtrue、見つからなければfalse</returns>
		public static bool node_select(TreeView t_view, string path)
		{
			TreeNode select_node = get_node(t_view.Nodes, path);
			if (select_node == null)
			{
				return false;
			}
			else
			{
				t_view.SelectedNode = select_node;
			}

			return true;
		}
		/// <summary>
		/// TreeView内のパスに該当するノードを追加する
		/// </summary>
		/// <param name="nodes">対象となるノードリスト</param>
		/// <param name="path">追加するノードのパス</param>
		/// <returns>ルートパスと等しい場合はfalse</returns>
		public static bool node_add(TreeNodeCollection nodes, string path)
		{
			// A path already in the tree counts as success with nothing added.
			if(get_node(nodes, path) != null)
			{
				return true;
			}
			else
			{
				// A drive root missing from the tree cannot be created, because a root has no
				// parent to hang it under.
				if(Path.GetPathRoot(path) == path)
				{
					return false;
				}
				else
				{
					// Ancestors are created first by recursion. Example: the tree holds only "C:\"
					// and path is "C:\a\b"; the parent "C:\a" is missing, so node_add adds "a"
					// under "C:\", then "b" is added under "a".
					string head_path = Directory.GetParent(path).FullName;
					TreeNode head_node = get_node(nodes, head_path);
					if(head_node == null)
					{
						node_add(nodes, head_path);
						head_node = get_node(nodes, head_path);
						if(head_node == null)
						{
							return false;
						}
					}

					// New nodes get no placeholder child, so they show no expand glyph until their
					// children are filled elsewhere.
					TreeNode node = new TreeNode(Path.GetFileName(path));
					head_node.Nodes.Add(node);
				}
			}

			return true;
		}
		/// <summary>
		/// TreeView内のパスに該当するノードを選択もしくは追加する
		/// </summary>
		/// <param name="t_view">対象となるTreeView</param>
		/// <param name="path">追加(選択)するノードのパス</param>
		/// <returns>ルートパスと等しい場合はfalse</returns>
		public static bool node_select_or_add(TreeView t_view, string path, bool expand_flg)
		{
			// Adds the path only when it cannot be selected, then selects again; false means the
			// path could not be placed, as for a drive root missing from the tree.
			if (node_select(t_view, path) == false)
			{
				if(node_add(t_view.Nodes, path) == true)
				{
					if (expand_flg)
					{
						// ExpandAll opens every node in the view, not just the new branch.
						t_view.ExpandAll();
					}
				}
				else
				{
					return false;
				}

				if (node_select(t_view, path) == false)
				{
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// TreeViewに論理ドライブをセットする
		/// </summary>
		/// <param name="t_view">対象のTreeView</param>
		public static void node_drive_set(TreeView t_view)
		{
			try
			{
				// Drives are appended without clearing the view, so calling this twice lists each
				// drive twice; each gets a placeholder so it can be filled on expansion.
				foreach (string ld in Environment.GetLogicalDrives())
				{
					TreeNode node = new TreeNode(ld);
					node.Nodes.Add(new TreeNode());

					t_view.Nodes.Add(node);
				}
			}
			catch(Exception err)
			{
				MessageBox.Show(
					err.Message,
					"ディスクアクセスエラー",
					MessageBoxButtons.OK);
			}
		}
		/// <summary>
		/// TreeView-BeforeExpandイベント時の処理
		/// </summary>
		/// <param name="node">対象のTreeNode</param>
		/// <param name="sub_exec_flg">下位フォルダも実行する場合はtrue</param>
		/// <param name="system_omit">システムフォルダ・ファイルを除外するの場合はtrue</param>
		public static void node_BeforeExpand(TreeNode node, bool sub_exec_flg, bool system_omit, bool hidden_omit)
		{
			// FullPath joins node texts with the view's PathSeparator, so it yields a real folder
			// path only while the root text is a drive or absolute folder and children are bare
			// folder names.
			string path = node.FullPath;

			node.Nodes.Clear();
			try
			{
				DirectoryInfo direct = new DirectoryInfo(path);

				if (direct.Exists == true)
				{
					foreach (DirectoryInfo d in direct.GetDirectories())
					{
						if (system_omit == false || (FileAttributes.System != (d.Attributes & FileAttributes.System)))
						{
							if (hidden_omit == false || (FileAttributes.Hidden != (d.Attributes & FileAttributes.Hidden)))
							{
								TreeNode dnode = new TreeNode(d.Name);
								dnode.Nodes.Add(new TreeNode());
								node.Nodes.Add(dnode);
								// Without sub_exec_flg only one level is loaded and each child
								// keeps its placeholder, so its own expansion loads it later; with
								// it the full subtree is read at once through child_node_set.
								if (sub_exec_flg)
								{
									child_node_set(dnode, d.FullName, system_omit, hidden_omit);
								}
							}
						}
					}
				}
			}
			catch (UnauthorizedAccessException)
			{
			}
			catch (Exception err)
			{
				MessageBox.Show(
					err.Message,
					"ディスクアクセスエラー",
					MessageBoxButtons.OK);
			}
		}
		#endregion

		#region 共通・汎用処理関数
		/// <summary>
		/// ファイル参照のダイアログを表示する
		/// </summary>
		/// <param name="t_box">選択したファイルを表示するTextBox</param>
		/// <param name="init_path">初期表示パス</param>
		/// <returns>ファイルが選択されたらTrue、失敗はFalse</returns>
		public static bool file_reference(TextBox t_box, string init_path)
		{
			bool rtn = false;

			OpenFileDialog openf = new OpenFileDialog();
			string select_full_path = string.Empty;

			// GetFullPath resolves relative text against the current directory. Text that is no
			// path, such as one with illegal characters, leaves select_full_path empty.
			try { if (t_box.Text != string.Empty) { select_full_path = Path.GetFullPath(t_box.Text); } } catch { }

			// Start location: an existing file preselects its name in its folder, an existing
			// folder opens there, and anything else opens init_path with the name "default.txt".
			if (File.Exists(select_full_path))
			{
				openf.FileName = Path.GetFileName(select_full_path);
				openf.InitialDirectory = Path.GetDirectoryName(select_full_path);
			}
			else if (Directory.Exists(select_full_path))
			{
				openf.InitialDirectory = select_full_path;
			}
			else
			{
				openf.FileName = "default.txt";
				openf.InitialDirectory = init_path;
			}

			openf.Filter = "テキストファイル(*.txt)|*.txt|csvファイル(*.csv)|*.csv|すべてのファイル(*.*)|*.*";
			// FilterIndex is 1-based, so 3 selects the all-files filter.
			openf.FilterIndex = 3;
			openf.Title = "開くファイルを選択してください";
			// RestoreDirectory puts the process current directory back after the dialog closes, so
			// browsing does not change what relative paths resolve against.
			openf.RestoreDirectory = true;
			openf.CheckFileExists = true;
			openf.CheckPathExists = true;

			// The TextBox changes only when the user confirms; cancelling leaves its text and
			// returns false.
			if (openf.ShowDialog() == DialogResult.OK)
			{
				t_box.Text = openf.FileName;
				rtn = true;
			}
			openf.Dispose();

			return rtn;
		}
		/// <summary>
		/// ファイル参照のダイアログを表示する
		/// </summary>
		/// <param name="t_box">選択したフォルダを表示するTextBox</param>
		/// <param name="init_path">初期表示パス</param>
		/// <returns>フォルダが選択されたらTrue、失敗はFalse</returns>
		public static bool dir_reference(TextBox t_box, string init_path)
		{
			bool rtn = false;

			FolderBrowserDialog browserD = new FolderBrowserDialog();
			browserD.Description = "フォルダを指定してください。";
			browserD.RootFolder = Environment.SpecialFolder.Desktop;

			// An existing folder typed in the box takes precedence over init_path as the starting
			// selection.
			if (Directory.Exists(t_box.Text))
			{
				browserD.SelectedPath = t_box.Text;
			}
			else
			{
				browserD.SelectedPath = init_path;
			}
			browserD.ShowNewFolderButton = true;
			if (browserD.ShowDialog() == DialogResult.OK)
			{
				t_box.Text = browserD.SelectedPath;
				rtn = true;
			}
			browserD.Dispose();

			return rtn;
		}
		/// <summary>
		/// ComboBoxに要素を追加する
		/// </summary>
		/// <param name="c_box">対象のComboBox</param>
		/// <param name="list">追加する要素の文字列リスト。null可。</param>
		/// <param name="select_item">選択文字列。Null可。未検出の場合なしで表示。</param>
		/// <returns>処理結果</returns>
		public static bool combo_add(ComboBox c_box, List<String> list, string select_item)
		{
			bool rtn = false;

			// DropDownWidth is estimated as 7 pixels per character of the longest item, counting
			// items already in the box. Example: a longest item of 20 characters gives 140 pixels.
			const int ComboBox_Width_Magnification = 7;
			int max_length = 0;

			if (c_box.Items.Count > 0)
			{
				foreach (string item in c_box.Items)
				{
					max_length = Math.Max(max_length, item.Length);
				}
			}

			if (list != null)
			{
				if (list.Count > 0)
				{
					foreach (string item in list)
					{
						c_box.Items.Add(item);
						max_length = Math.Max(max_length, item.Length);
					}
				}
			}


			// With no items at all the box is disabled; a null or empty list adds nothing.
			if (c_box.Items.Count == 0)
			{
				c_box.Enabled = false;
			}
			else
			{
				// Null and empty select_item both leave the current selection alone.
				if (select_item != null)
				{
					if (select_item != string.Empty)
					{
						c_box.SelectedItem = select_item;
					}
				}

				c_box.DropDownWidth = max_length * ComboBox_Width_Magnification;
				c_box.Enabled = true;
			}


			return rtn;
		}
		#endregion
		#region プログレスバー
		/// <summary>
		/// プログレスバーセット時のデーター保持クラス
		/// </summary>
		public class ProgressBar_info
		{
			/// <summary>
			/// Plain holder so a minimum, maximum and current value can travel as the single
			/// argument of SetProgressBar1Callback.
			/// </summary>
			public int minvalue;
			public int maxvalue;
			public int value;

			public ProgressBar_info(int minvalue, int maxvalue, int value)
			{
				this.minvalue = minvalue;
				this.maxvalue = maxvalue;
				this.value = value;
			}
		}
		public delegate void SetProgressBar1Callback(ProgressBar_info prog_info);
		#endregion

		///<summary>
		///System.Windows.Forms.MessageBoxの展開時にフックしてボタンのテキストをカスタマイズする。
		///このコード内で出力されるMessageBoxの戻り値は、ボタンに表示されている英語単語となる。（OK、Cancel、Abort、など。）
		///</summary>
		public class ButtonTextCustomizableMessageBox
		{
			#region "Windows APIの宣言"

			/// <summary>
			/// Standard Win32 values: the WH_CBT hook type, the HCBT_ACTIVATE code, and the dialog
			/// control IDs of the message box buttons, IDOK through IDNO.
			/// </summary>
			private const int WH_CBT = 5;
			private const int HCBT_ACTIVATE = 5;
			private const int ID_BUT_OK = 1;
			private const int ID_BUT_CANCEL = 2;
			private const int ID_BUT_ABORT = 3;
			private const int ID_BUT_RETRY = 4;
			private const int ID_BUT_IGNORE = 5;
			private const int ID_BUT_YES = 6;
			private const int ID_BUT_NO = 7;

			private delegate IntPtr HOOKPROC(int nCode, IntPtr wParam, IntPtr lParam);

			[System.Runtime.InteropServices.DllImport("user32.dll")]
			private static extern IntPtr SetWindowsHookEx(int idHook, HOOKPROC lpfn, IntPtr hInstance, IntPtr threadId);
			[System.Runtime.InteropServices.DllImport("user32.dll")]
			private static extern System.Boolean UnhookWindowsHookEx(IntPtr hHook);
			[System.Runtime.InteropServices.DllImport("user32.dll")]
			private static extern IntPtr CallNextHookEx(IntPtr hHook, int nCode, IntPtr wParam, IntPtr lParam);
			[System.Runtime.InteropServices.DllImport("kernel32.dll")]
			private static extern IntPtr GetCurrentThreadId();
			[System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
			private static extern System.Boolean SetDlgItemText(IntPtr hWnd, int nIDDlgItem, string lpString);
			#endregion
			/// <summary>
			/// ボタンの文字列をカスタマイズするクラス。 null の項目は、変更しない。
			/// </summary>
			public CustomButtonText ButtonText { get; set; }

			/// <summary>
			/// A null property keeps that button's default text; setting text for an ID the shown
			/// box lacks changes nothing visible.
			/// </summary>
			public class CustomButtonText
			{
				public string OK { get; set; }
				public string Cancel { get; set; }
				public string Abort { get; set; }
				public string Retry { get; set; }
				public string Ignore { get; set; }
				public string Yes { get; set; }
				public string No { get; set; }
			}

			/// <summary>
			/// Handle of the installed hook; IntPtr.Zero means no hook is active, which EndHook
			/// relies on to unhook at most once.
			/// </summary>
			private IntPtr hHook = IntPtr.Zero;
			/// <summary>
			/// Keeps the delegate handed to SetWindowsHookEx alive while the hook is installed.
			/// </summary>
			private HOOKPROC hook_proc;

			public ButtonTextCustomizableMessageBox()
			{
				this.ButtonText = new CustomButtonText();
			}
			/// <summary>
			/// ボタンのテキストをカスタマイズできる MessageBox.Show の代替メソッド
			/// </summary>
			public DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icons, MessageBoxDefaultButton defaultButton)
			{
				// The hook is installed right before MessageBox.Show on this thread and removed in
				// finally, so an exception or a box that never activates does not leave it in
				// place.
				try
				{
					this.BeginHook();
					return MessageBox.Show(text, caption, buttons, icons, defaultButton);

				}
				finally
				{
					this.EndHook();
				}
			}
			/// <summary>
			/// ボタンのテキストをカスタマイズできる MessageBox.Show の代替メソッド
			/// </summary>
			public DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icons)
			{
				try
				{
					this.BeginHook();
					return MessageBox.Show(text, caption, buttons, icons);
				}
				finally
				{
					this.EndHook();
				}
			}

			/// <summary>
			/// ボタンのテキストをカスタマイズできる MessageBox.Show の代替メソッド
			/// </summary>
			public DialogResult Show(string text, string caption, MessageBoxButtons buttons)
			{
				try
				{
					this.BeginHook();
					return MessageBox.Show(text, caption, buttons);
				}
				finally
				{
					this.EndHook();
				}
			}

			private void BeginHook()
			{
				// Removing any earlier hook first keeps at most one hook per instance.
				this.EndHook();
				// WH_CBTでフック開始
				this.hook_proc = this.HookProc;
				// The hook is bound to the current thread id with no module handle, so only
				// windows activated on the thread calling Show are seen.
				this.hHook = SetWindowsHookEx(WH_CBT, this.hook_proc, IntPtr.Zero, GetCurrentThreadId());
			}

			private IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam)
			{
				//呼び出されるのは MessageBox の構築前なので直ちにフックを解除する。
				if (nCode == HCBT_ACTIVATE)
				{
					// At HCBT_ACTIVATE, wParam is the handle of the window being activated, here
					// the message box, so its buttons can be relabelled by control ID; only the
					// text changes, and the DialogResult still follows the button ID.
					if (this.ButtonText.Abort != null)
						SetDlgItemText(wParam, ID_BUT_ABORT, this.ButtonText.Abort);
					if (this.ButtonText.Cancel != null)
						SetDlgItemText(wParam, ID_BUT_CANCEL, this.ButtonText.Cancel);
					if (this.ButtonText.Ignore != null)
						SetDlgItemText(wParam, ID_BUT_IGNORE, this.ButtonText.Ignore);
					if (this.ButtonText.No != null)
						SetDlgItemText(wParam, ID_BUT_NO, this.ButtonText.No);
					if (this.ButtonText.OK != null)
						SetDlgItemText(wParam, ID_BUT_OK, this.ButtonText.OK);
					if (this.ButtonText.Retry != null)
						SetDlgItemText(wParam, ID_BUT_RETRY, this.ButtonText.Retry);
					if (this.ButtonText.Yes != null)
						SetDlgItemText(wParam, ID_BUT_YES, this.ButtonText.Yes);

					// Unhooking after the first activation leaves later activations of other
					// windows on this thread untouched.
					EndHook();
				}

				// The call is passed on so other hooks in the chain still run.
				return CallNextHookEx(this.hHook, nCode, wParam, lParam);
			}

			private void EndHook()
			{
				// フックを解除していないか確認し、解除していなければ解除する
				if (this.hHook != IntPtr.Zero)
				{
					UnhookWindowsHookEx(this.hHook);
					this.hHook = IntPtr.Zero;
				}
			}
		}
	}
}
