// Stand-in for the BillysValidators library, which no package registry serves.
// Written from its callers (the InitializeComponent methods of the PA builder's forms): three extender
// components that check the controls given to them, mark an invalid control with an error icon (ErrorProvider,
// hence BlinkRate/BlinkStyle) when the user leaves it or when the ValidationManager asks, and hand each control
// with custom validation enabled to the form's iCustomValidationHolder.
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace BillysValidators
{
	/// <summary>
	/// What the three validators share: the controls they check, their display, and the custom rules
	/// </summary>
	public abstract class ValidatorBase : Component
	{
		/// <summary>
		/// The settings given to one control
		/// </summary>
		protected class Settings
		{
			public bool CustomValidationEnabled;
			public bool Required;
			public string DisplayName = string.Empty;
			public DataTypeConstants DataType = DataTypeConstants.String;
			public string MinValue = string.Empty;
			public string MaxValue = string.Empty;
			public string RegularExpression = string.Empty;
			public string RegExErrorMessage = string.Empty;
		}

		private ErrorProvider _errors = new ErrorProvider();
		private List<Control> _controls = new List<Control>();
		private Dictionary<Control, Settings> _settings = new Dictionary<Control, Settings>();

		protected ValidatorBase(IContainer container)
		{
			if(container != null)
				container.Add(this);
		}

		public int BlinkRate
		{
			get	{ return _errors.BlinkRate; }
			set	{ _errors.BlinkRate = value; }
		}

		public ErrorBlinkStyle BlinkStyle
		{
			get	{ return _errors.BlinkStyle; }
			set	{ _errors.BlinkStyle = value; }
		}

		public iCustomValidationHolder CustomValidationHolder { get; set; }

		/// <summary>
		/// Back colour of an invalid control; Color.Empty leaves the colour alone
		/// </summary>
		public Color InvalidBackColor { get; set; } = Color.Empty;

		/// <summary>
		/// When set, an invalid control's message is also its tooltip
		/// </summary>
		public ToolTip TooltipProvider { get; set; }

		public void SetCustomValidationEnabled(Control control, bool value)
		{
			For(control).CustomValidationEnabled = value;
		}

		internal IEnumerable<Control> ValidatedControls
		{
			get	{ return _controls; }
		}

		/// <summary>
		/// Checks one control, shows the result on it and returns its message ("" when valid)
		/// </summary>
		internal string Validate(Control control)
		{
			Settings s = For(control);
			string msg = Check(control, s);
			if(msg == null)
				msg = string.Empty;
			else if(msg.Length == 0 && s.CustomValidationEnabled && CustomValidationHolder != null)
				msg = CustomValidationHolder.CustomValidate(control) ?? string.Empty;

			if(control.Parent != null)
				_errors.SetError(control, msg);
			if(TooltipProvider != null)
				TooltipProvider.SetToolTip(control, msg);
			if(!InvalidBackColor.IsEmpty)
				control.BackColor = msg.Length > 0 ? InvalidBackColor : Color.Empty;
			return msg;
		}

		/// <summary>
		/// This validator's own check: a message, "" when it passes (the custom rule runs next),
		/// or null when the control is valid with nothing more to check
		/// </summary>
		protected virtual string Check(Control control, Settings s)
		{
			return string.Empty;
		}

		protected Settings For(Control control)
		{
			Settings s;
			if(!_settings.TryGetValue(control, out s))
			{
				s = new Settings();
				_settings.Add(control, s);
				_controls.Add(control);
				control.Validating += delegate { Validate(control); };
			}
			return s;
		}

		protected static string NameOf(Control control, Settings s)
		{
			return s.DisplayName.Length > 0 ? s.DisplayName : control.Name;
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing)
				_errors.Dispose();
			base.Dispose(disposing);
		}
	}

	/// <summary>
	/// Runs only the custom rules on its controls
	/// </summary>
	public class CustomValidator : ValidatorBase
	{
		public CustomValidator(IContainer container) : base(container) {}
	}

	/// <summary>
	/// A required control (a combo box) must hold a value
	/// </summary>
	public class RequiredValidator : ValidatorBase
	{
		public RequiredValidator(IContainer container) : base(container) {}

		public void SetDisplayName(Control control, string value)
		{
			For(control).DisplayName = value ?? string.Empty;
		}

		public void SetRequired(Control control, bool value)
		{
			For(control).Required = value;
		}

		protected override string Check(Control control, Settings s)
		{
			if(s.Required && control.Text.Trim().Length == 0)
				return NameOf(control, s) + " is required";
			return string.Empty;
		}
	}

	/// <summary>
	/// A text box: required, data type, length bounds (Min/MaxValue, for the text types) and a regular expression.
	/// An empty text box that is not required is valid and gets no further check.
	/// </summary>
	public class TextboxValidator : ValidatorBase
	{
		public TextboxValidator(IContainer container) : base(container) {}

		public void SetDataType(Control control, DataTypeConstants value)
		{
			For(control).DataType = value;
		}

		public void SetDisplayName(Control control, string value)
		{
			For(control).DisplayName = value ?? string.Empty;
		}

		public void SetMaxValue(Control control, string value)
		{
			For(control).MaxValue = value ?? string.Empty;
		}

		public void SetMinValue(Control control, string value)
		{
			For(control).MinValue = value ?? string.Empty;
		}

		public void SetRegExErrorMessage(Control control, string value)
		{
			For(control).RegExErrorMessage = value ?? string.Empty;
		}

		public void SetRegularExpression(Control control, string value)
		{
			For(control).RegularExpression = value ?? string.Empty;
		}

		public void SetRequired(Control control, bool value)
		{
			For(control).Required = value;
		}

		protected override string Check(Control control, Settings s)
		{
			string text = control.Text.Trim();
			string name = NameOf(control, s);
			int bound;
			if(text.Length == 0)
				return s.Required ? name + " is required" : null;
			if(s.DataType == DataTypeConstants.ASCII && text.Any(ch => ch > 127))
				return name + " may hold only ASCII characters";
			if(int.TryParse(s.MinValue, out bound) && text.Length < bound)
				return name + " must be at least " + bound + " characters long";
			if(int.TryParse(s.MaxValue, out bound) && text.Length > bound)
				return name + " must be at most " + bound + " characters long";
			if(s.RegularExpression.Length > 0 && !Regex.IsMatch(text, s.RegularExpression))
				return name + ": " + (s.RegExErrorMessage.Length > 0 ? s.RegExErrorMessage : "not in the expected format");
			return string.Empty;
		}
	}
}
