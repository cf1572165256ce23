/*
 * Types text into a form's controls and reads the form's ValidationManager to see which controls
 * it marks invalid. Check puts good text in every field, then one bad value in the field under
 * test. It expects exactly one invalid control, plus the message fragment when one is given.
 * Finally it restores the good text and expects no invalid controls. Each Theory row holds the
 * field, the bad text and an optional message, where null skips the message check.
 */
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
    /// the bad input makes its control the one invalid control (with the form's own message where
    /// the form sets one), the good input passes.
    /// </summary>
    public class ValidationTests
    {
        private static void SetTexts(Form form, Dictionary<string, string> texts)
        {
            foreach (KeyValuePair<string, string> t in texts)
                SetText(form, t.Key, t.Value);
        }

        private static void AssertRefused(Form form, string field, string message)
        {
            // The count must be exactly 1, so a bad value that also trips a second rule fails the
            // test; the invalid control must be the same object as the named field.
            Assert.Equal(1, Validation(form).InvalidCount);
            Assert.Same(Field<System.Windows.Forms.Control>(form, field), Validation(form).InvalidControls[0]);
            if (message != null)
                Assert.Contains(message, Validation(form).ValidationSummary);
        }

        private static void Check(Form form, Dictionary<string, string> good, string field, string bad, string message, string invalid = null)
        {
            // Counts are read right after the text is set, with no explicit validate call, so the
            // manager updates on text changes; good values go in first so that only the one bad
            // field can be invalid.
            SetTexts(form, good);
            SetText(form, field, bad);
            // invalid lets the error land on a different control from the one given bad text, as
            // with the resource combo below.
            AssertRefused(form, invalid ?? field, message);
            // Putting good text back must clear the error, so a rule that stays raised after
            // correction fails here.
            SetTexts(form, good);
            Assert.Equal(0, Validation(form).InvalidCount);
        }

        public static IEnumerable<object[]> MainFormRules()
        {
            // A null message checks only which control failed, not the summary text.
            yield return new object[] { "txtPAName", "", null };
            yield return new object[] { "txtPAName", "Demo.zip", "The PA name cannot end with '.zip'" };
            yield return new object[] { "txtPAName", "Demo.DNN", "The PA name cannot end with '.dnn'" };
            // A single space counts as empty for the version field.
            yield return new object[] { "txtDNNVersion", " ", null };
        }

        [Theory]
        [MemberData(nameof(MainFormRules))]
        public void MainForm_RefusesBadInput_PassesGood(string field, string bad, string message)
        {
            BuildForm.PrivateAssembly = new PrivateAssembly();
            BuildForm form = Loaded(new BuildForm());

            Check(form, new Dictionary<string, string> { ["txtPAName"] = "Demo", ["txtDNNVersion"] = "3.0" }, field, bad, message);
        }

        public static IEnumerable<object[]> FolderRules()
        {
            yield return new object[] { "txtName", "", null };
            yield return new object[] { "txtName", "new", "A folder cannont be named 'new'" };
            // A name containing a non-ASCII letter is refused; no message is checked.
            yield return new object[] { "txtName", "Dossi\u00e9", null };
            yield return new object[] { "txtVersion", "", null };
            // A two-part version is refused, while the good value has three two-digit parts.
            yield return new object[] { "txtVersion", "1.0", "Invalid Foirmat" };
            yield return new object[] { "txtResource", "DemoRes.rar", "The PA name must end with '.zip'" };
        }

        [Theory]
        [MemberData(nameof(FolderRules))]
        public void FolderForm_RefusesBadInput_PassesGood(string field, string bad, string message)
        {
            BuildForm.PrivateAssembly = new PrivateAssembly();
            BuildFolder form = Loaded(new BuildFolder());

            Check(form, new Dictionary<string, string> { ["txtName"] = "DemoFolder", ["txtVersion"] = "01.00.00", ["txtResource"] = "DemoRes.zip" }, field, bad, message);
        }

        [Fact]
        public void FolderForm_ResourceFilesNeedAResourceZipName()
        {
            BuildForm.PrivateAssembly = new PrivateAssembly();
            BuildFolder form = Loaded(new BuildFolder());
            // With a .resx in the combo's list, a resource zip name becomes required; clearing
            // txtResource then marks cboResource as invalid, not the text box.
            Field<ComboBox>(form, "cboResource").Items.Add("SharedResources.resx");

            Check(form, new Dictionary<string, string> { ["txtName"] = "DemoFolder", ["txtVersion"] = "01.00.00", ["txtResource"] = "DemoRes.zip" }, "txtResource", "", "You must name your resource file", "cboResource");
        }

        [Fact]
        public void ModuleForm_RefusesMissingName_PassesGood()
        {
            // The module form needs neither a FolderName nor a reset PrivateAssembly for its
            // validation to run.
            BuildModule form = Loaded(new BuildModule());

            Check(form, new Dictionary<string, string> { ["txtName"] = "DemoModule" }, "txtName", "", null);
        }
    }
}
