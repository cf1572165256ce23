namespace QUALEVEX.DNN.PAUploader.PA
{
	/// <summary>
	/// Kind of package the manifest declares (the "type" attribute of &lt;dotnetnuke&gt;)
	/// </summary>
	public enum PAType
	{
		Module,
		SkinObject,
		DataProvider
	}

	/// <summary>
	/// The &lt;dotnetnuke&gt; section of the manifest: version, type and folders
	/// </summary>
	public class DotNetNuke
	{
		private string _version = string.Empty;
		private PAType _type = PAType.Module;
		private FolderCollection _folders = new FolderCollection();

		public string Version
		{
			get	{ return _version; }
			set	{ _version = value; }
		}

		public PAType Type
		{
			get	{ return _type; }
			set	{ _type = value; }
		}

		public FolderCollection Folders
		{
			get	{ return _folders; }
		}
	}
}
