using System;
using System.Collections.ObjectModel;

namespace QUALEVEX.DNN.PAUploader.PA
{
	/// <summary>
	/// A file packed into the folder's resource zip
	/// </summary>
	public class ResourceFile
	{
		private string _name;
		private byte[] _data;

		public ResourceFile(string name, byte[] data, long length)
		{
			_name = name;
			_data = new byte[length];
			Array.Copy(data, _data, length);
		}

		public string Name
		{
			get	{ return _name; }
		}

		public byte[] Data
		{
			get	{ return _data; }
		}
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
