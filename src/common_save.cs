/*
 * Saves the state of WinForms controls to a text file as "Form.Control = value" lines, and
 * restores them from the same format. Each Save_Info pairs a control with a caption. save_proc
 * writes a version line, then a "// caption" line and one or more key lines per entry, shaped by
 * the control's runtime type name. load_proc skips comment and blank lines, puts the version line
 * back into Form_Version.check_time, and hands each key line to the first entry whose key matches.
 * Unsupported control types throw ArgumentOutOfRangeException out of both methods; other failures
 * make them return false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using System.IO;

namespace DuplicateFileMerge
{
	class common_save
	{
		/// <summary>
		/// These separators define the file format read back by load_proc: '&gt;' splits a value
		/// into main parts, '|' into sub parts, and the first ' = ' ends the key.
		/// </summary>
		private static string sub_para_sep = "|";
		private static string main_para_sep = ">";
		private static string para_start_char = " = ";
		private static string comment_char = "// ";
		private static string form_sep_char = ".";

		/// <summary>
		/// The key is the form name, '.', then the control name, e.g. "Form1.textBox1", so two
		/// controls with the same name on one form share a key.
		/// </summary>
		public class Save_Info
		{
			public string control;
			public object obj;
			public string str;

			public Save_Info(object obj,string str)
			{
				// obj must be a Control already placed on a form, because FindForm returns null
				// otherwise and reading Name from it throws.
				Control tmp = (Control)obj;
				this.control = tmp.FindForm().Name + common_save.form_sep_char + tmp.Name;
				this.obj = obj;
				this.str = str;
			}
		}

		public static bool save_proc(string path, List<Save_Info> info_list, Encoding encode)
		{
			return common_save.save_proc(path, info_list, encode, string.Empty);
		}

		/// <summary>
		/// add_str is written raw after a blank line; load_proc throws on it unless each of its
		/// lines is a "//" comment or a valid key line.
		/// </summary>
		public static bool save_proc(string path,List<Save_Info> info_list,Encoding encode, string add_str)
		{
			bool ret = true;
			StreamWriter sw = null;

			if (encode == null)
			{
				encode = common_file.get_file_encode_default(path);
			}

			try
			{
				// false overwrites any existing file rather than appending to it.
				sw = new StreamWriter(path, false, encode);

				sw.WriteLine("\n// バージョン情報");
				sw.WriteLine("$CHECK_VER$=" + Form_Version.check_time);

				foreach (Save_Info tmp_info in info_list)
				{
					object obj = tmp_info.obj;
					sw.WriteLine("");
					sw.WriteLine(common_save.comment_char + tmp_info.str);

					Type type = obj.GetType();
					// Dispatch is by exact type name, so a subclass of a listed control falls to
					// the default case and throws.
					switch (type.Name)
					{
						case "ListBox":
							{
								ListBox lst = (ListBox)obj;

								foreach (string item in lst.Items)
								{
									sw.WriteLine(tmp_info.control + common_save.para_start_char + item);
								}
							}
							break;

						case "ListView":
							{
								ListView lst = (ListView)obj;

								foreach (ListViewItem lst_item in lst.Items)
								{
									string item_str = string.Empty;
									for (int i = 0; i < lst_item.SubItems.Count; i++)
									{
										if (i > 0)
										{
											item_str += sub_para_sep;
										}

										item_str += lst_item.SubItems[i].Text;
									}


									// Only checked items get a ">True" suffix; on load a missing
									// suffix leaves the new item unchecked. For example, sub items
									// "a","b" when checked give "Form1.lv = a|b>True".
									if (lst_item.Checked == true)
									{
										item_str += main_para_sep + lst_item.Checked;
									}

									sw.WriteLine(tmp_info.control + common_save.para_start_char + item_str);
								}
							}
							break;

						case "CheckedListBox":
							{
								CheckedListBox lst = (CheckedListBox)obj;

								for (int i=0; i < lst.Items.Count; i++)
								{
									// For example "Form1.clb = apple|False"; the loader splits
									// this on '|' to restore both text and check state.
									sw.WriteLine(tmp_info.control + common_save.para_start_char + lst.Items[i].ToString() + common_save.sub_para_sep + lst.GetItemChecked(i));
								}
							}
							break;

						case "RadioButton":
							{
								RadioButton rdobtn = (RadioButton)obj;
								sw.WriteLine(tmp_info.control + common_save.para_start_char + rdobtn.Checked);
							}
							break;
						case "CheckBox":
							{
								CheckBox chkbox = (CheckBox)obj;
								sw.WriteLine(tmp_info.control + common_save.para_start_char + chkbox.Checked);
							}
							break;
						case "TextBox":
							{
								TextBox txtbox = (TextBox)obj;
								// Each line of the text gets its own key line; the loader joins them again.
								foreach (string line in txtbox.Text.Split(new string[] { "\r\n", "\n", "\r" }, StringSplitOptions.None))
								{
									sw.WriteLine(tmp_info.control + common_save.para_start_char + line);
								}
							}
							break;
						case "NumericUpDown":
							{
								NumericUpDown num = (NumericUpDown)obj;
								sw.WriteLine(tmp_info.control + common_save.para_start_char + num.Value);
							}
							break;

						case "ComboBox":
							{
								ComboBox cmb = (ComboBox)obj;
								// A null SelectedItem writes an empty value after " = ".
								sw.WriteLine(tmp_info.control + common_save.para_start_char + cmb.SelectedItem);
							}
							break;

						default:
							sw.Close();
							throw new ArgumentOutOfRangeException(type.Name + " Unsuported", "original");
					}
				}

				if ((add_str != null) && (add_str != string.Empty))
				{
					sw.WriteLine("");
					sw.WriteLine(add_str);
				}
			}
			catch (ArgumentOutOfRangeException)
			{
				throw;
			}
			catch
			{
				ret = false;
			}
			finally
			{
				if (sw != null)
				{
					sw.Close();
				}
			}

			return ret;
		}

		/// <summary>
		/// Splits on every '&gt;' and always returns at least one element: "a&gt;b&gt;c" gives
		/// ["a","b","c"], and "" gives [""].
		/// </summary>
		public static List<string> main_para_get(string para_str)
		{
			List<string> ret = new List<string>();

			while (true)
			{
				int idx;

				if(-1 == (idx=para_str.IndexOf(common_save.main_para_sep)))
				{
					break;
				}

				ret.Add(para_str.Substring(0, idx));
				para_str = para_str.Substring(idx + common_save.main_para_sep.Length);
			}

			ret.Add(para_str);

			return ret;
		}

		/// <summary>
		/// Works like main_para_get with '|': "x|True" gives ["x","True"].
		/// </summary>
		public static string[] sub_para_get(string para)
		{
			List<string> ret = new List<string>();

			while (true)
			{
				int idx;

				if (-1 == (idx = para.IndexOf(common_save.sub_para_sep)))
				{
					break;
				}

				ret.Add(para.Substring(0, idx));
				para = para.Substring(idx + common_save.sub_para_sep.Length);
			}

			ret.Add(para);

			return ret.ToArray();
		}

		public static bool true_or_false_judge(string str)
		{
			bool ret = false;

			// Matches only the exact text that bool.ToString produces ("True" or "False"), so
			// "true" throws.
			if (str.Equals(true.ToString()))
			{
				ret = true;
			}
			else if (str.Equals(false.ToString()))
			{
				ret = false;
			}
			else
			{
				throw new ArgumentOutOfRangeException(str + " Unsuported(true or false)", "original");
			}

			return ret;
		}

		public static bool load_proc(string path, List<Save_Info> info_list, Encoding encode)
		{
			bool ret = true;

			// A missing file returns true and leaves every control unchanged.
			if (System.IO.File.Exists(path))
			{
				StreamReader sr = null;
				string prev_key = string.Empty;

				try
				{
					if (encode == null)
					{
						encode = common_file.get_file_encode_default(path);
					}

					sr = new StreamReader(path, encode);

					while (0 <= sr.Peek())
					{
						string s = sr.ReadLine();
						string trim_str = s.Trim(); // 前後の空白を削除

						int idx;
						if (0 == (idx = trim_str.IndexOf("//")))
						{
							continue;
						}

						if (trim_str == string.Empty)
						{
							continue;
						}

						string check_str;

						check_str = "$CHECK_VER$=";
						// This test uses the untrimmed line, so the version line is recognised
						// only when it starts in column 0; the rest of the line becomes
						// check_time.
						idx = s.IndexOf(check_str);
						if (0 == idx)
						{
							Form_Version.check_time = s.Substring(check_str.Length);
							continue;
						}

						idx = s.IndexOf(para_start_char);
						// A key line needs text before ' = '. Any other line throws, and the
						// exception leaves the method.
						if (!(0 < idx))
						{
							throw new ArgumentOutOfRangeException(s + " Unsuported", "original");
						}

						string key = s.Substring(0, idx);
						string val = s.Substring(idx + para_start_char.Length);
						List<string> vals = common_save.main_para_get(val);

						// main_para_get always returns at least one element, so this check always
						// passes.
						if ((vals != null) && (vals.Count > 0))
						{
							foreach(Save_Info tmp in info_list)
							{
								if (tmp.control != key)
								{
									continue;
								}

								Type type = tmp.obj.GetType();
								switch (type.Name)
								{
									case "ListBox":
									{
										ListBox lst = (ListBox)tmp.obj;
										
										// Each line is one item, '>' and all. Items are appended,
										// not replacing existing ones.
										lst.Items.Add(val);
									}
									break;

									case "ListView":
									{
										ListView lst = (ListView)tmp.obj;

										// The first main part, split on '|', becomes the sub
										// items. A second part such as "True" then sets Checked on
										// the item just added.
										lst.Items.Add(new ListViewItem(common_save.sub_para_get(vals[0])));

										if (1 >= vals.Count)
										{
											break;
										}

										lst.Items[lst.Items.Count - 1].Checked = common_save.true_or_false_judge(vals[1]);
									}
									break;

									case "CheckedListBox":
									{
											CheckedListBox lst = (CheckedListBox)tmp.obj;
											
											// Each line is one item, '>' and all.
											string[] tmp2 = common_save.sub_para_get(val);

											// Item text that contains '|' is cut at the first '|'.
											lst.Items.Add(tmp2[0]);
											if (tmp2.Length > 1)
											{
												 if (common_save.true_or_false_judge(tmp2[1]) == true)
												 {
													 lst.SetItemChecked(lst.Items.Count - 1, true);
												 }
												 else
												 {
													 lst.SetItemChecked(lst.Items.Count - 1, false);
												 }
											}
											else
											{
												lst.SetItemChecked(lst.Items.Count - 1, false);
											}
									}
									break;

									case "RadioButton":
									{
										RadioButton rdobtn = (RadioButton)tmp.obj;
										rdobtn.Checked = common_save.true_or_false_judge(val);
									}
									break;

									case "CheckBox":
									{
										CheckBox chkbox = (CheckBox)tmp.obj;
										chkbox.Checked = common_save.true_or_false_judge(val);
									}
									break;

									case "TextBox":
									{
										TextBox txtbox = (TextBox)tmp.obj;
										// A line with the same key as the one before continues the text.
										txtbox.Text = (prev_key == key) ? txtbox.Text + "\r\n" + val : val;
									}
									break;

									case "NumericUpDown":
									{
										NumericUpDown num = (NumericUpDown)tmp.obj;
										// Text that doesn't parse as a number, or a number outside
										// Minimum..Maximum, leaves the control unchanged.
										try
										{
											num.Value = decimal.Parse(val);
										}
										catch
										{
										}
									}
									break;

									case "ComboBox":
									{
										ComboBox cmb = (ComboBox)tmp.obj;
										cmb.SelectedItem = val;
									}
									break;

									default:
										sr.Close();
										throw new ArgumentOutOfRangeException(type.Name + " Unsuported", "original");
								}

								// Only the first entry whose key matches gets the line.
								break;
							}
						}
						// Comment and blank lines skip this update, so two lines for the same
						// TextBox join even with such lines between them. For example, "F.t = a"
						// then "F.t = b" gives Text "a\r\nb".
						prev_key = key;
					}
				}
				catch (ArgumentOutOfRangeException)
				{
					throw;
				}
				catch
				{
					ret = false;
				}
				finally
				{
					if (sr != null)
					{
						sr.Close();
					}
				}
			}

			return ret;
		}
	}
}
