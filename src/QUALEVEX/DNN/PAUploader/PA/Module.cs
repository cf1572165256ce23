using System.Collections.ObjectModel;

namespace QUALEVEX.DNN.PAUploader.PA
{
	/// <summary>
	/// One &lt;module&gt; of a folder, with its controls
	/// </summary>
	public class Module
	{
		private string _friendly_name;
		private ControlCollection _controls = new ControlCollection();

		public Module(string friendlyName)
		{
			_friendly_name = friendlyName;
		}

		public string FriendlyName
		{
			get	{ return _friendly_name; }
			set	{ _friendly_name = value; }
		}

		public ControlCollection Controls
		{
			get	{ return _controls; }
		}
	}

	/// <summary>
	/// Modules by friendly name
	/// </summary>
	public class ModuleCollection : KeyedCollection<string, Module>
	{
		public ModuleCollection() : base(null, -1) {}

		protected override string GetKeyForItem(Module item)
		{
			return item.FriendlyName;
		}
	}
}
