using System.Collections.Generic;
using System.Windows.Forms;
using QUALEVEX.DNN.PAUploader.DesktopClient;
using QUALEVEX.DNN.PAUploader.PA;
using Xunit;
using static PAUploader.Tests.FormDriver;

namespace PAUploader.Tests
{
    /// <summary>
    /// Each rule the forms configure in InitializeComponent and their *Validation holders:
    /// the bad input is refused with its message, the good input passes.
    /// </summary>
    public class ValidationTests
    {
        private static string Summary(Form form, Dictionary<string, string> texts)
        {
            foreach (KeyValuePair<string, string> t in texts)
                SetText(form, t.Key, t.Value);
            return Validation(form).InvalidCount == 0 ? "" : Validation(form).ValidationSummary;
        }

        private static Dictionary<string, string> With(Dictionary<string, string> good, string field, string value)
        {
            Dictionary<string, string> texts = new Dictionary<string, string>(good);
            texts[field] = value;
            return texts;
        }

        public static IEnumerable<object[]> MainFormRules()
        {
            yield return new object[] { "txtPAName", "", "PA Name is required" };
            yield return new object[] { "txtPAName", "Demo.zip", "The PA name cannot end with '.zip'" };
            yield return new object[] { "txtPAName", "Demo.DNN", "The PA name cannot end with '.dnn'" };
            yield return new object[] { "txtDNNVersion", " ", "Version is required" };
        }

        [Theory]
        [MemberData(nameof(MainFormRules))]
        public void MainForm_RefusesBadInput_PassesGood(string field, string bad, string message)
        {
            BuildForm.PrivateAssembly = new PrivateAssembly();
            BuildForm form = Loaded(new BuildForm());
            var good = new Dictionary<string, string> { ["txtPAName"] = "Demo", ["txtDNNVersion"] = "3.0" };

            Assert.Equal(message, Summary(form, With(good, field, bad)));
            Assert.Same(Field<TextBox>(form, field), Validation(form).InvalidControls[0]);
            Assert.Equal("", Summary(form, good));
        }

        public static IEnumerable<object[]> FolderRules()
        {
            yield return new object[] { "txtName", "", "Folder Name is required" };
            yield return new object[] { "txtName", "new", "A folder cannont be named 'new'" };
            yield return new object[] { "txtName", "Dossi\u00e9", "Folder Name may hold only ASCII characters" };
            yield return new object[] { "txtVersion", "", "Version is required" };
            yield return new object[] { "txtVersion", "1.0", "Version: Invalid Foirmat" };
            yield return new object[] { "txtResource", "DemoRes.rar", "The PA name must end with '.zip'" };
        }

        [Theory]
        [MemberData(nameof(FolderRules))]
        public void FolderForm_RefusesBadInput_PassesGood(string field, string bad, string message)
        {
            BuildForm.PrivateAssembly = new PrivateAssembly();
            BuildFolder form = Loaded(new BuildFolder());
            var good = new Dictionary<string, string> { ["txtName"] = "DemoFolder", ["txtVersion"] = "01.00.00", ["txtResource"] = "DemoRes.zip" };

            Assert.Equal(message, Summary(form, With(good, field, bad)));
            Assert.Equal("", Summary(form, good));
        }

        [Fact]
        public void FolderForm_ResourceFilesNeedAResourceZipName()
        {
            BuildForm.PrivateAssembly = new PrivateAssembly();
            BuildFolder form = Loaded(new BuildFolder());
            var good = new Dictionary<string, string> { ["txtName"] = "DemoFolder", ["txtVersion"] = "01.00.00", ["txtResource"] = "" };
            Assert.Equal("", Summary(form, good));

            Field<ComboBox>(form, "cboResource").Items.Add("SharedResources.resx");

            Assert.Equal("You must name your resource file", Summary(form, good));
            Assert.Equal("", Summary(form, With(good, "txtResource", "DemoRes.zip")));
        }

        [Fact]
        public void ModuleForm_RefusesMissingName_PassesGood()
        {
            BuildModule form = Loaded(new BuildModule());

            Assert.Equal("Name is required", Summary(form, new Dictionary<string, string> { ["txtName"] = "" }));
            Assert.Equal("", Summary(form, new Dictionary<string, string> { ["txtName"] = "DemoModule" }));
        }

        [Fact]
        public void ControlForm_RefusesMissingOrTakenSource_PassesGood()
        {
            BuildForm.PrivateAssembly = new PrivateAssembly();
            Folder folder = new Folder("DemoFolder");
            Module module = new Module("DemoModule");
            module.Controls.Add(new QUALEVEX.DNN.PAUploader.PA.Control("View.ascx"));
            folder.Modules.Add(module);
            BuildForm.PrivateAssembly.DotNetNuke.Folders.Add(folder);
            BuildControl form = Loaded(new BuildControl { FolderName = "DemoFolder", ModuleName = "DemoModule" });

            Assert.Equal("Source is required", Summary(form, new Dictionary<string, string> { ["txtSrc"] = "" }));
            Assert.Equal("This module already has a control with this source", Summary(form, new Dictionary<string, string> { ["txtSrc"] = "View.ascx" }));
            Assert.Equal("", Summary(form, new Dictionary<string, string> { ["txtSrc"] = "Edit.ascx" }));
        }
    }
}
