/*
 * Shared static helpers cover bit-flag tests, joining the names of set flags, reading and writing
 * single string values under a per-user registry key, reading leading digits, capping long counts
 * to int, and single-star wildcard matching and checking. wild_str_change removes wildcard
 * patterns from text. It first passes both the text and each pattern through hankaku_change when
 * asked, and lowercases them when asked, so the two compare in the same form. hankaku_change
 * narrows each regex match through myReplacer. On a bad regex it either shows a message box or
 * rethrows.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace DuplicateFileMerge{
class common{
	public const string temp_extension=".tmp";
	public const string backup_extension="_old";
	public const string wild_card="*";
	public static char[] numerical_str = {'0','1','2','3','4','5','6','7','8','9'};
	public enum unit_time:int{
		sec
		,min
		,hour
	}
	public static string[] unit_time_str = {"秒間","分間","時間"};

	public static string hankaku_change_setting = "[０-９Ａ-Ｚａ-ｚ－　]+";
	/// <summary>
	/// Bit 0 selects str_list[0], bit 1 selects str_list[1], and so on, and the selected entries
	/// are joined with "、". For example, names {"a","b","c"} with bit 5 give "a、c". Bits past the
	/// end of the list are ignored.
	/// </summary>
	public static string bit_str_get(string[] str_list,int bit){
		string retV = string.Empty;
		for(int i=0;i<str_list.Length;i++){
			if((bit & 0x01)>0){
				if(retV!=string.Empty){
					retV+="、";
				}
				retV+=str_list[i];
			}
			bit >>= 1;
		}
		return(retV);
	}
	/// <summary>
	/// Returns true only when one of the two masks hits. The match mask is checked first, so
	/// result_flg becomes true if both hit. When neither hits, result_flg is left as it was.
	/// </summary>
	public static bool bit_match(int bit,int check_match_bit,int check_unmatch_bit,ref bool result_flg){
		bool retV = false;
		if((bit & check_match_bit)>0){
			result_flg = true;
			retV = true;
		}else if((bit & check_unmatch_bit)>0){
			result_flg = false;
			retV = true;
		}
		return(retV);
	}
	public static bool any_bit_match(int bit,int check_match_bit){
		bool retV = false;
		if((bit & check_match_bit)>0){
			retV = true;
		}
		return(retV);
	}
	/// <summary>
	/// True only when some bit of true_bit is set and no bit of false_bit is set.
	/// </summary>
	public static bool bit_true_and_false_match(int bit,int true_bit,int false_bit){
		bool retV = false;
		if( ((bit & true_bit)>0) && 
			((bit & false_bit)==0)
		){
			retV = true;
		}
		return(retV);
	}
	public static bool reg_set_one(string sub,string ver,string data_kind_str,string set_str){
		// CreateSubKey makes the key path if it is missing. The method returns true on every
		// normal return, and failures surface as exceptions.
		RegistryKey wrk_key = Registry.CurrentUser.CreateSubKey("Software\\JALSAZO\\"+sub+"\\"+ver);
		wrk_key.SetValue(data_kind_str,set_str);
		wrk_key.Close();
		return(true);
	}
	public static bool reg_get_one(string sub,string ver,string data_kind_str,ref string get_str){
		RegistryKey wrk_key = Registry.CurrentUser.OpenSubKey("Software\\JALSAZO\\"+sub+"\\"+ver,false);
		bool retV = true;
		// An absent key returns false and leaves get_str untouched. If the key exists but the
		// value does not, get_str becomes null.
		if (wrk_key == null){
			return(false);
		}
		get_str = (string)wrk_key.GetValue(data_kind_str);
		wrk_key.Close();
		return(retV);
	}
	public static int int_str_judge(string str){
		long		renban = 0;
		return(int_str_judge(str,ref renban));
	}
	/// <summary>
	/// Counts the leading ASCII digits and returns that count, and renban receives their value. For
	/// example, "012ab" returns 3 with renban 12. A parse failure such as overflow past the long
	/// range is swallowed and leaves renban at 0.
	/// </summary>
	public static int int_str_judge(string str,ref long renban){
		int			i,retV;
		retV = 0;
		renban = 0;
		for(i=0; i<str.Length;i++){
			// IndexOfAny on a one-character string gives 0 for a digit and -1 otherwise.
			if(str.Substring(i,1).IndexOfAny(numerical_str)!=0)	break;
			retV += 1;
		}
		if(retV>0){
			try{	renban = long.Parse(str.Substring(0,retV));	}catch{}
		}
		return(retV);
	}
	/// <summary>
	/// Caps only the upper end, so values below int.MinValue are cast directly.
	/// </summary>
	public static int count_safe(long count){
		int	retV;
		if(int.MaxValue<count){
			retV = int.MaxValue;
		}else{
			retV = (int)count;
		}
		return(retV);
	}
	public static string decimal_pickup(string src)
	{
		Regex regex = new Regex("[^0-9]");
		return(regex.Replace(src,""));
	}
	/// <summary>
	/// Only the first star acts as a wildcard. The text must start with the part before it and end
	/// with the part after it, so "ab*yz" matches "abxyz". Without a star, exact equality is
	/// required.
	/// </summary>
	public static bool wild_str_match(string str,string wild_str){
		int		chr_at;

		if((-1!=(chr_at=wild_str.IndexOf('*')))&&(str.Length>=wild_str.Length - 1)){
			string	f1,f2;
			f1 = wild_str.Substring(0,chr_at);
			f2 = wild_str.Substring(chr_at + 1);

			if((f1!=string.Empty)&&(0!=str.IndexOf(f1))){
				return(false);
			}
			// The last occurrence of f2 starts at Length - f2.Length exactly when the text ends
			// with f2.
			if((f2==string.Empty)||(str.Length - f2.Length ==str.LastIndexOf(f2))){
				return(true);
			}else{
				return(false);
			}
		}else{
			if(str.Equals(wild_str)){
				return(true);
			}else{
				return(false);
			}
		}
	}
	//	ワイルドカードの使い方チェック
	public static bool wild_str_check(bool nomal_flg,bool single_flg,bool double_flg,string str,bool disp_flg){
		bool	retV = false;
		string	wrk_msg;
		int		count;
		int		chk_at;

		count = 0;
		chk_at = -1;
		while(- 1 != (chk_at = str.IndexOf("*",chk_at+1))){
			count += 1;
		}
		// Zero stars pass when nomal_flg is set, and one star passes anywhere when single_flg is
		// set. Two stars pass only as an adjacent "**" at the very start or end when double_flg is
		// set, so "**abc" passes and "a**b" fails. Three or more stars always fail.
		switch(count){
			case 0:
				if(true==nomal_flg) retV = true;
				break;
			case 1:
				if(true==single_flg) retV = true;
				break;
			case 2:
				if(true==double_flg){
					chk_at = str.IndexOf("**");
					if(-1 != chk_at){
						if( (chk_at==0) || (chk_at==str.Length - 2)){
							retV = true;
						}
					}
				}
				break;
			default:
				break;
		}
		if(retV==false){
			if(disp_flg){
				wrk_msg = "「*」の設定方法に誤りがあります。\n";
				if(nomal_flg)	wrk_msg += "\tなしの場合、可";
				if(single_flg)	wrk_msg += "\t１つの場合、どこでも可\n";
				if(double_flg)	wrk_msg += "\t2つの場合、先頭もしくは末尾で連続\n";
				wrk_msg += "\tその他の場合、不可";
				MessageBox.Show(wrk_msg,"ワイルドカードエラー",MessageBoxButtons.OK);
			}
		}
		return(retV);
	}
	/// <summary>
	/// A leading "**" or "*" repeatedly cuts the text through each occurrence of the rest of the
	/// pattern. A trailing star, or "**" elsewhere, truncates at the first occurrence. A middle
	/// star removes each span from first_wstr to the following last_wstr, so "(*)" turns "x(1)y(2)"
	/// into "xy". A pattern with no star removes every occurrence. Patterns apply in list order,
	/// each to the previous result.
	/// </summary>
	public static string wild_str_change(List<string> wild_setting,bool hankaku_change_flg,string hankaku_setthing,bool lower_change_flg,string str){
		string	retV = str;
		//	変換前小細工！
		if(true==hankaku_change_flg){
			retV = hankaku_change(retV,hankaku_setthing,true);
		}
		if(true==lower_change_flg){
			retV = retV.ToLower();
		}
		for(int j=0;j<wild_setting.Count;j++){
			int		start_at;
			int		last_at;
			int		chr_at;
			string	wild_str;

			wild_str = wild_setting[j];
			if(true==hankaku_change_flg){
				// A conversion error here is ignored, and the pattern is used unconverted.
				try{
						wild_str = hankaku_change(wild_str,hankaku_setthing,true);
				}catch{
				}
			}
			if(true==lower_change_flg){
				wild_str = wild_str.ToLower();
			}
			// Stars alone leave nothing to match, so the text stays as it is.
			if(string.Empty==wild_str.Trim('*')){
				continue;
			}
			//	＜＜＜	前方一致」処理	＞＞＞
			start_at = 0;
			last_at = 0;
			chr_at = 0;
			if(-1!=(chr_at = wild_str.IndexOf("**"))){
				if(chr_at==0){
					wild_str = wild_str.Substring(2);
					while(-1!=(last_at = retV.IndexOf(wild_str))){
						retV = retV.Substring(last_at + wild_str.Length);
					}
				}else{
					wild_str = wild_str.Substring(0,chr_at);
					while(-1!=(start_at = retV.IndexOf(wild_str))){
						retV = retV.Substring(0,start_at);
					}
				}
			}else if(-1!=(chr_at=wild_str.IndexOf("*"))){
				//	＜＜＜先頭及び末尾処理＞＞＞
				if(chr_at==0){
					wild_str = wild_str.Substring(1);
					while(-1!=(last_at = retV.IndexOf(wild_str))){
						retV = retV.Substring(last_at + wild_str.Length );
					}
				}else if(chr_at == wild_str.Length - 1){
					wild_str = wild_str.Substring(0,chr_at);
					while(-1!=(start_at = retV.IndexOf(wild_str))){
						retV = retV.Substring(0,start_at);
					}
				//	＜＜＜中間指定処理＞＞＞
				}else{
					string	first_wstr,last_wstr;
					first_wstr = wild_str.Substring(0,chr_at);
					last_wstr = wild_str.Substring(chr_at+1);
					while(-1!=(start_at = retV.IndexOf(first_wstr))){
						if( -1 == (last_at = retV.IndexOf(last_wstr,start_at+first_wstr.Length))){
							break;	//	途中で見つからなければ、そのまま出る！
						}else{
							retV = retV.Substring(0,start_at) + retV.Substring(last_at+last_wstr.Length);
						}
					}
				}
			}else{
				//	＜＜＜中間指定＞＞＞
				while(- 1 != (chr_at = retV.IndexOf(wild_str)) ){
					retV = retV.Substring(0,chr_at) + retV.Substring(chr_at + wild_str.Length);
				}
			}
		}
		return(retV);
	}
	private static string myReplacer(Match m)
	{
		// Converts the matched characters to their narrow (half-width) forms.
		return(Microsoft.VisualBasic.Strings.StrConv(m.Value,Microsoft.VisualBasic.VbStrConv.Narrow,0));
	}
	//	全角半角変換！
	public static string hankaku_change(string str,string change_setting,bool disp_flg){
		string				wrk_str;
		string				retV = string.Empty;
		// A null or empty setting falls back to the default class of full-width digits, letters,
		// hyphen and space.
		if((null==change_setting)||(change_setting==string.Empty)){
			change_setting = common.hankaku_change_setting;
		}
		try{
			Regex	r = new Regex(change_setting);

			retV = r.Replace(str, myReplacer);
		}catch{
			// With disp_flg set, a bad pattern shows a message and the method returns an empty
			// string.
			if(disp_flg){
				wrk_str = "全角・半角変換の変換コードに誤りがあります。\n";
				wrk_str += "設定を確認してください。\n\n";
				wrk_str += "全角・半角を区別して実行する場合「はい」、";
				wrk_str += "設定を見直す場合「いいえ」、";
				wrk_str += "終了する場合「キャンセル」を押下してください。\n\n";
				wrk_str += "変換コード：";
				wrk_str += change_setting;
				wrk_str += "\n例：[０-９Ａ-Ｚａ-ｚ－　]+";
				MessageBox.Show(wrk_str,"変換コードエラー",MessageBoxButtons.OK);
			}else{
				throw;
			}
		}
		return(retV);
	}
}

}
