namespace IPress
{
	/// <summary>
	/// The app's private files, implemented by the platform head.
	/// </summary>
	public interface IFileHandling
	{
		bool FileExists(string fileName);

		byte[] ReadBinaryFile(string fileName);

		void WriteBinaryFile(string fileName, byte[] data);

		string ReadFile(string fileName);

		void WriteFile(string fileName, string text);

		void DeleteFile(string fileName);

		bool TryOpenPdf(string fileName);

		void ShareFile(string fileName);
	}
}
