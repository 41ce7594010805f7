/*
 * Reads a file from its start and renders its bytes as upper-case two-digit hex. The bytes are
 * space-separated, with a line break after every sixteenth byte. Reading stops at end of file or
 * when the count budget runs out, and the stream is disposed in finally.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Security.Cryptography;
using Microsoft.Win32;
namespace DuplicateFileMerge{
class common_binery{

	public static string binary_str_get(string path,long count,int buf_size,bool cr_flg){
		string			retV = string.Empty;
		FileStream		fs = null;
		byte[]			org_buf;
		int				addr;

		addr = 16;
		try{
			int				read_count;
			long			remain_len,src_len;
			fs = new FileStream(path,FileMode.Open,FileAccess.Read);
			src_len = fs.Length;
			// Small files get a buffer of their own length, and the last chunk shrinks the buffer
			// to the remaining length.
			if(buf_size>src_len){
					buf_size = (int)src_len;
			}
			org_buf = new Byte[buf_size];
			remain_len = src_len;
			while((remain_len>0)&&(count>0)){
				if(buf_size>remain_len){
					buf_size = (int)remain_len ;
					org_buf = null;
					org_buf = new Byte[buf_size];
				}
				read_count = fs.Read(org_buf,0,buf_size);
				remain_len -= read_count;
				// count is a character budget charged three per byte, for two hex digits plus a
				// separator.
				count -= 3;
				for( int cp=0; (cp<read_count)&&(count>0); cp++,count-=3){
					retV += org_buf[cp].ToString("X2");
					addr--;
					if(addr<=0){
						if(cr_flg){
							retV += "\r";
						}
						retV += "\n";
						addr = 16;
					}else{
						retV += " ";
					}
				}
			}
		}catch{
			throw;
		}finally{
			if(fs!=null){
				fs.Dispose();
				fs = null;
			}
			org_buf = null;
		}
		return(retV);
	}
}

}
