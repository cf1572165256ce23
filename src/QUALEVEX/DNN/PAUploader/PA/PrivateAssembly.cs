/*
 * Converts a module install package between zip bytes and an in-memory tree, in both directions.
 * The byte-array constructor takes the first entry ending in .dnn as the manifest, builds folders,
 * modules and controls from its XML, and reads each listed file and each folder's nested resource
 * zip out of the same archive. PAZipFile reverses this: Manifest rebuilds the XML from the tree,
 * and the files and one freshly packed resource zip per folder are written beside it. Text,
 * ReadEntry and WriteEntry are helpers shared by both directions, and Name should be set before
 * PAZipFile because it names the manifest entry.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;

namespace QUALEVEX.DNN.PAUploader.PA
{
	/// <summary>
	/// A DotNetNuke private assembly: the install package of a module.
	/// The package is a zip holding the manifest &lt;Name&gt;.dnn, the files of each folder
	/// and, per folder, a zip named by its resource file name that holds its resource files.
	/// </summary>
	public class PrivateAssembly
	{
		private string _name = string.Empty;
		private DotNetNuke _dotnetnuke = new DotNetNuke();

		public PrivateAssembly()
		{
		}

		/// <summary>
		/// Reads back a package written by PAZipFile (the bytes of a .pa or .zip file)
		/// </summary>
		public PrivateAssembly(byte[] paFile)
		{
			using(ZipArchive zip = new ZipArchive(new MemoryStream(paFile), ZipArchiveMode.Read))
			{
				// The match ignores case through ToLower, and only the first .dnn entry in archive
				// order is used.
				ZipArchiveEntry manifest = zip.Entries.FirstOrDefault(en => en.FullName.ToLower().EndsWith(".dnn"));
				if(manifest == null)
					throw new InvalidDataException("The package holds no .dnn manifest");
				// The package name is the manifest's full entry name minus the four characters of
				// ".dnn", so "Blog.dnn" gives "Blog"; a manifest inside a subfolder keeps that
				// path in the name.
				_name = manifest.FullName.Substring(0, manifest.FullName.Length - 4);
				XElement root;
				using(Stream s = manifest.Open())
					root = XDocument.Load(s).Root;

				// A missing version reads as empty, and a missing or unrecognised type leaves Type
				// unchanged rather than throwing.
				_dotnetnuke.Version = (string)root.Attribute("version") ?? string.Empty;
				PAType type;
				if(Enum.TryParse((string)root.Attribute("type"), true, out type))
					_dotnetnuke.Type = type;

				// Elements over a sequence tolerates a missing folders element, which yields a
				// package with no folders instead of an error.
				foreach(XElement xf in root.Elements("folders").Elements("folder"))
				{
					// Text returns "" for any absent child, so a folder without a name element is
					// keyed by the empty string.
					Folder f = new Folder(Text(xf, "name"));
					f.Description = Text(xf, "description");
					f.Version = Text(xf, "version");
					f.ResourceFileName = Text(xf, "resourcefile");
					foreach(XElement xm in xf.Elements("modules").Elements("module"))
					{
						Module m = new Module(Text(xm, "friendlyname"));
						foreach(XElement xc in xm.Elements("controls").Elements("control"))
						{
							Control c = new Control(Text(xc, "src"));
							c.Key = Text(xc, "key");
							c.Title = Text(xc, "title");
							c.Type = Text(xc, "type");
							m.Controls.Add(c);
						}
						// Modules are keyed by friendly name, so two modules with the same
						// friendly name in one folder make Add throw ArgumentException.
						f.Modules.Add(m);
					}
					foreach(XElement xfile in xf.Elements("files").Elements("file"))
					{
						// The manifest name is looked up as an exact entry path, and ReadEntry
						// throws InvalidDataException when a listed file has no entry.
						byte[] data = ReadEntry(zip, Text(xfile, "name"));
						f.Files.Add(new File(Text(xfile, "name"), data, data.Length));
					}
					// Unlike regular files, the resource zip is optional: a named but absent entry
					// is skipped without error.
					if(f.ResourceFileName.Length > 0 && zip.GetEntry(f.ResourceFileName) != null)
					{
						// The nested zip is read fully into memory and opened as its own archive,
						// and each of its entries becomes a ResourceFile named by its path inside
						// that zip.
						using(ZipArchive res = new ZipArchive(new MemoryStream(ReadEntry(zip, f.ResourceFileName)), ZipArchiveMode.Read))
						{
							foreach(ZipArchiveEntry entry in res.Entries)
							{
								byte[] data = ReadEntry(res, entry.FullName);
								f.ResourceFiles.Add(new ResourceFile(entry.FullName, data, data.Length));
							}
						}
					}
					// Folders are keyed by name, so a duplicate folder name throws here.
					_dotnetnuke.Folders.Add(f);
				}
			}
		}

		public string Name
		{
			get	{ return _name; }
			set	{ _name = value; }
		}

		public DotNetNuke DotNetNuke
		{
			get	{ return _dotnetnuke; }
		}

		/// <summary>
		/// The manifest (.dnn) of this package
		/// </summary>
		private XDocument Manifest()
		{
			// Uses the same element and attribute names the reading constructor looks for, so a
			// written package reads back into the same tree.
			XElement folders = new XElement("folders");
			foreach(Folder f in _dotnetnuke.Folders)
			{
				XElement modules = new XElement("modules");
				foreach(Module m in f.Modules)
				{
					XElement controls = new XElement("controls");
					foreach(Control c in m.Controls)
						controls.Add(new XElement("control",
							new XElement("key", c.Key),
							new XElement("title", c.Title),
							new XElement("src", c.Src),
							new XElement("type", c.Type)));
					modules.Add(new XElement("module", new XElement("friendlyname", m.FriendlyName), controls));
				}
				XElement files = new XElement("files");
				foreach(File file in f.Files)
					files.Add(new XElement("file", new XElement("name", file.Name)));
				folders.Add(new XElement("folder",
					new XElement("name", f.Name),
					new XElement("description", f.Description),
					new XElement("version", f.Version),
					new XElement("resourcefile", f.ResourceFileName),
					modules,
					files));
			}
			// Type is written as its enum member name, which the case-insensitive Enum.TryParse on
			// reading accepts back.
			return new XDocument(new XDeclaration("1.0", "utf-8", null),
				new XElement("dotnetnuke",
					new XAttribute("version", _dotnetnuke.Version),
					new XAttribute("type", _dotnetnuke.Type.ToString()),
					folders));
		}

		/// <summary>
		/// The package: the manifest, the files and the resource zips, as the bytes of one zip
		/// </summary>
		public byte[] PAZipFile()
		{
			// The archive is opened with leaveOpen true because the central directory is written
			// only when the ZipArchive is disposed; ToArray after the using block returns the
			// finished zip.
			MemoryStream ms = new MemoryStream();
			using(ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
			{
				// With an empty Name the entry is just ".dnn", which the reader still finds and
				// turns back into an empty name.
				using(Stream s = zip.CreateEntry(_name + ".dnn").Open())
					Manifest().Save(s);
				foreach(Folder f in _dotnetnuke.Folders)
				{
					foreach(File file in f.Files)
						WriteEntry(zip, file.Name, file.Data);
					// A folder's resource files are packed only when it also has a
					// ResourceFileName; with files but no name, none of them are written.
					if(f.ResourceFiles.Count > 0 && f.ResourceFileName.Length > 0)
					{
						MemoryStream res = new MemoryStream();
						// Same leaveOpen reason: res must stay readable after disposing resZip
						// finishes the nested zip.
						using(ZipArchive resZip = new ZipArchive(res, ZipArchiveMode.Create, true))
						{
							foreach(ResourceFile rf in f.ResourceFiles)
								WriteEntry(resZip, rf.Name, rf.Data);
						}
						WriteEntry(zip, f.ResourceFileName, res.ToArray());
					}
				}
			}
			return ms.ToArray();
		}

		private static string Text(XElement parent, string name)
		{
			// Converting a null element to string gives null, which becomes "" here.
			return (string)parent.Element(name) ?? string.Empty;
		}

		private static void WriteEntry(ZipArchive zip, string name, byte[] data)
		{
			// Disposing the entry stream before the next CreateEntry matters because an archive in
			// Create mode allows only one open entry stream at a time.
			using(Stream s = zip.CreateEntry(name).Open())
				s.Write(data, 0, data.Length);
		}

		private static byte[] ReadEntry(ZipArchive zip, string name)
		{
			ZipArchiveEntry entry = zip.GetEntry(name);
			if(entry == null)
				throw new InvalidDataException(String.Format("The package lacks '{0}'", name));
			using(Stream s = entry.Open())
			using(MemoryStream ms = new MemoryStream())
			{
				// Copies the decompressed content into memory so the result outlives the entry
				// stream and the archive.
				s.CopyTo(ms);
				return ms.ToArray();
			}
		}
	}
}
