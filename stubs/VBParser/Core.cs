// Stand-in for the VBParser library, written from this project's callers; parsing goes through Roslyn.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace VBParser
{
    public interface ISyntaxTreeNode
    {
        void Accept(ISyntaxTreeVisitor visitor);
    }

    public interface ITreeNodeCopyMonitor
    {
        void Copied(Tree sourceTree, Tree targetTree);
    }

    /// <summary>A position in the text. Absolute: 1-based line and column (invalid when 0).
    /// Relative: Line is a line-break count, Column a space count.</summary>
    public struct Location : IEquatable<Location>
    {
        public Location(int index, int line, int column)
        {
            Index = index;
            Line = line;
            Column = column;
        }

        public int Index { get; }
        public int Line { get; }
        public int Column { get; }
        public bool IsValid => Line > 0 && Column > 0;

        int CompareTo(Location other) => Line != other.Line ? Line.CompareTo(other.Line) : Column.CompareTo(other.Column);
        public bool Equals(Location other) => Line == other.Line && Column == other.Column;
        public override bool Equals(object obj) => obj is Location l && Equals(l);
        public override int GetHashCode() => Line * 7919 + Column;
        public static bool operator ==(Location a, Location b) => a.Equals(b);
        public static bool operator !=(Location a, Location b) => !a.Equals(b);
        public static bool operator <(Location a, Location b) => a.CompareTo(b) < 0;
        public static bool operator >(Location a, Location b) => a.CompareTo(b) > 0;
        public static bool operator <=(Location a, Location b) => a.CompareTo(b) <= 0;
        public static bool operator >=(Location a, Location b) => a.CompareTo(b) >= 0;
        public override string ToString() => $"({Line},{Column})";
    }

    public struct Span
    {
        public Span(Location start, Location finish)
        {
            Start = start;
            Finish = finish;
        }

        public Location Start { get; }
        public Location Finish { get; }
    }

    public class Token
    {
        public Token(TokenType type, Span span)
        {
            Type = type;
            Span = span;
        }

        public TokenType Type { get; }
        public Span Span { get; }
        public Location RelativeLocation { get; set; }
    }

    public class SyntaxError
    {
        public SyntaxError(string message, Span span)
        {
            Message = message;
            Span = span;
        }

        public string Message { get; }
        public Span Span { get; }
        public override string ToString() => $"{Span.Start}: {Message}";
    }

    /// <summary>Base of every node and collection. Children, copies and parent links are found
    /// from the node's own fields: a field holding a Tree, or a list of Trees, is a child.</summary>
    public abstract class Tree : ISyntaxTreeNode
    {
        static readonly ConcurrentDictionary<Type, FieldInfo[]> ChildFields = new ConcurrentDictionary<Type, FieldInfo[]>();
        Tree _parent;

        protected Tree(TreeType type, Span span)
        {
            Type = type;
            Span = span;
        }

        public TreeType Type { get; }
        public Span Span { get; }
        public Tree Parent => _parent;
        public Location RelativeLocation { get; set; }

        public abstract void Accept(ISyntaxTreeVisitor visitor);
        public abstract T CallFunction<T>(ISyntaxTreeCaller<T> caller);

        /// <summary>The child nodes in source order (trailing comments last).</summary>
        public IEnumerable<Tree> Children
        {
            get
            {
                foreach (var info in Fields(GetType()))
                {
                    var value = info.GetValue(this);
                    if (value is Tree tree)
                        yield return tree;
                    else if (value is IEnumerable list)
                        foreach (var item in list.OfType<Tree>())
                            yield return item;
                }
            }
        }

        public IEnumerable<Tree> ChildNodes => Children;

        public Tree Copy() => Copy(null);

        /// <summary>Deep copy keeping runtime types, relative locations and comma locations.</summary>
        public Tree Copy(ITreeNodeCopyMonitor monitor)
        {
            var copy = (Tree)MemberwiseClone();
            copy._parent = null;
            foreach (var info in Fields(GetType()))
            {
                var value = info.GetValue(this);
                if (value is Tree tree)
                    info.SetValue(copy, copy.Adopt(tree.Copy(monitor)));
                else if (value is IList list)
                {
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list)
                        newList.Add(item is Tree t ? copy.Adopt(t.Copy(monitor)) : item);
                    info.SetValue(copy, newList);
                }
                else if (value is Token token)
                    info.SetValue(copy, new Token(token.Type, token.Span) { RelativeLocation = token.RelativeLocation });
            }
            monitor?.Copied(this, copy);
            return copy;
        }

        /// <summary>Makes this node the parent of the child and returns the child.</summary>
        protected internal T Adopt<T>(T child) where T : Tree
        {
            if (child != null)
                child._parent = this;
            return child;
        }

        protected IList<T> AdoptAll<T>(IList<T> children) where T : Tree
        {
            var list = children == null ? new List<T>() : new List<T>(children);
            foreach (var child in list)
                Adopt(child);
            return list;
        }

        static FieldInfo[] Fields(Type type) => ChildFields.GetOrAdd(type, t =>
        {
            var fields = new List<FieldInfo>();
            for (var current = t; current != typeof(Tree) && current != null; current = current.BaseType)
                fields.InsertRange(0, current.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly)
                    .Where(f => !f.FieldType.IsValueType && f.FieldType != typeof(string)));
            // Comments trail the node they belong to.
            return fields.OrderBy(f => f.Name.Contains("Comments") ? 1 : 0).ToArray();
        });
    }

    /// <summary>Holds the text of a comment: a member cannot have the name of its own class.</summary>
    public abstract class CommentText : Tree
    {
        protected CommentText(string comment, Span span) : base(TreeType.Comment, span)
        {
            Comment = comment;
        }

        public string Comment { get; }
    }

    public class Comment : CommentText
    {
        public Comment(string comment, bool isREM, Span span) : base(comment, span)
        {
            IsREM = isREM;
        }

        public bool IsREM { get; }
        public override void Accept(ISyntaxTreeVisitor visitor) => visitor.Visit(this);
        public override T CallFunction<T>(ISyntaxTreeCaller<T> caller) => caller.VisitCall(this);
    }

    /// <summary>A node that holds a list of child nodes.</summary>
    public abstract class TreeCollection<T> : Tree, IEnumerable<T> where T : Tree
    {
        protected readonly IList<T> Items;

        protected TreeCollection(TreeType type, IList<T> items, Span span) : base(type, span)
        {
            Items = AdoptAll(items);
        }

        public int Count => Items.Count;
        public T this[int index] => Items[index];
        public IEnumerator<T> GetEnumerator() => Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Items separated by commas: comma i follows item i.</summary>
    public abstract class CommaDelimitedTreeCollection<T> : TreeCollection<T> where T : Tree
    {
        protected CommaDelimitedTreeCollection(TreeType type, IList<T> items, IList<Location> commaLocations, Span span) : base(type, items, span)
        {
            CommaLocations = new List<Location>(commaLocations ?? new Location[0]);
        }

        public IList<Location> CommaLocations { get; }
    }

    /// <summary>Items separated by line ends or colons; ColonLocations holds every ':'.</summary>
    public abstract class ColonDelimitedTreeCollection<T> : TreeCollection<T> where T : Tree
    {
        protected ColonDelimitedTreeCollection(TreeType type, IList<T> items, IList<Location> colonLocations, Span span) : base(type, items, span)
        {
            ColonLocations = new List<Location>(colonLocations ?? new Location[0]);
        }

        public IList<Location> ColonLocations { get; }
    }
}
