using System.Collections.ObjectModel;

namespace QUALEVEX.DNN.PAUploader.PA
{
	/// <summary>
	/// A file packed into the folder's resource zip
	/// </summary>
	public class ResourceFile : File
	{
		public ResourceFile(string name, byte[] data, long length) : base(name, data, length) {}
	}

	/// <summary>
	/// Resource files by name
	/// </summary>
	public class ResourceFileCollection : KeyedCollection<string, ResourceFile>
	{
		public ResourceFileCollection() : base(null, -1) {}

		protected override string GetKeyForItem(ResourceFile item)
		{
			return item.Name;
		}
	}
}
