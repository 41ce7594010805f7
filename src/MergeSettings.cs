/*
 * Holds the shared settings and data types for a duplicate-file merge: extension lists, display
 * string tables that line up with enums, and classes that carry comparison results, merge
 * parameters and manual merge outcomes. Comp_Result keeps one Comp_Result_Item per compared pair,
 * each tied to a ListViewItem, and finds items by counting path matches. Manual_Merge_Para
 * collects exec_data entries that are later looked up by dest_path. Merge_Manual_Result is reset
 * with clear() between runs. The string tables and their enums must be kept in the same order by
 * hand.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DuplicateFileMerge
{
    // プロジェクト全体で使うデファイン、動的定義
    class MergeSettings
    {
        /// <summary>
        /// All of these extensions are lowercase with a leading dot. The lists are public, static
        /// and mutable, so any code can change them at runtime.
        /// </summary>
        public static List<string> Image_Ext_Text = new List<string>() { ".bmp", ".jpg", ".jpeg", ".png", ".tif", ".tiff" };
        public static List<string> Text_Ext_Text = new List<string>() { ".txt", ".csv", ".c", ".cc", ".cpp", ".cs", ".h" };
        /// <summary>
        /// Starts empty, so any entries must be added at runtime.
        /// </summary>
        public static List<string> Ather_Ext_Text = new List<string>();

        // res_kindに対応すること
        public static List<string> res_str = new List<string>()
        {
            "チェック対象をマージ",
            "チャック先をマージ",
            "以前のマージをマージ",
            "スキップ",
            "D&Dにより上書き",
            "他マージにより上書き",
            "削除",
            "保持",
            "保持（選択）",
            "D&Dで移動",
            "マージで移動",
            "失敗",
            "済み"
        };

        // Match_Kind_Bitに対応すること
        public static string[] Match_Kind_Str = new string[]
        { 
            "ファイル名一致",
            "ファイル名の一部が一致",
            "ファイル名の一部を除外で一致",
            "ファイル名の一部が曖昧文字で一致",
            "テキスト一致",
            "画像一致",
            "バイナリー一致",
        };

        /// <summary>
        /// Every Match_Kind_Bit value is below 0x100, so a value shifted left by 8 cannot overlap
        /// them. For example, 0x0010 &lt;&lt; 8 gives 0x1000.
        /// </summary>
        public static int sub_kind_shift = 8;      // サブ種別は上位バイトを使う


        // 比較結果
        public class Comp_Result
        {
            /// <summary>
            /// Distinct bits, so one kind argument can combine them. For example, 3 (src | dest)
            /// lets IndexOfAny match an item on either src_path or dest_path.
            /// </summary>
            public enum search_kind
            {
                src = 0x1,
                dest = 0x2,
                merge = 0x4
            }

            /// <summary>
            /// Each member is its own bit, so one int can hold several states, which are combined
            /// and tested by mask. Its value 0 (non) is the default of the int merge-kind fields in
            /// Comp_Result_Item.
            /// </summary>
            public enum Merge_Kind
            {
                non = 0x00000000,
                merged = 0x00000001,               //  2>    1つのファイルだけの時
                merged_before = 0x00000002,        //  2>    それ以前にマージされている
                m_recycler = 0x00000010,           //  2>    DstをRecyclerへ移動中に指定
                m_delete = 0x00000020,             //  2>    Destを削除中に指定
                m_overwrite = 0x00000100,          //  2>    DstをSrcで上書き中に指定
                d_overwrite = 0x00000200,          //  2>    DstをSrcで上書き中に指定
                m_move = 0x00000400,               //       Dstをマージ先に移動中に指定
                d_move = 0x00000800,               //       Dstをマージ先に移動中に指定
                err_delete = 0x00001000,           //        Dst削除中に問題発生
                err_failer = 0x00002000,           //  2>    失敗
                keep = 0x00010000,                 //  2>    保持
                select_keep = 0x00020000,          //  2>    保持（パスの選択あり）
                skip = 0x00040000,                 //        スキップ中に指定
                executed = 0x08000000              //  2>    実行済み
            }

            /// <summary>
            /// Resets both base paths and removes all items, so the same instance can be reused for
            /// a new comparison.
            /// </summary>
            public void Clear()
            {
                this.src_base_path  = String.Empty;
                this.dest_base_path = String.Empty;
                this.Items.Clear();
            }

            // kindに合致するPathが何件目になるか。
            // 1件目のindexを返す
            public int IndexOfAny(int kind, string path)
            {
                // count 0 means the first matching item.
                return IndexOfAny(kind, 0, path);
            }

            // kindに合致するPathが何件目になるか。
            // count番目のindexを返す
            public int IndexOfAny(int kind, int count, string path)
            {
                // hit starts at -1, so the first match brings it to 0. With count = 1 and matches
                // at items 2 and 5, item 2 gives hit = 0 and fails the count check, and item 5
                // gives hit = 1 and returns 5.
                int ret = -1;   // 無し
                int hit = -1;

                // An empty Items list, or fewer matches than count + 1, leaves ret at -1.
                for (int j = 0; j < Items.Count; j++)
                {
                    Comp_Result_Item it = Items[j];

                    // 対象を探す
                    if((common.any_bit_match(kind, (int)search_kind.src)   && (it.src_path == path)) ||
                       (common.any_bit_match(kind, (int)search_kind.dest)  && (it.dest_path == path)) ||
                       (common.any_bit_match(kind, (int)search_kind.merge) && (it.merge_path == path)))
                        hit++;

                    // 該当の場合
                    if (count <= hit)
                    {
                        ret = j;
                        break;
                    }
                }

                return ret;
            }

            // src_path, dest_path, merge_pathのすべてに合致する1件目の件数
            public int IndexOfAllMatch(string src_path, string dest_path, string merge_path)
            {
                // With count 0, this returns the first item that satisfies every non-empty path
                // argument.
                return IndexOfAllMatch(0, src_path, dest_path, merge_path);
            }

            // src_path, dest_path, merge_pathのすべてに合致するcount件目の件数。nullの場合は無縁。
            // 該当無しは -1
            public int IndexOfAllMatch(int count, string src_path, string dest_path, string merge_path)
            {
                // Uses the same hit counting as IndexOfAny, but every given path must match at
                // once, not just any of them.
                int ret = -1;   // 無し
                int hit = -1;

                for (int j = 0; j < Items.Count; j++)
                {
                    Comp_Result_Item it = Items[j];

                    // 対象を探す
                    if(((src_path  == null) || (src_path  == string.Empty) || (it.src_path   == src_path))  &&
                       ((dest_path == null) || (dest_path == string.Empty) || (it.dest_path  == dest_path)) &&
                       ((merge_path== null) || (merge_path== string.Empty) || (it.merge_path == merge_path)))
                        hit++;

                    // 該当の場合
                    if (count <= hit)
                    {
                        ret = j;
                        break;
                    }
                }

                return ret;
            }


            public string src_base_path = string.Empty;
            public string dest_base_path = string.Empty;
            public List<Comp_Result_Item> Items = new List<Comp_Result_Item>();

            /// <summary>
            /// The constructor leaves merge_path empty and the three merge-kind fields at 0.
            /// Callers set those later.
            /// </summary>
            public class Comp_Result_Item
            {
                public Comp_Result_Item(string src_path, string dest_path, int match_kind, ListViewItem l_item)
                {
                    this.src_path = src_path;
                    this.dest_path = dest_path;
                    this.match_kind = match_kind;
                    this.l_item = l_item;
                }

                public string src_path  = string.Empty;
                /// <summary>
                /// The existing comment says an empty dest_path marks the item for deletion, so an
                /// empty value here carries meaning.
                /// </summary>
                public string dest_path = string.Empty;         // 空文字は削除対象
                public string merge_path = string.Empty;

                public int match_kind;

                /// <summary>
                /// Links this result to its row in a ListView.
                /// </summary>
                public ListViewItem l_item;

                public int src_merge_kind;
                public int dest_merge_kind;
                public int merge_merge_kind;
            }
        }

        public class Merge_Exec_Param
        {
            public Comp_Result comp_result;           // 結果格納場所

            public string merge_dir_path = string.Empty;
            public bool merge_all_flg;
            public bool system_omit;
            public bool hidden_omit;
            /// <summary>
            /// Default value 1000. Its unit is not defined here.
            /// </summary>
            public int buf_size = 1000;

            public Manual_Merge_Para m_para;
        }

        public class Manual_Merge_Para
        {
            public class exec_data
            {
                /// <summary>
                /// The -1 defaults on the fields are replaced by whatever the caller passes in.
                /// </summary>
                public exec_data(int list_index, int merged_index, string dest_path)
                {
                    this.list_index = list_index;
                    this.merged_index = merged_index;
                    this.dest_path = dest_path;
                }

                public int list_index = -1;
                public int merged_index = -1;
                public string dest_path = string.Empty;
            }
            public List<exec_data> exec_data_list = new List<exec_data>();
            public bool list_exec_flg = true;

            public bool src_no_disp_flg;
            public bool dest_no_disp_flg;
            public string  src_path = string.Empty;
            public string  src_disp_path = string.Empty;
            public string  dest_path = string.Empty;
            public List<string> dest_disp_list = new List<string>();
            public string dest_priority_path = string.Empty;
            public bool priority_flg = true;
            public string merged_priority_path = string.Empty;
            public List<string> merged_list;
            public bool merged_priority_flg;
            public bool auto_flg;
            public string most_priority_path = string.Empty;
            public bool keep_flg = true;
            public bool delete_flg;
            public bool recycler_flg;

            public void exec_data_add(int list_index, int merged_index, string dest_path)
            {
                exec_data_list.Add(new exec_data(list_index, merged_index, dest_path));
            }

            /// <summary>
            /// Scans the list in insertion order and stops at the first entry whose dest_path is
            /// equal. So if one dest_path was added twice, the earlier entry wins. When nothing
            /// matches, the method returns false and leaves both ref arguments unchanged, so
            /// callers should initialise them first.
            /// </summary>
            public bool exec_data_get(string dest_path, ref int list_index, ref int merged_index)
            {
                bool ret = false;
                foreach(exec_data ed in exec_data_list)
                {
                    if (dest_path == ed.dest_path)
                    {
                        list_index   = ed.list_index;
                        merged_index = ed.merged_index;
                        ret = true;
                        break;
                    }
                }

                return ret;
            }
        }

        public class Merge_Manual_Result
        {
            // 作業に使うproperty
            public bool input_wait_flg = true;
            public bool src_flg = true;
            public string src_path = string.Empty;
            public string dest_path = string.Empty;
            public string merge_dir_path = string.Empty;
            public List<string> delete_list = new List<string>();

            // 作業結果（プログレスバーのためにpublic）
            public int kind;

            /// <summary>
            /// keep_list, delete_comp_list and err_list are filled while the work runs. clear()
            /// empties them but does not replace them, so references held elsewhere stay valid.
            /// </summary>
            public List<string> keep_list = new List<string>();
            public bool keep_flg;
            public bool delete_flg;
            public bool recycler_flg;
            public List<string> delete_comp_list = new List<string>();
            public List<string> err_list = new List<string>();

            public bool copy_flg;

            public int list_exec_count;

            /// <summary>
            /// Restores every field to the same value as its initializer. input_wait_flg and
            /// src_flg go back to true, and the other flags go back to false, so a reused instance
            /// behaves like a new one.
            /// </summary>
            public void clear()
            {
                input_wait_flg = true;
                src_flg = true;
                src_path = String.Empty;
                dest_path = String.Empty;
                merge_dir_path = String.Empty;
                delete_list.Clear();

                // 0 is also the value of Merge_Result_Kind.non.
                kind = 0;

                keep_list.Clear();
                keep_flg = false;
                delete_flg = false;
                recycler_flg = false;

                delete_comp_list.Clear();
                err_list.Clear();

                copy_flg = false;
                list_exec_count = 0;
            }
        }

        public class Merge_Executed
        {
            /// <summary>
            /// The delete list is copied into a new List, so later changes to the caller's list do
            /// not reach this record. A null argument leaves delete_path_list null. over_write_flg
            /// and delete_flg stay false, and priority_index stays -1, until they are set after
            /// construction.
            /// </summary>
            public Merge_Executed(string src_path, string dest_path, string merge_src_path, string merge_dest_path, bool copy_flg, List<string> delete_path_list)
            {
                this.src_path = src_path;
                this.dest_path = dest_path;
                this.merge_src_path = merge_src_path;
                this.merge_dest_path = merge_dest_path;
                if (delete_path_list != null)
                    this.delete_path_list = new List<string>(delete_path_list);
                this.copy_flg = copy_flg;
            }

            public string src_path = string.Empty;
            public string dest_path = string.Empty;
            public string merge_src_path = string.Empty;
            public string merge_dest_path = string.Empty;
            public List<string> delete_path_list;
            public bool over_write_flg;
            public bool copy_flg;
            public bool delete_flg;
            public int priority_index = -1;
        }
        
        // 比較方法のビット値
        public enum Match_Kind_Bit
        {
            /// <summary>
            /// Single-bit flags whose order matches Match_Kind_Str, so entry n of that array lines
            /// up with the flag 1 &lt;&lt; n. For example, dup_text 0x0010 is bit 4, which is
            /// "テキスト一致".
            /// </summary>
            name = 0x0001,          // "ファイル名一致",
            name_include = 0x0002,  // "ファイル名の一部が一致",
            name_out_side = 0x0004, // "ファイル名の一部を除外で一致",
            name_lower = 0x0008,    // "ファイル名の一部が曖昧文字で一致",

            dup_text = 0x0010,      // "テキスト一致",
            dup_bitmap = 0x0020,    // "画像一致",
            dup_binary = 0x0040,    // "バイナリー一致",
        }

        // pathのチェック種別
        public enum comp_column
        {
            /// <summary>
            /// Consecutive values from 0 to 4, unlike the bit-flag enums in this file.
            /// </summary>
            src_path = 0x0,
            dest_path = 0x1,
            match_str = 0x2,
            merge_res = 0x3,
            merge_path = 0x4
        }

        // 比較結果
        public enum Merge_Result_Kind
        {
            /// <summary>
            /// Plain sequential values from 0 to 9, not flags, so only one of them applies at a
            /// time.
            /// </summary>
            non = 0,
            init_ng = 1,
            cancel = 2,
            skip = 3,
            manual_exec = 4,
            auto_exec = 5,
            keep = 6,
            delete_only = 7,        // 削除
            delete_force = 8,       // 強制削除
            drag_and_drop = 9,      // D＆D
        }

        public enum res_kind
        {
            /// <summary>
            /// non (-1) has no entry in res_str. The other 13 members, 0 through 0xc, index res_str
            /// in order, so a new member needs a string added at the same position.
            /// </summary>
            non = -1,
            merge_src = 0x0,               
            merge_dest = 0x1,              
            merge_before_marge = 0x2,      
            skip = 0x3,                    
            d_overwrite = 0x4,             
            m_overwrite = 0x5,             
            merge_del = 0x6,               
            setting_keep = 0x7,            
            manual_keep = 0x8,
            d_move = 0x9,
            m_move = 0xa,
            failure = 0xb,
            executed = 0xc
        }

        public enum file_kind
        {
            /// <summary>
            /// Members take the implicit values 0 through 6, so non is also the default value of a
            /// file_kind field.
            /// </summary>
            non,
            file,
            image,
            binary,
            ather,
            delete,
            not_list
        }

    }
}
