/*
 * A Windows Forms dialog that creates or edits one module inside a folder of the shared
 * BuildForm.PrivateAssembly model. The caller sets FolderName and ModuleName before showing it. On
 * load, a ModuleName of "new" means create mode, with Delete and Modify disabled; otherwise the
 * module's friendly name and control list are loaded. Done, Add and Modify each call SyncPA first,
 * which blocks on validation errors, adds the module if it is still new, and writes the trimmed
 * name back. Add and Modify hide this form while a BuildControl dialog runs, then refresh the
 * control list.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace QUALEVEX.DNN.PAUploader.DesktopClient
{
	public class BuildModule : System.Windows.Forms.Form
	{
		#region Custom Properties
		/// <summary>
		/// "new" acts as a marker: Load and SyncPA treat a module whose name is still "new" as not
		/// yet added to the model.
		/// </summary>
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
		#endregion

		#region WFD Code - Do not change, these are the Custom Form declarations
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btnDelete;
		private System.Windows.Forms.Button btnDone;
		private System.Windows.Forms.Button btnModifyControls;
		private System.Windows.Forms.Button btnAddControls;
		private System.Windows.Forms.ComboBox cboControls;
		private System.Windows.Forms.TextBox txtName;
		private BillysValidators.CustomValidator customValidator1;
		private BillysValidators.RequiredValidator requiredValidator1;
		private BillysValidators.TextboxValidator textboxValidator1;
		private BillysValidators.ValidationManager valManager;
		private System.ComponentModel.IContainer components;
		#endregion
		#region Form Constructor
		public BuildModule()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}
		#endregion

		/// <summary>
		/// The components container owns the four validator components, which were created with it
		/// in InitializeComponent, so disposing it releases them too.
		/// </summary>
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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.btnDelete = new System.Windows.Forms.Button();
			this.btnDone = new System.Windows.Forms.Button();
			this.btnModifyControls = new System.Windows.Forms.Button();
			this.btnAddControls = new System.Windows.Forms.Button();
			this.cboControls = new System.Windows.Forms.ComboBox();
			this.label6 = new System.Windows.Forms.Label();
			this.txtName = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.customValidator1 = new BillysValidators.CustomValidator(this.components);
			this.requiredValidator1 = new BillysValidators.RequiredValidator(this.components);
			this.textboxValidator1 = new BillysValidators.TextboxValidator(this.components);
			this.valManager = new BillysValidators.ValidationManager(this.components);
			this.SuspendLayout();
			// 
			// btnDelete
			// 
			this.btnDelete.Location = new System.Drawing.Point(171, 80);
			this.btnDelete.Name = "btnDelete";
			this.btnDelete.TabIndex = 33;
			this.btnDelete.Text = "Delete";
			this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
			// 
			// btnDone
			// 
			this.btnDone.Location = new System.Drawing.Point(259, 80);
			this.btnDone.Name = "btnDone";
			this.btnDone.TabIndex = 32;
			this.btnDone.Text = "Done";
			this.btnDone.Click += new System.EventHandler(this.btnDone_Click);
			// 
			// btnModifyControls
			// 
			this.btnModifyControls.Location = new System.Drawing.Point(411, 48);
			this.btnModifyControls.Name = "btnModifyControls";
			this.btnModifyControls.TabIndex = 31;
			this.btnModifyControls.Text = "Modify";
			this.btnModifyControls.Click += new System.EventHandler(this.btnModifyControls_Click);
			// 
			// btnAddControls
			// 
			this.btnAddControls.Location = new System.Drawing.Point(323, 48);
			this.btnAddControls.Name = "btnAddControls";
			this.btnAddControls.TabIndex = 30;
			this.btnAddControls.Text = "Add";
			this.btnAddControls.Click += new System.EventHandler(this.btnAddControls_Click);
			// 
			// cboControls
			// 
			this.requiredValidator1.SetCustomValidationEnabled(this.cboControls, true);
			this.requiredValidator1.SetDisplayName(this.cboControls, "");
			this.cboControls.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboControls.Location = new System.Drawing.Point(99, 48);
			this.cboControls.Name = "cboControls";
			this.requiredValidator1.SetRequired(this.cboControls, false);
			this.cboControls.Size = new System.Drawing.Size(216, 21);
			this.cboControls.TabIndex = 29;
			// 
			// label6
			// 
			this.customValidator1.SetCustomValidationEnabled(this.label6, true);
			this.label6.Location = new System.Drawing.Point(19, 48);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(72, 23);
			this.label6.TabIndex = 28;
			this.label6.Text = "Controls";
			// 
			// txtName
			// 
			this.textboxValidator1.SetCustomValidationEnabled(this.txtName, true);
			this.textboxValidator1.SetDataType(this.txtName, BillysValidators.DataTypeConstants.String);
			this.textboxValidator1.SetDisplayName(this.txtName, "Name");
			this.txtName.Location = new System.Drawing.Point(99, 19);
			this.textboxValidator1.SetMaxValue(this.txtName, "");
			this.textboxValidator1.SetMinValue(this.txtName, "");
			this.txtName.Name = "txtName";
			this.textboxValidator1.SetRegExErrorMessage(this.txtName, "");
			this.textboxValidator1.SetRegularExpression(this.txtName, "");
			this.textboxValidator1.SetRequired(this.txtName, true);
			this.txtName.Size = new System.Drawing.Size(216, 20);
			this.txtName.TabIndex = 27;
			this.txtName.Text = "";
			// 
			// label1
			// 
			this.customValidator1.SetCustomValidationEnabled(this.label1, true);
			this.label1.Location = new System.Drawing.Point(19, 19);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(72, 23);
			this.label1.TabIndex = 26;
			this.label1.Text = "Name";
			// 
			// customValidator1
			// 
			this.customValidator1.BlinkRate = 250;
			this.customValidator1.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.BlinkIfDifferentError;
			this.customValidator1.CustomValidationHolder = null;
			this.customValidator1.InvalidBackColor = System.Drawing.Color.Empty;
			this.customValidator1.TooltipProvider = null;
			// 
			// requiredValidator1
			// 
			this.requiredValidator1.BlinkRate = 250;
			this.requiredValidator1.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.BlinkIfDifferentError;
			this.requiredValidator1.CustomValidationHolder = null;
			this.requiredValidator1.InvalidBackColor = System.Drawing.Color.Empty;
			this.requiredValidator1.TooltipProvider = null;
			// 
			// textboxValidator1
			// 
			this.textboxValidator1.BlinkRate = 250;
			this.textboxValidator1.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.BlinkIfDifferentError;
			this.textboxValidator1.CustomValidationHolder = null;
			this.textboxValidator1.InvalidBackColor = System.Drawing.Color.Empty;
			this.textboxValidator1.TooltipProvider = null;
			// 
			// valManager
			// 
			this.valManager.CustomValidationHolder = null;
			this.valManager.CustomValidator = this.customValidator1;
			this.valManager.RequiredValidator = this.requiredValidator1;
			this.valManager.TextboxValidator = this.textboxValidator1;

			//
			// This Window Form
			//
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(504, 117);
			this.Controls.Add(this.btnDelete);
			this.Controls.Add(this.btnDone);
			this.Controls.Add(this.btnModifyControls);
			this.Controls.Add(this.btnAddControls);
			this.Controls.Add(this.cboControls);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.txtName);
			this.Controls.Add(this.label1);
			this.requiredValidator1.SetCustomValidationEnabled(this, true);
			this.customValidator1.SetCustomValidationEnabled(this, true);
			this.requiredValidator1.SetDisplayName(this, "");
			this.Name = "BuildModule";
			this.requiredValidator1.SetRequired(this, false);
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "BuildModule";
			this.Load += new System.EventHandler(this.BuildModule_Load);
			this.ResumeLayout(false);
		}
		#endregion
		#region Private Support Methods
		
		private void BuildModule_Load(object sender, System.EventArgs e)
		{
			//build validation routine and bind
			BuildModuleValidation val = new BuildModuleValidation(this);
			// The holder is bound here, after InitializeComponent set CustomValidationHolder to
			// null, so custom checks route through BuildModuleValidation.
			valManager.CustomValidationHolder = val;
			
			//Get PA object and fill the form
			if (this.ModuleName != "new")
			{
				// The lookup uses FolderName and then ModuleName as keys, so both must already
				// exist in the shared model.
				QUALEVEX.DNN.PAUploader.PA.Module mod = BuildForm.PrivateAssembly.DotNetNuke.Folders[this.FolderName].Modules[this.ModuleName];
		
				//THIS FORM
				this.txtName.Text = mod.FriendlyName;
				this.RefreshControlList();
			}
			else
			{
				this.btnDelete.Enabled = false;
				this.btnModifyControls.Enabled = false;
			}
		}
		private void btnDelete_Click(object sender, System.EventArgs e)
		{
			if(MessageBox.Show("Are you sure you want to delete this module?", "Delete ?", MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
				BuildForm.PrivateAssembly.DotNetNuke.Folders[FolderName].Modules.Remove(this.ModuleName);
				this.Close();

			}
			
		}

		private void btnDone_Click(object sender, System.EventArgs e)
		{
			if (this.SyncPA()) 
				this.Close();
		}
		private void btnAddControls_Click(object sender, System.EventArgs e)
		{
			if (this.SyncPA()) 
			{
				BuildControl frm = new BuildControl();
				frm.FolderName = this.FolderName;
				frm.ModuleName = this.ModuleName;
				// The form is hidden during the modal editor and shown again afterwards, and
				// RefreshControlList then picks up any controls the editor added or removed.
				this.Hide();
				frm.ShowDialog();
				frm.Dispose();
				this.Show();
				this.RefreshControlList();
			}
			
		}
		private void btnModifyControls_Click(object sender, System.EventArgs e)
		{
			if (this.SyncPA()) 
			{
				BuildControl frm = new BuildControl();
				frm.FolderName = this.FolderName;
				frm.ModuleName = this.ModuleName;
				// SelectedItem holds a Src string. Modify is enabled only when RefreshControlList
				// finds at least one control, and that method then selects index 0.
				frm.ControlName = this.cboControls.SelectedItem.ToString();
				this.Hide();
				frm.ShowDialog();
				frm.Dispose();
				this.Show();
				this.RefreshControlList();
			}
			
		}
		private bool SyncPA()
		{
			// Any invalid control stops the sync, so no module is created or renamed. Focus moves
			// to the first invalid control.
			if(valManager.InvalidCount > 0)
			{
				MessageBox.Show("Not Enough Information to coninue: \n " + valManager.ValidationSummary, "Not Enough Information to coninue");
				valManager.InvalidControls[0].Focus();
				return false;
			}
			else
			{
				//create if new
				if (this.ModuleName == "new")
				{
					//new mod
					this.ModuleName = this.txtName.Text.Trim();
					// The trimmed text becomes both the collection key and the module's name.
					// Delete is enabled because the module now exists in the model.
					BuildForm.PrivateAssembly.DotNetNuke.Folders[this.FolderName].Modules.Add(new QUALEVEX.DNN.PAUploader.PA.Module(ModuleName));
					this.btnDelete.Enabled = true;
				}
				// FriendlyName is written through the current ModuleName key before ModuleName is
				// reassigned to the trimmed text.
				BuildForm.PrivateAssembly.DotNetNuke.Folders[this.FolderName].Modules[this.ModuleName].FriendlyName = this.txtName.Text.Trim();
				this.ModuleName = this.txtName.Text.Trim();

				//done
				return true;
			}	
		}
		/// <summary>
		/// The combo box is rebuilt from the Src of each control in the module, so its items follow
		/// the model's collection order.
		/// </summary>
		private void RefreshControlList()
		{
			//clear list
			this.cboControls.Items.Clear();
			
			//add all controls to control list
			foreach (QUALEVEX.DNN.PAUploader.PA.Control c in BuildForm.PrivateAssembly.DotNetNuke.Folders[this.FolderName].Modules[this.ModuleName].Controls)
				this.cboControls.Items.Add(c.Src);

			//done, set to first record
			if(this.cboControls.Items.Count > 0)
			{
				this.cboControls.SelectedIndex =0;
				this.btnModifyControls.Enabled = true;
			}
			else
				this.btnModifyControls.Enabled = false;
		}
		#endregion
		#region Custom Validation
		/// <summary>
		/// valManager asks this nested holder for custom checks. The switch has no cases, so
		/// CustomValidate returns string.Empty for every control.
		/// </summary>
		public class BuildModuleValidation : BillysValidators.iCustomValidationHolder
		{	
			private BuildModule _frm = null;
			public BuildModuleValidation(BuildModule frm){_frm=frm;}

			#region iCustomValidationHolder Members

			public string CustomValidate(System.Windows.Forms.Control ctrl)
			{
				string retVal = string.Empty;
				switch(ctrl.Name)
				{
					
				}

				return retVal;
			}

			#endregion
		}
		#endregion


	}
}
