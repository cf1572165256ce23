using System.Collections.ObjectModel;

namespace QUALEVEX.DNN.PAUploader.PA
{
	/// <summary>
	/// One &lt;control&gt; of a module: key, title, source (.ascx) and type
	/// </summary>
	public class Control
	{
		private string _key = string.Empty;
		private string _title = string.Empty;
		private string _src;
		private string _type = "View";

		public Control(string src)
		{
			_src = src;
		}

		public string Key
		{
			get	{ return _key; }
			set	{ _key = value; }
		}

		public string Title
		{
			get	{ return _title; }
			set	{ _title = value; }
		}

		public string Src
		{
			get	{ return _src; }
			set	{ _src = value; }
		}

		public string Type
		{
			get	{ return _type; }
			set	{ _type = value; }
		}
	}

	/// <summary>
	/// Controls by source
	/// </summary>
	public class ControlCollection : KeyedCollection<string, Control>
	{
		public ControlCollection() : base(null, -1) {}

		protected override string GetKeyForItem(Control item)
		{
			return item.Src;
		}
	}
}
