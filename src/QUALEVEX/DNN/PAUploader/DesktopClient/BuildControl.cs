/*
 * Edits one control entry in a module of the shared package held by BuildForm. FolderName,
 * ModuleName and ControlName must be set before the form loads, and ControlName "new" marks a
 * control being created. Load fills the fields from the existing entry or disables Delete for a
 * new one. Done checks the validators and writes the fields back, adding the entry first when it
 * is new. Delete removes the entry after confirmation. The nested holder adds the custom checks on
 * the source field.
 */
using System.Windows.Forms;

namespace QUALEVEX.DNN.PAUploader.DesktopClient
{
	/// <summary>
	/// Edits one control of a module: key, title, source (.ascx) and type
	/// </summary>
	public class BuildControl : System.Windows.Forms.Form
	{
		#region Custom Properties
		private string _folder_name = "new";
		public string FolderName
		{
			get{return _folder_name;}
			set{_folder_name = value;}
		}

		private string _module_name = "new";
		public string ModuleName
		{
			get{return _module_name;}
			set{_module_name = value;}
		}

		/// <summary>
		/// The control's source, its key in the module; "new" for a control not yet added
		/// </summary>
		private string _control_name = "new";
		public string ControlName
		{
			get{return _control_name;}
			set{_control_name = value;}
		}
		#endregion

		#region Form declarations
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox txtKey;
		private System.Windows.Forms.TextBox txtTitle;
		private System.Windows.Forms.TextBox txtSrc;
		private System.Windows.Forms.ComboBox cboType;
		private System.Windows.Forms.Button btnDelete;
		private System.Windows.Forms.Button btnDone;
		private BillysValidators.CustomValidator customValidator1;
		private BillysValidators.RequiredValidator requiredValidator1;
		private BillysValidators.TextboxValidator textboxValidator1;
		private BillysValidators.ValidationManager valManager;
		private System.ComponentModel.IContainer components;
		#endregion

		public BuildControl()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose ( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Source is required and must be ASCII, key and title are optional, and the type must come
		/// from the fixed drop-down list, whose item text is what gets stored.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.txtKey = new System.Windows.Forms.TextBox();
			this.txtTitle = new System.Windows.Forms.TextBox();
			this.txtSrc = new System.Windows.Forms.TextBox();
			this.cboType = new System.Windows.Forms.ComboBox();
			this.btnDelete = new System.Windows.Forms.Button();
			this.btnDone = new System.Windows.Forms.Button();
			this.customValidator1 = new BillysValidators.CustomValidator(this.components);
			this.requiredValidator1 = new BillysValidators.RequiredValidator(this.components);
			this.textboxValidator1 = new BillysValidators.TextboxValidator(this.components);
			this.valManager = new BillysValidators.ValidationManager(this.components);
			this.SuspendLayout();
			//
			// label1
			//
			this.customValidator1.SetCustomValidationEnabled(this.label1, true);
			this.label1.Location = new System.Drawing.Point(16, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(72, 23);
			this.label1.Text = "Source";
			//
			// txtSrc
			//
			this.textboxValidator1.SetCustomValidationEnabled(this.txtSrc, true);
			this.textboxValidator1.SetDataType(this.txtSrc, BillysValidators.DataTypeConstants.ASCII);
			this.textboxValidator1.SetDisplayName(this.txtSrc, "Source");
			this.textboxValidator1.SetRequired(this.txtSrc, true);
			this.txtSrc.Location = new System.Drawing.Point(96, 16);
			this.txtSrc.Name = "txtSrc";
			this.txtSrc.Size = new System.Drawing.Size(216, 20);
			this.txtSrc.TabIndex = 0;
			//
			// label2
			//
			this.customValidator1.SetCustomValidationEnabled(this.label2, true);
			this.label2.Location = new System.Drawing.Point(16, 48);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(72, 23);
			this.label2.Text = "Key";
			//
			// txtKey
			//
			this.textboxValidator1.SetCustomValidationEnabled(this.txtKey, true);
			this.textboxValidator1.SetDataType(this.txtKey, BillysValidators.DataTypeConstants.ASCII);
			this.textboxValidator1.SetRequired(this.txtKey, false);
			this.txtKey.Location = new System.Drawing.Point(96, 48);
			this.txtKey.Name = "txtKey";
			this.txtKey.Size = new System.Drawing.Size(216, 20);
			this.txtKey.TabIndex = 1;
			//
			// label3
			//
			this.customValidator1.SetCustomValidationEnabled(this.label3, true);
			this.label3.Location = new System.Drawing.Point(16, 80);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(72, 23);
			this.label3.Text = "Title";
			//
			// txtTitle
			//
			this.textboxValidator1.SetCustomValidationEnabled(this.txtTitle, true);
			this.textboxValidator1.SetDataType(this.txtTitle, BillysValidators.DataTypeConstants.String);
			this.textboxValidator1.SetRequired(this.txtTitle, false);
			this.txtTitle.Location = new System.Drawing.Point(96, 80);
			this.txtTitle.Name = "txtTitle";
			this.txtTitle.Size = new System.Drawing.Size(216, 20);
			this.txtTitle.TabIndex = 2;
			//
			// label4
			//
			this.customValidator1.SetCustomValidationEnabled(this.label4, true);
			this.label4.Location = new System.Drawing.Point(16, 112);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(72, 23);
			this.label4.Text = "Type";
			//
			// cboType
			//
			this.requiredValidator1.SetCustomValidationEnabled(this.cboType, true);
			this.requiredValidator1.SetDisplayName(this.cboType, "Type");
			this.requiredValidator1.SetRequired(this.cboType, true);
			this.cboType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboType.Items.AddRange(new object[] {
														"View",
														"Edit",
														"Admin",
														"Anonymous",
														"Host",
														"SkinObject"});
			this.cboType.Location = new System.Drawing.Point(96, 112);
			this.cboType.Name = "cboType";
			this.cboType.Size = new System.Drawing.Size(216, 21);
			this.cboType.TabIndex = 3;
			//
			// btnDelete
			//
			this.btnDelete.Location = new System.Drawing.Point(171, 152);
			this.btnDelete.Name = "btnDelete";
			this.btnDelete.TabIndex = 5;
			this.btnDelete.Text = "Delete";
			this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
			//
			// btnDone
			//
			this.btnDone.Location = new System.Drawing.Point(259, 152);
			this.btnDone.Name = "btnDone";
			this.btnDone.TabIndex = 4;
			this.btnDone.Text = "Done";
			this.btnDone.Click += new System.EventHandler(this.btnDone_Click);
			//
			// validators
			//
			this.customValidator1.BlinkRate = 250;
			this.customValidator1.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
			this.requiredValidator1.BlinkRate = 250;
			this.requiredValidator1.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
			this.textboxValidator1.BlinkRate = 250;
			this.textboxValidator1.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
			this.valManager.CustomValidator = this.customValidator1;
			this.valManager.RequiredValidator = this.requiredValidator1;
			this.valManager.TextboxValidator = this.textboxValidator1;
			//
			// BuildControl
			//
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(504, 189);
			this.Controls.Add(this.btnDelete);
			this.Controls.Add(this.btnDone);
			this.Controls.Add(this.cboType);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.txtTitle);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.txtKey);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.txtSrc);
			this.Controls.Add(this.label1);
			this.Name = "BuildControl";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "BuildControl";
			this.Load += new System.EventHandler(this.BuildControl_Load);
			this.ResumeLayout(false);
		}
		#endregion

		#region Private Support Methods
		private void BuildControl_Load(object sender, System.EventArgs e)
		{
			// The holder needs this form to read its fields and names, so it is attached here;
			// index 0 makes "View" the default type.
			valManager.CustomValidationHolder = new BuildControlValidation(this);
			cboType.SelectedIndex = 0;
			if (this.ControlName != "new")
			{
				PA.Control c = BuildForm.PrivateAssembly.DotNetNuke.Folders[this.FolderName].Modules[this.ModuleName].Controls[this.ControlName];
				this.txtSrc.Text = c.Src;
				this.txtKey.Text = c.Key;
				this.txtTitle.Text = c.Title;
				// Selects the item whose text equals the stored type; with no match the default
				// first item stays selected.
				for(int i=0; i < cboType.Items.Count; i++)
					if(cboType.Items[i].ToString() == c.Type)
						cboType.SelectedIndex = i;
			}
			else
				this.btnDelete.Enabled = false;
		}

		private void btnDelete_Click(object sender, System.EventArgs e)
		{
			if(MessageBox.Show("Are you sure you want to delete this control?", "Delete ?", MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
				// The entry is removed by its source key, which ControlName holds.
				BuildForm.PrivateAssembly.DotNetNuke.Folders[FolderName].Modules[ModuleName].Controls.Remove(this.ControlName);
				this.Close();
			}
		}

		private void btnDone_Click(object sender, System.EventArgs e)
		{
			if (this.SyncPA())
				this.Close();
		}

		private bool SyncPA()
		{
			// Any invalid field blocks saving: the summary is shown and focus moves to the first
			// invalid control.
			if(valManager.InvalidCount > 0)
			{
				MessageBox.Show("Not Enough Information to continue: \n " + valManager.ValidationSummary, "Not Enough Information to continue");
				valManager.InvalidControls[0].Focus();
				return false;
			}
			PA.ControlCollection controls = BuildForm.PrivateAssembly.DotNetNuke.Folders[this.FolderName].Modules[this.ModuleName].Controls;
			// A new control is added under its trimmed source, so the lookup below finds it.
			if (this.ControlName == "new")
			{
				this.ControlName = this.txtSrc.Text.Trim();
				controls.Add(new PA.Control(this.ControlName));
			}
			// The entry is looked up under the current name before ControlName and Src take the
			// new trimmed source.
			PA.Control c = controls[this.ControlName];
			this.ControlName = this.txtSrc.Text.Trim();
			c.Src = this.ControlName;
			c.Key = this.txtKey.Text.Trim();
			c.Title = this.txtTitle.Text.Trim();
			c.Type = this.cboType.Text;
			return true;
		}
		#endregion

		#region Custom Validation
		public class BuildControlValidation : BillysValidators.iCustomValidationHolder
		{
			private BuildControl _frm = null;
			public BuildControlValidation(BuildControl frm){_frm=frm;}

			public string CustomValidate(System.Windows.Forms.Control ctrl)
			{
				string retVal = string.Empty;
				switch(ctrl.Name)
				{
					case "txtSrc":
						// "new" is reserved as the marker for an unsaved control. A source equal
						// to the control's current name passes, so saving without renaming is not
						// flagged; any other source already in the module is rejected.
						if(_frm.txtSrc.Text.Trim() == "new")
							retVal = "A control cannot have the source 'new'";
						else if(_frm.txtSrc.Text.Trim() != _frm.ControlName && BuildForm.PrivateAssembly.DotNetNuke.Folders[_frm.FolderName].Modules[_frm.ModuleName].Controls.Contains(_frm.txtSrc.Text.Trim()))
							retVal = "This module already has a control with this source";
						break;
				}
				// An empty string means valid, and controls without a case pass unchecked.
				return retVal;
			}
		}
		#endregion
	}
}
