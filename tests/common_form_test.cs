/*
 * Tests the common_form helpers on real WinForms controls: number text boxes, list box reordering
 * and reading, combo box filling, tracking the last selected ListView item, and building and
 * searching a folder TreeView from the disk, including drive roots.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace DuplicateFileMerge
{
	public class common_form_test : temp_dir_test
	{
		[Fact]
		public void boxes_and_lists_are_handled()
		{
			TextBox t_box = new TextBox();
			// An empty or non-numeric box is filled with the default, which is also returned; a
			// numeric box keeps its value.
			Assert.Equal(5, common_form.init_textBox_value(t_box, 5));
			Assert.Equal("5", t_box.Text);
			t_box.Text = "12a";
			Assert.Equal(7, common_form.init_textBox_value(t_box, 7));
			Assert.Equal("7", t_box.Text);
			t_box.Text = "12";
			Assert.Equal(12, common_form.init_textBox_value(t_box, 7));

			ListBox l_box = new ListBox();
			l_box.Items.AddRange(new object[] { "A", "B", "C" });
			// With nothing selected there is nothing to move.
			Assert.False(common_form.listBox_order_up(l_box));
			l_box.SelectedIndex = 1;
			Assert.True(common_form.listBox_order_up(l_box));
			Assert.Equal(0, l_box.SelectedIndex);
			// From A B C with A selected, two moves down give A B C and then A C B, and the
			// selection follows the item to index 2, where a further move fails.
			Assert.True(common_form.listBox_order_down(l_box));
			Assert.True(common_form.listBox_order_down(l_box));
			Assert.Equal(2, l_box.SelectedIndex);
			Assert.False(common_form.listBox_order_down(l_box));
			// The true flag returns the items in lower case.
			Assert.Equal(new List<string>() { "a", "c", "b" }, common_form.listBox_list_get(l_box, true));
			Assert.Equal(new List<string>() { "A", "C", "B" }, common_form.listBox_list_get(l_box, false));

			ComboBox c_box = new ComboBox();
			// A null list leaves the box disabled.
			common_form.combo_add(c_box, null, null);
			Assert.False(c_box.Enabled);
			c_box.Items.Add("abc");
			common_form.combo_add(c_box, new List<string>() { "UTF-8", "Unicode(UTF-16)" }, "UTF-8");
			Assert.True(c_box.Enabled);
			// Items already in the box stay, so one plus two gives three.
			Assert.Equal(3, c_box.Items.Count);
			Assert.Equal("UTF-8", c_box.SelectedItem);
			// The width is 7 per character of the longest item, "Unicode(UTF-16)", which has 15
			// characters.
			Assert.Equal(15 * 7, c_box.DropDownWidth);
		}

		[Fact]
		public void last_selected_list_item_is_tracked()
		{
			ListView l_view = new ListView();
			l_view.CreateControl();
			l_view.Items.AddRange(new ListViewItem[] { new ListViewItem("a"), new ListViewItem("b"), new ListViewItem("c") });

			l_view.Items[2].Selected = true;
			Assert.Equal(2, common_form.last_select_index_get(l_view));
			l_view.Items[0].Selected = true;
			Assert.Equal(0, common_form.last_select_index_get(l_view));
			// A second call with no change in the selection returns -1.
			Assert.Equal(-1, common_form.last_select_index_get(l_view));
			l_view.Items[0].Selected = false;
			// After item 0 is deselected, the call reports item 2, which is still selected.
			Assert.Equal(2, common_form.last_select_index_get(l_view));
			l_view.Items[2].Selected = false;
			Assert.Equal(-1, common_form.last_select_index_get(l_view));
		}

		[Fact]
		public void folder_tree_is_built()
		{
			Directory.CreateDirectory(Path.Combine(dir, "a", "b"));
			Directory.CreateDirectory(Path.Combine(dir, "c"));
			DirectoryInfo hidden = Directory.CreateDirectory(Path.Combine(dir, ".h"));
			hidden.Attributes = FileAttributes.Directory | FileAttributes.Hidden;
			TreeView t_view = new TreeView();
			t_view.PathSeparator = "/";

			// With these flags the hidden folder .h is left out, and a is loaded one level deeper,
			// so its child b is present.
			common_form.node_init_set(t_view, dir, false, true);
			TreeNode node_a = common_form.get_node(t_view.Nodes, dir + "/a");
			Assert.Equal(new string[] { "a", "c" }, node_names(t_view.Nodes[0].Nodes));
			Assert.Equal("b", node_a.Nodes[0].Text);
			Assert.Null(common_form.get_node(t_view.Nodes, dir + "/.h"));

			// Expanding with these flags reloads the children and includes the hidden folder.
			common_form.node_BeforeExpand(t_view.Nodes[0], false, false, false);
			Assert.Equal(new string[] { ".h", "a", "c" }, node_names(t_view.Nodes[0].Nodes));
			// Without sub_exec_flg a child keeps only its placeholder.
			Assert.Equal(string.Empty, common_form.get_node(t_view.Nodes, dir + "/a").Nodes[0].Text);

			Assert.True(common_form.node_select(t_view, dir + "/c"));
			Assert.False(common_form.node_select(t_view, dir + "/x"));
			// The true flag creates the missing nodes x and y and selects y.
			Assert.True(common_form.node_select_or_add(t_view, dir + "/x/y", true));
			Assert.Equal(dir + "/x/y", t_view.SelectedNode.FullPath);
			Assert.True(common_form.node_add(t_view.Nodes, dir + "/x"));
			// Adding x, now present in the tree, returns true, while "/" returns false.
			Assert.False(common_form.node_add(t_view.Nodes, "/"));

			TreeView drives = new TreeView();
			// The drive list includes the root of the test folder.
			common_form.node_drive_set(drives);
			Assert.Contains(Path.GetPathRoot(dir), node_names(drives.Nodes));
			// A root that ends with the separator still finds the folders added below it.
			drives.PathSeparator = "/";
			Assert.True(common_form.node_select_or_add(drives, dir + "/x", false));
			Assert.Equal("x", drives.SelectedNode.Text);
		}

		private static string[] node_names(TreeNodeCollection nodes)
		{
			List<string> names = new List<string>();
			foreach (TreeNode node in nodes)
			{
				names.Add(node.Text);
			}
			// Ordinal sorting gives a fixed order, so ".h" comes before "a" whatever the culture.
			names.Sort(System.StringComparer.Ordinal);
			return names.ToArray();
		}
	}
}
