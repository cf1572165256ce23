using System.Collections.ObjectModel;

namespace QUALEVEX.DNN.PAUploader.PA
{
	/// <summary>
	/// One &lt;folder&gt; of the manifest: its details, resource files, files and modules
	/// </summary>
	public class Folder
	{
		private string _name;
		private string _description = string.Empty;
		private string _version = string.Empty;
		private string _resource_file_name = string.Empty;
		private ResourceFileCollection _resource_files = new ResourceFileCollection();
		private FileCollection _files = new FileCollection();
		private ModuleCollection _modules = new ModuleCollection();

		public Folder(string name)
		{
			_name = name;
		}

		public string Name
		{
			get	{ return _name; }
			set	{ _name = value; }
		}

		public string Description
		{
			get	{ return _description; }
			set	{ _description = value; }
		}

		public string Version
		{
			get	{ return _version; }
			set	{ _version = value; }
		}

		/// <summary>
		/// Name of the zip inside the package that holds the resource files
		/// </summary>
		public string ResourceFileName
		{
			get	{ return _resource_file_name; }
			set	{ _resource_file_name = value; }
		}

		public ResourceFileCollection ResourceFiles
		{
			get	{ return _resource_files; }
		}

		public FileCollection Files
		{
			get	{ return _files; }
		}

		public ModuleCollection Modules
		{
			get	{ return _modules; }
		}
	}

	/// <summary>
	/// Folders by name (looked up by their current name, so a renamed folder is found under its new name)
	/// </summary>
	public class FolderCollection : KeyedCollection<string, Folder>
	{
		public FolderCollection() : base(null, -1) {}

		protected override string GetKeyForItem(Folder item)
		{
			return item.Name;
		}
	}
}
