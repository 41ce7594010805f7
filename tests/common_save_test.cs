/*
 * Tests common_save, which writes control values to a settings file and reads them back into
 * controls with the same names. make_form gives each control the name of its type plus "1" on a
 * form called main_form, so the keys in the file take the form main_form.TextBox1. The tests
 * round-trip each supported control type, split parameter text, and check that bad lines and
 * unsupported controls throw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace DuplicateFileMerge
{
	public class common_save_test : temp_dir_test
	{
		private static List<common_save.Save_Info> make_form(Control[] controls)
		{
			Form form = new Form();
			form.Name = "main_form";
			List<common_save.Save_Info> info_list = new List<common_save.Save_Info>();
			foreach (Control control in controls)
			{
				// Names must match between saving and loading, so both sides build them the same
				// way from the control type.
				control.Name = control.GetType().Name + "1";
				form.Controls.Add(control);
				info_list.Add(new common_save.Save_Info(control, control.Name));
			}
			return info_list;
		}

		/// <summary>
		/// Each call makes a fresh set, so loading fills controls that were never set by hand.
		/// </summary>
		private static Control[] make_controls()
		{
			ComboBox combo = new ComboBox();
			combo.Items.AddRange(new object[] { "one", "two" });
			return new Control[] { new ListBox(), new ListView(), new CheckedListBox(), new RadioButton(), new CheckBox(), new TextBox() { Multiline = true }, new NumericUpDown(), combo };
		}

		[Fact]
		public void form_settings_are_saved_and_loaded()
		{
			string path = Path.Combine(dir, "setting.ini");
			Control[] src = make_controls();
			((ListBox)src[0]).Items.AddRange(new object[] { "*.tmp", "copy*" });
			ListView l_view = (ListView)src[1];
			// The first item has an empty first column, to check that empty text survives.
			l_view.Items.Add(new ListViewItem(new string[] { "", "b" }));
			l_view.Items.Add(new ListViewItem(new string[] { "c", "d" }));
			l_view.Items[1].Checked = true;
			CheckedListBox c_list = (CheckedListBox)src[2];
			c_list.Items.Add("x");
			c_list.Items.Add("y", true);
			((RadioButton)src[3]).Checked = true;
			((CheckBox)src[4]).Checked = true;
			// The text holds "=", ">" and blank lines, the same marks the file format uses as
			// separators, and must come back unchanged.
			src[5].Text = "a = b > c\r\n\r\nlast";
			((NumericUpDown)src[6]).Value = 42;
			((ComboBox)src[7]).SelectedItem = "two";
			// check_time is saved with the form settings and restored on load.
			Form_Version.check_time = "2026/12/15 10:00:00";

			Assert.True(common_save.save_proc(path, make_form(src), Encoding.UTF8, "// end"));

			Form_Version.check_time = string.Empty;
			Control[] dest = make_controls();
			// With a null encoding the file's encoding is detected on load.
			Assert.True(common_save.load_proc(path, make_form(dest), null));

			Assert.Equal("2026/12/15 10:00:00", Form_Version.check_time);
			Assert.Equal(new object[] { "*.tmp", "copy*" }, ((ListBox)dest[0]).Items.Cast<object>());
			ListView loaded = (ListView)dest[1];
			Assert.Equal(2, loaded.Items.Count);
			Assert.Equal("", loaded.Items[0].SubItems[0].Text);
			Assert.Equal("b", loaded.Items[0].SubItems[1].Text);
			Assert.False(loaded.Items[0].Checked);
			Assert.Equal("d", loaded.Items[1].SubItems[1].Text);
			Assert.True(loaded.Items[1].Checked);
			CheckedListBox loaded_list = (CheckedListBox)dest[2];
			Assert.Equal(new object[] { "x", "y" }, loaded_list.Items.Cast<object>());
			Assert.False(loaded_list.GetItemChecked(0));
			Assert.True(loaded_list.GetItemChecked(1));
			Assert.True(((RadioButton)dest[3]).Checked);
			Assert.True(((CheckBox)dest[4]).Checked);
			Assert.Equal("a = b > c\r\n\r\nlast", dest[5].Text);
			Assert.Equal(42, ((NumericUpDown)dest[6]).Value);
			Assert.Equal("two", ((ComboBox)dest[7]).SelectedItem);
		}

		[Fact]
		public void parameters_are_split()
		{
			// Splitting on '>' keeps the trailing empty part, and empty text gives one empty
			// element.
			Assert.Equal(new List<string>() { "a", "b", "" }, common_save.main_para_get("a>b>"));
			Assert.Equal(new List<string>() { "" }, common_save.main_para_get(""));
			// Splitting on '|' keeps the empty part before it.
			Assert.Equal(new string[] { "", "b" }, common_save.sub_para_get("|b"));
			Assert.True(common_save.true_or_false_judge("True"));
			Assert.False(common_save.true_or_false_judge("False"));
			// Only "True" and "False" are accepted, with exact case; "true" throws.
			Assert.Throws<ArgumentOutOfRangeException>(() => common_save.true_or_false_judge("true"));
		}

		[Fact]
		public void bad_lines_and_controls_are_refused()
		{
			string path = Path.Combine(dir, "setting.ini");
			Control[] controls = new Control[] { new TextBox(), new Button() };
			List<common_save.Save_Info> info_list = make_form(controls);

			File.WriteAllText(path, "main_form.TextBox1 = ok\nno separator\n");
			// The line with no separator throws, but the line before it has already been applied.
			Assert.Throws<ArgumentOutOfRangeException>(() => common_save.load_proc(path, info_list, Encoding.UTF8));
			Assert.Equal("ok", controls[0].Text);

			File.WriteAllText(path, "main_form.Button1 = x\n");
			// A Button cannot be loaded or saved, so both calls throw.
			Assert.Throws<ArgumentOutOfRangeException>(() => common_save.load_proc(path, info_list, Encoding.UTF8));
			Assert.Throws<ArgumentOutOfRangeException>(() => common_save.save_proc(path, info_list, Encoding.UTF8));

			// A missing file loads nothing and still returns true.
			Assert.True(common_save.load_proc(Path.Combine(dir, "missing.ini"), info_list, null));
		}
	}
}
