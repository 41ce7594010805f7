/*
 * Unit tests pin down the behaviour of the shared helpers in common. The areas covered are name
 * normalising and wildcard stripping, wildcard pattern checks, turning flag bits into text,
 * reading numbers from text, and saving settings to the registry. Most cases go through common
 * directly, but the wildcard cases use a small helper that turns all folding off.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace DuplicateFileMerge
{
	public class common_test
	{
		/// <summary>
		/// Wraps wild_str_change with one pattern and both folding flags off, so only the wildcard
		/// stripping is tested.
		/// </summary>
		private static string change(string wild_str, string str)
		{
			return common.wild_str_change(new List<string>() { wild_str }, false, string.Empty, false, str);
		}

		[Fact]
		public void names_are_normalised_for_matching()
		{
			List<string> wild_setting = new List<string>() { "**_", "(1)", "copy*" };
			// With both flags set, the full-width letters become lowercase ASCII. Then "**_" drops
			// everything up to the last underscore, "(1)" is removed as literal text, and "copy*"
			// drops "copy" and everything after it.
			Assert.Equal("photo", common.wild_str_change(wild_setting, true, common.hankaku_change_setting, true, "2024_ＰＨＯＴＯ(1)copy of"));
			// Both sides fold alike, with the caller's setting.
			Assert.Equal("abc", common.wild_str_change(new List<string>() { "ＸＹ" }, true, string.Empty, true, "ＡxyＢＣ"));
			Assert.Equal("-x", common.wild_str_change(new List<string>() { "ＡＢＣ" }, true, "[ａ-ｚ]+", false, "ＡＢＣ-x"));
			// With an empty setting, full-width letters and digits fold to ASCII and their case is
			// kept.
			Assert.Equal("ABC12ab", common.hankaku_change("ＡＢＣ１２ａｂ", string.Empty, false));

			Assert.True(common.wild_str_match("photo.jpg", "ph*.jpg"));
			Assert.False(common.wild_str_match("photo.png", "ph*.jpg"));
			Assert.True(common.wild_str_match("photo", "photo"));
			Assert.False(common.wild_str_match("ph", "ph*o"));

			Assert.True(common.wild_str_check(true, true, true, "**abc", false));
			// A double star at the start passes, but separate stars inside the pattern fail.
			Assert.False(common.wild_str_check(true, true, true, "a*b*c", false));
			Assert.Throws<ArgumentException>(() => common.hankaku_change("x", "[", false));
		}

		[Fact]
		public void wildcard_forms_strip_their_parts()
		{
			// A star before a literal strips up to its last occurrence, and a star after one
			// strips from its first occurrence. For example, "a*b" on "1a2b3" removes "a2b" and
			// leaves "13", while "ab*b" leaves "1ab3" unchanged because no "b" follows "ab".
			Assert.Equal("ef", change("*_", "ab_cd_ef"));
			Assert.Equal("ab", change("_*", "ab_cd_ef"));
			Assert.Equal("13", change("a*b", "1a2b3"));
			Assert.Equal("13", change("ab*b", "1ab2b3"));
			Assert.Equal("1ab3", change("ab*b", "1ab3"));
			Assert.Equal("c", change("**--", "a--b--c"));
			Assert.Equal("_y", change("**abc", "x_abc_y"));
			Assert.Equal("a", change("-**", "a-b-c"));
			Assert.Equal("ab", change("xx", "axxbxx"));
			// Stars alone leave nothing to strip.
			Assert.Equal("ab", change("*", "ab"));
			Assert.Equal("ab", change("**", "ab"));
		}

		[Fact]
		public void wild_str_check_counts_the_stars()
		{
			// A double star only at the start or end is accepted, and a star in the middle or a
			// pattern of stars alone is rejected.
			Assert.False(common.wild_str_check(false, true, true, "abc", false));
			Assert.True(common.wild_str_check(true, false, false, "abc", false));
			Assert.False(common.wild_str_check(true, false, true, "a*c", false));
			Assert.True(common.wild_str_check(false, false, true, "abc**", false));
			Assert.False(common.wild_str_check(false, false, true, "a**c", false));
			Assert.False(common.wild_str_check(true, true, true, "***", false));
		}

		[Fact]
		public void flags_are_described_as_text()
		{
			int kind = (int)MergeSettings.Match_Kind_Bit.name | (int)MergeSettings.Match_Kind_Bit.dup_bitmap;
			// Texts for the set bits are joined in bit order. The 0x10000 bit below adds nothing
			// to the text, and zero gives an empty string.
			Assert.Equal("ファイル名一致、画像一致", common.bit_str_get(MergeSettings.Match_Kind_Str, kind));
			int res = (int)common_image.Image_Match_Result_Bit.ALL | (int)common_image.Image_Match_Result_Bit.ROOL_90 | 0x10000;
			Assert.Equal("完全一致、回転90度", common.bit_str_get(common_image.Image_Match_Result_Str, res));
			Assert.Equal(string.Empty, common.bit_str_get(MergeSettings.Match_Kind_Str, 0));

			bool result_flg = false;
			// Returns true when either mask bit is set. result_flg then becomes whether the first
			// mask bit is set, and it is left unchanged when neither bit is set.
			Assert.True(common.bit_match(0x3, 0x1, 0x2, ref result_flg));
			Assert.True(result_flg);
			Assert.True(common.bit_match(0x2, 0x1, 0x2, ref result_flg));
			Assert.False(result_flg);
			result_flg = true;
			Assert.False(common.bit_match(0x4, 0x1, 0x2, ref result_flg));
			Assert.True(result_flg);

			Assert.True(common.any_bit_match(0x6, 0x3));
			Assert.False(common.any_bit_match(0x4, 0x3));
			Assert.True(common.bit_true_and_false_match(0x1, 0x1, 0x2));
			// True only when the first mask bit is set and the second is clear.
			Assert.False(common.bit_true_and_false_match(0x3, 0x1, 0x2));
		}

		[Fact]
		public void numbers_are_read_from_text()
		{
			long renban = -1;
			// Returns the count of leading ASCII digits and writes their value. A full-width digit
			// stops the count at zero, and 25 nines give a count of 25 but a value of 0.
			Assert.Equal(3, common.int_str_judge("123abc", ref renban));
			Assert.Equal(123, renban);
			Assert.Equal(0, common.int_str_judge("１23"));
			Assert.Equal(25, common.int_str_judge(new string('9', 25), ref renban));
			Assert.Equal(0, renban);

			Assert.Equal("123", common.decimal_pickup("a1b2c3"));
			Assert.Equal(int.MaxValue, common.count_safe(long.MaxValue));
			Assert.Equal(5, common.count_safe(5));
		}

		[Fact]
		public void settings_are_kept_in_the_registry()
		{
			// A fresh GUID subkey ensures that no earlier value exists. A missing key returns
			// false, while a missing name under an existing key returns true with null.
			string sub = "DuplicateFileMerge_test_" + Guid.NewGuid().ToString("N");
			string get_str = null;

			Assert.False(common.reg_get_one(sub, "1.0", "path", ref get_str));
			Assert.True(common.reg_set_one(sub, "1.0", "path", "/tmp/x"));
			Assert.True(common.reg_get_one(sub, "1.0", "path", ref get_str));
			Assert.Equal("/tmp/x", get_str);
			Assert.True(common.reg_get_one(sub, "1.0", "other", ref get_str));
			Assert.Null(get_str);
		}
	}
}
