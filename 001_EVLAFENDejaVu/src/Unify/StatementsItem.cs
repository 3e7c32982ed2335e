/*
 * Builds a tree keyed by statement type, for finding repeated runs of statements. Each node holds
 * the runs, given as collection, start and end index, whose types match the path from the root,
 * with comment blocks skipped. A node holding two or more runs marks a potential match. For If,
 * Call, If, Call, the If→Call node holds runs (0,1) and (2,3).
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VBParser;

namespace EVLAFEN.DejaVu.Unify
{
	public class StatementsItem
	{
		/// <summary>
		/// The end index is inclusive. Neither the start nor the end index ever points at a comment
		/// block.
		/// </summary>
		public StatementsItem( StatementCollection collection, int startIndex, int endIndex )
		{
			this.Collection = collection;
			this.StartIndex = startIndex;
			this.EndIndex = endIndex;
		}
		
		public StatementCollection Collection { get; private set; }
		public int StartIndex { get; private set; }
		public int EndIndex { get; private set; }
	}
	
	public class MatchSearchTree
	{	
		public IEnumerable<MatchSearchTree> Children
		{
			get
			{
				return _children.Values;
			}
		}
		
		public List<StatementsItem> Items
		{
			get
			{
				return _items;
			}
		}
		
		public bool ContainsPotentialMatch
		{
			get
			{
				return 1 < Items.Count;
			}
		}
		
		/// <summary>
		/// Every statement but a comment block starts its own path, so a collection of n statements
		/// adds up to n runs per depth, about n squared items in all.
		/// </summary>
		public void Populate( StatementCollection collection )
		{
			// This adds runs only to child nodes and never to the node it is called on.
			for( var i = 0; i < collection.Count; ++i )
			{
				if( collection[i].Type != TreeType.CommentBlock )
					PopulateChild( collection, i, i );
			}
		}
		
		private void DoPopulate( StatementCollection collection, int startIndex, int currentIndex )
		{
			Items.Add( new StatementsItem( collection, startIndex, currentIndex ) );
			var nextIndex = currentIndex + 1;
			// Each call extends the run by one statement, so the recursion is as deep as the
			// longest run.
			PopulateChild( collection, startIndex, nextIndex );
		}
		
		private void PopulateChild( StatementCollection collection, int startIndex, int nextIndex )
		{
			// Comment blocks are skipped here so that they never become nodes or end indices.
			while( nextIndex < collection.Count && collection[nextIndex].Type == TreeType.CommentBlock )
			{
				++nextIndex;
			}
			if( collection.Count <= nextIndex )
				return;
				
			var type = collection[nextIndex].Type;
			// Runs whose next statement has the same type share one child node, and that shared
			// node is where matches gather.
			if( ! _children.ContainsKey( type ) )
			{
				_children.Add( type, new MatchSearchTree() );
			}
			_children[type].DoPopulate( collection, startIndex, nextIndex );
		}
		
		
		private Dictionary<TreeType, MatchSearchTree> _children = new Dictionary<TreeType, MatchSearchTree>();
		private List<StatementsItem> _items = new List<StatementsItem>();
	}
}
