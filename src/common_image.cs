/*
 * Compares two image files pixel by pixel and reports how they differ as a bit set.
 * image_match_check loads both bitmaps, optionally rotates, rescales, reduces colour depth and
 * greys them until they share one size and format, then hands them to match_check_proc, which
 * locks both as 32-bit ARGB and counts pixels that are equal or within a colour tolerance. Flags
 * for size, depth, rotation, write time and extension are OR'd into the caller's res_kind only
 * when the images count as a match. image_match_kind_get computes the size, depth, time and
 * extension flags alone, with no pixel comparison.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.IO;

namespace DuplicateFileMerge
{
	class common_image
	{
		/// <summary>
		/// Receives clones of the two bitmaps just before they are compared, so the callee may keep
		/// or dispose them without touching the compared images.
		/// </summary>
		public delegate void SetBitmapCallback(Bitmap src, Bitmap dest);

		/// <summary>
		/// Entry i labels the result bit 1 &lt;&lt; i of Image_Match_Result_Bit, so the twelve
		/// strings follow the enum's order from ALL to FILE_FORMAT.
		/// </summary>
		public static string[] Image_Match_Result_Str = { "完全一致", "サイズ違い（小）", "サイズ違い（大）", "古い", "新しい", "フォーマット違い（ビット小）", "フォーマット違い（ビット大）", "一致割合範囲内", "カラー値範囲内", "回転90度", "回転270度", "ファイルフォーマット違い" };

		#region 画像処理関数
		/// <summary>
		/// ストリームから写真を作る
		/// </summary>
		/// <param name="file_path">画像フルパス</param>
		/// <returns>写真データ</returns>
		public static Image CreateImage(string file_path)
		{
			Image ret_img = null;
			FileStream fin = null;
			try
			{
				// Any failure to open or read is rethrown to the caller; the file stream is closed
				// in either case.
				fin = new FileStream(file_path, FileMode.Open, FileAccess.Read);
				// The image reads from a copy in memory, which must stay open for its lifetime,
				// so the file itself can be closed.
				MemoryStream mem = new MemoryStream();
				fin.CopyTo(mem);
				ret_img = Image.FromStream(mem);
			}
			catch
			{
				throw;
			}
			finally
			{
				if (fin != null)
				{
					fin.Close();
					fin = null;
				}
			}

			return ret_img;
		}
		/// <summary>
		/// 画像サイズ変更
		/// </summary>
		/// <param name="src_img">元画像</param>
		/// <param name="width">幅指定</param>
		/// <param name="height">高さ指定</param>
		/// <param name="mode">変更方法指定</param>
		/// <returns>生成した画像</returns>
		public static Bitmap img_size_change(Bitmap src_img, int width, int height, InterpolationMode mode)
		{
			Bitmap ret_img = null;
			try
			{
				// Draws src_img stretched into a new bitmap of exactly width by height, so aspect
				// ratio is not kept; on failure the partial bitmap is disposed and the exception
				// rethrown.
				ret_img = new Bitmap(width, height);
				Graphics grp = Graphics.FromImage(ret_img);
				grp.InterpolationMode = mode;
				grp.DrawImage(src_img, 0, 0, width, height);

				grp.Dispose();
				grp = null;
			}
			catch
			{
				if (ret_img != null)
				{
					ret_img.Dispose();
					ret_img = null;
				}
				throw;
			}
			return ret_img;
		}
		/// <summary>
		/// 画像ビット数変更
		/// </summary>
		/// <param name="src_img">元画像</param>
		/// <param name="format">変更後のピクセルフォーマット</param>
		/// <returns>生成した画像</returns>
		public static Bitmap img_bit_change(Bitmap src_img, PixelFormat format)
		{
			Bitmap ret_img = null;
			try
			{
				Rectangle rect = new Rectangle(0, 0, src_img.Width, src_img.Height);
				// Cloning a rectangle that covers the whole image converts it to the requested
				// pixel format; failures propagate.
				ret_img = src_img.Clone(rect, format);
			}
			catch
			{
				throw;
			}
			return ret_img;
		}
		/// <summary>
		/// 画像をグレーモードに変更
		/// </summary>
		/// <param name="img">グレーモードに変更する対象の色付き画像</param>
		/// <returns>生成したグレー画像</returns>
		public static Bitmap img_gray_change(Bitmap img)
		{
			Bitmap tmpbmp = null;
			try
			{
				// On any failure the partial bitmap is disposed and null is returned instead of
				// throwing, which image_match_check treats as a failed comparison.
				tmpbmp = new Bitmap(img.Width, img.Height);
				using (Graphics g = Graphics.FromImage(tmpbmp))
				{
					//白黒に描き込むためのカラーマトリックス。
					//白黒の計算方法には、NTSC系加重平均法を採用。
					//Gray = (R x 0.299) + (G x 0.587) + (B x 0.114)
					ColorMatrix cm = new ColorMatrix(new float[][] 
					   {
				           new float[] {0.299f, 0.299f, 0.299f, 0, 0},
				           new float[] {0.587f, 0.587f, 0.587f, 0, 0},
				           new float[] {0.114f, 0.114f, 0.114f, 0, 0},
				           new float[] {0,      0,      0,      1, 0},
				           new float[] {0,      0,      0,      0, 1}
					   });
					// Each matrix row gives one input channel's weight to all three outputs, so R,
					// G and B each become the same weighted sum while alpha passes through.
					// Example: pure red 255 becomes about 76 in every channel.
					using (ImageAttributes ia = new ImageAttributes())
					{
						ia.SetColorMatrix(cm);
						g.DrawImage(img, new Rectangle(0, 0, img.Width, img.Height), 0, 0, img.Width, img.Height, GraphicsUnit.Pixel, ia);
					}

					g.Dispose();
				}
			}
			catch
			{
				if (tmpbmp != null)
				{
					tmpbmp.Dispose();
					tmpbmp = null;
				}
			}
			return tmpbmp;
		}
		/// <summary>
		/// 画像回転反転
		/// </summary>
		/// <param name="src_img">元画像</param>
		/// <param name="type">変更方法指定</param>
		public static void img_roll(Bitmap src_img, RotateFlipType type)
		{
			// Rotates or flips in place, changing the caller's bitmap and swapping its width and
			// height for quarter turns.
			src_img.RotateFlip(type);
		}

		/// <summary>
		/// 画像の比較
		/// </summary>
		/// <param name="src_path">元のファイルフルパス</param>
		/// <param name="dest_path">確認対象ファイルフルパス</param>
		/// <param name="res_kind">比較結果のビット</param>
		/// <returns>画像一致ならtrue</returns>
		public static bool image_match_check(string src_path, string dest_path, bool detail_flg,
			bool gray_check_flg, int ratio_check_kind,
			float match_acceptable_range, float color_acceptable_range,
			int change_width, int change_height, InterpolationMode mode,
			ref int res_kind)
		{
			// Same comparison with no progress callback.
			return image_match_check(
				src_path,
				dest_path,
				detail_flg,
				gray_check_flg,
				ratio_check_kind,
				match_acceptable_range,
				color_acceptable_range,
				change_width, change_height,
				mode,
				ref res_kind,
				null);
		}
		/// <summary>
		/// Flags are combined with OR; ALL is set only when no other flag applies.
		/// </summary>
		public enum Image_Match_Result_Bit
		{
			ALL = 0x00000001,//完全一致
			SIZE_SMALL = 0x00000002,//一方の画像が小さい
			SIZE_BIG = 0x00000004,//一方の画像が大きい
			WRITE_OLD = 0x00000008,//古い
			WRITE_NEW = 0x00000010,//新しい
			BIT_SMALL = 0x00000020,//ビットレートが小さい
			BIT_BIG = 0x00000040,//ビットレートが大きい
			Match_Acceptable_Range = 0x00000080,//許容値範囲
			Color_Acceptable_Range = 0x00000100,//色の違い許容値範囲
			ROOL_90 = 0x00000200,//回転90度
			ROOL_270 = 0x00000400,//回転270度
			FILE_FORMAT = 0x00000800,//ファイルフォーマット違い
		}
		/// <summary>
		/// Compared against the int ratio_check_kind, which is consulted when one image is portrait
		/// and the other landscape.
		/// </summary>
		public enum Ratio_Check_Kind
		{
			un_match = 0,//そのままサイズ違い判定
			nomal_exec = 1,//そのまま比較
			roll_exec = 2//横縦反転して再比較
		}
		public static bool image_match_check(string src_path, string dest_path, bool detail_flg,//入力パラメータ
			bool gray_check_flg, int ratio_check_kind,//入力パラメータ
			float match_acceptable_range, float color_acceptable_range,//入力パラメータ
			int change_width, int change_height, InterpolationMode mode,//入力パラメータ
			ref int res_kind,//結果
			SetBitmapCallback callback//途中経過をロギングするためのコールバック
			)
		{
			// res_kind is only ever OR'd into, never cleared, so a caller reusing it across pairs
			// accumulates flags; it stays untouched when the result is false.
			bool rtn = false;
			int img_kind_val = 0;//サイズ違い画像

			bool src_change_flg = false;
			bool dest_change_flg = false;
			bool roll_flg = false;
			Bitmap src_img = null;
			Bitmap dest_img = null;
			Bitmap pro_img = null;

			try
			{
				src_img = new Bitmap(src_path);
				dest_img = new Bitmap(dest_path);
				// Without detail_flg nothing is scaled or converted: sizes must match exactly and
				// only the pixel check decides; differing formats can still match because LockBits
				// converts both to 32-bit ARGB.
				if (detail_flg == false)
				{
					//サイズが違う場合は、それぞれ別物として判定
					if (src_img.Width != dest_img.Width || src_img.Height != dest_img.Height)
					{
						src_img.Dispose();
						src_img = null;
						dest_img.Dispose();
						dest_img = null;
						return rtn;
					}
				}
				else
				{
					int set_width = src_img.Width;
					int set_height = src_img.Height;
					// Orientation differs when one image is taller than wide and the other wider
					// than tall; square images never enter here.
					if ((src_img.Width < src_img.Height && dest_img.Width > dest_img.Height)
						||
						(src_img.Width > src_img.Height && dest_img.Width < dest_img.Height))
					{
						// un_match treats an orientation mismatch as different images, roll_exec
						// turns dest a quarter turn, and nomal_exec goes on unrotated so the sizes
						// are reconciled by scaling below.
						if (ratio_check_kind == (int)Ratio_Check_Kind.un_match)
						{
							//比を間違ってたらそのままサイズ違い判定
							src_img.Dispose();
							src_img = null;
							dest_img.Dispose();
							dest_img = null;
							return rtn;
						}
						else if (ratio_check_kind == (int)Ratio_Check_Kind.roll_exec)
						{
							roll_flg = true;
							img_roll(dest_img, RotateFlipType.Rotate90FlipNone);
						}
					}
					//サイズが違う場合は、指定か小さい方で比較(双方のサイズ違いを上書きする)
					if (src_img.Width != dest_img.Width || src_img.Height != dest_img.Height)
					{
						// Both sides of src smaller: dest is shrunk to src and SIZE_SMALL set;
						// both larger: src is shrunk to dest and SIZE_BIG set.
						if (src_img.Width < dest_img.Width && src_img.Height < dest_img.Height)
						{
							img_kind_val = img_kind_val | (int)Image_Match_Result_Bit.SIZE_SMALL;
							set_width = src_img.Width;
							set_height = src_img.Height;
							dest_change_flg = true;
						}
						//サイズが違う場合は、指定か小さい方で比較(双方のサイズ違いを上書きする)
						else if (src_img.Width > dest_img.Width && src_img.Height > dest_img.Height)
						{
							img_kind_val = img_kind_val | (int)Image_Match_Result_Bit.SIZE_BIG;
							set_width = dest_img.Width;
							set_height = dest_img.Height;
							src_change_flg = true;
						}
						else
						{
							// Mixed sizes take the smaller value per dimension and scale whichever
							// image exceeds it, possibly both; the flag follows width plus height.
							// Example: src 800x600 and dest 640x700 give 640x600, both scaled, and
							// 1400 against 1340 sets SIZE_BIG.
							if (src_img.Width > dest_img.Width)
							{
								set_width = dest_img.Width;
								src_change_flg = true;
							}
							else if (src_img.Width < dest_img.Width)
							{
								set_width = src_img.Width;
								dest_change_flg = true;
							}
							if (src_img.Height > dest_img.Height)
							{
								set_height = dest_img.Height;
								src_change_flg = true;
							}
							else if (src_img.Height < dest_img.Height)
							{
								set_height = src_img.Height;
								dest_change_flg = true;
							}

							if (src_img.Width + src_img.Height > dest_img.Width + dest_img.Height)
							{
								img_kind_val = img_kind_val | (int)Image_Match_Result_Bit.SIZE_BIG;
							}
							else if (src_img.Width + src_img.Height < dest_img.Width + dest_img.Height)
							{
								img_kind_val = img_kind_val | (int)Image_Match_Result_Bit.SIZE_SMALL;
							}

						}
					}
					// An explicit size, when both values are positive, replaces the size chosen
					// above and forces both images to be scaled, keeping any size flags already
					// set.
					if (change_width > 0 && change_height > 0)
					{
						set_width = change_width;
						set_height = change_height;
						src_change_flg = true;
						dest_change_flg = true;
					}
					if (src_change_flg)
					{
						// Each replacement disposes the old bitmap before taking the new one, so
						// only one bitmap per side stays alive.
						pro_img = img_size_change(src_img, set_width, set_height, mode);
						if (pro_img != null)
						{
							src_img.Dispose();
							src_img = null;
							src_img = pro_img;
						}
						else
						{
							src_img.Dispose();
							src_img = null;
							dest_img.Dispose();
							dest_img = null;
							return rtn;
						}
					}
					if (dest_change_flg)
					{
						pro_img = img_size_change(dest_img, set_width, set_height, mode);
						if (pro_img != null)
						{
							dest_img.Dispose();
							dest_img = null;
							dest_img = pro_img;
						}
						else
						{
							src_img.Dispose();
							src_img = null;
							dest_img.Dispose();
							dest_img = null;
							return rtn;
						}
					}

					if (src_img.PixelFormat != dest_img.PixelFormat)
					{
						// The image with more bits per pixel is converted to the other's format.
						// BIT_SMALL means src had fewer bits; the else branch also covers two
						// different formats of equal depth and then sets BIT_BIG.
						int src_size = Image.GetPixelFormatSize(src_img.PixelFormat);
						int dest_size = Image.GetPixelFormatSize(dest_img.PixelFormat);

						if (src_size < dest_size)
						{
							pro_img = img_bit_change(dest_img, src_img.PixelFormat);
							if (pro_img != null)
							{
								dest_img.Dispose();
								dest_img = null;
								dest_img = pro_img;
								img_kind_val = img_kind_val | (int)Image_Match_Result_Bit.BIT_SMALL;
							}
							else
							{
								src_img.Dispose();
								src_img = null;
								dest_img.Dispose();
								dest_img = null;
								return rtn;
							}

						}
						else
						{
							pro_img = img_bit_change(src_img, dest_img.PixelFormat);
							if (pro_img != null)
							{
								src_img.Dispose();
								src_img = null;
								src_img = pro_img;
								img_kind_val = img_kind_val | (int)Image_Match_Result_Bit.BIT_BIG;
							}
							else
							{
								src_img.Dispose();
								src_img = null;
								dest_img.Dispose();
								dest_img = null;
								return rtn;
							}
						}
					}

					// Both images are greyed, so colour differences that share the same weighted
					// brightness no longer count.
					if (gray_check_flg)
					{
						pro_img = img_gray_change(src_img);
						if (pro_img != null)
						{
							src_img.Dispose();
							src_img = null;
							src_img = pro_img;
						}
						else
						{
							src_img.Dispose();
							src_img = null;
							dest_img.Dispose();
							dest_img = null;
							return rtn;
						}

						pro_img = img_gray_change(dest_img);
						if (pro_img != null)
						{
							dest_img.Dispose();
							dest_img = null;
							dest_img = pro_img;
						}
						else
						{
							src_img.Dispose();
							src_img = null;
							dest_img.Dispose();
							dest_img = null;
							return rtn;
						}
					}
				}

				//ビットマップの内容を確認
				rtn = match_check_proc(src_img, dest_img, match_acceptable_range, color_acceptable_range, ref img_kind_val, callback);

				// For rotated comparisons a first match means a 90 degree turn; otherwise dest
				// turns a further 180 degrees, 270 in all, and is compared again, and ROOL_270 is
				// set only if that second pass matches.
				if (roll_flg)
				{
					if (rtn)
					{
						img_kind_val |= (int)Image_Match_Result_Bit.ROOL_90;
					}
					else
					{
						img_roll(dest_img, RotateFlipType.Rotate180FlipNone);

						rtn = match_check_proc(src_img, dest_img, match_acceptable_range, color_acceptable_range, ref img_kind_val, callback);
						if (rtn)
						{
							img_kind_val |= (int)Image_Match_Result_Bit.ROOL_270;
						}
					}
				}
				//画像が一致していたら書き込み日付を比較
				if (rtn)
				{
					FileInfo src_finfo = new FileInfo(src_path);
					FileInfo dest_finfo = new FileInfo(dest_path);
					// WRITE_NEW means src was written later than dest, WRITE_OLD earlier; equal
					// times set neither.
					if (src_finfo.LastWriteTime != dest_finfo.LastWriteTime)
					{
						if (src_finfo.LastWriteTime > dest_finfo.LastWriteTime)
						{
							img_kind_val |= (int)Image_Match_Result_Bit.WRITE_NEW;
						}
						else
						{
							img_kind_val |= (int)Image_Match_Result_Bit.WRITE_OLD;
						}
					}
					src_finfo = null;
					dest_finfo = null;
				}


			}
			catch
			{
				throw;
			}
			finally
			{
				// Both bitmaps are disposed here on every path, including rethrown exceptions.
				if (src_img != null)
				{
					src_img.Dispose();
					src_img = null;
				}
				if (dest_img != null)
				{
					dest_img.Dispose();
					dest_img = null;
				}
			}

			// The extension and ALL flags are added only for a match; the extension check ignores
			// case, so ".JPG" and ".jpg" count as the same format.
			if (rtn)
			{
				//拡張子の違いを確認
				if (Path.GetExtension(src_path).ToLower() != Path.GetExtension(dest_path).ToLower())
				{
					img_kind_val |= (int)Image_Match_Result_Bit.FILE_FORMAT;
				}
				// ALL marks a match with no difference recorded; Color_Acceptable_Range or
				// Match_Acceptable_Range from the pixel check also keep it unset.
				if (img_kind_val == 0)
				{
					//完全マッチを判定に入れる
					img_kind_val |= (int)Image_Match_Result_Bit.ALL;
				}
				//拡張子が違うなども追加して結果に保存
				res_kind = res_kind | img_kind_val;
			}

			return rtn;
		}
		/// <summary>
		/// 画像のピクセル比較
		/// </summary>
		/// <param name="src_img">比較対象A</param>
		/// <param name="dest_img">比較対象B</param>
		/// <param name="match_acceptable_range">一致率許容</param>
		/// <param name="color_acceptable_range">色差許容</param>
		/// <param name="kind">比較結果のマッチ情報</param>
		/// <returns>一致ならtrue</returns>
		private static bool match_check_proc(Bitmap src_img, Bitmap dest_img,
			float match_acceptable_range, float color_acceptable_range,
			ref int kind, SetBitmapCallback callback
			)
		{
			// Flags gathered in res_val reach kind only when the method returns true.
			bool rtn = false;
			bool all_match = true;
			int res_val = 0;

			if (callback != null)
			{
				Rectangle rect = new Rectangle(0, 0, src_img.Width, src_img.Height);
				Bitmap src = src_img.Clone(rect, src_img.PixelFormat);
				rect = new Rectangle(0, 0, dest_img.Width, dest_img.Height);
				Bitmap dest = dest_img.Clone(rect, dest_img.PixelFormat);
				callback(src, dest);
			}

			// Both bitmaps are locked as 32-bit ARGB whatever their stored format, so each pixel
			// is one int and rows carry no padding; that lets one byte offset walk both buffers.
			BitmapData src_bmpdata = src_img.LockBits(new Rectangle(0, 0, src_img.Width, src_img.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			BitmapData dest_bmpdata = dest_img.LockBits(new Rectangle(0, 0, dest_img.Width, dest_img.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

			int all = 0;
			int match_cnt = 0;
			int src_byte = (src_img.Width * src_img.Height) * 4;
			int dest_byte = (dest_img.Width * dest_img.Height) * 4;
			// The loop stops at the smaller buffer, so pixels beyond it in the larger image are
			// not counted.
			for (int data = 0; data < src_byte && data < dest_byte; data += 4)
			{
				int src_pixel = Marshal.ReadInt32(src_bmpdata.Scan0, data);
				int dest_pixel = Marshal.ReadInt32(dest_bmpdata.Scan0, data);

				if (src_pixel != dest_pixel)
				{
					// With no colour tolerance a differing pixel fails. The scan ends there unless a
					// match ratio is set, which needs every pixel counted.
					if (color_acceptable_range <= 0) { all_match = false; if (match_acceptable_range <= 0f) break; all++; continue; }
					// Alpha値は除いて透明度を無視

					byte sr = (byte)(src_pixel & 0xFF);
					byte sg = (byte)((src_pixel >> 8) & 0xFF);
					byte sb = (byte)((src_pixel >> 16) & 0xFF);
					byte dr = (byte)(dest_pixel & 0xFF);
					byte dg = (byte)((dest_pixel >> 8) & 0xFF);
					byte db = (byte)((dest_pixel >> 16) & 0xFF);

					// Each channel difference is scaled to 0..1 and must be below 1 -
					// color_acceptable_range in all three channels. Example: a range of 0.9 allows
					// differences up to 25 of 255, since 25/255 is about 0.098 and 26/255 about
					// 0.102.
					float r = (Math.Max(sr, dr) - Math.Min(sr, dr)) / 255f;
					float g = (Math.Max(sg, dg) - Math.Min(sg, dg)) / 255f;
					float b = (Math.Max(sb, db) - Math.Min(sb, db)) / 255f;
					if ((r < (1 - color_acceptable_range) && g < (1 - color_acceptable_range) && b < (1 - color_acceptable_range)) == true)
					{
						res_val |= (int)Image_Match_Result_Bit.Color_Acceptable_Range;
						// A tolerated pixel counts as matching and marks the result
						// Color_Acceptable_Range.
						match_cnt++;
					}
					else
					{
						all_match = false;
					}
				}
				else
				{
					match_cnt++;
				}
				all++;
			}

			src_img.UnlockBits(src_bmpdata);
			dest_img.UnlockBits(dest_bmpdata);
			src_bmpdata = null;
			dest_bmpdata = null;
			// Every compared pixel equal or within tolerance gives a match; otherwise, with a
			// positive match_acceptable_range, the share of matching pixels must exceed it.
			// Example: 0.95 accepts 96 matches in 100 pixels but not 95.
			if (all_match)
			{
				//１ピクセルでも『一致』でなければ保存できない
				rtn = true;
			}
			else if (match_acceptable_range > 0f && ((float)match_cnt / all) > match_acceptable_range)
			{
				//許容範囲を指定しないとこっちは実行しない
				res_val |= (int)Image_Match_Result_Bit.Match_Acceptable_Range;
				rtn = true;
			}

			if (rtn)
			{
				kind |= res_val;
			}
			return rtn;
		}
		/// <summary>
		/// Builds three lines of size, pixel format and bits per pixel, the last labelled as colour
		/// count.
		/// </summary>
		public static string get_img_info_str(Image img)
		{
			string rtn = string.Empty;

			int width = img.Width;
			int height = img.Height;
			rtn += "画像サイズ ： " + width.ToString() + " x " + height.ToString() + "\n";
			rtn += "フォーマット ： " + img.PixelFormat + "\n";
			int col_val = Image.GetPixelFormatSize(img.PixelFormat);

			rtn += "カラー数 ： " + col_val.ToString() + "\n";

			return rtn;
		}
		/// <summary>
		/// Flags only metadata differences without reading pixels; width plus height decides the
		/// size flag, so 800x600 against 700x700 sets neither size flag.
		/// </summary>
		public static int image_match_kind_get(string src_path, string dest_path)
		{
			int img_kind_val = 0;
			Bitmap src_img = null;
			Bitmap dest_img = null;

			try
			{
				src_img = new Bitmap(src_path);
				dest_img = new Bitmap(dest_path);

				if (src_img.Width + src_img.Height < dest_img.Width + dest_img.Height)
				{
					img_kind_val |= (int)Image_Match_Result_Bit.SIZE_SMALL;
				}
				else if (src_img.Width + src_img.Height > dest_img.Width + dest_img.Height)
				{
					img_kind_val |= (int)Image_Match_Result_Bit.SIZE_BIG;
				}
				// Two different formats of equal depth set no depth flag here.
				if (src_img.PixelFormat != dest_img.PixelFormat)
				{
					int src_size = Image.GetPixelFormatSize(src_img.PixelFormat);
					int dest_size = Image.GetPixelFormatSize(dest_img.PixelFormat);
					if (src_size < dest_size)
					{
						//比較先のほうがビットが大きい
						img_kind_val |= (int)Image_Match_Result_Bit.BIT_SMALL;
					}
					else if (src_size > dest_size)
					{
						//比較元のほうがビットが大きい
						img_kind_val |= (int)Image_Match_Result_Bit.BIT_BIG;
					}
				}

				FileInfo src_finfo = new FileInfo(src_path);
				FileInfo dest_finfo = new FileInfo(dest_path);
				if (src_finfo.LastWriteTime != dest_finfo.LastWriteTime)
				{
					if (src_finfo.LastWriteTime > dest_finfo.LastWriteTime)
					{
						img_kind_val |= (int)Image_Match_Result_Bit.WRITE_NEW;
					}
					else if (src_finfo.LastWriteTime < dest_finfo.LastWriteTime)
					{
						img_kind_val |= (int)Image_Match_Result_Bit.WRITE_OLD;
					}
				}
				src_finfo = null;
				dest_finfo = null;
				if (Path.GetExtension(src_path).ToLower() != Path.GetExtension(dest_path).ToLower())
				{
					img_kind_val |= (int)Image_Match_Result_Bit.FILE_FORMAT;
				}
			}
			catch
			{
				throw;
			}
			finally
			{
				if (src_img != null)
				{
					src_img.Dispose();
					src_img = null;
				}
				if (dest_img != null)
				{
					dest_img.Dispose();
					dest_img = null;
				}
			}

			// ALL when no difference at all was found.
			if (img_kind_val == 0)
			{
				//完全マッチ
				img_kind_val |= (int)Image_Match_Result_Bit.ALL;
			}

			return img_kind_val;
		}
		#endregion
	}
}
