/*
 * Packs a string into Base64 text: the character count goes first as a 4-byte Int32, followed by
 * the string's ASCII bytes compressed with SharpZipLib's BZip2. UnzipString reads the count back
 * to size its buffer, decompresses and decodes ASCII. Characters outside ASCII come back as '?'.
 */
using System;
using System.IO;
using System.Text;

[System.Serializable]
public struct Zipper
{
	public static string ZipString(string sBuffer)
	{
		MemoryStream ms = null;
		ICSharpCode.SharpZipLib.BZip2.BZip2OutputStream zos = null;
		try{
			ms = new MemoryStream ();

			int len = sBuffer.Length;

			using (var writer = new BinaryWriter(ms, Encoding.ASCII)) {
				// The prefix is written uncompressed before the BZip2 stream starts, so
				// UnzipString can read it with ReadInt32.
				writer.Write(len);
				zos = new ICSharpCode.SharpZipLib.BZip2.BZip2OutputStream(ms);


				zos.Write(Encoding.ASCII.GetBytes(sBuffer), 0, sBuffer.Length);
				// Closing the BZip2 stream flushes the last compressed block before the bytes are
				// taken for Base64.
				zos.Close();

				string compressed = Convert.ToBase64String(ms.ToArray());
				ms.Close();
				writer.Close();

				return compressed;
			}
		}
		finally
		{
			if (zos != null)
				zos.Dispose();
			if (ms != null)
				ms.Dispose();
		}
	}

	public static string UnzipString(string compbytes){
		MemoryStream ms = null;
		ICSharpCode.SharpZipLib.BZip2.BZip2InputStream zis = null;
		try{
			ms = new MemoryStream(Convert.FromBase64String(compbytes));
			using (var reader = new BinaryReader(ms, Encoding.ASCII)) {
				var len = reader.ReadInt32 ();

				zis = new ICSharpCode.SharpZipLib.BZip2.BZip2InputStream(ms);

				byte [] readData = new byte[len];
				zis.Read(readData, 0, readData.Length);
				zis.Close();
				ms.Close ();
				var ret = Encoding.ASCII.GetString (readData);
				reader.Close ();
				return ret;
			}
		}
		finally
		{
			if (zis != null)
				zis.Dispose();
			if (ms != null)
				ms.Dispose();
		}
	}

}
