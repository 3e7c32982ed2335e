using System;
using System.Collections.Generic;
using System.IO;
using VBParser;
using File = System.IO.File;
using EVLAFEN.DejaVu.Types;
using EVLAFEN.DejaVu.Members;

namespace EVLAFEN.DejaVu
{
    /// <summary>
    /// Refers to a code file (such as vb code with no ui) or an xml file (like with avalon xml code)
    /// </summary>
    public class CodeFile
    {
        /// <summary>
        /// Constructor to create a CodeFile object based off of an existing file.
        /// </summary>
        /// <param name="path">The path to the existing file.</param>
        /// <param name="project">The project the file belongs to.</param>
        public CodeFile(string path, Project project) : this()
        {
            Project = project;
            Path = path;
            // The path is resolved through the project here, so the project must be non-null. Save
            // later writes to the same place.
            Content = File.ReadAllText(Project.GetAbsolutePath(path));
        }

        public CodeFile()
        {
            Imports = new List<Import>();
            Types = new List<TypeDeclaration>();
        }

        public List<Import> Imports { get; private set; }

        public void Save()
        {
            File.WriteAllText(Project == null ? Path : Project.GetAbsolutePath(Path), Content);
        }

        public string RootNamespace
        {
            get
            {
                // A file with no project reports an empty root namespace instead of failing.
                if (Project == null)
                    return "";
                return Project.RootNamespace;
            }
        }


        /// <summary>
        /// Saves the file to a new location.
        /// </summary>
        /// <param name="path">The new path of the file, relative to the project.</param>
        public void SaveAs(string path)
        {
            // The path is changed before writing, so it stays changed even if the write throws.
            Path = path;
            Save();
        }

        /// <summary>
        /// Gets the file name of the CodeFile in it's current path.
        /// </summary>
        public string Name
        {
            get
            {
                return System.IO.Path.GetFileName(Path);
            }
        }

        /// <summary>
        /// Gets or sets the project of this codefile.
        /// </summary>
        public Project Project { get; set; }

        /// <summary>
        /// Gets or sets the path of this codefile. To access the file directly, use Content.
        /// </summary>
        public string Path { get; set; }
        
        /// <summary>
        /// Gets or sets the content of this code file. This will go directly to the file that path is pointing to.
        /// </summary>
        public string Content { get; set; }

        public Tree Tree { get; set; }

        /// <summary>
        /// Gets a list of types in this file.
        /// </summary>
        public List<TypeDeclaration> Types { get; private set; }

        public void AddType(TypeDeclaration typeDeclaration)
        {
            // Adding the same declaration twice is ignored, as judged by the type's equality, so
            // the list holds no duplicates.
            if (Types.Contains(typeDeclaration))
                return;
            Types.Add(typeDeclaration);
        }
    }
}
