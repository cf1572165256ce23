/*
 * Fills a PrivateAssembly by driving the builder forms through reflection. It then checks that
 * packing it into a zip and reading the zip back keeps its folders, modules, controls and files.
 * BuildThroughForms resets the static BuildForm.PrivateAssembly, then runs Load and SyncPA on the
 * main, folder, module and control forms in that order. Each later form finds the folder or module
 * the earlier one wrote, under the names given in FolderName and ModuleName. Tests round-trip
 * through PAZipFile and the byte-array constructor, open the zip with ZipArchive, or reload a form
 * over existing entries. All of them write the same static property, so they depend on the
 * assembly-wide switch that turns off parallel runs.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using QUALEVEX.DNN.PAUploader.DesktopClient;
using QUALEVEX.DNN.PAUploader.PA;
using Xunit;
using static PAUploader.Tests.FormDriver;

namespace PAUploader.Tests
{
    public class PackageTests
    {
        /// <summary>
        /// Fills the PA the way the user does: main form, folder, module, control, each through its own SyncPA.
        /// </summary>
        private static PrivateAssembly BuildThroughForms()
        {
            // Each build starts from a new PrivateAssembly so folders from an earlier test are not
            // carried over; the forms write into this static instance, which is what the method
            // returns at the end.
            BuildForm.PrivateAssembly = new PrivateAssembly();
            BuildForm main = Loaded(new BuildForm());
            SetText(main, "txtPAName", "Demo");
            SetText(main, "txtDNNVersion", "3.0");
            // Sync returns SyncPA's result, and false means a validation rule refused the text, so
            // every step asserts true before the next form relies on the data it wrote.
            Assert.True(Sync(main));

            BuildFolder folder = Loaded(new BuildFolder());
            SetText(folder, "txtName", "DemoFolder");
            SetText(folder, "txtDescription", "A demo module");
            SetText(folder, "txtVersion", "01.00.00");
            SetText(folder, "txtResource", "DemoRes.zip");
            Assert.True(Sync(folder));
            // Files and resource files go straight into the folder's collections rather than
            // through a form; the folder is looked up by the name the folder form just synced.
            Folder f = BuildForm.PrivateAssembly.DotNetNuke.Folders["DemoFolder"];
            byte[] view = Encoding.UTF8.GetBytes("<%@ Control Language=\"C#\" %>");
            // The length passed is the UTF-8 byte count of the directive text, the same array that
            // later serves as the expected bytes.
            f.Files.Add(new QUALEVEX.DNN.PAUploader.PA.File("View.ascx", view, view.Length));
            byte[] res = Encoding.UTF8.GetBytes("key=value");
            f.ResourceFiles.Add(new ResourceFile("SharedResources.resx", res, res.Length));

            // FolderName points the module form at the folder to add to; no ModuleName is set, so
            // the module is added as a new one.
            BuildModule module = Loaded(new BuildModule { FolderName = "DemoFolder" });
            SetText(module, "txtName", "DemoModule");
            Assert.True(Sync(module));

            BuildControl control = Loaded(new BuildControl { FolderName = "DemoFolder", ModuleName = "DemoModule" });
            SetText(control, "txtSrc", "DesktopModules/DemoFolder/View.ascx");
            // The key is left empty; the round-trip test later expects this control's Type to read
            // back as View.
            SetText(control, "txtKey", "");
            SetText(control, "txtTitle", "Demo View");
            Assert.True(Sync(control));
            return BuildForm.PrivateAssembly;
        }

        [Fact]
        public void SaveThenOpen_GivesBackFoldersModulesControlsAndFiles()
        {
            PrivateAssembly saved = BuildThroughForms();

            // PAZipFile packs the assembly into bytes and the byte-array constructor parses them
            // again, so every assertion below checks what survived that round trip, not the
            // objects the forms built.
            PrivateAssembly opened = new PrivateAssembly(saved.PAZipFile());

            Assert.Equal("3.0", opened.DotNetNuke.Version);
            Assert.Equal(PAType.Module, opened.DotNetNuke.Type);
            Folder f = Assert.Single(opened.DotNetNuke.Folders);
            // One tuple compares all four folder fields; ResourceFileName must come back as the
            // text typed into txtResource.
            Assert.Equal(("DemoFolder", "A demo module", "01.00.00", "DemoRes.zip"), (f.Name, f.Description, f.Version, f.ResourceFileName));
            Module m = Assert.Single(f.Modules);
            Assert.Equal("DemoModule", m.FriendlyName);
            QUALEVEX.DNN.PAUploader.PA.Control c = Assert.Single(m.Controls);
            Assert.Equal(("DesktopModules/DemoFolder/View.ascx", "Demo View", "View"), (c.Src, c.Title, c.Type));
            QUALEVEX.DNN.PAUploader.PA.File file = Assert.Single(f.Files);
            // The file bytes are compared with the saved assembly's own copy, so the check is byte
            // for byte.
            Assert.Equal(saved.DotNetNuke.Folders["DemoFolder"].Files["View.ascx"].Data, file.Data);
            ResourceFile rf = Assert.Single(f.ResourceFiles);
            // Decoding the resource data back to text shows the bytes came through the nested
            // resource zip unchanged.
            Assert.Equal("key=value", Encoding.UTF8.GetString(rf.Data));
        }

        [Fact]
        public void Zip_HoldsManifestThatNamesFoldersModulesControlsAndFiles()
        {
            byte[] package = BuildThroughForms().PAZipFile();

            using (ZipArchive zip = new ZipArchive(new MemoryStream(package)))
            {
                // Names are sorted before comparing, so the order in which entries are written
                // does not matter. The package holds exactly three top-level entries: the manifest
                // named from the PA name plus .dnn, the resource zip named by the folder, and the
                // control file. The .resx is not among them.
                Assert.Equal(new[] { "Demo.dnn", "DemoRes.zip", "View.ascx" }, zip.Entries.Select(e => e.FullName).OrderBy(n => n));
                // The manifest is parsed as XML straight from the entry stream, and its elements
                // are reached by name along the folders, modules and controls path.
                XElement root = XDocument.Load(zip.GetEntry("Demo.dnn").Open()).Root;
                Assert.Equal("dotnetnuke", root.Name.LocalName);
                Assert.Equal("Module", (string)root.Attribute("type"));
                XElement folder = root.Element("folders").Element("folder");
                Assert.Equal("DemoFolder", (string)folder.Element("name"));
                Assert.Equal("DemoRes.zip", (string)folder.Element("resourcefile"));
                XElement module = folder.Element("modules").Element("module");
                Assert.Equal("DemoModule", (string)module.Element("friendlyname"));
                Assert.Equal("DesktopModules/DemoFolder/View.ascx", (string)module.Element("controls").Element("control").Element("src"));
                Assert.Equal("View.ascx", (string)folder.Element("files").Element("file").Element("name"));
                // The resource zip is a zip inside the package and holds only the .resx added to
                // the folder's ResourceFiles.
                using (ZipArchive res = new ZipArchive(zip.GetEntry("DemoRes.zip").Open()))
                    Assert.Equal("SharedResources.resx", Assert.Single(res.Entries).FullName);
            }
        }

        [Fact]
        public void ModifiedModule_KeepsItsNewName()
        {
            BuildThroughForms();
            // BuildThroughForms leaves DemoModule in the static assembly; giving ModuleName loads
            // the form over that module instead of creating another.
            BuildModule module = Loaded(new BuildModule { FolderName = "DemoFolder", ModuleName = "DemoModule" });
            SetText(module, "txtName", "Renamed");

            Assert.True(Sync(module));

            // Single proves the rename replaced the module rather than adding a second one, and
            // its control stays attached.
            Module m = Assert.Single(BuildForm.PrivateAssembly.DotNetNuke.Folders["DemoFolder"].Modules);
            Assert.Equal("Renamed", m.FriendlyName);
            Assert.Single(m.Controls);
        }

        [Fact]
        public void NewFolderAndModule_SavedForWhatTheyHold_CanBeDeleted()
        {
            // Only the folder form is filled here, with no resource name and no main-form sync
            // first.
            BuildForm.PrivateAssembly = new PrivateAssembly();
            BuildFolder folder = Loaded(new BuildFolder());
            SetText(folder, "txtName", "DemoFolder");
            SetText(folder, "txtDescription", "A demo module");
            SetText(folder, "txtVersion", "01.00.00");

            Assert.True(Sync(folder));

            // After a successful sync, the same form instance that created the folder must have
            // its delete button enabled.
            Assert.True(Field<System.Windows.Forms.Button>(folder, "btnDelete").Enabled);
            BuildModule module = Loaded(new BuildModule { FolderName = "DemoFolder" });
            SetText(module, "txtName", "DemoModule");

            Assert.True(Sync(module));

            Assert.True(Field<System.Windows.Forms.Button>(module, "btnDelete").Enabled);
        }

        [Fact]
        public void MainForm_WithAFolder_StillAddsAnother()
        {
            BuildThroughForms();
            // A new main form is loaded over an assembly that already holds one folder, and its
            // add-folder button must still be enabled.
            BuildForm main = Loaded(new BuildForm());

            Assert.True(Field<System.Windows.Forms.Button>(main, "btnAddFolder").Enabled);
            // No description is typed for the second folder, yet the sync passes, so description
            // is not one of the checked fields.
            BuildFolder second = Loaded(new BuildFolder());
            SetText(second, "txtName", "SecondFolder");
            SetText(second, "txtVersion", "01.00.00");
            SetText(second, "txtResource", "SecondRes.zip");
            Assert.True(Sync(second));

            PrivateAssembly opened = new PrivateAssembly(BuildForm.PrivateAssembly.PAZipFile());
            // The comparison is ordered, so the reopened package must list the folders in the
            // order they were added.
            Assert.Equal(new[] { "DemoFolder", "SecondFolder" }, opened.DotNetNuke.Folders.Select(f => f.Name));
        }
    }
}
