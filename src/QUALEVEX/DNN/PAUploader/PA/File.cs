using System;
using System.Collections.ObjectModel;

namespace QUALEVEX.DNN.PAUploader.PA
{
	/// <summary>
	/// A module file (assembly, .ascx, script ...) packed beside the manifest
	/// </summary>
	public class File
	{
		private string _name;
		private byte[] _data;

		public File(string name, byte[] data, long length)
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
	/// Files by name
	/// </summary>
	public class FileCollection : KeyedCollection<string, File>
	{
		public FileCollection() : base(null, -1) {}

		protected override string GetKeyForItem(File item)
		{
			return item.Name;
		}
	}
}
