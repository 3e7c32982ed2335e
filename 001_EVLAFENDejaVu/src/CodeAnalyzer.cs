/*
 * Parses every project's code files into syntax trees, turns their token locations relative and
 * builds a type system over all projects, passing its resolve status on to ResolveStatusChanged
 * subscribers. BuildASTs runs these steps in order, while AnalyzeASTs can be rerun alone to
 * rebuild the types over the trees already parsed. Each CodeFile holds its own tree and content,
 * and SerializeASTs writes the trees back into that content. SerializeVariables and SerializeTypes
 * read the current TypeSystem, which stays null until AnalyzeASTs has run.
 */
using System.Collections.Generic;
using VBParser;
using System.Linq;
using System;

namespace EVLAFEN.DejaVu
{
	public class CodeAnalyzer
	{
		public event Action< ResolveStatus > ResolveStatusChanged;
		public CodeAnalyzer()
		{
			Projects = new List<Project>();
		}
		
		/// <summary>
		/// Returns the project that already has exactly this path, else a new Project built with
		/// this analyzer; the lookup is a plain string comparison, so two spellings of one path
		/// give two projects.
		/// </summary>
		public Project AddProject( string path )
		{
			Project project = null;
			project = Projects.FirstOrDefault( p => p.Path == path );
			if( project == null )
			{
				project = new Project( path, this );
			}
			return project;
		}
		
		public IEnumerable<CodeFile> CodeFiles
		{
			get
			{
				return Projects.SelectMany( p => p.CodeFiles );
			}
		}
		
		public List<Project> Projects { get; private set; }
		
		public TypeSystem TypeSystem { get; private set; }
		
		public void BuildASTs()
		{
			var parser = new Parser();
			foreach( var codeFile in CodeFiles )
			{
				// Each file gets a new scanner over its current Content, and its syntax errors go
				// to a new list that is not kept.
				var scanner = new Scanner( codeFile.Content );
				codeFile.Tree = parser.ParseFile( scanner, new List<SyntaxError>() );
			}
			// The fresh trees are made relative once here, because SerializeASTs does not do it
			// again.
			RelativateLocations();
			AnalyzeASTs();
		}
		
		public void AnalyzeASTs()
		{
			if( TypeSystem != null )
			{
				// Unsubscribing stops a replaced type system from still raising status events
				// through this analyzer.
				TypeSystem.ResolveStatusChanged -= TypeSystemResolveStatusChanged;
			}
			// The files' type lists are emptied so that they hold the new type system's types only.
			foreach( var codeFile in CodeFiles )
				codeFile.Types.Clear();
			TypeSystem = new TypeSystem( Projects, TypeSystemResolveStatusChanged );
		}

		void TypeSystemResolveStatusChanged( ResolveStatus newStatus )
		{
			ChangeResolveStatus( newStatus );
		}
		
		void ChangeResolveStatus( ResolveStatus newStatus )
		{
			// The event is null when nobody has subscribed, and then the status change is dropped.
			if( ResolveStatusChanged == null )
				return;
			ResolveStatusChanged( newStatus );
		}
		
		List<Tree> CodeFilesToTreeList()
		{
			return CodeFiles.Select( c => c.Tree ).ToList();
		}
		
		public List<string> SerializeASTs()
		{
			// The trees already hold relative locations, from BuildASTs or from the pretty maker
			// after Apply; making them relative a second time would misplace every token.
			var serializeds = new List<string>();
			// Yields one string per file, in CodeFiles order, and each file's Content is
			// overwritten with its own string.
			foreach( var c in CodeFiles ) 
			{
				var writer = new StringCodeWriter();
				var treeSerializer = new TreeSerializer( writer );
				treeSerializer.Serialize( c.Tree );
				c.Content = writer.ToString();
				serializeds.Add( c.Content );
			}
			return serializeds;
		}

		void RelativateLocations()
		{
			var relativator = new LocationRelativator();
			relativator.Relativate( CodeFilesToTreeList() );
		}
		
		public string SerializeVariables( CodeFile codeFile )
		{
			// TypeSystem is null until AnalyzeASTs has run, so this call also needs a built
			// analyzer.
			if( ! CodeFiles.Contains( codeFile ) )
				throw new System.Exception( "codefile not present in analyzer" );
			var serializer = new ScopeSerializer();
			return serializer.Serialize( TypeSystem.GetScope( codeFile.Tree ) );
		}
		
		public string SerializeTypes()
		{
			System.IO.StringWriter writer = new System.IO.StringWriter();
        	ScopeSerializer serializer = new ScopeSerializer();
        	// WriteLine adds one trailing newline after the serialized types.
        	writer.WriteLine(serializer.Serialize(this.TypeSystem));
        	return writer.ToString();
		}
	}
}
