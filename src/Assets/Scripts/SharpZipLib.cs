/*
 * Unpacks a gzip-compressed tar file into a folder, reading entry names as UTF-8; both streams
 * close even when extraction throws.
 */
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;

public class SharpZipLib
{
	//解压.tar.gz到目录
	public static void Decompress(string file, string folder)
	{
		using (Stream stream = new GZipInputStream(File.OpenRead(file)))
		using (TarArchive archive = TarArchive.CreateInputTarArchive(stream, Encoding.UTF8))
		{
			archive.ExtractContents(folder);
		}
	}
}
