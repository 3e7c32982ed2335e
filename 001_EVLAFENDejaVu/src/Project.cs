/*
 * Reads an MSBuild-style project file as XML and fills this object with its imports, assembly
 * references, project references, root namespace, GUID and `.vb` source paths. The path
 * constructor registers the project in the analyzer's `Projects` list before parsing.
 * `ReadProjectFile` then runs the extractors in a fixed order. Each project reference is handed to
 * the analyzer's `AddProject`, and the GUID of the project it returns is recorded.
 * `ReferencedGuids` ends up holding the GUIDs of referenced projects followed by this project's
 * own GUID.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace EVLAFEN.DejaVu
{
    public class Project
    {
        private CodeAnalyzer _analyzer;

        /// <summary>
        /// Every project starts with `mscorlib` and `Microsoft.VisualBasic` in `References`, and
        /// with an empty `RootNamespace` for files that have no `RootNamespace` element.
        /// </summary>
        public Project()
        {
            References = new List<Reference>();
            ProjectReferences = new List<Reference>();
            ReferencedGuids = new List<Guid>();
            Imports = new List<Import>();
            CodeFiles = new List<CodeFile>();
            RootNamespace = "";

            AddReference(new Reference() { Include = "mscorlib" });
            AddReference(new Reference() { Include = "Microsoft.VisualBasic" });
        }

        public Project(string path, CodeAnalyzer analyzer)
            : this()
        {
            _analyzer = analyzer;
            _analyzer.Projects.Add(this); 
            
            Path = path;
            ReadProjectFile(Path);
        }

        public string Path
        {
            get;
            set;
        }

        public string WorkDirectory
        {
            get { return System.IO.Path.GetDirectoryName(Path); }
        }

        public string Name
        {
            get { return System.IO.Path.GetFileNameWithoutExtension(Path); }
        }

        public Guid Guid
        {
            get;
            private set;
        }

        public string RootNamespace
        {
            get;
            set;
        }

        public List<Reference> ProjectReferences
        {
            get;
            private set;
        }

        public List<Reference> References
        {
            get;
            private set;
        }

        public List<Import> Imports
        {
            get;
            private set;
        }

        public List<CodeFile> CodeFiles
        {
            get;
            private set;
        }

        public List<Guid> ReferencedGuids
        {
            get;
            private set;
        }

        /// <summary>
        /// Besides setting `Guid`, this appends the value to `ReferencedGuids`, so the list also
        /// holds the project's own GUID.
        /// </summary>
        public void SetGuid(Guid guid)
        {
            Guid = guid;
            ReferencedGuids.Add(guid);
        }

        private void AddCodeFile(string path)
        {
            // The suffix check is case-sensitive, so `Module1.VB` is not recorded; the path is
            // stored as written in the project file, not made absolute.
            if (!path.EndsWith(".vb"))
                return;

            CodeFiles.Add(new CodeFile(path, this));
        }

        private void AddReferencedProject(Reference reference)
        {
            ProjectReferences.Add(reference);
            // The referenced path is resolved against this project's directory before being passed
            // to the analyzer. Because this runs before `ExtractGuid`, this project's `Guid` is
            // still the default value while the referenced project is loaded.
            ReferencedGuids.Add(_analyzer.AddProject(GetAbsolutePath(reference.Include)).Guid);
        }

        private void AddReference(Reference reference)
        {
            References.Add(reference);
        }

        /// <summary>
        /// Backslashes become the platform separator before combining. For example, with
        /// `WorkDirectory` `/src/App` and `..\Lib\Lib.vbproj`, this yields
        /// `/src/App/../Lib/Lib.vbproj`, and `FileInfo.FullName` collapses it to
        /// `/src/Lib/Lib.vbproj`.
        /// </summary>
        internal string GetAbsolutePath(string path)
        {
            return Normalize(System.IO.Path.Combine(WorkDirectory, path.Replace('\\', System.IO.Path.DirectorySeparatorChar)));
        }

        private string Normalize(string filepath)
        {
            return new FileInfo(filepath).FullName;
        }

        private void ReadProjectFile(string path)
        {
            XmlDocument projectFile = new XmlDocument();
            // With no resolver, external resources such as a DTD are not fetched while loading.
            projectFile.XmlResolver = null;
            projectFile.Load(path);

            ExtractImports(projectFile);
            ExtractReferences(projectFile);
            ExtractProjectReferences(projectFile);
            ExtractRootNamespace(projectFile);
            ExtractGuid(projectFile);
            ExtractFiles(projectFile);
        }

        private void ExtractImports(XmlDocument projectFile)
        {
            XmlNodeList imports = projectFile.GetElementsByTagName("Import");

            foreach (XmlNode node in imports)
            {
                // `Import` elements without an `Include` attribute are skipped.
                XmlAttribute include = node.Attributes["Include"];

                if (include != null)
                    AddImport(include.InnerText);
            }
        }

        private void AddImport(string include)
        {
            Import import = new Import();

            // `"VB = Microsoft.VisualBasic"` yields alias `VB` and namespace
            // `Microsoft.VisualBasic`. `"a=b=c"` splits into three parts and is dropped. Without
            // `=`, the namespace is kept untrimmed.
            if (include.Contains("="))
            {
                string[] values = include.Split('=');

                if (values.Length != 2)
                    return;

                import.Alias = values[0].Trim();
                import.Namespace = values[1].Trim();
            }
            else
                import.Namespace = include;

            Imports.Add(import);
        }

        private void ExtractReferences(XmlDocument projectFile)
        {
            // The tag match is exact, so `ProjectReference` elements are not picked up here.
            XmlNodeList references = projectFile.GetElementsByTagName("Reference");

            foreach (XmlNode node in references)
            {
                Reference reference = new Reference();
                reference.ProjectPath = System.IO.Path.GetDirectoryName(Path);

                XmlAttribute include = node.Attributes["Include"];

                if (include == null)
                    continue;

                reference.Include = include.InnerText;

                XmlNodeList children = node.ChildNodes;

                // If several `HintPath` children exist, the last one wins.
                foreach (XmlNode child in children)
                {
                    if (child.Name == "HintPath")
                        reference.HintPath = child.InnerText;
                }

                reference.RequiredTargetFramework = ExtractChildNodeContent(node, "RequiredTargetFramework");
                
                AddReference(reference);
            }
        }

        private void ExtractProjectReferences(XmlDocument projectFile)
        {
            XmlNodeList references = projectFile.GetElementsByTagName("ProjectReference");

            foreach (XmlNode node in references)
            {
                ProjectReference reference = new ProjectReference();

                XmlAttribute include = node.Attributes["Include"];

                if (include == null)
                    continue;

                reference.Include = include.InnerText;
                reference.Name = ExtractChildNodeContent(node, "Name");

                AddReferencedProject(reference);
            }
        }

        private void ExtractGuid(XmlDocument projectFile)
        {
            XmlNodeList guids = projectFile.GetElementsByTagName("ProjectGuid");

            // `new Guid` throws on text that is not a valid GUID. If several `ProjectGuid`
            // elements exist, each is added to `ReferencedGuids` and the last becomes `Guid`.
            foreach (XmlNode guid in guids)
                SetGuid(new Guid(guid.InnerText));
        }

        private void ExtractRootNamespace(XmlDocument projectFile)
        {
            XmlNodeList rootNamespaces = projectFile.GetElementsByTagName("RootNamespace");

            // With several `RootNamespace` elements, the last one wins.
            foreach (XmlNode rootNamespace in rootNamespaces)
                RootNamespace = rootNamespace.InnerText;
        }

        private void ExtractFiles(XmlDocument projectFile)
        {
            XmlNodeList compiles = projectFile.GetElementsByTagName("Compile");

            foreach (XmlNode node in compiles)
            {
                XmlAttribute include = node.Attributes["Include"];

                if (include != null)
                    AddCodeFile(include.InnerText);
            }
        }

        /// <summary>
        /// Only direct children are searched, by local name, so a namespace prefix does not prevent
        /// a match. The first match is returned, and `""` is returned when none exists.
        /// </summary>
        private string ExtractChildNodeContent(XmlNode node, string nodeName)
        {
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.LocalName == nodeName)
                    return child.InnerText;
            }

            return "";
        }
    }
}
