/*
 * Opens the TwoProjects sample, whose App project references Lib, and checks what CodeAnalyzer
 * reads: code files, root namespace, Guid, assembly and project references, imports, and the type
 * declarations built from them. Other tests look types up by name through TypeSystem.GetType and
 * resolve expression types with ExpressionTypeCache. They find the nodes to resolve by their
 * serialized text. The last group records the stages that ResolveStatusChanged raises and saves a
 * file from a temporary copy of the sample while the current directory points somewhere else.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EVLAFEN.DejaVu.Members;
using EVLAFEN.DejaVu.ResolveResults;
using EVLAFEN.DejaVu.Types;
using EVLAFEN.DejaVu.Unify;
using VBParser;
using ClassDeclaration = EVLAFEN.DejaVu.Types.ClassDeclaration;
using DelegateDeclaration = EVLAFEN.DejaVu.Types.DelegateDeclaration;
using InterfaceDeclaration = EVLAFEN.DejaVu.Types.InterfaceDeclaration;
using ModuleDeclaration = EVLAFEN.DejaVu.Types.ModuleDeclaration;
using Xunit;

namespace EVLAFEN.DejaVu.Tests
{
    /// <summary>Opening a project with the project it references, its types, references and stages.</summary>
    public class ProjectTests
    {
        /// <summary>
        /// Two folders up from App.vbproj is the TwoProjects folder, which the save test copies in
        /// full.
        /// </summary>
        static readonly string AppProject = Path.Combine(AppContext.BaseDirectory, "Data", "TwoProjects", "App", "App.vbproj");

        /// <summary>
        /// Attaches the handler before loading and building, so no stage raised by either step is
        /// missed. statuses is null when a test does not check stages.
        /// </summary>
        static CodeAnalyzer Open(string path, List<ResolveStatus> statuses = null)
        {
            var analyzer = new CodeAnalyzer();
            if (statuses != null)
                analyzer.ResolveStatusChanged += statuses.Add;
            analyzer.AddProject(path);
            analyzer.BuildASTs();
            return analyzer;
        }

        /// <summary>
        /// Looks a type up by qualified name. Single throws if the name is missing or appears
        /// twice.
        /// </summary>
        static TypeDeclaration Type(CodeAnalyzer analyzer, string qualifiedName)
        {
            return analyzer.TypeSystem.Types.Values.Single(t => t.QualifiedName == qualifiedName);
        }

        /// <summary>
        /// Single throws unless exactly one loaded file's path ends with the name.
        /// </summary>
        static CodeFile File(CodeAnalyzer analyzer, string name)
        {
            return analyzer.CodeFiles.Single(f => f.Path.EndsWith(name));
        }

        [Fact]
        public void OpensTheProjectAndTheProjectItReferences()
        {
            var analyzer = Open(AppProject);

            // Lib is opened because App references it, and it is listed after App.
            Assert.Equal(new[] { "App", "Lib" }, analyzer.Projects.Select(p => p.Name));
            var app = analyzer.Projects[0];
            // File paths are relative to the project folder and use backslash separators.
            Assert.Equal(new[] { "Module1.vb", "Shapes\\Circle.vb" }, app.CodeFiles.Select(f => f.Path));
            Assert.Contains("Public Class Circle", app.CodeFiles[1].Content);
            Assert.Equal("App", app.RootNamespace);
            Assert.Equal(new Guid("7D3C2B1A-9E8F-4A5B-8C7D-6E5F4A3B2C1D"), app.Guid);
            // The reference to an assembly that cannot be found is still listed, and it does not
            // stop the project from loading.
            Assert.Equal(new[] { "mscorlib", "Microsoft.VisualBasic", "System", "No.Such.Assembly" }, app.References.Select(r => r.Include));
            Assert.Equal("Lib", app.ProjectReferences.Single().Name);
            // These are project-level imports in file order. The fourth carries the alias Col,
            // which the lookup test uses.
            Assert.Equal(new[] { "System", "Microsoft.VisualBasic", "Geometry", "System.Collections.Generic" }, app.Imports.Select(i => i.Namespace));
            Assert.Equal("Col", app.Imports[3].Alias);
            Assert.Contains(analyzer.Projects[1].Guid, app.ReferencedGuids);

            // Circle's base class and interface are declared in Lib's Geometry namespace, so names
            // resolve across the project reference.
            var circle = (ClassDeclaration)Type(analyzer, "App.Circle");
            Assert.Equal("Geometry.Shape", circle.Bases.Single().QualifiedName);
            Assert.Equal("Geometry.IDrawable", circle.ImplementedTypes.Single().QualifiedName);
            Assert.Equal(new[] { "_radius", "New", "Area", "Draw" }, circle.Members.Select(m => m.Name));
            // The type system and the file's type list hold the same declaration object.
            Assert.Same(circle, File(analyzer, "Circle.vb").Types.Single());
            Assert.IsType<ModuleDeclaration>(Type(analyzer, "App.Module1"));
            Assert.IsType<InterfaceDeclaration>(Type(analyzer, "Geometry.IDrawable"));
            Assert.Equal(new[] { "Name", "Area" }, Type(analyzer, "Geometry.Shape").Members.Select(m => m.Name));
            // A delegate gets an Invoke member, and an enum gets a base named Enum.
            Assert.Contains("Invoke", Assert.IsType<DelegateDeclaration>(Type(analyzer, "Geometry.ShapeChanged")).Members.Select(m => m.Name));
            Assert.Equal("Enum", Type(analyzer, "Geometry.Kind").Bases.Single().Name);
        }

        [Fact]
        public void LooksTypesUpThroughImportsAndTheRootNamespaceAndKeepsATypeOnce()
        {
            var analyzer = Open(AppProject);
            var typeSystem = analyzer.TypeSystem;
            var module = Type(analyzer, "App.Module1");
            var file = File(analyzer, "Module1.vb");

            // From Module1 in App, Shape is found through the imported Geometry namespace, Circle
            // through the root namespace App, and Col.List`1 through the import alias.
            Assert.Same(Type(analyzer, "Geometry.Shape"), typeSystem.GetType("Shape", "App", module, file, false, null));
            Assert.Same(Type(analyzer, "App.Circle"), typeSystem.GetType("Circle", "App", module, file, false, null));
            Assert.Equal("System.Collections.Generic.List`1", typeSystem.GetType("Col.List`1", "App", module, file, false, null).QualifiedName);
            // From Shape in Lib, with an empty namespace, App's Circle is not found.
            Assert.Null(typeSystem.GetType("Circle", "", Type(analyzer, "Geometry.Shape"), File(analyzer, "Shape.vb"), false, null));

            var circle = Type(analyzer, "App.Circle");
            // AddType returns the existing App.Circle for a declaration whose names differ only in
            // case, so each type is kept once.
            Assert.Same(circle, typeSystem.AddType(new ClassDeclaration(circle.ProjectGuid, "APP", "circle", 0, circle.CodeFile)));
        }

        [Fact]
        public void ResolvesExpressionsToTheTypesOfReferencedAssemblies()
        {
            var analyzer = Open(AppProject);
            var file = File(analyzer, "Module1.vb");
            var cache = new ExpressionTypeCache(analyzer.TypeSystem);
            var nodes = ExtractedMethod.GetNodes<Tree>(file.Tree).ToList();
            // Resolves the last node whose serialized text equals the given text, so when the same
            // text appears more than once, the last occurrence is used.
            ResolveResult Resolve(string text) => cache.ResolveType(nodes.Last(n => TreeSerializer.SerializeToString(n) == text), file);

            var len = Assert.IsType<MemberCallResult>(Resolve("Len(text)"));
            Assert.Equal("System.Int32", len.Type.QualifiedName);
            // Len resolves to a member of Microsoft.VisualBasic.Strings, which comes from a
            // referenced assembly.
            Assert.Equal("Microsoft.VisualBasic.Strings", len.Member.Parent.QualifiedName);
            Assert.Equal("System.Double", Resolve("c.Area()").Type.QualifiedName);
            Assert.Equal("System.Int32", Resolve("count").Type.QualifiedName);
            Assert.Equal("System.Int32", Resolve("shapes.Count").Type.QualifiedName);
            var add = Assert.IsType<MemberCallResult>(Resolve("shapes.Add(c)"));
            // A constructed generic type is named in VB form, with (Of ...) around its type
            // arguments.
            Assert.Equal("System.Collections.Generic.List(Of Geometry.Shape)", add.Qualifier.Type.QualifiedName);
            var writeLine = Assert.IsType<MemberCallResult>(Resolve("Console.WriteLine(text)"));
            Assert.Equal("System.Console", writeLine.Qualifier.Type.QualifiedName);
            Assert.Equal("System.String", writeLine.Arguments.Single().ResolveResult.Type.QualifiedName);

            // The unknown reference gets no Guid: the project's own, Lib's, mscorlib's, Microsoft.VisualBasic's and System's.
            Assert.Equal(5, analyzer.Projects[0].ReferencedGuids.Count);
        }

        [Fact]
        public void RaisesEveryStageInOrderAndListsTheResolvedCalls()
        {
            var statuses = new List<ResolveStatus>();
            var analyzer = Open(AppProject, statuses);

            // The stages are raised in this exact order, each once, ending with Done.
            Assert.Equal(new[] { ResolveStatus.ScopeBuilding, ResolveStatus.ReferenceResolving, ResolveStatus.TypeScanning, ResolveStatus.TypeBuilding, ResolveStatus.Resolving, ResolveStatus.Done }, statuses);
            var variables = analyzer.SerializeVariables(File(analyzer, "Module1.vb"));
            Assert.Contains("VAR(None): text is of type 'System.String'", variables);
            Assert.Contains("Expression \"Console.WriteLine(text)\"", variables);
            Assert.Contains("WriteLine As System.Void", variables);
            Assert.Contains("CLASS(Public): App.Circle", analyzer.SerializeTypes());
            // Assert.Throws requires exactly Exception, so SerializeVariables throws that type for
            // a CodeFile that does not belong to the analyzer.
            Assert.Throws<Exception>(() => analyzer.SerializeVariables(new CodeFile()));
        }

        [Fact]
        public void SaveWritesTheProjectsOwnFileWhereverTheProcessRuns()
        {
            // Works on a copy in a fresh temp folder, so saving never changes the test data.
            var copy = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            foreach (var source in Directory.GetFiles(Path.GetDirectoryName(Path.GetDirectoryName(AppProject)), "*", SearchOption.AllDirectories))
            {
                // Each copied file keeps its path relative to the TwoProjects folder.
                var target = copy + source.Substring(Path.GetDirectoryName(Path.GetDirectoryName(AppProject)).Length);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                System.IO.File.Copy(source, target);
            }
            var analyzer = Open(Path.Combine(copy, "App", "App.vbproj"));
            var circle = File(analyzer, "Circle.vb");
            // The new content is a serialized tree plus one comment line, so it differs from the
            // copy on disk.
            circle.Content = analyzer.SerializeASTs()[1] + "' saved" + Environment.NewLine;
            var elsewhere = Directory.CreateDirectory(Path.Combine(copy, "elsewhere")).FullName;
            var current = Environment.CurrentDirectory;
            try
            {
                // Save runs while the current directory is an empty folder. The asserts then
                // require the file at its project path and the folder to stay empty, so the save
                // path does not depend on the current directory.
                Environment.CurrentDirectory = elsewhere;
                circle.Save();
            }
            finally
            {
                // The current directory belongs to the whole process, so finally restores it even
                // if Save throws.
                Environment.CurrentDirectory = current;
            }

            Assert.Equal(circle.Content, System.IO.File.ReadAllText(Path.Combine(copy, "App", "Shapes", "Circle.vb")));
            Assert.Empty(Directory.GetFileSystemEntries(elsewhere));
            Directory.Delete(copy, true);
        }

        [Fact]
        public void OpensPartialTypesInSeveralFilesCustomEventsAndUnresolvableTypes()
        {
            var analyzer = Open(Path.Combine(AppContext.BaseDirectory, "Data", "Scopes", "Scopes.vbproj"));
            IEnumerable<string> Members(string type) => Type(analyzer, type).Members.Select(m => m.Name);

            // Helpers is a partial type spread over several files. Its members from all parts
            // appear in one declaration, and Helpers2.vb lists that same object.
            Assert.Equal(new[] { "Twice", "Half" }, Members("Scopes.Helpers"));
            Assert.Same(Type(analyzer, "Scopes.Helpers"), File(analyzer, "Helpers2.vb").Types[0]);
            Assert.Equal(new[] { "Run", "Halt" }, Members("Scopes.IHelper"));
            Assert.Equal(new[] { "Id", "Total" }, Members("Scopes.Shop.Orders.Order"));
            Assert.IsType<ClassDeclaration>(Type(analyzer, "Scopes.Shop.Customer"));
            // A name can occur more than once among Widget's members. Distinct keeps the first
            // occurrence of each, in order.
            Assert.Equal(new[] { "_handlers", "Changed", "Wrap", "Pair", "Use" }, Members("Scopes.Widget").Distinct());

            var file = File(analyzer, "Widget.vb");
            var cache = new ExpressionTypeCache(analyzer.TypeSystem);
            var nodes = ExtractedMethod.GetNodes<Tree>(file.Tree).ToList();
            string Resolve(string text) => cache.ResolveType(nodes.Last(n => TreeSerializer.SerializeToString(n) == text), file).Type.QualifiedName;
            Assert.Equal("System.Collections.Generic.List(Of System.Int32)", Resolve("Wrap(3)"));
            Assert.Equal("System.String()", Resolve("Pair(\"a\")"));
            // GetType gives System.Type even when the type inside it cannot be resolved, including
            // an unknown generic argument and a jagged array.
            Assert.Equal("System.Type", Resolve("GetType(Missing.Thing(Of Integer))"));
            Assert.Equal("System.Type", Resolve("GetType(List(Of NoSuchType))"));
            Assert.Equal("System.Type", Resolve("GetType(Widget()())"));
        }

        [Fact]
        public void ResolvesCallsOnConstantAndOmittedArguments()
        {
            var analyzer = Open(Path.Combine(AppContext.BaseDirectory, "Data", "Operators", "Operators.vbproj"));
            var file = File(analyzer, "Operators.vb");
            var cache = new ExpressionTypeCache(analyzer.TypeSystem);
            var nodes = ExtractedMethod.GetNodes<Tree>(file.Tree).ToList();
            ResolveResult Resolve(string text) => cache.ResolveType(nodes.Last(n => TreeSerializer.SerializeToString(n) == text), file);

            // 7 / 2 is 3.5: it fits Single, not Integer.
            Assert.Equal("System.Single", Resolve("F(7 / 2)").Type.QualifiedName);
            // A call with an omitted second argument still resolves to a String-typed result, and
            // H(0) resolves to Operators.Kind.
            Assert.Equal("System.String", Resolve("G(1, )").Type.QualifiedName);
            Assert.Equal("Operators.Kind", Resolve("H(0)").Type.QualifiedName);
        }
    }
}
