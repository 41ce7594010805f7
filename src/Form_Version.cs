namespace DuplicateFileMerge
{
	/// <summary>
	/// Time of the last version check. common_save writes it as the $CHECK_VER$= line and reads it
	/// back.
	/// </summary>
	class Form_Version
	{
		public static string check_time = string.Empty;
	}
}
