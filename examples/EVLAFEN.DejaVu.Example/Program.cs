// Does on a .vbproj what the window does: open it, list it, find the code clones, show each one,
// apply the first and print the changed file.
// Usage: dotnet run --project examples/EVLAFEN.DejaVu.Example -- <project.vbproj> [file.vb]
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using EVLAFEN.DejaVu;
using EVLAFEN.DejaVu.Unify;

// The project path is required; exit code 1 reports bad arguments.
if (args.Length == 0)
{
    Console.WriteLine("Usage: EVLAFEN.DejaVu.Example <project.vbproj> [file.vb]");
    return 1;
}
// The comparison is case-sensitive, so a path ending in ".VBPROJ" is rejected.
if (Path.GetExtension(args[0]) != ".vbproj")
{
    Console.WriteLine("Not a vb project file...");
    return 1;
}

var analyzer = new CodeAnalyzer();
// The handler is attached before loading and building, so status changes raised during those calls
// are printed.
analyzer.ResolveStatusChanged += status => Console.WriteLine("[" + status + "]");
// A relative path is resolved against the current directory.
analyzer.AddProject(Path.GetFullPath(args[0]));
analyzer.BuildASTs();

foreach (var project in analyzer.Projects)
{
    Console.WriteLine("Project " + project.Name);
    Console.WriteLine("  Files: " + string.Join(", ", project.CodeFiles.Select(f => f.Path)));
    Console.WriteLine("  References: " + string.Join(", ", project.References.Select(r => r.Name).Concat(project.ProjectReferences.Select(r => r.Name))));
    Console.WriteLine("  Default imports: " + string.Join(", ", project.Imports.Select(i => i.Namespace)));
}

var searcher = new MatchSearcher(analyzer.TypeSystem, new ProgressList());
// Backslashes are turned into '/', so an argument such as "Sub/File.vb" matches Windows-style
// paths. If no file ends with the argument, First throws InvalidOperationException.
CodeFile file = args.Length > 1 ? analyzer.CodeFiles.First(f => f.Path.Replace('\\', '/').EndsWith(args[1])) : null;
// Without a file argument, the whole project is searched.
List<ExtractedMethod> clones = file == null ? searcher.Search() : searcher.Search(file);
Console.WriteLine(clones.Count + " code clone(s)");
foreach (var clone in clones)
{
    Console.WriteLine();
    Console.WriteLine("#" + clone.Number + ", " + clone.Length + " line(s): " + clone);
    Console.WriteLine(clone.MethodToString);
    foreach (var variable in clone.Variables)
        Console.WriteLine("  " + variable.Name + ": " + variable.FirstArgumentToString + " / " + variable.SecondArgumentToString);
    Console.WriteLine("Left:  " + clone.LeftReplacementToString);
    Console.WriteLine("Right: " + clone.RightReplacementToString);
}
// With no clones nothing is applied, and the exit code is still 0.
if (clones.Count == 0)
    return 0;

var first = clones.First();
first.Apply();
// Apply changes the ASTs, so they are analyzed again before serializing.
analyzer.AnalyzeASTs();
// The file's position in CodeFiles is used as the index into SerializeASTs' result.
var changed = analyzer.CodeFiles.ToList().IndexOf(first.UnifyResult.FirstFile);
Console.WriteLine();
Console.WriteLine("After applying #" + first.Number + ", " + first.UnifyResult.FirstFile.Path + ":");
Console.WriteLine(analyzer.SerializeASTs()[changed]);
return 0;

/// <summary>The search's progress list, which its threads add to and remove from: it prints each type as it starts.</summary>
class ProgressList : Collection<MatchSearcherProgressItem>, ICollection<MatchSearcherProgressItem>
{
    /// <summary>
    /// Only calls made through ICollection&lt;T&gt; reach this explicit implementation and print;
    /// the lock keeps additions from concurrent search threads, and their lines, from interleaving
    /// in the Collection&lt;T&gt;, which does no locking of its own.
    /// </summary>
    void ICollection<MatchSearcherProgressItem>.Add(MatchSearcherProgressItem item)
    {
        lock (this)
        {
            Console.WriteLine("  searching " + item.Name);
            Add(item);
        }
    }

    bool ICollection<MatchSearcherProgressItem>.Remove(MatchSearcherProgressItem item)
    {
        lock (this)
            return Remove(item);
    }
}
