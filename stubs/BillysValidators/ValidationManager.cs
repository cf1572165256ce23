// Stand-in for the BillysValidators library, which no package registry serves.
// Written from its callers (the PA builder's forms): gathers the form's three validators, hands them the
// form's custom rules, and reports the invalid controls (InvalidCount, InvalidControls, ValidationSummary).
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace BillysValidators
{
	public class ValidationManager : Component
	{
		private iCustomValidationHolder _holder;
		private CustomValidator _custom;
		private RequiredValidator _required;
		private TextboxValidator _textbox;

		public ValidationManager(IContainer container)
		{
			if(container != null)
				container.Add(this);
		}

		/// <summary>
		/// The form's custom rules, handed on to each validator
		/// </summary>
		public iCustomValidationHolder CustomValidationHolder
		{
			get	{ return _holder; }
			set	{ _holder = value; HandOn(); }
		}

		public CustomValidator CustomValidator
		{
			get	{ return _custom; }
			set	{ _custom = value; HandOn(); }
		}

		public RequiredValidator RequiredValidator
		{
			get	{ return _required; }
			set	{ _required = value; HandOn(); }
		}

		public TextboxValidator TextboxValidator
		{
			get	{ return _textbox; }
			set	{ _textbox = value; HandOn(); }
		}

		/// <summary>
		/// Checks every control now; the number that fail
		/// </summary>
		public int InvalidCount
		{
			get	{ return Validate().Count; }
		}

		/// <summary>
		/// The controls that fail, text boxes first, each in the order it was set up
		/// </summary>
		public Control[] InvalidControls
		{
			get	{ return Validate().Select(p => p.Key).ToArray(); }
		}

		/// <summary>
		/// The messages of the controls that fail, one a line
		/// </summary>
		public string ValidationSummary
		{
			get	{ return string.Join("\n", Validate().Select(p => p.Value)); }
		}

		private IEnumerable<ValidatorBase> Validators()
		{
			return new ValidatorBase[] { _textbox, _required, _custom }.Where(v => v != null);
		}

		private void HandOn()
		{
			if(_holder != null)
				foreach(ValidatorBase v in Validators())
					v.CustomValidationHolder = _holder;
		}

		private List<KeyValuePair<Control, string>> Validate()
		{
			List<KeyValuePair<Control, string>> invalid = new List<KeyValuePair<Control, string>>();
			foreach(ValidatorBase v in Validators())
			{
				foreach(Control c in v.ValidatedControls)
				{
					string msg = v.Validate(c);
					if(msg.Length > 0 && !invalid.Any(p => p.Key == c))
						invalid.Add(new KeyValuePair<Control, string>(c, msg));
				}
			}
			return invalid;
		}
	}
}
