namespace QUALEVEX.DNN.PAUploader.DesktopClient {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    
    public partial class BuildFolder : System.Windows.Forms.Form {

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.txtName = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.txtDescription = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.txtVersion = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.txtResource = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.btnDeleteResource = new System.Windows.Forms.Button();
            this.btnAddResource = new System.Windows.Forms.Button();
            this.cboResource = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.btnModifyModule = new System.Windows.Forms.Button();
            this.btnAddModule = new System.Windows.Forms.Button();
            this.cboModule = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.btnDeleteFile = new System.Windows.Forms.Button();
            this.btnAddFile = new System.Windows.Forms.Button();
            this.cboFiles = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.btnDelete = new System.Windows.Forms.Button();
            this.btnDone = new System.Windows.Forms.Button();
            this.customValidator1 = new BillysValidators.CustomValidator(this.components);
            this.requiredValidator1 = new BillysValidators.RequiredValidator(this.components);
            this.textboxValidator1 = new BillysValidators.TextboxValidator(this.components);
            this.valManager = new BillysValidators.ValidationManager(this.components);
            this.SuspendLayout();
            // 
            // txtName
            // 
            this.textboxValidator1.SetCustomValidationEnabled(this.txtName, true);
            this.textboxValidator1.SetDataType(this.txtName, BillysValidators.DataTypeConstants.ASCII);
            this.textboxValidator1.SetDisplayName(this.txtName, "Folder Name");
            this.txtName.Location = new System.Drawing.Point(96, 16);
            this.textboxValidator1.SetMaxValue(this.txtName, "");
            this.textboxValidator1.SetMinValue(this.txtName, "");
            this.txtName.Name = "txtName";
            this.textboxValidator1.SetRegExErrorMessage(this.txtName, "");
            this.textboxValidator1.SetRegularExpression(this.txtName, "");
            this.textboxValidator1.SetRequired(this.txtName, true);
            this.txtName.Size = new System.Drawing.Size(216, 20);
            this.txtName.TabIndex = 5;
            this.txtName.Text = "";
            // 
            // label1
            // 
            this.customValidator1.SetCustomValidationEnabled(this.label1, true);
            this.label1.Location = new System.Drawing.Point(16, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(72, 23);
            this.label1.TabIndex = 4;
            this.label1.Text = "Folder Name";
            // 
            // txtDescription
            // 
            this.textboxValidator1.SetCustomValidationEnabled(this.txtDescription, true);
            this.textboxValidator1.SetDataType(this.txtDescription, BillysValidators.DataTypeConstants.ASCII);
            this.textboxValidator1.SetDisplayName(this.txtDescription, "");
            this.txtDescription.Location = new System.Drawing.Point(96, 48);
            this.textboxValidator1.SetMaxValue(this.txtDescription, "");
            this.textboxValidator1.SetMinValue(this.txtDescription, "");
            this.txtDescription.Multiline = true;
            this.txtDescription.Name = "txtDescription";
            this.textboxValidator1.SetRegExErrorMessage(this.txtDescription, "");
            this.textboxValidator1.SetRegularExpression(this.txtDescription, "");
            this.textboxValidator1.SetRequired(this.txtDescription, false);
            this.txtDescription.Size = new System.Drawing.Size(328, 56);
            this.txtDescription.TabIndex = 7;
            this.txtDescription.Text = "";
            // 
            // label2
            // 
            this.customValidator1.SetCustomValidationEnabled(this.label2, true);
            this.label2.Location = new System.Drawing.Point(16, 48);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(72, 23);
            this.label2.TabIndex = 6;
            this.label2.Text = "Description";
            // 
            // txtVersion
            // 
            this.textboxValidator1.SetCustomValidationEnabled(this.txtVersion, true);
            this.textboxValidator1.SetDataType(this.txtVersion, BillysValidators.DataTypeConstants.ASCII);
            this.textboxValidator1.SetDisplayName(this.txtVersion, "Version");
            this.txtVersion.Location = new System.Drawing.Point(96, 120);
            this.textboxValidator1.SetMaxValue(this.txtVersion, "");
            this.textboxValidator1.SetMinValue(this.txtVersion, "");
            this.txtVersion.Name = "txtVersion";
            this.textboxValidator1.SetRegExErrorMessage(this.txtVersion, "Invalid Foirmat");
            this.textboxValidator1.SetRegularExpression(this.txtVersion, "\\d{2}\\.\\d{2}\\.\\d{2}");
            this.textboxValidator1.SetRequired(this.txtVersion, true);
            this.txtVersion.Size = new System.Drawing.Size(216, 20);
            this.txtVersion.TabIndex = 9;
            this.txtVersion.Text = "";
            // 
            // label3
            // 
            this.customValidator1.SetCustomValidationEnabled(this.label3, true);
            this.label3.Location = new System.Drawing.Point(16, 120);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(72, 23);
            this.label3.TabIndex = 8;
            this.label3.Text = "Version";
            // 
            // txtResource
            // 
            this.textboxValidator1.SetCustomValidationEnabled(this.txtResource, true);
            this.textboxValidator1.SetDataType(this.txtResource, BillysValidators.DataTypeConstants.ASCII);
            this.textboxValidator1.SetDisplayName(this.txtResource, "");
            this.txtResource.Location = new System.Drawing.Point(96, 157);
            this.textboxValidator1.SetMaxValue(this.txtResource, "");
            this.textboxValidator1.SetMinValue(this.txtResource, "");
            this.txtResource.Name = "txtResource";
            this.textboxValidator1.SetRegExErrorMessage(this.txtResource, "");
            this.textboxValidator1.SetRegularExpression(this.txtResource, "");
            this.textboxValidator1.SetRequired(this.txtResource, false);
            this.txtResource.Size = new System.Drawing.Size(216, 20);
            this.txtResource.TabIndex = 11;
            this.txtResource.Text = "";
            // 
            // label4
            // 
            this.customValidator1.SetCustomValidationEnabled(this.label4, true);
            this.label4.Location = new System.Drawing.Point(16, 152);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(72, 32);
            this.label4.TabIndex = 10;
            this.label4.Text = "Resource File Name";
            // 
            // btnDeleteResource
            // 
            this.btnDeleteResource.Location = new System.Drawing.Point(424, 192);
            this.btnDeleteResource.Name = "btnDeleteResource";
            this.btnDeleteResource.TabIndex = 15;
            this.btnDeleteResource.Text = "Delete";
            this.btnDeleteResource.Click += new System.EventHandler(this.btnDeleteResource_Click);
            // 
            // btnAddResource
            // 
            this.btnAddResource.Location = new System.Drawing.Point(336, 192);
            this.btnAddResource.Name = "btnAddResource";
            this.btnAddResource.TabIndex = 14;
            this.btnAddResource.Text = "Add";
            this.btnAddResource.Click += new System.EventHandler(this.btnAddResource_Click);
            // 
            // cboResource
            // 
            this.requiredValidator1.SetCustomValidationEnabled(this.cboResource, true);
            this.requiredValidator1.SetDisplayName(this.cboResource, "");
            this.cboResource.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboResource.Location = new System.Drawing.Point(96, 192);
            this.cboResource.Name = "cboResource";
            this.requiredValidator1.SetRequired(this.cboResource, false);
            this.cboResource.Size = new System.Drawing.Size(216, 21);
            this.cboResource.TabIndex = 13;
            // 
            // label5
            // 
            this.customValidator1.SetCustomValidationEnabled(this.label5, true);
            this.label5.Location = new System.Drawing.Point(16, 192);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(72, 32);
            this.label5.TabIndex = 12;
            this.label5.Text = "Resource Files";
            // 
            // btnModifyModule
            // 
            this.btnModifyModule.Location = new System.Drawing.Point(424, 232);
            this.btnModifyModule.Name = "btnModifyModule";
            this.btnModifyModule.TabIndex = 19;
            this.btnModifyModule.Text = "Modify";
            this.btnModifyModule.Click += new System.EventHandler(this.btnModifyModule_Click);
            // 
            // btnAddModule
            // 
            this.btnAddModule.Location = new System.Drawing.Point(336, 232);
            this.btnAddModule.Name = "btnAddModule";
            this.btnAddModule.TabIndex = 18;
            this.btnAddModule.Text = "Add";
            this.btnAddModule.Click += new System.EventHandler(this.btnAddModule_Click);
            // 
            // cboModule
            // 
            this.requiredValidator1.SetCustomValidationEnabled(this.cboModule, true);
            this.requiredValidator1.SetDisplayName(this.cboModule, "");
            this.cboModule.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboModule.Location = new System.Drawing.Point(96, 232);
            this.cboModule.Name = "cboModule";
            this.requiredValidator1.SetRequired(this.cboModule, false);
            this.cboModule.Size = new System.Drawing.Size(216, 21);
            this.cboModule.TabIndex = 17;
            // 
            // label6
            // 
            this.customValidator1.SetCustomValidationEnabled(this.label6, true);
            this.label6.Location = new System.Drawing.Point(16, 232);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(72, 23);
            this.label6.TabIndex = 16;
            this.label6.Text = "Modules";
            // 
            // btnDeleteFile
            // 
            this.btnDeleteFile.Location = new System.Drawing.Point(424, 272);
            this.btnDeleteFile.Name = "btnDeleteFile";
            this.btnDeleteFile.TabIndex = 23;
            this.btnDeleteFile.Text = "Delete";
            this.btnDeleteFile.Click += new System.EventHandler(this.btnDeleteFile_Click);
            // 
            // btnAddFile
            // 
            this.btnAddFile.Location = new System.Drawing.Point(336, 272);
            this.btnAddFile.Name = "btnAddFile";
            this.btnAddFile.TabIndex = 22;
            this.btnAddFile.Text = "Add";
            this.btnAddFile.Click += new System.EventHandler(this.btnAddFile_Click);
            // 
            // cboFiles
            // 
            this.requiredValidator1.SetCustomValidationEnabled(this.cboFiles, true);
            this.requiredValidator1.SetDisplayName(this.cboFiles, "");
            this.cboFiles.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboFiles.Location = new System.Drawing.Point(96, 272);
            this.cboFiles.Name = "cboFiles";
            this.requiredValidator1.SetRequired(this.cboFiles, false);
            this.cboFiles.Size = new System.Drawing.Size(216, 21);
            this.cboFiles.TabIndex = 21;
            // 
            // label7
            // 
            this.customValidator1.SetCustomValidationEnabled(this.label7, true);
            this.label7.Location = new System.Drawing.Point(16, 272);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(72, 32);
            this.label7.TabIndex = 20;
            this.label7.Text = "Files";
            // 
            // btnDelete
            // 
            this.btnDelete.Location = new System.Drawing.Point(175, 312);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.TabIndex = 25;
            this.btnDelete.Text = "Delete";
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // btnDone
            // 
            this.btnDone.Location = new System.Drawing.Point(263, 312);
            this.btnDone.Name = "btnDone";
            this.btnDone.TabIndex = 24;
            this.btnDone.Text = "Done";
            this.btnDone.Click += new System.EventHandler(this.btnDone_Click);
            // 
            // customValidator1
            // 
            this.customValidator1.BlinkRate = 250;
            this.customValidator1.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.customValidator1.CustomValidationHolder = null;
            this.customValidator1.InvalidBackColor = System.Drawing.Color.Empty;
            this.customValidator1.TooltipProvider = null;
            // 
            // requiredValidator1
            // 
            this.requiredValidator1.BlinkRate = 250;
            this.requiredValidator1.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.requiredValidator1.CustomValidationHolder = null;
            this.requiredValidator1.InvalidBackColor = System.Drawing.Color.Empty;
            this.requiredValidator1.TooltipProvider = null;
            // 
            // textboxValidator1
            // 
            this.textboxValidator1.BlinkRate = 250;
            this.textboxValidator1.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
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
            // BuildFolder
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(504, 341);
            this.Controls.Add(this.btnDelete);
            this.Controls.Add(this.btnDone);
            this.Controls.Add(this.btnDeleteFile);
            this.Controls.Add(this.btnAddFile);
            this.Controls.Add(this.cboFiles);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.btnModifyModule);
            this.Controls.Add(this.btnAddModule);
            this.Controls.Add(this.cboModule);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.btnDeleteResource);
            this.Controls.Add(this.btnAddResource);
            this.Controls.Add(this.cboResource);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.txtResource);
            this.Controls.Add(this.txtVersion);
            this.Controls.Add(this.txtDescription);
            this.Controls.Add(this.txtName);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.requiredValidator1.SetCustomValidationEnabled(this, true);
            this.customValidator1.SetCustomValidationEnabled(this, true);
            this.requiredValidator1.SetDisplayName(this, "");
            this.MaximumSize = new System.Drawing.Size(512, 368);
            this.MinimumSize = new System.Drawing.Size(512, 368);
            this.Name = "BuildFolder";
            this.requiredValidator1.SetRequired(this, false);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "BuildFolder";
            this.Load += new System.EventHandler(this.BuildFolder_Load);
            this.ResumeLayout(false);

        }
    }
}
