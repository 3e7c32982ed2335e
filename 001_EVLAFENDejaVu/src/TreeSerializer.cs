/*
 * Walks a syntax tree in source order and sends each keyword, symbol, name and literal to an
 * ICodeWriter, together with the node it came from and the node that hovering should resolve.
 * Every visit goes through CallAccept, which sets that hover target for a subtree. Every word goes
 * through Word, which asks Whitespace for the gap before it from the word's relative location and
 * the serializer's line state. Statements and block parts raise a boundary flag first, so a break
 * before them is written bare while a break inside a statement gets a continuation. Colons between
 * statements are queued and written with the next word.
 */
using System.Collections.Generic;
using System.Linq;
using VBParser;

namespace EVLAFEN.DejaVu
{
	/// <summary>
	/// Writes a tree back as VB text, one word at a time, through an ICodeWriter. Each word is
	/// placed by the Relative* value that LocationRelativator or TreePrettyMaker set for it, in the
	/// same visit order as those two. Whitespace goes out as separate Normal words with no nodes.
	/// The tree is only read. One instance serializes one walk.
	/// </summary>
	public class TreeSerializer : ISyntaxTreeVisitor
	{
		/// <summary>
		/// Indexed by the position of the single set bit of a TypeCharacter value: the value 1
		/// picks "$", 2 picks "%" and 4 picks "&amp;".
		/// </summary>
		static readonly string[] TypeCharacterSuffixes = { "$", "%", "&", "S", "I", "L", "!", "#", "@", "F", "R", "D", "US", "UI", "UL" };

		readonly ICodeWriter _writer;
		/// <summary>Nothing written yet: the first word gets no whitespace.</summary>
		bool _first = true;
		/// <summary>The next word starts a statement or declaration, so it may start a line without a continuation.</summary>
		bool _boundary;
		/// <summary>
		/// The last word was a comment, so the next word must start a new line and no colon may be
		/// queued after it.
		/// </summary>
		bool _afterComment;
		/// <summary>
		/// Some word has been written since the last line break; a statement start on such a line
		/// needs a new line or a colon.
		/// </summary>
		bool _lineHasText;
		/// <summary>Leading spaces of the current line, used when a line break has to be forced.</summary>
		int _indent;
		/// <summary>Inside the statements of a single-line If, where nothing may break the line.</summary>
		int _lineIf;
		/// <summary>Columns the last word is wider than LocationRelativator assumed; taken off the next same-line gap.</summary>
		int _excess;
		/// <summary>
		/// The previous word, checked for a trailing ":" and for characters that would run together
		/// with the next word.
		/// </summary>
		string _last = "";
		/// <summary>
		/// _chars counts every character written and lets VisitMethod tell whether anything came
		/// before Sub; _colons counts statement separators queued but not yet written.
		/// </summary>
		int _chars, _colons;
		/// <summary>
		/// The list that queued the pending colons; the colons are written as its words.
		/// </summary>
		Tree _colonOwner;
		/// <summary>
		/// Set after a negative line count and kept while following words stay on the same line;
		/// the next positive line count is then not trusted as a height.
		/// </summary>
		bool _suspect;
		/// <summary>What hovering a word resolves: the nearest expression, type name, call statement or argument.</summary>
		Tree _resolvable;
		/// <summary>The target of the call being written; its name resolves to the call.</summary>
		Tree _callTarget, _call;
		/// <summary>
		/// Set only through SerializeToOneLinedString.
		/// </summary>
		bool _oneLine, _compact;

		public TreeSerializer(ICodeWriter writer)
		{
			_writer = writer;
		}

		public void Serialize(Tree root)
		{
			// A single root gets no Boundary; the first word takes no whitespace anyway, through
			// _first.
			CallAccept(root);
			_writer.Finish();
		}

		/// <summary>The trees in order through one writer; each one after the first starts a new line.</summary>
		public void Serialize(IEnumerable<Tree> trees)
		{
			foreach (var tree in trees)
			{
				// Before the first tree the boundary has no effect, since Whitespace clears it and
				// returns nothing. Later trees that begin on a line with text are pushed to a new
				// line by it.
				Boundary();
				CallAccept(tree);
			}
			_writer.Finish();
		}

		public static string SerializeToString(Tree tree)
		{
			var writer = new StringCodeWriter();
			new TreeSerializer(writer).Serialize(tree);
			return writer.ToString();
		}

		public static string SerializeToString(List<Tree> trees)
		{
			var writer = new StringCodeWriter();
			new TreeSerializer(writer).Serialize(trees);
			return writer.ToString();
		}

		/// <summary>
		/// One line: every line break becomes a space (a " : " between statements) and comments
		/// are left out. Compact also shrinks every gap to at most one space.
		/// </summary>
		public static string SerializeToOneLinedString(Tree tree, bool compact)
		{
			var writer = new StringCodeWriter();
			// The flags are set before Serialize starts, since Whitespace and the Comment visit
			// read them for every word.
			new TreeSerializer(writer) { _oneLine = true, _compact = compact }.Serialize(tree);
			return writer.ToString();
		}

		#region Words and whitespace

		void Key(string word, Location rel, Tree node, int excess = 0)
		{
			// Keywords and symbols hover to the target set by the enclosing CallAccept, not to the
			// node passed with them.
			Word(word, rel, node, WordType.KeyWord, _resolvable, excess);
		}

		void Sym(string word, Location rel, Tree node, bool attach = false)
		{
			// attach forces zero spaces whatever gap was recorded, as for a dot after its
			// qualifier.
			Word(word, rel, node, WordType.Normal, _resolvable, 0, attach);
		}

		void Word(string word, Location rel, Tree node, WordType type, Tree resolvable, int excess = 0, bool attach = false)
		{
			// Null or empty text writes nothing and leaves all state alone, so optional parts can
			// be passed without checks.
			if (string.IsNullOrEmpty(word))
				return;
			bool comment = type == WordType.Comment;
			// Queued colons go out first and use part of this word's gap; WriteColons returns the
			// rest for the word.
			if (_colons > 0)
				rel = WriteColons(rel);
			string space = Whitespace(rel, word, comment, attach);
			// The gap is its own Normal word with no nodes, so hovering over whitespace resolves
			// nothing.
			if (space.Length > 0)
				_writer.WriteWord(space, null, null, WordType.Normal);
			_writer.WriteWord(word, resolvable, node, type);
			_first = false;
			_chars += space.Length + word.Length;
			_lineHasText = true;
			_afterComment = comment;
			// The excess applies only to the very next word; a negative excess, from a word
			// narrower than assumed, is dropped.
			_excess = System.Math.Max(excess, 0);
			_last = word;
		}

		/// <summary>
		/// The whitespace before a word (locations-and-serializer.md B.2). A same-line value gives
		/// its spaces, never fusing two words. A line break inside a statement becomes one break
		/// after " _". A statement that would follow text on the same line without a colon, and
		/// any word after a comment, starts a new line at the current indent.
		/// </summary>
		string Whitespace(Location rel, string word, bool comment, bool attach)
		{
			// Flags are read and cleared at once, so a boundary belongs to this word only, even
			// when this word is the first and returns early.
			bool boundary = _boundary, suspect = _suspect;
			int excess = _excess;
			_boundary = false;
			if (_first)
				return "";
			// A negative column counts as no spaces.
			int lines = rel.Line, spaces = System.Math.Max(rel.Column, 0);
			// A negative line count means LocationRelativator's cursor jumped back (a second run
			// over relative commas, or nodes without positions): the next line count is not one.
			_suspect = lines < 0 || suspect && lines == 0;
			// After a suspect count, a line break inside a statement is ignored. The word stays on
			// the line with one space, or none before ) or }.
			if (suspect && lines > 0 && !boundary && !comment && !_afterComment)
			{
				lines = 0;
				spaces = word == ")" || word == "}" ? 0 : 1;
			}
			else if (lines <= 0)
			{
				// LocationRelativator's gap after an under-measured word is at least the excess.
				spaces = attach ? 0 : rel.Column >= excess ? rel.Column - excess : spaces;
				// For example, after a string written 2 columns wider than measured, a recorded
				// gap of 3 gives 1 space and a gap of 1 stays 1. A word after a comment, or a
				// statement start on a line that has text and no colon before it, instead starts a
				// new line at _indent.
				if (_afterComment || boundary && _lineHasText && _last != ":")
				{
					lines = 1;
					spaces = _indent;
				}
			}
			// In one-lined output and in single-line If bodies no break is written. A statement
			// start becomes " : " unless a colon was just written, and any other break becomes one
			// space.
			if (lines > 0 && (_oneLine || _lineIf > 0))
			{
				lines = 0;
				if (boundary && _lineHasText && _last != ":")
					return " : ";
				spaces = 1;
			}
			if (lines > 0)
			{
				// Only a break inside a statement needs the " _" continuation; a statement start,
				// a comment and the word after a comment break bare.
				bool logicalLine = !boundary && !comment && !_afterComment;
				// The new line's column becomes the indent used when a later break must be forced.
				_indent = spaces;
				_lineHasText = false;
				// Statement starts keep their blank lines: recorded 2 lines down at column 4, they
				// give two breaks and four spaces. A continuation, or a break after a suspect
				// count, gives one break only: 3 lines at column 8 inside a statement gives " _",
				// one break and eight spaces.
				return (logicalLine ? " _" : "") + string.Concat(Enumerable.Repeat("\r\n", logicalLine || suspect ? 1 : lines)) + new string(' ', spaces);
			}
			// Compact limits only same-line gaps; the breaks returned above are left as they are.
			if (_compact)
				spaces = System.Math.Min(spaces, 1);
			// A zero gap is widened to one space where two words would run together: identifier
			// text, a closing quote or ] followed by identifier text, [ or #. For example, "Dim"
			// then "x" becomes "Dim x" even when no gap was recorded.
			if (spaces == 0 && _last.Length > 0 && (IsIdentifierChar(_last[_last.Length - 1]) || _last.EndsWith("\"") || _last.EndsWith("]"))
				&& (IsIdentifierChar(word[0]) || word[0] == '[' || word[0] == '#'))
				spaces = 1;
			return new string(' ', spaces);
		}

		static bool IsIdentifierChar(char c)
		{
			return char.IsLetterOrDigit(c) || c == '_';
		}

		void Boundary()
		{
			// Inside a single-line If no statement counts as a start, so nothing there forces a
			// line break.
			if (_lineIf == 0)
				_boundary = true;
		}

		/// <summary>A ':' statement separator, written with the next word; never first and never inside a comment.</summary>
		bool Colon(Tree owner)
		{
			// A colon can't lead the output or follow a comment, where it would become comment
			// text. It is then not queued, and the caller is told so.
			if (_first || _afterComment)
				return false;
			// Colons are only counted here; they all go out together before the next word, as
			// words of the last list that queued one.
			_colons++;
			_colonOwner = owner;
			return true;
		}

		/// <summary>
		/// LocationRelativator steps one column for a colon and counts the gaps around it as the
		/// next word's: a gap of two or more is read as " : ", one as ": ". A colon before a line
		/// break separates nothing and is left out, except where the break becomes a space.
		/// </summary>
		Location WriteColons(Location rel)
		{
			int colons = _colons;
			// A negative gap: the list started after its first colon, so the gaps are unknown.
			bool boundary = _boundary, spaced = rel.Line == 0 && (rel.Column >= 2 || rel.Column < 0);
			// Cleared before any colon is written, so the Word calls below don't come back here.
			_colons = 0;
			// A real line break after the colons drops them, since the break already separates the
			// statements. One-lined output, single-line If bodies and suspect counts keep them.
			if (rel.Line > 0 && !_suspect && !_oneLine && _lineIf == 0)
				return rel;
			// The boundary is hidden while the colons are written, so none of them forces a new
			// line. It is restored afterwards so the following word still counts as a statement
			// start, and because _last is then ":", that word stays on the line.
			_boundary = false;
			for (int i = 0; i < colons; i++)
				Word(":", new Location(1, 0, spaced && i == 0 ? 1 : 0), _colonOwner, WordType.Normal, null);
			_boundary = boundary;
			// The colon's own column comes off the word's gap, leaving at least one space: a gap
			// of 2 gives " : word" and a gap of 1 gives ": word".
			return spaced ? new Location(1, 0, System.Math.Max(rel.Column - 1, 1)) : rel;
		}

		/// <summary>
		/// Visits a node with the resolvable context its words hover to: expressions and
		/// arguments themselves (a call target the call), type names themselves, statements and
		/// declarations nothing (a call statement itself).
		/// </summary>
		void CallAccept(Tree node)
		{
			// Null nodes are skipped, so visits pass optional parts without checks.
			if (node == null)
				return;
			// The hover target is restored afterwards, so it covers only this subtree.
			var saved = _resolvable;
			// A call statement hovers to itself, so its words can show the call; other statements
			// and declarations clear the target, and declared names then hover to themselves. The
			// expression remembered as a call's target hovers to the call. A type name hovers to
			// itself, except an array type with no element type (bounds after a variable name),
			// which keeps the outer target.
			if (node is Statement || node is Declaration)
				_resolvable = node is CallStatement ? node : null;
			else if (node is Expression || node is Argument)
				_resolvable = node == _callTarget ? _call : node;
			else if (node is TypeName && !(node is ArrayTypeName array && array.ElementTypeName == null))
				_resolvable = node;
			node.Accept(this);
			_resolvable = saved;
		}

		void AcceptComments(IList<Comment> comments)
		{
			// A null comment list writes nothing.
			if (comments == null)
				return;
			foreach (Comment comment in comments)
				CallAccept(comment);
		}

		void SerializeColonDelimitedList<T>(ColonDelimitedTreeCollection<T> list) where T : Tree
		{
			// Missing colon positions count as none.
			var colons = list.ColonLocations ?? new List<Location>();
			int c = 0;
			for (int i = 0; i < list.Count; i++)
			{
				bool colon = false;
				// Every recorded colon at or before item i's start is queued before that item, so
				// in "a : b" the colon goes before b. colon records whether any was actually
				// queued.
				for (; c < colons.Count && colons[c] <= list[i].Span.Start; c++)
					colon |= Colon(list);
				// Statements after Then of a single-line If can only be joined by colons.
				if (_lineIf > 0 && i > 0 && !colon)
					Colon(list);
				// Each item starts a statement or declaration.
				Boundary();
				CallAccept(list[i]);
			}
			// Colons after the last item are queued too. They go out with whatever word follows
			// the list, or are dropped at a line break.
			for (; c < colons.Count; c++)
				Colon(list);
		}

		/// <summary>Comma i follows item i; a missing separator between two items is written attached.</summary>
		void SerializeCommaDelimitedList<T>(CommaDelimitedTreeCollection<T> list) where T : Tree
		{
			var commas = list.CommaLocations;
			for (int i = 0; i < list.Count; i++)
			{
				CallAccept(list[i]);
				// A recorded comma after the last item is kept, and between items a comma is
				// written even when none was recorded.
				bool recorded = commas != null && i < commas.Count;
				if (recorded || i < list.Count - 1)
					Sym(",", recorded ? commas[i] : new Location(), list);
			}
		}

		void SerializeBracketedList<T>(CommaDelimitedTreeCollection<T> list, bool brackets, string open, string close, Location closeLocation) where T : Tree
		{
			// The caller decides whether brackets are written; the open bracket takes the list's
			// own offset.
			if (brackets)
				Sym(open, list.RelativeLocation, list);
			SerializeCommaDelimitedList(list);
			if (brackets)
				Sym(close, closeLocation, list);
		}

		/// <summary>"(Of A, B)": the parentheses and Of are always written, VB needs them.</summary>
		void SerializeOfList<T>(CommaDelimitedTreeCollection<T> list, Location ofLocation, Location closeLocation) where T : Tree
		{
			Sym("(", list.RelativeLocation, list);
			Key("Of", ofLocation, list);
			SerializeCommaDelimitedList(list);
			Sym(")", closeLocation, list);
		}

		void As(Tree type, Location rel, Tree node, AttributeBlockCollection resultTypeAttributes = null)
		{
			// Without a type nothing is written, not even As.
			if (type == null)
				return;
			Key("As", rel, node);
			// Result-type attributes go between As and the type, as in "As <Out> T".
			CallAccept(resultTypeAttributes);
			CallAccept(type);
		}

		void Implements(NameCollection list, int excess = 0)
		{
			// A null list writes no Implements keyword.
			if (list == null)
				return;
			// excess is passed on, so the first name's gap loses the keyword's width where it was
			// counted into that gap.
			Key("Implements", list.RelativeLocation, list, excess);
			CallAccept(list);
		}

		/// <summary>A block part (End, Else, Case Else, Finally, Next, Loop...) starts a line like a statement.</summary>
		void BlockPart(Tree part)
		{
			Boundary();
			CallAccept(part);
		}

		void Attributes(ModifiedDeclaration declaration)
		{
			CallAccept(declaration.Attributes);
			CallAccept(declaration.Modifiers);
		}

		static string TypeCharacterSuffix(TypeCharacter typeCharacter)
		{
			int bit = (int)typeCharacter, index = 0;
			// Zero means no type character.
			if (bit == 0)
				return "";
			// Counts the shifts down to the set bit: 1 gives index 0 ("$"), 2 gives index 1 ("%")
			// and 8 gives index 3 ("S"). With several bits set the highest one counts, and an
			// index past the table gives no suffix.
			while ((bit >>= 1) != 0)
				index++;
			return index < TypeCharacterSuffixes.Length ? TypeCharacterSuffixes[index] : "";
		}

		static string IntrinsicTypeName(IntrinsicType type)
		{
			// Short, UShort and ULong share their values with other names, so ToString is not used for them.
			switch (type)
			{
				case IntrinsicType.Short: return "Short";
				case IntrinsicType.UShort: return "UShort";
				case IntrinsicType.ULong: return "ULong";
				default: return type.ToString();
			}
		}

		static string CastKeyword(IntrinsicType type)
		{
			switch (type)
			{
				case IntrinsicType.Boolean: return "CBool";
				case IntrinsicType.Byte: return "CByte";
				case IntrinsicType.Char: return "CChar";
				case IntrinsicType.Date: return "CDate";
				case IntrinsicType.Decimal: return "CDec";
				case IntrinsicType.Double: return "CDbl";
				case IntrinsicType.SByte: return "CSByte";
				case IntrinsicType.Integer: return "CInt";
				case IntrinsicType.Long: return "CLng";
				case IntrinsicType.Short: return "CShort";
				case IntrinsicType.Single: return "CSng";
				case IntrinsicType.String: return "CStr";
				case IntrinsicType.UInteger: return "CUInt";
				case IntrinsicType.ULong: return "CULng";
				case IntrinsicType.UShort: return "CUShort";
				// Object, and any type without a conversion keyword of its own, falls to CObj.
				default: return "CObj";
			}
		}

		static string OperatorText(OperatorType type)
		{
			switch (type)
			{
				case OperatorType.Plus: case OperatorType.UnaryPlus: return "+";
				case OperatorType.Minus: case OperatorType.Negate: return "-";
				case OperatorType.Times: return "*";
				case OperatorType.FPDivide: return "/";
				case OperatorType.IntegerDivide: return "\\";
				case OperatorType.Power: return "^";
				case OperatorType.Concatenate: return "&";
				case OperatorType.ShiftLeft: return "<<";
				case OperatorType.ShiftRight: return ">>";
				case OperatorType.Equal: return "=";
				case OperatorType.NotEqual: return "<>";
				case OperatorType.LessThan: return "<";
				case OperatorType.LessThanOrEqual: return "<=";
				case OperatorType.GreaterThan: return ">";
				case OperatorType.GreaterThanOrEqual: return ">=";
				case OperatorType.Modulus: return "Mod";
				case OperatorType.And: return "And";
				case OperatorType.Or: return "Or";
				case OperatorType.Xor: return "Xor";
				case OperatorType.AndAlso: return "AndAlso";
				case OperatorType.OrElse: return "OrElse";
				case OperatorType.Not: return "Not";
				case OperatorType.Like: return "Like";
				case OperatorType.Is: return "Is";
				case OperatorType.IsNot: return "IsNot";
				case OperatorType.To: return "To";
				// Operators not listed here are written by their enum name.
				default: return type.ToString();
			}
		}

		static string TokenText(TokenType type)
		{
			switch (type)
			{
				case TokenType.Ampersand: return "&";
				case TokenType.Asterisk: return "*";
				case TokenType.Plus: return "+";
				case TokenType.Minus: return "-";
				case TokenType.Slash: return "/";
				case TokenType.Backslash: return "\\";
				case TokenType.Caret: return "^";
				case TokenType.OpenAngle: return "<";
				case TokenType.SmallerEqual: return "<=";
				case TokenType.Equal: return "=";
				case TokenType.NotEqual: return "<>";
				case TokenType.CloseAngle: return ">";
				case TokenType.CloseAngleEqual: return ">=";
				case TokenType.OpenAngleOpenAngle: return "<<";
				case TokenType.CloseAngleCloseAngle: return ">>";
				// Other tokens are written by their enum name, which is the word itself for
				// keyword operators such as And, Or, Xor, Mod and Not.
				default: return type.ToString();
			}
		}

		/// <summary>Words whose width LocationRelativator under-counts by the returned columns.</summary>
		static int Excess(string written, int assumedWidth)
		{
			// For example, a string literal written 16 characters wide where 14 were assumed gives
			// 2.
			return written.Length - assumedWidth;
		}

		void WriteName(SimpleName name, WordType type, Tree resolvable, Location rel, bool attach = false)
		{
			if (name == null)
				return;
			// Escaped names get their brackets back and the type character follows: an escaped
			// Error with no type character is written "[Error]".
			string text = (name.Escaped ? "[" + name.Name + "]" : name.Name) + TypeCharacterSuffix(name.TypeCharacter);
			Word(text, rel, name, type, resolvable, 0, attach);
		}

		void WriteLiteral(string text, Location rel, Tree node, WordType type = WordType.Normal, int excess = 0)
		{
			Word(text, rel, node, type, _resolvable, excess);
		}

		#endregion

		#region Declarations

		void ISyntaxTreeVisitor.Visit(File file)
		{
			// Only the declarations are written; the file node has no words of its own.
			CallAccept(file.Declarations);
		}

		void ISyntaxTreeVisitor.Visit(DeclarationCollection declarationCollection)
		{
			SerializeColonDelimitedList(declarationCollection);
		}

		void ISyntaxTreeVisitor.Visit(StatementCollection statementCollection)
		{
			SerializeColonDelimitedList(statementCollection);
		}

		void ISyntaxTreeVisitor.Visit(Comment comment)
		{
			// A comment would swallow the rest of a one-lined text.
			if (_oneLine)
				return;
			// The marker, "REM" or an apostrophe, comes straight before the stored text; nothing
			// is inserted between them.
			Word((comment.IsREM ? "REM" : "'") + comment.Comment, comment.RelativeLocation, comment, WordType.Comment, null);
		}

		void ISyntaxTreeVisitor.Visit(OptionDeclaration optionDeclaration)
		{
			Key("Option", optionDeclaration.RelativeLocation, optionDeclaration);
			// Plain Explicit and Strict have no argument, and an unknown option type writes only
			// Option.
			string type = null, argument = null;
			switch (optionDeclaration.OptionType)
			{
				case OptionType.Explicit: type = "Explicit"; break;
				case OptionType.ExplicitOn: type = "Explicit"; argument = "On"; break;
				case OptionType.ExplicitOff: type = "Explicit"; argument = "Off"; break;
				case OptionType.Strict: type = "Strict"; break;
				case OptionType.StrictOn: type = "Strict"; argument = "On"; break;
				case OptionType.StrictOff: type = "Strict"; argument = "Off"; break;
				case OptionType.CompareBinary: type = "Compare"; argument = "Binary"; break;
				case OptionType.CompareText: type = "Compare"; argument = "Text"; break;
			}
			if (type != null)
				Key(type, optionDeclaration.RelativeOptionTypeLocation, optionDeclaration);
			if (argument != null)
				Key(argument, optionDeclaration.RelativeOptionArgumentLocation, optionDeclaration);
			// Trailing comments come after the whole line, so a word that follows them starts a
			// new line.
			AcceptComments(optionDeclaration.Comments);
		}

		void ISyntaxTreeVisitor.Visit(ImportsDeclaration importsDeclaration)
		{
			Key("Imports", importsDeclaration.RelativeLocation, importsDeclaration);
			CallAccept(importsDeclaration.ImportMembers);
			AcceptComments(importsDeclaration.Comments);
		}

		void ISyntaxTreeVisitor.Visit(ImportCollection importCollection)
		{
			SerializeCommaDelimitedList(importCollection);
		}

		void ISyntaxTreeVisitor.Visit(NameImport nameImport)
		{
			CallAccept(nameImport.TypeName);
		}

		void ISyntaxTreeVisitor.Visit(AliasImport aliasImport)
		{
			CallAccept(aliasImport.Name);
			// An alias import is written as Name = Type.
			Sym("=", aliasImport.RelativeEqualsLocation, aliasImport);
			CallAccept(aliasImport.AliasedTypeName);
		}

		void ISyntaxTreeVisitor.Visit(AttributeDeclaration attributeDeclaration)
		{
			CallAccept(attributeDeclaration.Attributes);
			AcceptComments(attributeDeclaration.Comments);
		}

		void ISyntaxTreeVisitor.Visit(NamespaceDeclaration namespaceDeclaration)
		{
			Attributes(namespaceDeclaration);
			// Attributes and modifiers come first, then the keyword at its own offset.
			Key("Namespace", namespaceDeclaration.RelativeNamespaceLocation, namespaceDeclaration);
			CallAccept(namespaceDeclaration.Name);
			AcceptComments(namespaceDeclaration.Comments);
			CallAccept(namespaceDeclaration.Declarations);
			// End Namespace starts its own line, like a statement.
			BlockPart(namespaceDeclaration.EndDeclaration);
		}

		void ISyntaxTreeVisitor.Visit(ModuleDeclaration moduleDeclaration)
		{
			// Modules take no type parameters.
			VisitBlock(moduleDeclaration, "Module", null);
		}

		void ISyntaxTreeVisitor.Visit(ClassDeclaration classDeclaration)
		{
			VisitBlock(classDeclaration, "Class", classDeclaration.TypeParameters);
		}

		void ISyntaxTreeVisitor.Visit(StructureDeclaration structureDeclaration)
		{
			VisitBlock(structureDeclaration, "Structure", structureDeclaration.TypeParameters);
		}

		void ISyntaxTreeVisitor.Visit(InterfaceDeclaration interfaceDeclaration)
		{
			VisitBlock(interfaceDeclaration, "Interface", interfaceDeclaration.TypeParameters);
		}

		/// <summary>
		/// Shared by Module, Class, Structure and Interface: attributes and modifiers, keyword,
		/// name, Of list, comments, then the body and End.
		/// </summary>
		void VisitBlock(BlockDeclaration block, string keyword, TypeParameterCollection typeParameters)
		{
			Attributes(block);
			Key(keyword, block.RelativeKeywordLocation, block);
			CallAccept(block.Name);
			CallAccept(typeParameters);
			AcceptComments(block.Comments);
			CallAccept(block.Declarations);
			BlockPart(block.EndDeclaration);
		}

		void ISyntaxTreeVisitor.Visit(EnumDeclaration enumDeclaration)
		{
			Attributes(enumDeclaration);
			Key("Enum", enumDeclaration.RelativeKeywordLocation, enumDeclaration);
			CallAccept(enumDeclaration.Name);
			// The underlying type is written only when the source gives one.
			As(enumDeclaration.ElementType, enumDeclaration.RelativeAsLocation, enumDeclaration);
			AcceptComments(enumDeclaration.Comments);
			CallAccept(enumDeclaration.Declarations);
			BlockPart(enumDeclaration.EndDeclaration);
		}

		void ISyntaxTreeVisitor.Visit(EnumValueDeclaration enumValueDeclaration)
		{
			Attributes(enumValueDeclaration);
			CallAccept(enumValueDeclaration.Name);
			if (enumValueDeclaration.Expression != null)
				Sym("=", enumValueDeclaration.RelativeEqualsLocation, enumValueDeclaration);
			CallAccept(enumValueDeclaration.Expression);
			AcceptComments(enumValueDeclaration.Comments);
		}

		void ISyntaxTreeVisitor.Visit(InheritsDeclaration inheritsDeclaration)
		{
			Key("Inherits", inheritsDeclaration.RelativeLocation, inheritsDeclaration);
			CallAccept(inheritsDeclaration.InheritedTypes);
			AcceptComments(inheritsDeclaration.Comments);
		}

		void ISyntaxTreeVisitor.Visit(ImplementsDeclaration implementsDeclaration)
		{
			Key("Implements", implementsDeclaration.RelativeLocation, implementsDeclaration);
			CallAccept(implementsDeclaration.ImplementedTypes);
			AcceptComments(implementsDeclaration.Comments);
		}

		void ISyntaxTreeVisitor.Visit(DelegateSubDeclaration delegateSubDeclaration)
		{
			VisitDelegate(delegateSubDeclaration, "Sub");
		}

		void ISyntaxTreeVisitor.Visit(DelegateFunctionDeclaration delegateFunctionDeclaration)
		{
			VisitDelegate(delegateFunctionDeclaration, "Function");
		}

		void VisitDelegate(DelegateDeclaration delegateDeclaration, string subOrFunction)
		{
			// Delegate and then Sub or Function, each at its own recorded offset.
			Attributes(delegateDeclaration);
			Key("Delegate", delegateDeclaration.RelativeKeywordLocation, delegateDeclaration);
			Key(subOrFunction, delegateDeclaration.RelativeSubOrFunctionLocation, delegateDeclaration);
			CallAccept(delegateDeclaration.Name);
			CallAccept(delegateDeclaration.TypeParameters);
			CallAccept(delegateDeclaration.Parameters);
			As(delegateDeclaration.ResultType, delegateDeclaration.RelativeAsLocation, delegateDeclaration, delegateDeclaration.ResultTypeAttributes);
			AcceptComments(delegateDeclaration.Comments);
		}

		void ISyntaxTreeVisitor.Visit(SubDeclaration subDeclaration)
		{
			VisitMethod(subDeclaration, "Sub");
		}

		void ISyntaxTreeVisitor.Visit(FunctionDeclaration functionDeclaration)
		{
			VisitMethod(functionDeclaration, "Function");
		}

		void ISyntaxTreeVisitor.Visit(ConstructorDeclaration constructorDeclaration)
		{
			VisitMethod(constructorDeclaration, "Sub");
		}

		void VisitMethod(MethodDeclaration method, string keyword)
		{
			// The number of characters written before the attributes, used below to tell whether
			// attributes or modifiers came before the keyword.
			int chars = _chars;
			Attributes(method);
			var keywordLocation = method.RelativeKeywordLocation;
			// Without a name node, New is placed one space after Sub.
			var nameLocation = method.Name == null ? new Location(1, 0, 1) : method.Name.RelativeLocation;
			// LocationRelativator records no Sub for a constructor: the name's gap then spans "Sub"
			// (4 columns with its space). With nothing before Sub, the node's own offset places it.
			if (method is ConstructorDeclaration && (nameLocation.Line > 0 || nameLocation.Column >= 4))
			{
				// leading means Attributes wrote nothing, so Sub is the declaration's first word.
				bool leading = chars == _chars;
				// Traced: with modifiers written and a same-line name gap of 5, Sub goes one space
				// after them and New 5 - 4 = 1 after Sub. With nothing before, Sub takes the
				// method's own offset and New gets the gap less 3, so 4 gives 1. When the name is
				// on a later line, Sub goes to that line at the name's column less 4, and New
				// follows one space after it.
				keywordLocation = nameLocation.Line > 0 ? new Location(1, nameLocation.Line, nameLocation.Column - 4)
					: leading ? method.RelativeLocation : new Location(1, 0, 1);
				// A gap under 4 on the same line skips this branch, and the recorded offsets are
				// used as they are.
				nameLocation = new Location(1, 0, nameLocation.Line > 0 ? 1 : nameLocation.Column - (leading ? 3 : 4));
			}
			Key(keyword, keywordLocation, method);
			if (method is ConstructorDeclaration)
				Word("New", nameLocation, (Tree)method.Name ?? method, WordType.KeyWord, method.Name);
			else
				CallAccept(method.Name);
			CallAccept(method.TypeParameters);
			CallAccept(method.Parameters);
			As(method.ResultType, method.RelativeAsLocation, method, method.ResultTypeAttributes);
			Implements(method.ImplementsList);
			// Handles is placed by its list's own offset.
			if (method.HandlesList != null)
			{
				Key("Handles", method.HandlesList.RelativeLocation, method.HandlesList);
				CallAccept(method.HandlesList);
			}
			AcceptComments(method.Comments);
			CallAccept(method.Statements);
			BlockPart(method.EndDeclaration);
		}

		void ISyntaxTreeVisitor.Visit(OperatorDeclaration operatorDeclaration)
		{
			Attributes(operatorDeclaration);
			Key("Operator", operatorDeclaration.RelativeKeywordLocation, operatorDeclaration);
			var token = operatorDeclaration.OperatorToken;
			// CType, IsTrue and IsFalse have no token type of their own: the name gives them.
			bool named = token == null || token.Type == TokenType.None || token.Type == TokenType.LexicalError;
			// Token operators are spelled by TokenText; named ones by their name, or empty when
			// there is none.
			string text = named ? operatorDeclaration.Name?.Name ?? "" : TokenText(token.Type);
			// Text that starts with a letter, such as CType or Not, is written as a keyword. The
			// excess is the text's width less the token spelling's width, which is 0 for a token
			// operator.
			Word(text, token?.RelativeLocation ?? operatorDeclaration.Name?.RelativeLocation ?? new Location(), operatorDeclaration,
				text.Length > 0 && char.IsLetter(text[0]) ? WordType.KeyWord : WordType.Normal, null, token == null ? 0 : Excess(text, TokenText(token.Type).Length));
			CallAccept(operatorDeclaration.Parameters);
			As(operatorDeclaration.ResultType, operatorDeclaration.RelativeAsLocation, operatorDeclaration, operatorDeclaration.ResultTypeAttributes);
			AcceptComments(operatorDeclaration.Comments);
			CallAccept(operatorDeclaration.Statements);
			BlockPart(operatorDeclaration.EndDeclaration);
		}

		void ISyntaxTreeVisitor.Visit(PropertyDeclaration propertyDeclaration)
		{
			Attributes(propertyDeclaration);
			Key("Property", propertyDeclaration.RelativeKeywordLocation, propertyDeclaration);
			CallAccept(propertyDeclaration.Name);
			CallAccept(propertyDeclaration.Parameters);
			As(propertyDeclaration.ResultType, propertyDeclaration.RelativeAsLocation, propertyDeclaration, propertyDeclaration.ResultTypeAttributes);
			// LocationRelativator does not step over this Implements: the first name's gap includes it.
			Implements(propertyDeclaration.ImplementsList, 10);
			AcceptComments(propertyDeclaration.Comments);
			CallAccept(propertyDeclaration.Accessors);
			BlockPart(propertyDeclaration.EndDeclaration);
		}

		void ISyntaxTreeVisitor.Visit(GetAccessorDeclaration getAccessorDeclaration)
		{
			Attributes(getAccessorDeclaration);
			Key("Get", getAccessorDeclaration.RelativeGetLocation, getAccessorDeclaration);
			AcceptComments(getAccessorDeclaration.Comments);
			CallAccept(getAccessorDeclaration.Statements);
			BlockPart(getAccessorDeclaration.EndDeclaration);
		}

		void ISyntaxTreeVisitor.Visit(SetAccessorDeclaration setAccessorDeclaration)
		{
			Attributes(setAccessorDeclaration);
			Key("Set", setAccessorDeclaration.RelativeSetLocation, setAccessorDeclaration);
			CallAccept(setAccessorDeclaration.Parameters);
			AcceptComments(setAccessorDeclaration.Comments);
			CallAccept(setAccessorDeclaration.Statements);
			BlockPart(setAccessorDeclaration.EndDeclaration);
		}

		void ISyntaxTreeVisitor.Visit(AddHandlerAccessorDeclaration addHandlerAccessorDeclaration)
		{
			VisitEventAccessor(addHandlerAccessorDeclaration, "AddHandler");
		}

		void ISyntaxTreeVisitor.Visit(RemoveHandlerAccessorDeclaration removeHandlerAccessorDeclaration)
		{
			VisitEventAccessor(removeHandlerAccessorDeclaration, "RemoveHandler");
		}

		void ISyntaxTreeVisitor.Visit(RaiseEventAccessorDeclaration raiseEventAccessorDeclaration)
		{
			VisitEventAccessor(raiseEventAccessorDeclaration, "RaiseEvent");
		}

		void VisitEventAccessor(EventAccessorDeclaration accessor, string keyword)
		{
			Attributes(accessor);
			Key(keyword, accessor.RelativeLocation, accessor);
			CallAccept(accessor.Parameters);
			AcceptComments(accessor.Comments);
			CallAccept(accessor.Statements);
			BlockPart(accessor.EndStatement);
		}

		void ISyntaxTreeVisitor.Visit(EventDeclaration eventDeclaration)
		{
			Attributes(eventDeclaration);
			Key("Event", eventDeclaration.RelativeKeywordLocation, eventDeclaration);
			CallAccept(eventDeclaration.Name);
			CallAccept(eventDeclaration.Parameters);
			As(eventDeclaration.ResultType, eventDeclaration.RelativeAsLocation, eventDeclaration, eventDeclaration.ResultTypeAttributes);
			// 10 is the width of "Implements", taken off the first name's gap as for properties.
			Implements(eventDeclaration.ImplementsList, 10);
			AcceptComments(eventDeclaration.Comments);
		}

		void ISyntaxTreeVisitor.Visit(CustomEventDeclaration customEventDeclaration)
		{
			Attributes(customEventDeclaration);
			// Custom precedes Event, each at its own offset.
			Key("Custom", customEventDeclaration.RelativeCustomLocation, customEventDeclaration);
			Key("Event", customEventDeclaration.RelativeKeywordLocation, customEventDeclaration);
			CallAccept(customEventDeclaration.Name);
			As(customEventDeclaration.ResultType, customEventDeclaration.RelativeAsLocation, customEventDeclaration);
			Implements(customEventDeclaration.ImplementsList, 10);
			AcceptComments(customEventDeclaration.Comments);
			CallAccept(customEventDeclaration.Accessors);
			BlockPart(customEventDeclaration.EndDeclaration);
		}

		void ISyntaxTreeVisitor.Visit(ExternalSubDeclaration externalSubDeclaration)
		{
			VisitExternal(externalSubDeclaration, "Sub");
		}

		void ISyntaxTreeVisitor.Visit(ExternalFunctionDeclaration externalFunctionDeclaration)
		{
			VisitExternal(externalFunctionDeclaration, "Function");
		}

		void VisitExternal(ExternalDeclaration external, string subOrFunction)
		{
			Attributes(external);
			Key("Declare", external.RelativeKeywordLocation, external);
			// Any other Charset value writes no charset keyword.
			switch (external.Charset)
			{
				case Charset.Ansi: Key("Ansi", external.RelativeCharsetLocation, external); break;
				case Charset.Unicode: Key("Unicode", external.RelativeCharsetLocation, external); break;
				case Charset.Auto: Key("Auto", external.RelativeCharsetLocation, external); break;
			}
			Key(subOrFunction, external.RelativeSubOrFunctionLocation, external);
			CallAccept(external.Name);
			// Lib and Alias are written only with their literals.
			if (external.LibLiteral != null)
				Key("Lib", external.RelativeLibLocation, external);
			CallAccept(external.LibLiteral);
			if (external.AliasLiteral != null)
				Key("Alias", external.RelativeAliasLocation, external);
			CallAccept(external.AliasLiteral);
			CallAccept(external.Parameters);
			As(external.ResultType, external.RelativeAsLocation, external, external.ResultTypeAttributes);
			AcceptComments(external.Comments);
		}

		void ISyntaxTreeVisitor.Visit(VariableListDeclaration variableListDeclaration)
		{
			Attributes(variableListDeclaration);
			CallAccept(variableListDeclaration.VariableDeclarators);
			AcceptComments(variableListDeclaration.Comments);
		}

		void ISyntaxTreeVisitor.Visit(EndBlockDeclaration endBlockDeclaration)
		{
			// A region end is written "#End Region"; any other end is End plus the block type's
			// enum name, as in End Class.
			Key(endBlockDeclaration.EndType == BlockType.Region ? "#End" : "End", endBlockDeclaration.RelativeLocation, endBlockDeclaration);
			Key(endBlockDeclaration.EndType.ToString(), endBlockDeclaration.RelativeEndArgumentLocation, endBlockDeclaration);
			AcceptComments(endBlockDeclaration.Comments);
		}

		void ISyntaxTreeVisitor.Visit(EmptyDeclaration emptyDeclaration)
		{
			AcceptComments(emptyDeclaration.Comments);
		}

		void ISyntaxTreeVisitor.Visit(RegionStatement regionStatement)
		{
			// One word: RelativeRegionLocation (TreePrettyMaker's space) is not used.
			Key("#Region", regionStatement.RelativeLocation, regionStatement);
			// The description follows #Region on the same line.
			CallAccept(regionStatement.Description);
			AcceptComments(regionStatement.Comments);
			CallAccept(regionStatement.Declarations);
			BlockPart(regionStatement.EndDeclaration);
		}

		void ISyntaxTreeVisitor.Visit(CCIfBlockDeclaration ccIfBlockDeclaration)
		{
			// Then is written only when the source had it, which the valid location shows.
			VisitCCCondition("#If", ccIfBlockDeclaration, ccIfBlockDeclaration.Expression, ccIfBlockDeclaration.ThenLocation, ccIfBlockDeclaration.RelativeThenLocation, ccIfBlockDeclaration.Comments);
			CallAccept(ccIfBlockDeclaration.Declarations);
			CallAccept(ccIfBlockDeclaration.ElseIfBlockDeclarations);
			CallAccept(ccIfBlockDeclaration.ElseBlockDeclaration);
			var end = ccIfBlockDeclaration.EndDeclaration;
			// Without a parsed end, nothing follows the last branch.
			if (end == null)
				return;
			VisitCCEnd(end, end.RelativeLocation, end.RelativeEndArgumentLocation, end.EndType);
			AcceptComments(end.Comments);
		}

		void ISyntaxTreeVisitor.Visit(CCIfBlockStatement ccIfBlockStatement)
		{
			VisitCCCondition("#If", ccIfBlockStatement, ccIfBlockStatement.Expression, ccIfBlockStatement.ThenLocation, ccIfBlockStatement.RelativeThenLocation, ccIfBlockStatement.Comments);
			CallAccept(ccIfBlockStatement.Statements);
			CallAccept(ccIfBlockStatement.ElseIfBlockStatements);
			CallAccept(ccIfBlockStatement.ElseBlockStatement);
			var end = ccIfBlockStatement.EndStatement;
			if (end == null)
				return;
			VisitCCEnd(end, end.RelativeLocation, end.RelativeEndArgumentLocation, end.EndType);
			AcceptComments(end.Comments);
		}

		void VisitCCCondition(string keyword, Tree node, Expression expression, Location thenLocation, Location relativeThenLocation, IList<Comment> comments)
		{
			Key(keyword, node.RelativeLocation, node);
			CallAccept(expression);
			if (thenLocation.IsValid)
				Key("Then", relativeThenLocation, node);
			AcceptComments(comments);
		}

		void VisitCCEnd(Tree end, Location endLocation, Location argumentLocation, BlockType endType)
		{
			// #End starts a line like a statement, and a None type is written as "#End If".
			Boundary();
			Key("#End", endLocation, end);
			Key(endType == BlockType.None ? "If" : endType.ToString(), argumentLocation, end);
		}

		void ISyntaxTreeVisitor.Visit(CCElseIfBlockDeclaration ccElseIfBlockDeclaration)
		{
			BlockPart(ccElseIfBlockDeclaration.ElseIfStatement);
			AcceptComments(ccElseIfBlockDeclaration.Comments);
			CallAccept(ccElseIfBlockDeclaration.Declarations);
		}

		void ISyntaxTreeVisitor.Visit(CCElseIfDeclaration ccElseIfDeclaration)
		{
			VisitCCCondition("#ElseIf", ccElseIfDeclaration, ccElseIfDeclaration.Expression, ccElseIfDeclaration.ThenLocation, ccElseIfDeclaration.RelativeThenLocation, ccElseIfDeclaration.Comments);
		}

		void ISyntaxTreeVisitor.Visit(CCElseBlockDeclaration ccElseBlockDeclaration)
		{
			BlockPart(ccElseBlockDeclaration.ElseDeclaration);
			AcceptComments(ccElseBlockDeclaration.Comments);
			CallAccept(ccElseBlockDeclaration.Declarations);
		}

		void ISyntaxTreeVisitor.Visit(CCElseDeclaration ccElseDeclaration)
		{
			Key("#Else", ccElseDeclaration.RelativeLocation, ccElseDeclaration);
			AcceptComments(ccElseDeclaration.Comments);
		}

		void ISyntaxTreeVisitor.Visit(CCConstantDeclaration ccConstantDeclaration)
		{
			VisitCCConstant(ccConstantDeclaration, ccConstantDeclaration.RelativeLocation);
		}

		/// <summary>"#Const Name = Expression", the "#Const" placed by rel.</summary>
		void VisitCCConstant(CCConstantDeclaration constant, Location rel)
		{
			// #Const is placed by the offset given, then Name, = and the expression.
			Key("#Const", rel, constant);
			CallAccept(constant.Name);
			Sym("=", constant.RelativeEqualsTokenLocation, constant);
			CallAccept(constant.Expression);
			AcceptComments(constant.Comments);
		}

		void ISyntaxTreeVisitor.Visit(CCConstantDeclarationStatement ccConstantDeclarationStatement)
		{
			// The statement's offset places "#Const"; the inner declaration's own one is LocationRelativator's -1.
			if (ccConstantDeclarationStatement.ConstantDeclaration != null)
				VisitCCConstant(ccConstantDeclarationStatement.ConstantDeclaration, ccConstantDeclarationStatement.RelativeLocation);
			AcceptComments(ccConstantDeclarationStatement.Comments);
		}

		void ISyntaxTreeVisitor.Visit(CCElseIfBlockStatement ccElseIfBlockStatement)
		{
			BlockPart(ccElseIfBlockStatement.ElseIfStatement);
			AcceptComments(ccElseIfBlockStatement.Comments);
			CallAccept(ccElseIfBlockStatement.Statements);
		}

		void ISyntaxTreeVisitor.Visit(CCElseIfStatement ccElseIfStatement)
		{
			VisitCCCondition("#ElseIf", ccElseIfStatement, ccElseIfStatement.Expression, ccElseIfStatement.ThenLocation, ccElseIfStatement.RelativeThenLocation, ccElseIfStatement.Comments);
		}

		void ISyntaxTreeVisitor.Visit(CCElseBlockStatement ccElseBlockStatement)
		{
			BlockPart(ccElseBlockStatement.ElseStatement);
			AcceptComments(ccElseBlockStatement.Comments);
			CallAccept(ccElseBlockStatement.Statements);
		}

		void ISyntaxTreeVisitor.Visit(CCElseStatement ccElseStatement)
		{
			Key("#Else", ccElseStatement.RelativeLocation, ccElseStatement);
			AcceptComments(ccElseStatement.Comments);
		}

		#endregion

		#region Statements

		void ISyntaxTreeVisitor.Visit(EmptyStatement emptyStatement)
		{
			AcceptComments(emptyStatement.Comments);
		}

		void ISyntaxTreeVisitor.Visit(LocalDeclarationStatement localDeclarationStatement)
		{
			// Dim, Const or Static come from the modifier list; no keyword is written here.
			CallAccept(localDeclarationStatement.Modifiers);
			CallAccept(localDeclarationStatement.VariableDeclarators);
			AcceptComments(localDeclarationStatement.Comments);
		}

		void ISyntaxTreeVisitor.Visit(AssignmentStatement assignmentStatement)
		{
			CallAccept(assignmentStatement.TargetExpression);
			Sym("=", assignmentStatement.RelativeOperatorLocation, assignmentStatement);
			CallAccept(assignmentStatement.SourceExpression);
			AcceptComments(assignmentStatement.Comments);
		}

		void ISyntaxTreeVisitor.Visit(CompoundAssignmentStatement compoundAssignmentStatement)
		{
			CallAccept(compoundAssignmentStatement.TargetExpression);
			// The operator's text plus "=": Concatenate gives "&=" and ShiftLeft gives "<<=".
			Sym(OperatorText(compoundAssignmentStatement.CompoundOperator) + "=", compoundAssignmentStatement.RelativeOperatorLocation, compoundAssignmentStatement);
			CallAccept(compoundAssignmentStatement.SourceExpression);
			AcceptComments(compoundAssignmentStatement.Comments);
		}

		void ISyntaxTreeVisitor.Visit(MidAssignmentStatement midAssignmentStatement)
		{
			// Mid$ is written when the source used the type-character form.
			Key(midAssignmentStatement.HasTypeCharacter ? "Mid$" : "Mid", midAssignmentStatement.RelativeLocation, midAssignmentStatement);
			Sym("(", midAssignmentStatement.RelativeLeftParenthesisLocation, midAssignmentStatement);
			CallAccept(midAssignmentStatement.TargetExpression);
			Sym(",", midAssignmentStatement.RelativeStartCommaLocation, midAssignmentStatement);
			CallAccept(midAssignmentStatement.StartExpression);
			// The length argument and its comma are optional.
			if (midAssignmentStatement.LengthExpression != null)
			{
				Sym(",", midAssignmentStatement.RelativeLengthCommaLocation, midAssignmentStatement);
				CallAccept(midAssignmentStatement.LengthExpression);
			}
			Sym(")", midAssignmentStatement.RelativeRightParenthesisLocation, midAssignmentStatement);
			Sym("=", midAssignmentStatement.RelativeOperatorLocation, midAssignmentStatement);
			CallAccept(midAssignmentStatement.SourceExpression);
			AcceptComments(midAssignmentStatement.Comments);
		}

		void ISyntaxTreeVisitor.Visit(CallStatement callStatement)
		{
			// Call is written only when the source had it.
			if (callStatement.CallLocation.IsValid)
				Key("Call", callStatement.RelativeCallLocation, callStatement);
			// The target is remembered before it is visited, so CallAccept makes its words hover
			// to this call statement.
			_callTarget = callStatement.TargetExpression;
			_call = callStatement;
			CallAccept(callStatement.TargetExpression);
			CallAccept(callStatement.Arguments);
			AcceptComments(callStatement.Comments);
		}

		void ISyntaxTreeVisitor.Visit(ReturnStatement returnStatement)
		{
			VisitKeywordStatement(returnStatement, "Return", returnStatement.Expression);
		}

		void ISyntaxTreeVisitor.Visit(ThrowStatement throwStatement)
		{
			VisitKeywordStatement(throwStatement, "Throw", throwStatement.Expression);
		}

		void ISyntaxTreeVisitor.Visit(ErrorStatement errorStatement)
		{
			VisitKeywordStatement(errorStatement, "Error", errorStatement.Expression);
		}

		void ISyntaxTreeVisitor.Visit(EraseStatement eraseStatement)
		{
			VisitKeywordStatement(eraseStatement, "Erase", eraseStatement.Variables);
		}

		void ISyntaxTreeVisitor.Visit(StopStatement stopStatement)
		{
			VisitKeywordStatement(stopStatement, "Stop", null);
		}

		void ISyntaxTreeVisitor.Visit(GotoStatement gotoStatement)
		{
			VisitKeywordStatement(gotoStatement, "GoTo", gotoStatement.Name);
		}

		void ISyntaxTreeVisitor.Visit(EndStatement endStatement)
		{
			VisitKeywordStatement(endStatement, "End", null);
		}

		void VisitKeywordStatement(Statement statement, string keyword, Tree operand)
		{
			// Shared by statements that are a keyword and at most one operand; Stop and End pass
			// none.
			Key(keyword, statement.RelativeLocation, statement);
			CallAccept(operand);
			AcceptComments(statement.Comments);
		}

		void ISyntaxTreeVisitor.Visit(RaiseEventStatement raiseEventStatement)
		{
			Key("RaiseEvent", raiseEventStatement.RelativeLocation, raiseEventStatement);
			CallAccept(raiseEventStatement.Name);
			CallAccept(raiseEventStatement.Arguments);
			AcceptComments(raiseEventStatement.Comments);
		}

		void ISyntaxTreeVisitor.Visit(LabelStatement labelStatement)
		{
			CallAccept(labelStatement.Name);
			// The label's colon is an ordinary symbol, not a queued separator, so it is kept even
			// before a line break.
			Sym(":", labelStatement.RelativeColonLocation, labelStatement);
			AcceptComments(labelStatement.Comments);
		}

		void ISyntaxTreeVisitor.Visit(ResumeStatement resumeStatement)
		{
			Key("Resume", resumeStatement.RelativeLocation, resumeStatement);
			// Written as Resume alone, Resume Next, or Resume followed by a label.
			if (resumeStatement.ResumeType == ResumeType.Next)
				Key("Next", resumeStatement.RelativeNextLocation, resumeStatement);
			else if (resumeStatement.ResumeType == ResumeType.WithLabel)
				CallAccept(resumeStatement.Name);
			AcceptComments(resumeStatement.Comments);
		}

		void ISyntaxTreeVisitor.Visit(OnErrorStatement onErrorStatement)
		{
			Key("On", onErrorStatement.RelativeLocation, onErrorStatement);
			Key("Error", onErrorStatement.RelativeErrorLocation, onErrorStatement);
			switch (onErrorStatement.OnErrorType)
			{
				case OnErrorType.ResumeNext:
					Key("Resume", onErrorStatement.RelativeResumeOrGoToLocation, onErrorStatement);
					Key("Next", onErrorStatement.RelativeNextOrZeroOrMinusLocation, onErrorStatement);
					break;
				case OnErrorType.WithLabel:
					Key("GoTo", onErrorStatement.RelativeResumeOrGoToLocation, onErrorStatement);
					CallAccept(onErrorStatement.Name);
					break;
				default:
					Key("GoTo", onErrorStatement.RelativeResumeOrGoToLocation, onErrorStatement);
					// The remaining forms are GoTo 0 and GoTo -1, with -1 written as one word.
					Sym(onErrorStatement.OnErrorType == OnErrorType.GoToMinus1 ? "-1" : "0", onErrorStatement.RelativeNextOrZeroOrMinusLocation, onErrorStatement);
					break;
			}
			AcceptComments(onErrorStatement.Comments);
		}

		void ISyntaxTreeVisitor.Visit(AddHandlerStatement addHandlerStatement)
		{
			VisitHandlerStatement(addHandlerStatement, "AddHandler");
		}

		void ISyntaxTreeVisitor.Visit(RemoveHandlerStatement removeHandlerStatement)
		{
			VisitHandlerStatement(removeHandlerStatement, "RemoveHandler");
		}

		void VisitHandlerStatement(HandlerStatement handlerStatement, string keyword)
		{
			Key(keyword, handlerStatement.RelativeLocation, handlerStatement);
			CallAccept(handlerStatement.Name);
			Sym(",", handlerStatement.RelativeCommaLocation, handlerStatement);
			CallAccept(handlerStatement.DelegateExpression);
			AcceptComments(handlerStatement.Comments);
		}

		void ISyntaxTreeVisitor.Visit(ReDimStatement reDimStatement)
		{
			Key("ReDim", reDimStatement.RelativeLocation, reDimStatement);
			// Preserve is written only when the source had it.
			if (reDimStatement.PreserveLocation.IsValid)
				Key("Preserve", reDimStatement.RelativePreserveLocation, reDimStatement);
			CallAccept(reDimStatement.Variables);
			AcceptComments(reDimStatement.Comments);
		}

		void ISyntaxTreeVisitor.Visit(ExitStatement exitStatement)
		{
			Key("Exit", exitStatement.RelativeLocation, exitStatement);
			// The second word is the exit kind's enum name, as in Exit For.
			Key(exitStatement.ExitType.ToString(), exitStatement.RelativeExitArgumentLocation, exitStatement);
			AcceptComments(exitStatement.Comments);
		}

		void ISyntaxTreeVisitor.Visit(ContinueStatement continueStatement)
		{
			Key("Continue", continueStatement.RelativeLocation, continueStatement);
			Key(continueStatement.ContinueType.ToString(), continueStatement.RelativeContinueArgumentLocation, continueStatement);
			AcceptComments(continueStatement.Comments);
		}

		void ISyntaxTreeVisitor.Visit(EndBlockStatement endBlockStatement)
		{
			Key("End", endBlockStatement.RelativeLocation, endBlockStatement);
			Key(endBlockStatement.EndType.ToString(), endBlockStatement.RelativeEndArgumentLocation, endBlockStatement);
			AcceptComments(endBlockStatement.Comments);
		}

		void ISyntaxTreeVisitor.Visit(IfBlockStatement ifBlockStatement)
		{
			Key("If", ifBlockStatement.RelativeLocation, ifBlockStatement);
			CallAccept(ifBlockStatement.Expression);
			Key("Then", ifBlockStatement.RelativeThenLocation, ifBlockStatement);
			AcceptComments(ifBlockStatement.Comments);
			CallAccept(ifBlockStatement.Statements);
			CallAccept(ifBlockStatement.ElseIfBlockStatements);
			CallAccept(ifBlockStatement.ElseBlockStatement);
			BlockPart(ifBlockStatement.EndStatement);
		}

		void ISyntaxTreeVisitor.Visit(ElseIfBlockStatement elseIfBlockStatement)
		{
			BlockPart(elseIfBlockStatement.ElseIfStatement);
			AcceptComments(elseIfBlockStatement.Comments);
			CallAccept(elseIfBlockStatement.Statements);
		}

		void ISyntaxTreeVisitor.Visit(ElseIfStatement elseIfStatement)
		{
			Key("ElseIf", elseIfStatement.RelativeLocation, elseIfStatement);
			CallAccept(elseIfStatement.Expression);
			Key("Then", elseIfStatement.RelativeThenLocation, elseIfStatement);
			AcceptComments(elseIfStatement.Comments);
		}

		void ISyntaxTreeVisitor.Visit(ElseBlockStatement elseBlockStatement)
		{
			BlockPart(elseBlockStatement.ElseStatement);
			AcceptComments(elseBlockStatement.Comments);
			CallAccept(elseBlockStatement.Statements);
		}

		void ISyntaxTreeVisitor.Visit(ElseStatement elseStatement)
		{
			Key("Else", elseStatement.RelativeLocation, elseStatement);
			AcceptComments(elseStatement.Comments);
		}

		void ISyntaxTreeVisitor.Visit(LineIfStatement lineIfStatement)
		{
			Key("If", lineIfStatement.RelativeLocation, lineIfStatement);
			CallAccept(lineIfStatement.Expression);
			Key("Then", lineIfStatement.RelativeThenLocation, lineIfStatement);
			// Raised for both branches, so Boundary does nothing and Whitespace keeps everything
			// on one line; nested single-line Ifs keep it raised until the outermost one ends.
			_lineIf++;
			CallAccept(lineIfStatement.IfStatements);
			// Else is written when the source had it or when there are else statements.
			if (lineIfStatement.ElseLocation.IsValid || lineIfStatement.ElseStatements != null && lineIfStatement.ElseStatements.Count > 0)
				Key("Else", lineIfStatement.RelativeElseLocation, lineIfStatement);
			CallAccept(lineIfStatement.ElseStatements);
			// Lowered before the comments, so a word after them can start a new line.
			_lineIf--;
			AcceptComments(lineIfStatement.Comments);
		}

		void ISyntaxTreeVisitor.Visit(SelectBlockStatement selectStatement)
		{
			Key("Select", selectStatement.RelativeLocation, selectStatement);
			Key("Case", selectStatement.RelativeCaseLocation, selectStatement);
			CallAccept(selectStatement.Expression);
			AcceptComments(selectStatement.Comments);
			// Statements between Select and the first Case come before the case blocks.
			CallAccept(selectStatement.Statements);
			CallAccept(selectStatement.CaseBlockStatements);
			// Case Else and End Select each start their own line.
			BlockPart(selectStatement.CaseElseBlockStatement);
			BlockPart(selectStatement.EndStatement);
		}

		void ISyntaxTreeVisitor.Visit(CaseBlockStatement caseBlockStatement)
		{
			// "Case" is placed by the block: the case statement shares its offset.
			Key("Case", caseBlockStatement.RelativeLocation, caseBlockStatement);
			CallAccept(caseBlockStatement.CaseStatement);
			AcceptComments(caseBlockStatement.Comments);
			CallAccept(caseBlockStatement.Statements);
		}

		void ISyntaxTreeVisitor.Visit(CaseStatement caseStatement)
		{
			// Only the clauses; "Case" itself was written by the block.
			CallAccept(caseStatement.CaseClauses);
			AcceptComments(caseStatement.Comments);
		}

		void ISyntaxTreeVisitor.Visit(CaseElseBlockStatement caseElseBlockStatement)
		{
			Key("Case", caseElseBlockStatement.RelativeLocation, caseElseBlockStatement);
			CallAccept(caseElseBlockStatement.CaseElseStatement);
			AcceptComments(caseElseBlockStatement.Comments);
			CallAccept(caseElseBlockStatement.Statements);
		}

		void ISyntaxTreeVisitor.Visit(CaseElseStatement caseElseStatement)
		{
			Key("Else", caseElseStatement.RelativeElseLocation, caseElseStatement);
			AcceptComments(caseElseStatement.Comments);
		}

		void ISyntaxTreeVisitor.Visit(CaseClauseCollection caseClauseCollection)
		{
			SerializeCommaDelimitedList(caseClauseCollection);
		}

		void ISyntaxTreeVisitor.Visit(RangeCaseClause rangeCaseClause)
		{
			CallAccept(rangeCaseClause.RangeExpression);
		}

		void ISyntaxTreeVisitor.Visit(ComparisonCaseClause comparisonCaseClause)
		{
			// Is, then the comparison operator, as in Case Is >= 10.
			Key("Is", comparisonCaseClause.RelativeIsLocation, comparisonCaseClause);
			Sym(OperatorText(comparisonCaseClause.ComparisonOperator), comparisonCaseClause.RelativeOperatorLocation, comparisonCaseClause);
			CallAccept(comparisonCaseClause.Operand);
		}

		void ISyntaxTreeVisitor.Visit(WhileBlockStatement whileStatement)
		{
			VisitExpressionBlock(whileStatement, "While", whileStatement.EndStatement);
		}

		void ISyntaxTreeVisitor.Visit(WithBlockStatement withStatement)
		{
			VisitExpressionBlock(withStatement, "With", withStatement.EndStatement);
		}

		void ISyntaxTreeVisitor.Visit(SyncLockBlockStatement syncLockBlockStatement)
		{
			VisitExpressionBlock(syncLockBlockStatement, "SyncLock", syncLockBlockStatement.EndStatement);
		}

		void VisitExpressionBlock(ExpressionBlockStatement block, string keyword, Statement endStatement)
		{
			Key(keyword, block.RelativeLocation, block);
			CallAccept(block.Expression);
			AcceptComments(block.Comments);
			CallAccept(block.Statements);
			BlockPart(endStatement);
		}

		void ISyntaxTreeVisitor.Visit(UsingBlockStatement usingBlockStatement)
		{
			Key("Using", usingBlockStatement.RelativeLocation, usingBlockStatement);
			// Either the resource expression or the declared variables, never both.
			if (usingBlockStatement.Expression != null)
				CallAccept(usingBlockStatement.Expression);
			else
				CallAccept(usingBlockStatement.VariableDeclarators);
			AcceptComments(usingBlockStatement.Comments);
			CallAccept(usingBlockStatement.Statements);
			BlockPart(usingBlockStatement.EndStatement);
		}

		void ISyntaxTreeVisitor.Visit(TryBlockStatement tryBlockStatement)
		{
			Key("Try", tryBlockStatement.RelativeLocation, tryBlockStatement);
			AcceptComments(tryBlockStatement.Comments);
			CallAccept(tryBlockStatement.Statements);
			CallAccept(tryBlockStatement.CatchBlockStatements);
			// Finally and End Try each start their own line.
			BlockPart(tryBlockStatement.FinallyBlockStatement);
			BlockPart(tryBlockStatement.EndStatement);
		}

		void ISyntaxTreeVisitor.Visit(CatchBlockStatement catchBlockStatement)
		{
			CallAccept(catchBlockStatement.CatchStatement);
			AcceptComments(catchBlockStatement.Comments);
			CallAccept(catchBlockStatement.Statements);
		}

		void ISyntaxTreeVisitor.Visit(CatchStatement catchStatement)
		{
			Key("Catch", catchStatement.RelativeLocation, catchStatement);
			CallAccept(catchStatement.Name);
			As(catchStatement.ExceptionType, catchStatement.RelativeAsLocation, catchStatement);
			if (catchStatement.FilterExpression != null)
				Key("When", catchStatement.RelativeWhenLocation, catchStatement);
			CallAccept(catchStatement.FilterExpression);
			AcceptComments(catchStatement.Comments);
		}

		void ISyntaxTreeVisitor.Visit(FinallyBlockStatement finallyBlockStatement)
		{
			CallAccept(finallyBlockStatement.FinallyStatement);
			AcceptComments(finallyBlockStatement.Comments);
			CallAccept(finallyBlockStatement.Statements);
		}

		void ISyntaxTreeVisitor.Visit(FinallyStatement finallyStatement)
		{
			Key("Finally", finallyStatement.RelativeLocation, finallyStatement);
			AcceptComments(finallyStatement.Comments);
		}

		void ISyntaxTreeVisitor.Visit(DoBlockStatement doBlockStatement)
		{
			Key("Do", doBlockStatement.RelativeLocation, doBlockStatement);
			if (doBlockStatement.Expression != null)
			{
				// A test on Do is While or Until and is written only with its expression; the same
				// holds for Loop.
				Key(doBlockStatement.IsWhile ? "While" : "Until", doBlockStatement.RelativeWhileOrUntilLocation, doBlockStatement);
				CallAccept(doBlockStatement.Expression);
			}
			AcceptComments(doBlockStatement.Comments);
			CallAccept(doBlockStatement.Statements);
			BlockPart(doBlockStatement.EndStatement);
		}

		void ISyntaxTreeVisitor.Visit(LoopStatement loopStatement)
		{
			Key("Loop", loopStatement.RelativeLocation, loopStatement);
			if (loopStatement.Expression != null)
			{
				Key(loopStatement.IsWhile ? "While" : "Until", loopStatement.RelativeWhileOrUntilLocation, loopStatement);
				CallAccept(loopStatement.Expression);
			}
			AcceptComments(loopStatement.Comments);
		}

		void ISyntaxTreeVisitor.Visit(ForBlockStatement forBlockStatement)
		{
			Key("For", forBlockStatement.RelativeLocation, forBlockStatement);
			// Either an existing variable or a declared one, as in For i As Integer.
			if (forBlockStatement.ControlVariableDeclarator == null)
				CallAccept(forBlockStatement.ControlExpression);
			else
				CallAccept(forBlockStatement.ControlVariableDeclarator);
			Sym("=", forBlockStatement.RelativeEqualsLocation, forBlockStatement);
			CallAccept(forBlockStatement.LowerBoundExpression);
			Key("To", forBlockStatement.RelativeToLocation, forBlockStatement);
			CallAccept(forBlockStatement.UpperBoundExpression);
			if (forBlockStatement.StepExpression != null)
				Key("Step", forBlockStatement.RelativeStepLocation, forBlockStatement);
			CallAccept(forBlockStatement.StepExpression);
			AcceptComments(forBlockStatement.Comments);
			CallAccept(forBlockStatement.Statements);
			BlockPart(forBlockStatement.NextStatement);
		}

		void ISyntaxTreeVisitor.Visit(ForEachBlockStatement forEachBlockStatement)
		{
			Key("For", forEachBlockStatement.RelativeLocation, forEachBlockStatement);
			Key("Each", forEachBlockStatement.RelativeEachLocation, forEachBlockStatement);
			if (forEachBlockStatement.ControlVariableDeclarator == null)
				CallAccept(forEachBlockStatement.ControlExpression);
			else
				CallAccept(forEachBlockStatement.ControlVariableDeclarator);
			Key("In", forEachBlockStatement.RelativeInLocation, forEachBlockStatement);
			CallAccept(forEachBlockStatement.CollectionExpression);
			AcceptComments(forEachBlockStatement.Comments);
			CallAccept(forEachBlockStatement.Statements);
			BlockPart(forEachBlockStatement.NextStatement);
		}

		void ISyntaxTreeVisitor.Visit(NextStatement nextStatement)
		{
			Key("Next", nextStatement.RelativeLocation, nextStatement);
			CallAccept(nextStatement.Variables);
			AcceptComments(nextStatement.Comments);
		}

		#endregion

		#region Lists, names, types, parameters, arguments

		void ISyntaxTreeVisitor.Visit(VariableDeclaratorCollection variableDeclaratorCollection)
		{
			SerializeCommaDelimitedList(variableDeclaratorCollection);
		}

		void ISyntaxTreeVisitor.Visit(VariableDeclarator variableDeclarator)
		{
			CallAccept(variableDeclarator.VariableNames);
			if (variableDeclarator.VariableType != null)
			{
				Key("As", variableDeclarator.RelativeAsLocation, variableDeclarator);
				// New is written only when the source had As New; constructor arguments follow the
				// type.
				if (variableDeclarator.NewLocation.IsValid)
					Key("New", variableDeclarator.RelativeNewLocation, variableDeclarator);
				CallAccept(variableDeclarator.VariableType);
				CallAccept(variableDeclarator.Arguments);
			}
			if (variableDeclarator.Initializer != null)
			{
				Sym("=", variableDeclarator.RelativeEqualsLocation, variableDeclarator);
				CallAccept(variableDeclarator.Initializer);
			}
		}

		void ISyntaxTreeVisitor.Visit(VariableNameCollection variableNameCollection)
		{
			SerializeCommaDelimitedList(variableNameCollection);
		}

		void ISyntaxTreeVisitor.Visit(VariableName variableName)
		{
			CallAccept(variableName.Name);
			// Array bounds come straight after the name, as in a(10).
			CallAccept(variableName.ArrayType);
		}

		void ISyntaxTreeVisitor.Visit(NameCollection nameCollection)
		{
			SerializeCommaDelimitedList(nameCollection);
		}

		void ISyntaxTreeVisitor.Visit(TypeNameCollection typeNameCollection)
		{
			SerializeCommaDelimitedList(typeNameCollection);
		}

		void ISyntaxTreeVisitor.Visit(ExpressionCollection expressionCollection)
		{
			SerializeCommaDelimitedList(expressionCollection);
		}

		void ISyntaxTreeVisitor.Visit(SimpleName simpleName)
		{
			// Declared names hover to themselves, names of expressions and types to those.
			WriteName(simpleName, _resolvable is TypeName ? WordType.Type : WordType.Normal, _resolvable ?? simpleName, simpleName.RelativeLocation);
		}

		void ISyntaxTreeVisitor.Visit(SpecialName specialName)
		{
			// LocationRelativator measures Global as no width.
			switch (specialName.Type)
			{
				case TreeType.MyBase: Key("MyBase", specialName.RelativeLocation, specialName); break;
				case TreeType.MyClass: Key("MyClass", specialName.RelativeLocation, specialName); break;
				// 6 is the width of "Global", taken off the next gap.
				case TreeType.GlobalName: Key("Global", specialName.RelativeLocation, specialName, 6); break;
				default: Key("Me", specialName.RelativeLocation, specialName); break;
			}
		}

		void ISyntaxTreeVisitor.Visit(QualifiedName qualifiedName)
		{
			CallAccept(qualifiedName.Qualifier);
			// The dot attaches to a qualifier and the name attaches to the dot, giving
			// "System.IO"; without a qualifier the dot keeps its own gap.
			Sym(".", qualifiedName.RelativeDotLocation, qualifiedName, qualifiedName.Qualifier != null);
			WriteName(qualifiedName.Name, _resolvable is TypeName ? WordType.Type : WordType.Normal, _resolvable ?? qualifiedName.Name, qualifiedName.Name?.RelativeLocation ?? new Location(), true);
		}

		void ISyntaxTreeVisitor.Visit(ModifierCollection modifierCollection)
		{
			foreach (Modifier modifier in modifierCollection)
				CallAccept(modifier);
		}

		void ISyntaxTreeVisitor.Visit(Modifier modifier)
		{
			// Written as the modifier type's enum name, such as Public or ReadOnly.
			Key(modifier.ModifierType.ToString(), modifier.RelativeLocation, modifier);
		}

		void ISyntaxTreeVisitor.Visit(TypeParameterCollection typeParameterCollection)
		{
			SerializeOfList(typeParameterCollection, typeParameterCollection.RelativeOfLocation, typeParameterCollection.RelativeRightParenthesisLocation);
		}

		void ISyntaxTreeVisitor.Visit(TypeParameter typeParameter)
		{
			CallAccept(typeParameter.TypeName);
			// As is written only when there are constraints.
			if (typeParameter.TypeConstraints != null)
				Key("As", typeParameter.RelativeAsLocation, typeParameter);
			CallAccept(typeParameter.TypeConstraints);
		}

		void ISyntaxTreeVisitor.Visit(TypeConstraintCollection typeConstraintCollection)
		{
			// Braces are written when the source had them or when there are several constraints:
			// "As {Class, New}" but "As IComparable".
			SerializeBracketedList(typeConstraintCollection, typeConstraintCollection.RightBracketLocation.IsValid || typeConstraintCollection.Count > 1,
				"{", "}", typeConstraintCollection.RelativeRightBracketLocation);
		}

		void ISyntaxTreeVisitor.Visit(DefaultCtorTypeConstraint defaultCtorTypeConstraint)
		{
			Key("New", defaultCtorTypeConstraint.RelativeLocation, defaultCtorTypeConstraint);
		}

		void ISyntaxTreeVisitor.Visit(AncestorTypeConstraint ancestorTypeConstraint)
		{
			CallAccept(ancestorTypeConstraint.TypeName);
		}

		void ISyntaxTreeVisitor.Visit(TypeArgumentCollection typeArgumentCollection)
		{
			SerializeOfList(typeArgumentCollection, typeArgumentCollection.RelativeOfLocation, typeArgumentCollection.RelativeRightParenthesisLocation);
		}

		void ISyntaxTreeVisitor.Visit(NamedTypeName namedTypeName)
		{
			CallAccept(namedTypeName.Name);
		}

		void ISyntaxTreeVisitor.Visit(ConstructedTypeName constructedTypeName)
		{
			CallAccept(constructedTypeName.Name);
			CallAccept(constructedTypeName.TypeArguments);
		}

		void ISyntaxTreeVisitor.Visit(IntrinsicTypeName intrinsicTypeName)
		{
			Key(IntrinsicTypeName(intrinsicTypeName.IntrinsicType), intrinsicTypeName.RelativeLocation, intrinsicTypeName);
		}

		void ISyntaxTreeVisitor.Visit(ArrayTypeName arrayTypeName)
		{
			// The element type, then its bounds or parentheses.
			CallAccept(arrayTypeName.ElementTypeName);
			CallAccept(arrayTypeName.Arguments);
		}

		void ISyntaxTreeVisitor.Visit(ParameterCollection parameterCollection)
		{
			// Parentheses are written when the source had them or the list is not empty, so "Sub
			// F" and "Sub F()" each keep their form.
			SerializeBracketedList(parameterCollection, parameterCollection.RightParenthesisLocation.IsValid || parameterCollection.Count > 0,
				"(", ")", parameterCollection.RelativeRightParenthesisLocation);
		}

		void ISyntaxTreeVisitor.Visit(Parameter parameter)
		{
			CallAccept(parameter.Attributes);
			CallAccept(parameter.Modifiers);
			CallAccept(parameter.VariableName);
			As(parameter.ParameterType, parameter.RelativeAsLocation, parameter);
			if (parameter.Initializer != null)
			{
				Sym("=", parameter.RelativeEqualsLocation, parameter);
				CallAccept(parameter.Initializer);
			}
		}

		void ISyntaxTreeVisitor.Visit(ArgumentCollection argumentCollection)
		{
			SerializeBracketedList(argumentCollection, argumentCollection.RightParenthesisLocation.IsValid || argumentCollection.Count > 0,
				"(", ")", argumentCollection.RelativeRightParenthesisLocation);
		}

		void ISyntaxTreeVisitor.Visit(Argument argument)
		{
			CallAccept(argument.Name);
			// := is written only for a named argument, after its name.
			if (argument.Name != null)
				Sym(":=", argument.RelativeColonEqualsLocation, argument);
			CallAccept(argument.Expression);
		}

		/// <summary>
		/// Writes nothing; the commas around an omitted argument come from the list, as in F(a, ,
		/// b).
		/// </summary>
		void ISyntaxTreeVisitor.Visit(EmptyArgument emptyArgument)
		{
		}

		void ISyntaxTreeVisitor.Visit(InitializerCollection initializerCollection)
		{
			// Braces are always written.
			SerializeBracketedList(initializerCollection, true, "{", "}", initializerCollection.RelativeRightCurlyBraceLocation);
		}

		void ISyntaxTreeVisitor.Visit(ExpressionInitializer expressionInitializer)
		{
			CallAccept(expressionInitializer.Expression);
		}

		void ISyntaxTreeVisitor.Visit(AggregateInitializer aggregateInitializer)
		{
			CallAccept(aggregateInitializer.Elements);
		}

		void ISyntaxTreeVisitor.Visit(AttributeBlockCollection attributeBlockCollection)
		{
			foreach (AttributeCollection attributeCollection in attributeBlockCollection)
				CallAccept(attributeCollection);
		}

		void ISyntaxTreeVisitor.Visit(AttributeCollection attributeCollection)
		{
			// Angle brackets are always written, one pair per collection.
			SerializeBracketedList(attributeCollection, true, "<", ">", attributeCollection.RelativeRightBracketLocation);
		}

		void ISyntaxTreeVisitor.Visit(Attribute attribute)
		{
			// An assembly or module target comes before the name, as in <Assembly: Name(...)>.
			if (attribute.AttributeType == AttributeTypes.Assembly || attribute.AttributeType == AttributeTypes.Module)
			{
				bool assembly = attribute.AttributeType == AttributeTypes.Assembly;
				Key(assembly ? "Assembly" : "Module", attribute.RelativeAttributeTypeLocation, attribute);
				Sym(":", attribute.RelativeColonLocation, attribute);
			}
			CallAccept(attribute.Name);
			CallAccept(attribute.Arguments);
		}

		#endregion

		#region Expressions

		void ISyntaxTreeVisitor.Visit(SimpleNameExpression simpleNameExpression)
		{
			CallAccept(simpleNameExpression.Name);
		}

		void ISyntaxTreeVisitor.Visit(QualifiedExpression qualifiedExpression)
		{
			CallAccept(qualifiedExpression.Qualifier);
			// Inside With the dot may lead the statement; after a qualifier it is attached.
			Sym(".", qualifiedExpression.RelativeDotLocation, qualifiedExpression, qualifiedExpression.Qualifier != null);
			// The name hovers to the enclosing qualified expression rather than to itself.
			WriteName(qualifiedExpression.Name, WordType.Normal, _resolvable, qualifiedExpression.Name?.RelativeLocation ?? new Location(), true);
		}

		void ISyntaxTreeVisitor.Visit(DictionaryLookupExpression dictionaryLookupExpression)
		{
			CallAccept(dictionaryLookupExpression.Qualifier);
			// ! attaches after its qualifier, as in rs!Field.
			Sym("!", dictionaryLookupExpression.RelativeBangLocation, dictionaryLookupExpression, dictionaryLookupExpression.Qualifier != null);
			WriteName(dictionaryLookupExpression.Name, WordType.Normal, _resolvable, dictionaryLookupExpression.Name?.RelativeLocation ?? new Location(), true);
		}

		void ISyntaxTreeVisitor.Visit(CallOrIndexExpression callOrIndexExpression)
		{
			// As with a call statement, the target's words hover to this call.
			_callTarget = callOrIndexExpression.TargetExpression;
			_call = callOrIndexExpression;
			CallAccept(callOrIndexExpression.TargetExpression);
			CallAccept(callOrIndexExpression.Arguments);
		}

		void ISyntaxTreeVisitor.Visit(GenericQualifiedExpression genericQualifiedExpression)
		{
			// As the target of a call, the name inside resolves to the call too.
			if (_resolvable != genericQualifiedExpression)
			{
				// When this node is reached as a call's target, CallAccept has already set
				// _resolvable to that call, so the base becomes the new target with the same call.
				// When it is visited as an expression of its own, its words hover to it.
				_callTarget = genericQualifiedExpression.Base;
				_call = _resolvable;
			}
			CallAccept(genericQualifiedExpression.Base);
			CallAccept(genericQualifiedExpression.TypeArguments);
		}

		void ISyntaxTreeVisitor.Visit(TypeReferenceExpression typeReferenceExpression)
		{
			CallAccept(typeReferenceExpression.TypeName);
		}

		void ISyntaxTreeVisitor.Visit(UnaryExpression unaryExpression)
		{
			// Writes nothing of its own, only the operand.
			CallAccept(unaryExpression.Operand);
		}

		void ISyntaxTreeVisitor.Visit(UnaryOperatorExpression unaryOperatorExpression)
		{
			string text = OperatorText(unaryOperatorExpression.Operator);
			// Not is written as a keyword, while - and + are written as symbols.
			Word(text, unaryOperatorExpression.RelativeLocation, unaryOperatorExpression, char.IsLetter(text[0]) ? WordType.KeyWord : WordType.Normal, _resolvable);
			CallAccept(unaryOperatorExpression.Operand);
		}

		void ISyntaxTreeVisitor.Visit(BinaryOperatorExpression binaryOperatorExpression)
		{
			CallAccept(binaryOperatorExpression.LeftOperand);
			string text = OperatorText(binaryOperatorExpression.Operator);
			Word(text, binaryOperatorExpression.RelativeOperatorLocation, binaryOperatorExpression, char.IsLetter(text[0]) ? WordType.KeyWord : WordType.Normal, _resolvable);
			CallAccept(binaryOperatorExpression.RightOperand);
		}

		void ISyntaxTreeVisitor.Visit(ParentheticalExpression parentheticalExpression)
		{
			// Both parentheses keep their recorded offsets.
			Sym("(", parentheticalExpression.RelativeLocation, parentheticalExpression);
			CallAccept(parentheticalExpression.Operand);
			Sym(")", parentheticalExpression.RelativeRightParenthesisLocation, parentheticalExpression);
		}

		void ISyntaxTreeVisitor.Visit(TypeOfExpression typeOfExpression)
		{
			Key("TypeOf", typeOfExpression.RelativeLocation, typeOfExpression);
			CallAccept(typeOfExpression.Operand);
			// TypeOf x Is T, each keyword at its own offset.
			Key("Is", typeOfExpression.RelativeIsLocation, typeOfExpression);
			CallAccept(typeOfExpression.Target);
		}

		void ISyntaxTreeVisitor.Visit(GetTypeExpression getTypeExpression)
		{
			Key("GetType", getTypeExpression.RelativeLocation, getTypeExpression);
			Sym("(", getTypeExpression.RelativeLeftParenthesisLocation, getTypeExpression);
			CallAccept(getTypeExpression.Target);
			Sym(")", getTypeExpression.RelativeRightParenthesisLocation, getTypeExpression);
		}

		void ISyntaxTreeVisitor.Visit(AddressOfExpression addressOfExpression)
		{
			Key("AddressOf", addressOfExpression.RelativeLocation, addressOfExpression);
			CallAccept(addressOfExpression.Operand);
		}

		void ISyntaxTreeVisitor.Visit(CTypeExpression cTypeExpression)
		{
			VisitCast(cTypeExpression, "CType");
		}

		void ISyntaxTreeVisitor.Visit(DirectCastExpression directCastExpression)
		{
			VisitCast(directCastExpression, "DirectCast");
		}

		void ISyntaxTreeVisitor.Visit(TryCastExpression tryCastExpression)
		{
			VisitCast(tryCastExpression, "TryCast");
		}

		void VisitCast(CastTypeExpression cast, string keyword)
		{
			Key(keyword, cast.RelativeLocation, cast);
			Sym("(", cast.RelativeLeftParenthesisLocation, cast);
			CallAccept(cast.Operand);
			// The comma between operand and target type has its own recorded offset.
			Sym(",", cast.RelativeCommaLocation, cast);
			CallAccept(cast.Target);
			Sym(")", cast.RelativeRightParenthesisLocation, cast);
		}

		void ISyntaxTreeVisitor.Visit(IntrinsicCastExpression intrinsicCastExpression)
		{
			// The keyword follows from the intrinsic type, as in CInt for Integer.
			Key(CastKeyword(intrinsicCastExpression.IntrinsicType), intrinsicCastExpression.RelativeLocation, intrinsicCastExpression);
			Sym("(", intrinsicCastExpression.RelativeLeftParenthesisLocation, intrinsicCastExpression);
			CallAccept(intrinsicCastExpression.Operand);
			Sym(")", intrinsicCastExpression.RelativeRightParenthesisLocation, intrinsicCastExpression);
		}

		void ISyntaxTreeVisitor.Visit(NewExpression newExpression)
		{
			Key("New", newExpression.RelativeLocation, newExpression);
			CallAccept(newExpression.Target);
			CallAccept(newExpression.Arguments);
		}

		void ISyntaxTreeVisitor.Visit(NewAggregateExpression newAggregateExpression)
		{
			Key("New", newAggregateExpression.RelativeLocation, newAggregateExpression);
			CallAccept(newAggregateExpression.Target);
			CallAccept(newAggregateExpression.Initializer);
		}

		void ISyntaxTreeVisitor.Visit(NothingExpression nothingExpression)
		{
			Key("Nothing", nothingExpression.RelativeLocation, nothingExpression);
		}

		void ISyntaxTreeVisitor.Visit(GlobalExpression globalExpression)
		{
			Key("Global", globalExpression.RelativeLocation, globalExpression);
		}

		void ISyntaxTreeVisitor.Visit(InstanceExpression instanceExpression)
		{
			Key(instanceExpression.InstanceType.ToString(), instanceExpression.RelativeLocation, instanceExpression);
		}

		void ISyntaxTreeVisitor.Visit(StringLiteralExpression stringLiteralExpression)
		{
			// A missing literal is treated as empty.
			string literal = stringLiteralExpression.Literal ?? "", scanned = stringLiteralExpression.ScannedLiteral;
			// VB also takes the typographic quotes; scanned text without quotes is not source text.
			string text = scanned != null && scanned.Length > 1 && "\"\u201C\u201D".IndexOf(scanned[0]) >= 0 ? scanned : "\"" + literal.Replace("\"", "\"\"") + "\"";
			// For example, the 12-character literal He said "hi", rebuilt with doubled quotes, is
			// 16 wide, 2 more than the assumed 14. That excess is taken off the next gap, and
			// scanned typographic text can differ from the assumption in the same way.
			WriteLiteral(text, stringLiteralExpression.RelativeLocation, stringLiteralExpression, WordType.String, Excess(text, literal.Length + 2));
		}

		void ISyntaxTreeVisitor.Visit(CharacterLiteralExpression characterLiteralExpression)
		{
			string quoted = characterLiteralExpression.Literal.ToString().Replace("\"", "\"\"");
			// Scanned text when present, else the character quoted and followed by c, as in "x"c.
			// The assumed width is the quoted text plus 3.
			string text = characterLiteralExpression.ScannedLiteral ?? "\"" + quoted + "\"c";
			WriteLiteral(text, characterLiteralExpression.RelativeLocation, characterLiteralExpression, WordType.String, Excess(text, quoted.Length + 3));
		}

		void ISyntaxTreeVisitor.Visit(DateLiteralExpression dateLiteralExpression)
		{
			// Date literals are written only as scanned, # signs included.
			WriteLiteral(dateLiteralExpression.ScannedLiteral, dateLiteralExpression.RelativeLocation, dateLiteralExpression, WordType.String);
		}

		void ISyntaxTreeVisitor.Visit(BooleanLiteralExpression booleanLiteralExpression)
		{
			WriteLiteral(booleanLiteralExpression.Literal ? "True" : "False", booleanLiteralExpression.RelativeLocation, booleanLiteralExpression, WordType.KeyWord);
		}

		void ISyntaxTreeVisitor.Visit(IntegerLiteralExpression integerLiteralExpression)
		{
			// Scanned text keeps the source spelling, such as &H1F. The value's decimal form is
			// used only without it, and the type character is appended.
			WriteLiteral((integerLiteralExpression.ScannedLiteral ?? integerLiteralExpression.Literal.ToString()) + TypeCharacterSuffix(integerLiteralExpression.TypeCharacter),
				integerLiteralExpression.RelativeLocation, integerLiteralExpression);
		}

		void ISyntaxTreeVisitor.Visit(UnsignedIntegerLiteralExpression unsignedIntegerLiteralExpression)
		{
			WriteLiteral((unsignedIntegerLiteralExpression.ScannedLiteral ?? unsignedIntegerLiteralExpression.Literal.ToString()) + TypeCharacterSuffix(unsignedIntegerLiteralExpression.TypeCharacter),
				unsignedIntegerLiteralExpression.RelativeLocation, unsignedIntegerLiteralExpression);
		}

		void ISyntaxTreeVisitor.Visit(FloatingPointLiteralExpression floatingPointLiteralExpression)
		{
			WriteLiteral(floatingPointLiteralExpression.ScannedLiteral + TypeCharacterSuffix(floatingPointLiteralExpression.TypeCharacter),
				floatingPointLiteralExpression.RelativeLocation, floatingPointLiteralExpression);
		}

		void ISyntaxTreeVisitor.Visit(DecimalLiteralExpression decimalLiteralExpression)
		{
			WriteLiteral(decimalLiteralExpression.ScannedLiteral + TypeCharacterSuffix(decimalLiteralExpression.TypeCharacter),
				decimalLiteralExpression.RelativeLocation, decimalLiteralExpression);
		}

		#endregion
	}
}
