/*
 * A dialog that creates or edits one folder entry in BuildForm.PrivateAssembly.DotNetNuke.Folders,
 * with its text fields and its lists of resource files, files and modules. FolderName is the
 * shared key that every lookup uses, so a caller editing an existing folder sets it before the
 * form loads, while the default "new" means no entry exists yet. Every button that changes the
 * folder first calls SyncPA, which checks the validators, creates the entry on first use and
 * copies the text boxes into it. Only then does the handler change a collection and refresh the
 * matching combo box. BuildFolderValidation supplies the custom rules that valManager checks.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using QUALEVEX.DNN.PAUploader.PA;
using BillysValidators;

namespace QUALEVEX.DNN.PAUploader.DesktopClient
{
	public partial class BuildFolder : System.Windows.Forms.Form
	{
		#region Designer Code

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.TextBox txtName;
		private System.Windows.Forms.TextBox txtDescription;
		private System.Windows.Forms.TextBox txtVersion;
		private System.Windows.Forms.TextBox txtResource;
		private System.Windows.Forms.Button btnDeleteResource;
		private System.Windows.Forms.Button btnAddResource;
		private System.Windows.Forms.ComboBox cboResource;
		private System.Windows.Forms.Button btnModifyModule;
		private System.Windows.Forms.Button btnAddModule;
		private System.Windows.Forms.ComboBox cboModule;
		private System.Windows.Forms.Button btnDeleteFile;
		private System.Windows.Forms.Button btnAddFile;
		private System.Windows.Forms.ComboBox cboFiles;
		private System.Windows.Forms.Button btnDelete;
		private System.Windows.Forms.Button btnDone;
		private BillysValidators.CustomValidator customValidator1;
		private BillysValidators.RequiredValidator requiredValidator1;
		private BillysValidators.TextboxValidator textboxValidator1;
		private BillysValidators.ValidationManager valManager;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		#endregion

		#region Constructor

		public BuildFolder()
		{
			InitializeComponent();
		}
		#endregion

		#region Properties

		public string FolderName
		{
			get{ return _folder_name; }
			set{ _folder_name = value; }
		}

		/// <summary>
		/// "new" marks a folder not yet added to the collection; SyncPA replaces it with the typed
		/// name, which is why the validation rules refuse "new" as a folder name.
		/// </summary>
		private string _folder_name = "new";
		#endregion

		#region Events

		private void BuildFolder_Load(object sender, System.EventArgs e)
		{
			// The custom rules only take part in validation once the manager holds this holder, so
			// it is wired before any button can call SyncPA.
			BuildFolderValidation v = new BuildFolderValidation(this);
			valManager.CustomValidationHolder = v;
			if(FolderName != "new")
			{
				Folder f = BuildForm.PrivateAssembly.DotNetNuke.Folders[FolderName];
				txtName.Text = f.Name;
				txtDescription.Text = f.Description;
				txtVersion.Text = f.Version;
				txtResource.Text = f.ResourceFileName;
				this.RefreshResourceFileList();
				this.RefreshFilesList();
				this.RefreshModuleList();
			}
			else
			{
				// With no folder in the collection yet, these buttons would look up the key "new",
				// so they stay off until SyncPA or a refresh enables them.
				btnDeleteResource.Enabled = false;
				btnDeleteFile.Enabled = false;
				btnModifyModule.Enabled = false;
				btnDelete.Enabled = false;
			}
		}
		#endregion

		#region Button Events
		private void btnDone_Click(object sender, System.EventArgs e)
		{
			if(SyncPA()==true)
			{
				this.Close();
			}
		}

		private void btnAddResource_Click(object sender, System.EventArgs e)
		{
			// Syncing first guarantees the folder exists under FolderName before a resource is
			// added to it; for a new folder this call is what creates it.
			if(!SyncPA()) return;
			OpenFileDialog ofd = new OpenFileDialog();
			ofd.Filter = "All Files (*.*)|*.*";
			ofd.CheckFileExists = true;
			if(ofd.ShowDialog()==DialogResult.OK)
			{
				FileInfo fi = new FileInfo(ofd.FileName);
				using(FileStream fs = System.IO.File.OpenRead(ofd.FileName))
				{
					// The whole file is read into one array sized from the stream length and
					// stored under its bare file name without the directory part.
					byte[] bb = new byte[fs.Length];
					fs.Read(bb,0,bb.Length);
					BuildForm.PrivateAssembly.DotNetNuke.Folders[FolderName].ResourceFiles.Add(new ResourceFile(fi.Name,bb,fs.Length));
				}
				MessageBox.Show(String.Format("'{0}' has been added",fi.Name));
				RefreshResourceFileList();
			}
		}

		private void btnDeleteResource_Click(object sender, System.EventArgs e)
		{
			// The refresh methods enable this button only when the list has items and then select
			// index 0, so SelectedItem is set here; the user is asked before SyncPA runs.
			DialogResult dlgRes = MessageBox.Show(String.Format("Are you sure you want to delete '{0}'?",cboResource.SelectedItem.ToString()),"Delete ?",MessageBoxButtons.YesNo);
			if(dlgRes == DialogResult.Yes && SyncPA()==true)
			{
				// The resource is found by its name through the indexer and then removed as an
				// object, unlike Files.Remove, which is given the name.
				BuildForm.PrivateAssembly.DotNetNuke.Folders[FolderName].ResourceFiles.Remove(
					BuildForm.PrivateAssembly.DotNetNuke.Folders[FolderName].ResourceFiles[cboResource.SelectedItem.ToString()]);
				RefreshResourceFileList();
			}
		}

		private void btnAddModule_Click(object sender, System.EventArgs e)
		{
			if(SyncPA()==true)
			{
				BuildModule frm = new BuildModule();
				frm.FolderName = FolderName;
				// This form stays hidden while the modal module dialog runs, and the list is
				// rebuilt afterwards to pick up modules added or renamed there.
				this.Hide();
				frm.ShowDialog();
				frm.Dispose();
				this.Show();
				RefreshModuleList();
			}
		}

		private void btnModifyModule_Click(object sender, System.EventArgs e)
		{
			if(SyncPA()==true)
			{
				BuildModule frm = new BuildModule();
				frm.FolderName = FolderName;
				// Modules are listed and passed on by FriendlyName.
				frm.ModuleName = cboModule.SelectedItem.ToString();
				this.Hide();
				frm.ShowDialog();
				frm.Dispose();
				this.Show();
				RefreshModuleList();
			}
		}

		private void btnAddFile_Click(object sender, System.EventArgs e)
		{
			if(!SyncPA()) return;
			OpenFileDialog ofd = new OpenFileDialog();
			ofd.Filter = "All Files (*.*)|*.*";
			ofd.CheckFileExists = true;
			if(ofd.ShowDialog()==DialogResult.OK)
			{
				FileInfo fi = new FileInfo(ofd.FileName);
				using(FileStream fs = System.IO.File.OpenRead(ofd.FileName))
				{
					byte[] bb = new byte[fs.Length];
					fs.Read(bb,0,bb.Length);
					BuildForm.PrivateAssembly.DotNetNuke.Folders[FolderName].Files.Add(new PA.File(fi.Name,bb,fs.Length));
				}
				MessageBox.Show(String.Format("'{0}' has been added",fi.Name));
				RefreshFilesList();
			}
		}

		private void btnDeleteFile_Click(object sender, System.EventArgs e)
		{
			// Because of short-circuit evaluation, the confirmation box only appears when the
			// first SyncPA succeeds, so an invalid form shows the validation summary instead.
			if(SyncPA() && MessageBox.Show(String.Format("Are you sure you want to delete '{0}'?",cboFiles.SelectedItem.ToString()),"Delete ?",MessageBoxButtons.YesNo)==DialogResult.Yes && SyncPA()==true)
			{
				BuildForm.PrivateAssembly.DotNetNuke.Folders[FolderName].Files.Remove(cboFiles.SelectedItem.ToString());
				RefreshFilesList();
			}
		}
		#endregion

		#region Helper Methods

		/// <summary>
		/// Returns false and focuses the first invalid control when valManager reports any error.
		/// Otherwise it makes sure the folder exists and writes the trimmed fields into it.
		/// Example: FolderName "new" with txtName " Docs " adds Folder("Docs"), finds it by "Docs"
		/// and sets Name to "Docs". For a rename, the lookup uses the old key and FolderName then
		/// takes the new text, which all later lookups use.
		/// </summary>
		private bool SyncPA()
		{
			if(this.valManager.InvalidCount > 0)
			{
				MessageBox.Show("Not Enough Information to coninue: \n " + this.valManager.ValidationSummary,
					"Not Enough Information to coninue");
				valManager.InvalidControls[0].Focus();
				return false;
			}
			Folder f = null;
			if(this.FolderName=="new")
			{
				FolderName = txtName.Text.Trim();
				BuildForm.PrivateAssembly.DotNetNuke.Folders.Add(new PA.Folder(FolderName));
				// Deleting becomes possible only once the folder is in the collection.
				btnDelete.Enabled = true;
			}
			f = BuildForm.PrivateAssembly.DotNetNuke.Folders[this.FolderName];
			FolderName = txtName.Text.Trim();
			f.Name=FolderName;
			f.Description = txtDescription.Text.Trim();
			f.Version = txtVersion.Text.Trim();
			f.ResourceFileName = txtResource.Text.Trim();

			return true;
		}

		/// <summary>
		/// Each refresh clears the list, refills it with names, selects the first item and ties the
		/// delete or modify button to whether any item exists. This keeps SelectedItem set whenever
		/// those buttons can be clicked.
		/// </summary>
		private void RefreshResourceFileList()
		{
			cboResource.Items.Clear();
			foreach(ResourceFile rf in BuildForm.PrivateAssembly.DotNetNuke.Folders[FolderName].ResourceFiles)
			{
				cboResource.Items.Add(rf.Name);
			}
			if(cboResource.Items.Count > 0)
			{
				cboResource.SelectedIndex =0;
				btnDeleteResource.Enabled = true;
			}
			else
			{
				btnDeleteResource.Enabled = false;
			}
		}

		private void RefreshModuleList()
		{
			cboModule.Items.Clear();
			foreach(Module m in BuildForm.PrivateAssembly.DotNetNuke.Folders[FolderName].Modules)
			{
				cboModule.Items.Add(m.FriendlyName);
			}
			if(cboModule.Items.Count > 0)
			{
				cboModule.SelectedIndex = 0;
				btnModifyModule.Enabled = true;
			}
			else
			{
				btnModifyModule.Enabled = false;
			}
		}

		private void RefreshFilesList()
		{
			cboFiles.Items.Clear();
			foreach(PA.File f in BuildForm.PrivateAssembly.DotNetNuke.Folders[FolderName].Files)
			{
				cboFiles.Items.Add(f.Name);
			}
			if(cboFiles.Items.Count > 0)
			{
				cboFiles.SelectedIndex = 0;
				btnDeleteFile.Enabled = true;
			}
			else
			{
				btnDeleteFile.Enabled = false;
			}
		}
		#endregion

		private void btnDelete_Click(object sender, System.EventArgs e)
		{
			DialogResult dlgRes = MessageBox.Show("Are you sure you want to delete this folder?","Delete ?",MessageBoxButtons.YesNo);
			if(dlgRes == DialogResult.Yes)
			{
				// The folder is removed by its current key without syncing, so unsaved edits to
				// the fields are dropped with it.
				BuildForm.PrivateAssembly.DotNetNuke.Folders.Remove(this.FolderName);
				this.Close();
			}
		}

		#region Validation Class
		/// <summary>
		/// Returns an empty string when a control passes and an error message otherwise. The rule
		/// is chosen by the control's Name, and controls with no case always pass.
		/// </summary>
		public class BuildFolderValidation : iCustomValidationHolder
		{
			private BuildFolder _frm = null;
			public BuildFolderValidation(BuildFolder frm)
			{
				_frm = frm;
			}

			#region iCustomValidationHolder Members

			public string CustomValidate(System.Windows.Forms.Control ctrl)
			{
				string strResult = string.Empty;

				switch(ctrl.Name)
				{
					case "txtResource":
						// The check trims the text and ignores case, so " Pack.ZIP " passes.
						if(!_frm.txtResource.Text.Trim().ToLower().EndsWith(".zip"))
							strResult = "The PA name must end with '.zip'";
						break;
					case "txtName":
						if(_frm.txtName.Text.Trim()=="new")
							strResult = "A folder cannont be named 'new'";
						break;
					case "cboResource":
						// A resource file name is required only once at least one resource file
						// has been added.
						if(_frm.cboResource.Items.Count>0 && _frm.txtResource.Text.Trim().Length<1)
							strResult = "You must name your resource file";
						break;
				}
				return strResult;
			}

			#endregion
		}
		#endregion
	}
}
