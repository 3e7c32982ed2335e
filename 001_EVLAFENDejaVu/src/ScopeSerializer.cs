/*
 * Writes the analyzer's types and scopes as indented text. One path lists every type in the
 * TypeSystem, optionally with its bases, interfaces and members, and the other walks a scope tree,
 * adding two spaces of indent per level. Both share the member and parameter formatting helpers.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EVLAFEN.DejaVu.Members;
using EVLAFEN.DejaVu.ResolveResults;
using EVLAFEN.DejaVu.Scopes;
using EVLAFEN.DejaVu.Types;

namespace EVLAFEN.DejaVu
{
	public class ScopeSerializer
	{
		public string Serialize( TypeSystem typeSystem )
		{
			var writer = new StringWriter();
            // Members are always included on this path.
            Serialize(typeSystem, writer, true);
            return writer.ToString();
		}
		
		public string Serialize( Scope scope )
		{
			var writer = new StringWriter();
        	Serialize( scope, writer, "" );
        	return writer.ToString();
		}
		
		public void Serialize(TypeSystem typeSystem, StringWriter writer, bool serializeMembers)
        {
            // ToList takes a snapshot of the dictionary values, and the types are written in that
            // order.
            foreach (var type in typeSystem.Types.Values.ToList())
            {
                Serialize(writer, serializeMembers, type);
            }
        }

        private static void Serialize(StringWriter writer, bool serializeMembers, TypeDeclaration type)
        {
            if (type == null)
            {
                writer.WriteLine("NULL");
                return;
            }
            // These checks are not else-if: a type that matches several gets the last matching
            // label, and one that matches none gets an empty label.
            string stype = "";
            if (type is UnknownGenericTypeDeclaration || type is UnknownTypeDeclaration)
                stype = "UNKNOWNTYPE";
            if (type is ClassDeclaration)
                stype = "CLASS";
            if (type is InterfaceDeclaration)
                stype = "INTERFACE";
            if (type is StructureDeclaration)
                stype = "STRUCTURE";
            if (type is ModuleDeclaration)
                stype = "MODULE";
            if (type is ArrayTypeDeclaration)
                stype = "ARRAYTYPE";
            if (type is DelegateDeclaration)
                stype = "DELEGATE";
            if (type is EnumDeclaration)
                stype = "ENUM";
            if (type is ConstructedTypeDeclaration)
                stype = "CONSTRUCTED";
            if (type is TypeParameter)
                stype = "TYPEPARAMETER";
            // Writes the label, the access modifier in parentheses, the qualified name and the
            // project guid, for example "CLASS(Public): Ns.Foo" followed by the guid.
            writer.WriteLine("{3}({2}): {0} {1}", type.QualifiedName, type.ProjectGuid, type.AccessModifier, stype);
            if (!serializeMembers)
                return;
            // Only generic type declarations get Inherits and Implements lines.
            if (type is GenericTypeDeclaration)
                WriteInheritance(writer, type as GenericTypeDeclaration);
            SerializeMemberList(writer, "  ", type.Members);
        }

        private static void WriteInheritance(StringWriter writer, GenericTypeDeclaration genericType)
        {
            // The count checks matter because Aggregate throws on an empty sequence; bases A and B
            // give "  Inherits: 'A', 'B'".
            if (genericType.Bases.Count != 0)
            {
                writer.WriteLine("  Inherits: {0}",
                                 genericType.Bases.Select(b => string.Format("'{0}'", b.QualifiedName)).Aggregate(
                                     (one, two) => string.Format("{0}, {1}", one, two)));
            }
            if (genericType.ImplementedTypes.Count != 0)
            {
                writer.WriteLine("  Implements: {0}",
                                 genericType.ImplementedTypes.Select(b => string.Format("'{0}'", b.QualifiedName)).
                                     Aggregate((one, two) => string.Format("{0}, {1}", one, two)));
            }
        }
		
		public void Serialize( Scope scope, StringWriter writer, string indent )
		{
			var members = scope.Members;
			// A type scope prints only its location, and its members are not listed here.
			if( scope is TypeScope )
			{
				writer.WriteLine( "{0}{1}", indent, scope.QualifiedLocation );
			}
			// Member and block scopes list their members and calls one level deeper.
			if( scope is MemberScope || scope is BlockScope )
			{
				writer.WriteLine( "{0}{1}", indent, scope.QualifiedLocation );
				SerializeMemberList( writer, indent + "  ", members );
				SerializeInstances( writer, indent + "  ", scope.Calls );
			}
			// Every scope recurses into its subscopes, whatever its kind, so a scope of another
			// kind adds indent without printing a line of its own.
			foreach( var childScope in scope.SubScopes )
			{
				Serialize( childScope, writer, indent + "  " );
			}
		}

        private static void SerializeInstances(StringWriter writer, string indent, Dictionary<string, ResolveResult> instances)
		{
			// The depth comes from the indent at two characters a level: an indent of 4 gives
			// depth 2, and the result then prints at depth 3 with width 2.
			var depth = indent.Length/2;
			foreach( string instance in instances.Keys )
			{
				// Each entry starts with a newline, so it leaves a blank line after the text
				// before it, and then writes the indent and the quoted expression.
				writer.Write( string.Format("{2}{0} Expression \"{1}\"{2}", indent, instance, System.Environment.NewLine ));
				if( instances[instance] != null )
				{
					writer.Write( instances[instance].ToString( depth + 1, 2 ) );
					writer.Write( System.Environment.NewLine );
				}
				else
				{
					// NOT FOUND gets no newline of its own, and the next entry's leading newline
					// ends its line.
					writer.Write( "NOT FOUND" );	
				}
			}
		}
		
        private static void SerializeMemberList(StringWriter writer, string indent, List<MemberDeclaration> members)
        {
            // A null member list writes nothing.
            if (members == null)
                return;
            foreach (var member in members)
            {
                SerializeMember(writer, indent, member);
            }
        }

        private static void SerializeMember(StringWriter writer, string indent, MemberDeclaration member)
        {
            // The checks run in order and the first match returns, so a member that matches
            // several types gets the earliest label. A null Type prints as 'void'.
            if (member is ConstructedMemberDeclaration)
            {
                // For example "  CONSTRUCTED(Public)(Static): Foo is of type 'Int32'", followed by
                // any parameter types.
                writer.Write("{0}CONSTRUCTED({3}){4}: {1} is of type '{2}'", indent, member.Name,
                             member.Type != null ? member.Type.QualifiedName : "void", member.AccessModifier, member.IsShared ? "(Static)" : "");
                WriteParameters(writer, (member as ConstructedMemberDeclaration).ParameterTypes);
                writer.WriteLine();
                return;
            }
            
            if (member is MethodDeclaration)
            {
                writer.Write("{0}FUNC({3}){4}: {1} is of type '{2}'", indent, member.Name,
                             member.Type != null ? member.Type.QualifiedName : "void", member.AccessModifier, member.IsShared ? "(Static)" : "");
                WriteParameters(writer, (member as MethodDeclaration).ParameterTypes);
                writer.WriteLine();
                return;
            }
            // Delegates and properties print no parameter list.
            if (member is DelegateDeclaration)
            {
                writer.Write("{0}DELEGATE({3}){4}: {1} is of type '{2}'", indent, member.Name,
                             member.Type != null ? member.Type.QualifiedName : "void", member.AccessModifier, member.IsShared ? "(Static)" : "");
                writer.WriteLine();
                return;
            }
            if (member is ConstructorDeclaration)
            {
                // Constructors always print type 'void', whatever their Type holds.
                writer.Write("{0}CTOR({2}){3}: {1} is of type 'void'", indent, member.Name, member.AccessModifier, member.IsShared ? "(Static)" : "");
                WriteParameters(writer, (member as ConstructorDeclaration).ParameterTypes);
                writer.WriteLine();
                return;
            }
            
            if (member is PropertyDeclaration)
            {
                writer.WriteLine("{0}PROPERTY({3}){4}: {1} is of type '{2}'", indent, member.Name,
                             member.Type != null ? member.Type.QualifiedName : "void", member.AccessModifier, member.IsShared ? "(Static)" : "");
                return;
            }

            if( member is EventDeclaration )
            {
                writer.Write("{0}EVENT({3}){4}: {1} is of type '{2}'", indent, member.Name,
                             member.Type != null ? member.Type.QualifiedName : "void", member.AccessModifier, member.IsShared ? "(Static)" : "");
                WriteParameters(writer, (member as EventDeclaration).ParameterTypes);
                writer.WriteLine();
                return;
            }

            if( member is OperatorDeclaration )
            {
                // Operators print their OperatorType instead of a name and have no Static marker.
                writer.Write("{0}Operator({3}): {1} is of type '{2}'", indent, ((OperatorDeclaration)member).OperatorType,
                             member.Type != null ? member.Type.QualifiedName : "void", member.AccessModifier );
                WriteParameters(writer, (member as OperatorDeclaration).ParameterTypes);
                writer.WriteLine();
                return;
            }
            
            // A member that matches none of the kinds above is written as VAR.
            writer.WriteLine("{0}VAR({3}){4}: {1} is of type '{2}'", indent, member.Name,
                             member.Type != null ? member.Type.QualifiedName : "void", member.AccessModifier, member.IsShared ? "(Static)" : "");
        }
		
        private static void WriteParameters(StringWriter writer, List<ParameterType> parameters)
        {
            // A null or empty list writes nothing, which also keeps Aggregate from running on an
            // empty sequence.
            if (parameters == null || parameters.Count == 0)
                return;
            writer.Write(" and has the parametertypes: {0}", parameters.Select(p => string.Format("'{0}'", p.Type.QualifiedName)).Aggregate((a, b) => string.Format("{0}, {1}", a, b)));
        }
	}
}
