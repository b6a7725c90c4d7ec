/*
 * Writes text to a file in one call, replacing any file already at the path.
 */
namespace DravaVan
{
	public static class FileReadWrite
	{
		public static void WriteFile(string path, string text)
		{
			System.IO.File.WriteAllText(path, text);
		}
	}
}
