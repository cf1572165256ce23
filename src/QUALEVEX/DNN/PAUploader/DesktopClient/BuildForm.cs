/*
 * A Windows Forms window that edits a shared PrivateAssembly, lists its folders, and saves it to
 * disk or loads it from disk. Load attaches the custom validation rules and fills the folder list.
 * Every build, save and folder action first calls SyncPA, which stops on validation errors and
 * otherwise copies the typed name, version and type into the static instance. SavePA writes that
 * instance's PAZipFile bytes into a chosen directory. Open replaces the instance with one built
 * from a .pa file's bytes and refills the controls.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using BillysValidators;
using QUALEVEX.DNN.PAUploader;
using QUALEVEX.DNN.PAUploader.PA;

namespace QUALEVEX.DNN.PAUploader.DesktopClient
{
	public class BuildForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnExit;
		private System.Windows.Forms.Button btnGo;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtPAName;
		private System.ComponentModel.IContainer components;

		private BillysValidators.ValidationManager valManager;
		private BillysValidators.CustomValidator customValidator1;
		private BillysValidators.TextboxValidator textboxValidator1;
		private BillysValidators.RequiredValidator requiredValidator1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox txtDNNVersion;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox cboDNNType;
		private System.Windows.Forms.ComboBox cboFolders;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Button btnAddFolder;
		private System.Windows.Forms.Button btnModifyFolder;
		private System.Windows.Forms.Button btnSave;
		private System.Windows.Forms.Button btnOpen;

		/// <summary>
		/// Static, so the one instance lasts for the process; the public static property below can
		/// also swap it, and btnOpen_Click replaces it outright.
		/// </summary>
		private static PrivateAssembly _pa = new PrivateAssembly();

		[STAThread]
		static void Main() 
		{
			Application.Run(new BuildForm());
		}

		public BuildForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}


		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Private Assembly
		/// </summary>
		public static PrivateAssembly PrivateAssembly
		{
			get	{ return _pa; }
			set	{ _pa = value; }
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.btnGo = new System.Windows.Forms.Button();
            this.btnExit = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.txtPAName = new System.Windows.Forms.TextBox();
            this.valManager = new BillysValidators.ValidationManager(this.components);
            this.customValidator1 = new BillysValidators.CustomValidator(this.components);
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.requiredValidator1 = new BillysValidators.RequiredValidator(this.components);
            this.cboDNNType = new System.Windows.Forms.ComboBox();
            this.cboFolders = new System.Windows.Forms.ComboBox();
            this.textboxValidator1 = new BillysValidators.TextboxValidator(this.components);
            this.txtDNNVersion = new System.Windows.Forms.TextBox();
            this.btnAddFolder = new System.Windows.Forms.Button();
            this.btnModifyFolder = new System.Windows.Forms.Button();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnOpen = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btnGo
            // 
            this.btnGo.Location = new System.Drawing.Point(127, 160);
            this.btnGo.Name = "btnGo";
            this.btnGo.TabIndex = 0;
            this.btnGo.Text = "Build PA";
            this.btnGo.Click += new System.EventHandler(this.btnGo_Click);
            // 
            // btnExit
            // 
            this.btnExit.CausesValidation = false;
            this.btnExit.Location = new System.Drawing.Point(424, 168);
            this.btnExit.Name = "btnExit";
            this.btnExit.TabIndex = 1;
            this.btnExit.Text = "Exit";
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // label1
            // 
            this.customValidator1.SetCustomValidationEnabled(this.label1, true);
            this.label1.Location = new System.Drawing.Point(16, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(56, 23);
            this.label1.TabIndex = 2;
            this.label1.Text = "PA Name";
            // 
            // txtPAName
            // 
            this.textboxValidator1.SetCustomValidationEnabled(this.txtPAName, true);
            this.textboxValidator1.SetDataType(this.txtPAName, BillysValidators.DataTypeConstants.String);
            this.textboxValidator1.SetDisplayName(this.txtPAName, "PA Name");
            this.txtPAName.Location = new System.Drawing.Point(96, 16);
            this.textboxValidator1.SetMaxValue(this.txtPAName, "");
            this.textboxValidator1.SetMinValue(this.txtPAName, "");
            this.txtPAName.Name = "txtPAName";
            this.textboxValidator1.SetRegExErrorMessage(this.txtPAName, "");
            this.textboxValidator1.SetRegularExpression(this.txtPAName, "");
            this.textboxValidator1.SetRequired(this.txtPAName, true);
            this.txtPAName.Size = new System.Drawing.Size(216, 20);
            this.txtPAName.TabIndex = 3;
            this.txtPAName.Text = "";
            // 
            // valManager
            // 
            this.valManager.CustomValidationHolder = null;
            this.valManager.CustomValidator = this.customValidator1;
            this.valManager.RequiredValidator = this.requiredValidator1;
            this.valManager.TextboxValidator = this.textboxValidator1;
            // 
            // customValidator1
            // 
            this.customValidator1.BlinkRate = 250;
            this.customValidator1.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.customValidator1.CustomValidationHolder = null;
            this.customValidator1.InvalidBackColor = System.Drawing.Color.Empty;
            this.customValidator1.TooltipProvider = null;
            // 
            // label2
            // 
            this.customValidator1.SetCustomValidationEnabled(this.label2, true);
            this.label2.Location = new System.Drawing.Point(16, 48);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(72, 23);
            this.label2.TabIndex = 4;
            this.label2.Text = "Version";
            // 
            // label3
            // 
            this.customValidator1.SetCustomValidationEnabled(this.label3, true);
            this.label3.Location = new System.Drawing.Point(16, 80);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(72, 23);
            this.label3.TabIndex = 6;
            this.label3.Text = "Type";
            // 
            // label4
            // 
            this.customValidator1.SetCustomValidationEnabled(this.label4, true);
            this.label4.Location = new System.Drawing.Point(16, 112);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(72, 23);
            this.label4.TabIndex = 8;
            this.label4.Text = "Folders";
            // 
            // requiredValidator1
            // 
            this.requiredValidator1.BlinkRate = 250;
            this.requiredValidator1.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.requiredValidator1.CustomValidationHolder = null;
            this.requiredValidator1.InvalidBackColor = System.Drawing.Color.Empty;
            this.requiredValidator1.TooltipProvider = null;
            // 
            // cboDNNType
            // 
            this.requiredValidator1.SetCustomValidationEnabled(this.cboDNNType, true);
            this.requiredValidator1.SetDisplayName(this.cboDNNType, "DNN Type");
            this.cboDNNType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboDNNType.Items.AddRange(new object[] {
                                                            "Module"});
            this.cboDNNType.Location = new System.Drawing.Point(96, 80);
            this.cboDNNType.Name = "cboDNNType";
            this.requiredValidator1.SetRequired(this.cboDNNType, true);
            this.cboDNNType.Size = new System.Drawing.Size(216, 21);
            this.cboDNNType.TabIndex = 7;
            // 
            // cboFolders
            // 
            this.requiredValidator1.SetCustomValidationEnabled(this.cboFolders, true);
            this.requiredValidator1.SetDisplayName(this.cboFolders, "");
            this.cboFolders.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboFolders.Location = new System.Drawing.Point(96, 112);
            this.cboFolders.Name = "cboFolders";
            this.requiredValidator1.SetRequired(this.cboFolders, false);
            this.cboFolders.Size = new System.Drawing.Size(216, 21);
            this.cboFolders.TabIndex = 9;
            // 
            // textboxValidator1
            // 
            this.textboxValidator1.BlinkRate = 250;
            this.textboxValidator1.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.textboxValidator1.CustomValidationHolder = null;
            this.textboxValidator1.InvalidBackColor = System.Drawing.Color.Empty;
            this.textboxValidator1.TooltipProvider = null;
            // 
            // txtDNNVersion
            // 
            this.textboxValidator1.SetCustomValidationEnabled(this.txtDNNVersion, true);
            this.textboxValidator1.SetDataType(this.txtDNNVersion, BillysValidators.DataTypeConstants.String);
            this.textboxValidator1.SetDisplayName(this.txtDNNVersion, "Version");
            this.txtDNNVersion.Location = new System.Drawing.Point(96, 48);
            this.textboxValidator1.SetMaxValue(this.txtDNNVersion, "");
            this.textboxValidator1.SetMinValue(this.txtDNNVersion, "");
            this.txtDNNVersion.Name = "txtDNNVersion";
            this.textboxValidator1.SetRegExErrorMessage(this.txtDNNVersion, "");
            this.textboxValidator1.SetRegularExpression(this.txtDNNVersion, "");
            this.textboxValidator1.SetRequired(this.txtDNNVersion, true);
            this.txtDNNVersion.Size = new System.Drawing.Size(216, 20);
            this.txtDNNVersion.TabIndex = 5;
            this.txtDNNVersion.Text = "";
            // 
            // btnAddFolder
            // 
            this.btnAddFolder.Location = new System.Drawing.Point(336, 112);
            this.btnAddFolder.Name = "btnAddFolder";
            this.btnAddFolder.TabIndex = 10;
            this.btnAddFolder.Text = "Add";
            this.btnAddFolder.Click += new System.EventHandler(this.btnAddFolder_Click);
            // 
            // btnModifyFolder
            // 
            this.btnModifyFolder.Location = new System.Drawing.Point(424, 112);
            this.btnModifyFolder.Name = "btnModifyFolder";
            this.btnModifyFolder.TabIndex = 11;
            this.btnModifyFolder.Text = "Modify";
            this.btnModifyFolder.Click += new System.EventHandler(this.btnModifyFolder_Click);
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(215, 160);
            this.btnSave.Name = "btnSave";
            this.btnSave.TabIndex = 12;
            this.btnSave.Text = "Save PA";
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnOpen
            // 
            this.btnOpen.Location = new System.Drawing.Point(303, 160);
            this.btnOpen.Name = "btnOpen";
            this.btnOpen.TabIndex = 13;
            this.btnOpen.Text = "Open PA";
            this.btnOpen.Click += new System.EventHandler(this.btnOpen_Click);
            // 
            // BuildForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(504, 197);
            this.Controls.Add(this.btnOpen);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnModifyFolder);
            this.Controls.Add(this.btnAddFolder);
            this.Controls.Add(this.cboFolders);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.cboDNNType);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.txtDNNVersion);
            this.Controls.Add(this.txtPAName);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.btnGo);
            this.requiredValidator1.SetCustomValidationEnabled(this, true);
            this.customValidator1.SetCustomValidationEnabled(this, true);
            this.requiredValidator1.SetDisplayName(this, "");
            this.Name = "BuildForm";
            this.requiredValidator1.SetRequired(this, false);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Build PA";
            this.Load += new System.EventHandler(this.BuildForm_Load);
            this.ResumeLayout(false);

		}
		#endregion
		
		private void BuildForm_Load(object sender, System.EventArgs e)
		{
			// Until this holder is attached, the manager's CustomValidationHolder is null and the
			// name rules in BuildFormValidation do not run.
			BuildFormValidation b = new BuildFormValidation(this);
			valManager.CustomValidationHolder = b;
			RefreshFolderList();
			// Index 0 is valid because the designer adds exactly one item, "Module", to this list.
			cboDNNType.SelectedIndex = 0;
		}

		private void btnGo_Click(object sender, System.EventArgs e)
		{
			// Build PA and Save PA write the same PAZipFile bytes; only the file extension differs
			// ("zip" here, "pa" for Save).
			SavePA("zip");
		}
		private void btnAddFolder_Click(object sender, System.EventArgs e)
		{
			// Syncing first makes the values typed on this form reach the shared instance before
			// the folder dialog opens.
			if(SyncPA())
			{
				BuildFolder frm = new BuildFolder();
				this.Hide();
				frm.ShowDialog();
				frm.Dispose();
				this.Show();
				// The dialog may have changed the folders, so the combo box is rebuilt from the
				// shared instance after it closes.
				RefreshFolderList();
			}
		}

		private void btnModifyFolder_Click(object sender, System.EventArgs e)
		{
			if(SyncPA())
			{
				BuildFolder frm = new BuildFolder();
				// RefreshFolderList disables this button when there are no folders, so a click
				// normally has a selected item to name.
				frm.FolderName = cboFolders.SelectedItem.ToString();
				this.Hide();
				frm.ShowDialog();
				frm.Dispose();
				this.Show();
				RefreshFolderList();
			}
		}
		private void btnExit_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void SavePA(string ext)
		{
			if(SyncPA())
			{
				FolderBrowserDialog fbd = new FolderBrowserDialog();
				if(fbd.ShowDialog() == DialogResult.OK)
				{
					// FileMode.Create overwrites any existing file, and the file is created before
					// PAZipFile runs, so a failure there leaves the file empty and shows the
					// exception text.
					using(FileStream fs = new FileStream(Path.Combine(fbd.SelectedPath, PrivateAssembly.Name + "." + ext), FileMode.Create))
					{
						try
						{
							byte[] x = _pa.PAZipFile();
							fs.Write(x,0,x.Length);
						}
						catch(Exception ex)
						{
							MessageBox.Show(ex.ToString());
						}
					}
					MessageBox.Show("Done");
				}
			}
		}

		/// <summary>
		/// Returns false and focuses the first invalid control when the validation manager counts
		/// any errors; otherwise copies the form values and returns true.
		/// </summary>
		private bool SyncPA()
		{
			if(valManager.InvalidCount > 0)
			{
				MessageBox.Show("Not Enough Information to coninue: \n " + valManager.ValidationSummary,"Not Enough Information to coninue");
				valManager.InvalidControls[0].Focus();
				return false;
			}
			else
			{
				PrivateAssembly.Name = txtPAName.Text.Trim();
				PrivateAssembly.DotNetNuke.Version = txtDNNVersion.Text.Trim();
				// Only "Module" is in the list, so the other cases match only if more items are
				// added; text with no case leaves the stored Type unchanged.
				switch(cboDNNType.Text)
				{
					case "Module":
						PrivateAssembly.DotNetNuke.Type = PAType.Module;
						break;
					case "SkinObject":
						PrivateAssembly.DotNetNuke.Type = PAType.SkinObject;
						break;
					case "DataProvider":
						PrivateAssembly.DotNetNuke.Type = PAType.DataProvider;
						break;
				}
				return true;
			}
		}

		/// <summary>
		/// With one or more folders the first is selected and both buttons are enabled; with none,
		/// Modify is disabled and Add stays enabled.
		/// </summary>
		private void RefreshFolderList()
		{
			cboFolders.Items.Clear();
			foreach(Folder f in PrivateAssembly.DotNetNuke.Folders)
				cboFolders.Items.Add(f.Name);
			if(cboFolders.Items.Count >= 1)
			{
				cboFolders.SelectedIndex = 0;
				btnAddFolder.Enabled = true;
				btnModifyFolder.Enabled = true;
			}
			else if (cboFolders.Items.Count > 0)
			{
				cboFolders.SelectedIndex = 0;
				btnModifyFolder.Enabled = true;
				btnAddFolder.Enabled = true;
			}
			else if(cboFolders.Items.Count == 0)
			{
				btnModifyFolder.Enabled = false;
				btnAddFolder.Enabled = true;
			}
			else
			{
				btnAddFolder.Enabled = false;
				btnModifyFolder.Enabled = false;
			}

		}

		private void btnSave_Click(object sender, System.EventArgs e)
		{
			SavePA("pa");
		}

		private void btnOpen_Click(object sender, System.EventArgs e)
		{
			// Only Yes continues; No leaves the current assembly untouched.
			if(MessageBox.Show("You will loose any unsaved changes to the current PA, Continue?", "Delete ?", MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
				System.Windows.Forms.OpenFileDialog ofd = new OpenFileDialog();
				ofd.Filter = @"Private Assembly Files (*.pa)|*.pa";
				ofd.CheckFileExists = true;
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    // The extension test is case-insensitive because the name is lowercased first,
                    // so "X.PA" also passes.
                    if (ofd.FileName.ToLower().EndsWith(".pa"))
                    {
                        using(FileStream fs = System.IO.File.OpenRead(ofd.FileName))
                        {
                            byte[] buffer = new byte[fs.Length];
                            fs.Read(buffer, 0, buffer.Length);
                            _pa = new PrivateAssembly(buffer);
                            FileInfo fi = new FileInfo(ofd.FileName);
                            // Drops the three-character ".pa" suffix, e.g. "MyMod.pa" (8
                            // characters) keeps the first 5, giving "MyMod".
                            _pa.Name = fi.Name.Substring(0,fi.Name.Length-3);
                        }
                        txtPAName.Text = _pa.Name;
                        txtDNNVersion.Text = _pa.DotNetNuke.Version;
                        // Falls back to the first type, then selects the item whose text equals
                        // the enum name, e.g. PAType.Module matches "Module".
                        cboDNNType.SelectedIndex = 0;
                        for(int i=0; i < cboDNNType.Items.Count;i++)
                         if(cboDNNType.Items[i].ToString() == _pa.DotNetNuke.Type.ToString())
                            cboDNNType.SelectedIndex = i;

                        RefreshFolderList();
                    }
                }
            }
        }

        public class BuildFormValidation : iCustomValidationHolder
        {
            private BuildForm _frm = null;
            public BuildFormValidation(BuildForm frm)
            {
                _frm = frm;
            }

            #region iCustomValidationHolder Members
            /// <summary>
            /// Returns an error message for the PA name box when its trimmed, lowercased text ends
            /// in ".zip" or ".dnn", e.g. "Foo.ZIP " fails; every other control and every other name
            /// gets an empty string.
            /// </summary>
            public string CustomValidate(System.Windows.Forms.Control ctrl)
			{
				string msg = string.Empty;
				switch(ctrl.Name)
				{
					case "txtPAName":
						if(_frm.txtPAName.Text.Trim().ToLower().EndsWith(".zip"))
							msg = "The PA name cannot end with '.zip'";
						else if (_frm.txtPAName.Text.Trim().ToLower().EndsWith(".dnn"))
							msg = "The PA name cannot end with '.dnn'";
						break;
				}
				return msg;
			}
			#endregion
		}
    }
}
