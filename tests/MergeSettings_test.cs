/*
 * Tests the comparison result list, the manual merge bookkeeping and the merge result records of
 * MergeSettings. The first test sets a merge path on one item, stores and reads back an execution
 * entry, and checks that clearing a result leaves an executed record untouched. The second test
 * runs source, destination and merge lookups with and without a start index, and checks that Clear
 * resets the list and its base path.
 */
using System.Collections.Generic;
using Xunit;

namespace DuplicateFileMerge
{
	public class MergeSettings_test
	{
		[Fact]
		public void merge_is_tracked()
		{
			MergeSettings.Comp_Result comp_result = new MergeSettings.Comp_Result();
			// The two items share the path /b, once as destination and once as source, so the
			// search kind decides which item a lookup finds.
			comp_result.Items.Add(new MergeSettings.Comp_Result.Comp_Result_Item("/a", "/b", (int)MergeSettings.Match_Kind_Bit.name, null));
			comp_result.Items.Add(new MergeSettings.Comp_Result.Comp_Result_Item("/b", "/c", (int)MergeSettings.Match_Kind_Bit.dup_binary, null));
			comp_result.Items[1].merge_path = "/m";
			// Searching by source skips item 0, where /b is only the destination, and returns 1.
			Assert.Equal(1, comp_result.IndexOfAny((int)MergeSettings.Comp_Result.search_kind.src, "/b"));

			MergeSettings.Manual_Merge_Para m_para = new MergeSettings.Manual_Merge_Para();
			// Stores list index 3 and merged index 1 under the path /c; exec_data_get returns both
			// by reference and returns false for a path that was never added.
			m_para.exec_data_add(3, 1, "/c");
			int list_index = -1;
			int merged_index = -1;
			Assert.True(m_para.exec_data_get("/c", ref list_index, ref merged_index));
			Assert.Equal(3, list_index);
			Assert.Equal(1, merged_index);
			Assert.False(m_para.exec_data_get("/x", ref list_index, ref merged_index));

			MergeSettings.Merge_Manual_Result result = new MergeSettings.Merge_Manual_Result();
			result.kind = (int)MergeSettings.Merge_Result_Kind.auto_exec;
			result.src_flg = false;
			result.delete_list.Add("/a");
			MergeSettings.Merge_Executed executed = new MergeSettings.Merge_Executed("/a", "/b", "/m", "/m/b", true, result.delete_list);
			// After clear, kind is 0, src_flg is true and delete_list is empty, yet the record
			// built from that list before the clear still reports /a.
			result.clear();
			Assert.Equal(0, result.kind);
			Assert.True(result.src_flg);
			Assert.Empty(result.delete_list);
			Assert.Equal(new List<string>() { "/a" }, executed.delete_path_list);
			// With the flag false and a null list, the record holds no delete list.
			Assert.Null(new MergeSettings.Merge_Executed("/a", "/b", "/m", "/m/b", false, null).delete_path_list);

			Assert.Equal("済み", MergeSettings.res_str[(int)MergeSettings.res_kind.executed]);
		}

		[Fact]
		public void comp_result_lookups_by_kind_and_count()
		{
			MergeSettings.Comp_Result comp_result = new MergeSettings.Comp_Result();
			comp_result.Items.Add(new MergeSettings.Comp_Result.Comp_Result_Item("/a", "/b", 0, null));
			comp_result.Items.Add(new MergeSettings.Comp_Result.Comp_Result_Item("/b", "/a", 0, null));
			comp_result.Items.Add(new MergeSettings.Comp_Result.Comp_Result_Item("/a", "/c", 0, null));
			comp_result.Items[2].merge_path = "/a";
			int src = (int)MergeSettings.Comp_Result.search_kind.src;
			int dest = (int)MergeSettings.Comp_Result.search_kind.dest;
			int merge = (int)MergeSettings.Comp_Result.search_kind.merge;

			Assert.Equal(0, comp_result.IndexOfAny(src, "/a"));
			// The start index is exclusive: from 1 the search finds item 2, but from 2 it finds
			// nothing even though item 2's source is /a.
			Assert.Equal(2, comp_result.IndexOfAny(src, 1, "/a"));
			Assert.Equal(-1, comp_result.IndexOfAny(src, 2, "/a"));
			Assert.Equal(1, comp_result.IndexOfAny(dest, "/a"));
			// Kinds combine as bits; the search begins after index 1, so it skips item 1's
			// destination /a and matches item 2 through its merge path /a.
			Assert.Equal(2, comp_result.IndexOfAny(dest | merge, 1, "/a"));
			Assert.Equal(-1, comp_result.IndexOfAny(merge, "/b"));

			Assert.Equal(2, comp_result.IndexOfAllMatch("/a", "/c", null));
			// An empty destination does not restrict the match, so item 2, whose destination is
			// /c, is still found.
			Assert.Equal(2, comp_result.IndexOfAllMatch(1, "/a", string.Empty, null));
			Assert.Equal(-1, comp_result.IndexOfAllMatch("/a", "/a", null));

			comp_result.src_base_path = "/";
			// Clear also resets src_base_path to an empty string, and afterwards no lookup finds
			// anything.
			comp_result.Clear();
			Assert.Equal(string.Empty, comp_result.src_base_path);
			Assert.Equal(-1, comp_result.IndexOfAny(src, "/a"));
		}
	}
}
