/*
 * Tests common_image picture comparison on PNG and BMP files built at runtime. The helpers draw a
 * white picture with a red quarter, make changed copies of it, and fix every write time so that
 * write-time bits appear only when a test moves a time on purpose. check runs the comparison with
 * turning enabled and nearest-neighbour scaling and reduces the result to its bits, or to -1 on a
 * mismatch, so each assertion reads as one expected set of result bits. The last test covers the
 * smaller helpers for info text, scaling, greying and turning.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using Xunit;

namespace DuplicateFileMerge
{
	public class common_image_test : temp_dir_test
	{
		/// <summary>
		/// Every file gets this time, so a write-time bit appears only where a test moves a time.
		/// </summary>
		private static DateTime write_time = new DateTime(2020, 1, 1);

		/// <summary>
		/// A white picture with a red block in its top left quarter, saved with a fixed write time.
		/// </summary>
		private string make_image(string name, int width, int height, PixelFormat format, ImageFormat file_format)
		{
			string path = Path.Combine(dir, name);
			using (Bitmap bmp = new Bitmap(width, height, format))
			{
				for (int y = 0; y < height; y++)
				{
					for (int x = 0; x < width; x++)
					{
						bmp.SetPixel(x, y, (x < width / 2 && y < height / 2) ? Color.Red : Color.White);
					}
				}
				bmp.Save(path, file_format);
			}
			File.SetLastWriteTime(path, write_time);
			return path;
		}

		/// <summary>
		/// Loads src, applies the change, and saves the result as PNG with the fixed write time.
		/// </summary>
		private string change_image(string src, string name, Action<Bitmap> change)
		{
			string path = Path.Combine(dir, name);
			using (Bitmap bmp = new Bitmap(src))
			{
				change(bmp);
				bmp.Save(path, ImageFormat.Png);
			}
			File.SetLastWriteTime(path, write_time);
			return path;
		}

		private static int check(string src, string dest, float match, float color, ref int res_kind)
		{
			// res_kind is reset before each comparison, and -1 stands for pictures judged
			// different.
			res_kind = 0;
			bool same = common_image.image_match_check(src, dest, true, false, (int)common_image.Ratio_Check_Kind.roll_exec,
				match, color, 0, 0, InterpolationMode.NearestNeighbor, ref res_kind);
			return same ? res_kind : -1;
		}

		[Fact]
		public void same_pictures_are_found()
		{
			string src = make_image("a.png", 40, 30, PixelFormat.Format32bppArgb, ImageFormat.Png);
			string copy = Path.Combine(dir, "copy.png");
			File.Copy(src, copy);
			File.SetLastWriteTime(copy, write_time.AddDays(1));
			string big = make_image("big.png", 80, 60, PixelFormat.Format32bppArgb, ImageFormat.Png);
			string turned = change_image(src, "turned.png", (bmp) => bmp.RotateFlip(RotateFlipType.Rotate90FlipNone));
			string bmp_file = make_image("a.bmp", 40, 30, PixelFormat.Format24bppRgb, ImageFormat.Bmp);
			string other = change_image(src, "other.png", (bmp) => bmp.SetPixel(39, 29, Color.Blue));
			int res_kind = 0;

			// The copy is one day newer than the source, so WRITE_OLD is the only bit set.
			Assert.True(common_image.image_match_check(src, copy, false, false, 0, 0f, 0f, 0, 0, InterpolationMode.Default, ref res_kind));
			Assert.Equal((int)common_image.Image_Match_Result_Bit.WRITE_OLD, res_kind);
			// The same picture at double size matches, with SIZE_SMALL for the smaller source.
			Assert.Equal((int)common_image.Image_Match_Result_Bit.SIZE_SMALL, check(src, big, 0f, 0f, ref res_kind));
			// Turning the source 90 degrees clockwise is reported as ROOL_270.
			Assert.Equal((int)common_image.Image_Match_Result_Bit.ROOL_270, check(src, turned, 0f, 0f, ref res_kind));
			// The 24-bit BMP against the 32-bit PNG adds BIT_SMALL and FILE_FORMAT.
			Assert.Equal((int)(common_image.Image_Match_Result_Bit.BIT_SMALL | common_image.Image_Match_Result_Bit.FILE_FORMAT), check(bmp_file, src, 0f, 0f, ref res_kind));
			// With no tolerance, one blue pixel makes the pictures different.
			Assert.Equal(-1, check(src, other, 0f, 0f, ref res_kind));
			// With the third argument false, the bigger copy is not judged the same.
			Assert.False(common_image.image_match_check(src, big, false, false, 0, 0f, 0f, 0, 0, InterpolationMode.Default, ref res_kind));
		}

		[Fact]
		public void tolerances_and_turns_set_their_flags()
		{
			string src = make_image("a.png", 100, 100, PixelFormat.Format32bppArgb, ImageFormat.Png);
			string near = change_image(src, "near.png", (bmp) => bmp.SetPixel(99, 99, Color.FromArgb(250, 245, 255)));
			string one_pixel = change_image(src, "one.png", (bmp) => bmp.SetPixel(0, 0, Color.Blue));
			string half = change_image(src, "half.png", (bmp) => { for (int i = 0; i < 5000; i++) bmp.SetPixel(i % 100, 50 + i / 100, Color.Blue); });
			string turned = change_image(make_image("b.png", 40, 30, PixelFormat.Format32bppArgb, ImageFormat.Png), "turned.png", (bmp) => bmp.RotateFlip(RotateFlipType.Rotate270FlipNone));
			int res_kind = 0;

			// The changed pixel is 250, 245, 255 on white; a colour tolerance of 0.9 accepts it,
			// while 0.99 is stricter than 245/255 ≈ 0.96 and rejects it.
			Assert.Equal((int)common_image.Image_Match_Result_Bit.Color_Acceptable_Range, check(src, near, 0f, 0.9f, ref res_kind));
			Assert.Equal(-1, check(src, near, 0f, 0.99f, ref res_kind));
			// One pixel out of 100 × 100 differs, which a match tolerance of 0.9 accepts.
			Assert.Equal((int)common_image.Image_Match_Result_Bit.Match_Acceptable_Range, check(src, one_pixel, 0.9f, 0f, ref res_kind));
			// Rows 50 to 99 are blue, so half of the pixels differ and 0.9 rejects the picture.
			Assert.Equal(-1, check(src, half, 0.9f, 0f, ref res_kind));
			// Turning by 270 is reported as ROOL_90.
			Assert.Equal((int)common_image.Image_Match_Result_Bit.ROOL_90, check(Path.Combine(dir, "b.png"), turned, 0f, 0f, ref res_kind));
			// With the un_match kind, a turned picture is not judged the same.
			Assert.False(common_image.image_match_check(Path.Combine(dir, "b.png"), turned, true, false, (int)common_image.Ratio_Check_Kind.un_match, 0f, 0f, 0, 0, InterpolationMode.NearestNeighbor, ref res_kind));
			res_kind = 0;
			Assert.True(common_image.image_match_check(src, src, true, true, 0, 0f, 0f, 50, 50, InterpolationMode.NearestNeighbor, ref res_kind));
			// A file compared with itself under these settings gives ALL.
			Assert.Equal((int)common_image.Image_Match_Result_Bit.ALL, res_kind);
		}

		[Fact]
		public void image_helpers_change_pictures()
		{
			string src = make_image("a.bmp", 40, 30, PixelFormat.Format24bppRgb, ImageFormat.Bmp);
			string dest = make_image("b.png", 20, 10, PixelFormat.Format32bppArgb, ImageFormat.Png);
			File.SetLastWriteTime(dest, write_time.AddDays(1));
			// The 40×30 24-bit BMP against a newer 20×10 32-bit PNG sets SIZE_BIG, BIT_SMALL,
			// WRITE_OLD and FILE_FORMAT.
			Assert.Equal((int)(common_image.Image_Match_Result_Bit.SIZE_BIG | common_image.Image_Match_Result_Bit.BIT_SMALL
				| common_image.Image_Match_Result_Bit.WRITE_OLD | common_image.Image_Match_Result_Bit.FILE_FORMAT), common_image.image_match_kind_get(src, dest));
			Assert.Equal((int)common_image.Image_Match_Result_Bit.ALL, common_image.image_match_kind_get(src, src));

			Assert.Equal("画像サイズ ： 40 x 30\nフォーマット ： Format24bppRgb\nカラー数 ： 24\n", common_image.get_img_info_str(common_image.CreateImage(src)));
			// libgdiplus turns only 32 bit pictures without crashing.
			using (Bitmap img = (Bitmap)common_image.CreateImage(dest))
			{
				using (Bitmap small = common_image.img_size_change(img, 8, 6, InterpolationMode.NearestNeighbor))
				using (Bitmap gray = common_image.img_gray_change(img))
				{
					Assert.Equal(new Size(8, 6), small.Size);
					Color pixel = gray.GetPixel(0, 0);
					Assert.Equal(pixel.R, pixel.G);
					Assert.Equal(pixel.G, pixel.B);
					// Pixel 0,0 is red, and the grey comes out near 76, about 0.3 × 255, with all
					// three channels equal.
					Assert.InRange(pixel.R, 75, 77);
				}
				// The picture is turned in place, so 20×10 becomes 10×20.
				common_image.img_roll(img, RotateFlipType.Rotate90FlipNone);
				Assert.Equal(new Size(10, 20), img.Size);
			}
			Assert.Throws<FileNotFoundException>(() => common_image.CreateImage(Path.Combine(dir, "missing.png")));
		}
	}
}
