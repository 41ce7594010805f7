using System;
using System.IO;
using System.Text;
using System.Drawing.Drawing2D;

namespace DuplicateFileMerge
{
	/// <summary>
	/// Prints what the library says about a pair of files: size and encoding of each, then the
	/// image verdict for two images, or the first bytes of each in hex.
	/// </summary>
	class Program
	{
		static int Main(string[] args)
		{
			if (args.Length != 2)
			{
				Console.Error.WriteLine("usage: DuplicateFileMerge.Example <file1> <file2>");
				return 1;
			}

			foreach (string path in args)
			{
				Console.WriteLine(path);
				Console.WriteLine("  size     : " + common_file.filesize_str(common_file.file_size_get(path)));
				Encoding encode = common_file.get_file_encode(path);
				Console.WriteLine("  encoding : " + common_file.get_encode_str(encode) + (encode != null ? " (" + encode.WebName + ")" : string.Empty));
			}

			if (MergeSettings.Image_Ext_Text.Contains(Path.GetExtension(args[0]).ToLower())
				&& MergeSettings.Image_Ext_Text.Contains(Path.GetExtension(args[1]).ToLower()))
			{
				int res_kind = 0;
				bool same = common_image.image_match_check(args[0], args[1], true, false, (int)common_image.Ratio_Check_Kind.roll_exec,
					0f, 0f, 0, 0, InterpolationMode.HighQualityBicubic, ref res_kind);
				Console.WriteLine("same picture : " + same + " (" + common.bit_str_get(common_image.Image_Match_Result_Str, res_kind) + ")");
			}
			else
			{
				foreach (string path in args)
				{
					Console.WriteLine(path + " :");
					Console.WriteLine(common_binery.binary_str_get(path, 3 * 33, 32, false));
				}
			}

			return 0;
		}
	}
}
