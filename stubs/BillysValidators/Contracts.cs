// Stand-in for the BillysValidators library, which no package registry serves.
// Written from its callers (the InitializeComponent methods and the *Validation classes of the PA builder's forms):
// the data types a text box may be checked for, and the interface of a form's custom rules.
using System.Windows.Forms;

namespace BillysValidators
{
	/// <summary>
	/// Data type a TextboxValidator checks a text box's text against
	/// </summary>
	public enum DataTypeConstants
	{
		/// <summary>any text</summary>
		String,
		/// <summary>only ASCII characters</summary>
		ASCII
	}

	/// <summary>
	/// A form's custom rules: returns the message for an invalid control, or an empty string when it is valid
	/// </summary>
	public interface iCustomValidationHolder
	{
		string CustomValidate(Control ctrl);
	}
}
