/*
 * Turns referenced .NET assemblies into the type system's declarations. The constructor resolves
 * each reference of each project and records the assembly's name-derived Guid in that project.
 * Resolve loads the assembly and declares its standard modules, Find maps a qualified name to a
 * declaration through Declare, and Convert maps any reflection type met in a signature, building
 * arrays and constructed generics and reusing type parameters already made. Declarations, type
 * parameters and name lookups are each cached, so one reflection type yields one declaration. The
 * public entry points lock the instance, and the private helpers run under that lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using EVLAFEN.DejaVu.Members;
using EVLAFEN.DejaVu.Types;
using VBParser;
using SignatureDeclaration = EVLAFEN.DejaVu.Members.SignatureDeclaration;

namespace EVLAFEN.DejaVu
{
    /// <summary>
    /// Reads the projects' referenced assemblies by reflection. Each assembly gets a Guid that
    /// goes into Project.ReferencedGuids, its modules are registered at once, and every other
    /// type becomes a declaration the first time it is looked up; the members, bases and
    /// implemented types of classes and structures are read when they are first asked for.
    /// </summary>
    public class ReferenceResolver
    {
        /// <summary>
        /// Maps the CLR names of operator methods to parser tokens. A special-name method becomes
        /// an OperatorDeclaration only if its name is listed here, so property and event accessors
        /// are left out. Binary and unary forms can share a token: op_Subtraction and
        /// op_UnaryNegation both give Minus and differ only in their parameter count.
        /// </summary>
        static readonly Dictionary<string, TokenType> OperatorTokens = new Dictionary<string, TokenType>
        {
            { "op_Addition", TokenType.Plus }, { "op_Subtraction", TokenType.Minus }, { "op_Multiply", TokenType.Asterisk },
            { "op_Division", TokenType.Slash }, { "op_IntegerDivision", TokenType.Backslash }, { "op_Modulus", TokenType.Mod },
            { "op_Exponent", TokenType.Caret }, { "op_Concatenate", TokenType.Ampersand }, { "op_Equality", TokenType.Equal },
            { "op_Inequality", TokenType.NotEqual }, { "op_LessThan", TokenType.OpenAngle }, { "op_GreaterThan", TokenType.CloseAngle },
            { "op_LessThanOrEqual", TokenType.SmallerEqual }, { "op_GreaterThanOrEqual", TokenType.CloseAngleEqual },
            { "op_BitwiseAnd", TokenType.And }, { "op_BitwiseOr", TokenType.Or }, { "op_ExclusiveOr", TokenType.Xor },
            { "op_LeftShift", TokenType.OpenAngleOpenAngle }, { "op_RightShift", TokenType.CloseAngleCloseAngle },
            { "op_UnaryNegation", TokenType.Minus }, { "op_UnaryPlus", TokenType.Plus }, { "op_OnesComplement", TokenType.Not },
        };

        readonly TypeSystem _typeSystem;
        /// <summary>
        /// Loaded assemblies keyed by the Guid that GetGuid derives from their name; Convert
        /// searches these to find the assembly that owns a type.
        /// </summary>
        readonly Dictionary<Guid, Assembly> _assemblies = new Dictionary<Guid, Assembly>();
        /// <summary>
        /// Find's results keyed by Guid, ':' and the lowercased full name. A miss is stored as
        /// null, so a failed lookup isn't tried again.
        /// </summary>
        readonly Dictionary<string, TypeDeclaration> _found = new Dictionary<string, TypeDeclaration>();
        /// <summary>
        /// One declaration per reflection type definition; Convert consults it before declaring
        /// anything.
        /// </summary>
        readonly Dictionary<Type, TypeDeclaration> _declarations = new Dictionary<Type, TypeDeclaration>();
        /// <summary>
        /// Type parameters of types and generic methods keyed by their reflection Type, so every
        /// use in a signature maps to the same declaration.
        /// </summary>
        readonly Dictionary<Type, Types.TypeParameter> _typeParameters = new Dictionary<Type, Types.TypeParameter>();

        public ReferenceResolver(TypeSystem typeSystem, List<Project> projects)
        {
            _typeSystem = typeSystem;
            foreach (var project in projects)
                foreach (var reference in project.References)
                {
                    Guid guid = Resolve(reference);
                    // A reference that fails to load gives Guid.Empty and is left out; an assembly
                    // referenced twice by one project is listed once.
                    if (guid != Guid.Empty && !project.ReferencedGuids.Contains(guid))
                        project.ReferencedGuids.Add(guid);
                }
        }

        /// <summary>
        /// Loads the referenced assembly (from its HintPath when that file exists, else by name)
        /// and returns its Guid, or Guid.Empty when it cannot be loaded.
        /// </summary>
        public Guid Resolve(Reference reference)
        {
            lock (this)
            {
                Assembly assembly = Load(reference);
                if (assembly == null)
                    return Guid.Empty;
                Guid guid = GetGuid(assembly.GetName().Name);
                // An assembly already resolved, by this project or another, keeps its first
                // Assembly object, and its modules aren't declared again.
                if (!_assemblies.ContainsKey(guid))
                {
                    _assemblies.Add(guid, assembly);
                    // Only modules are declared here; every other type is declared when Find or
                    // Convert first reaches it.
                    foreach (var module in GetModules(assembly))
                        Declare(module, guid);
                }
                return guid;
            }
        }

        static Assembly Load(Reference reference)
        {
            try
            {
                if (!string.IsNullOrEmpty(reference.HintPath))
                {
                    // HintPath is relative to the project folder and written with backslashes,
                    // which become the platform separator before the file check. For example,
                    // "..\lib\A.dll" under ProjectPath P becomes P/../lib/A.dll on Unix.
                    string path = Path.Combine(reference.ProjectPath ?? "", reference.HintPath.Replace('\\', Path.DirectorySeparatorChar));
                    if (System.IO.File.Exists(path))
                        return Assembly.LoadFrom(path);
                }
                // With no usable hint file, the Include text is read as an assembly name, which
                // may carry version and culture parts.
                return Assembly.Load(new AssemblyName(reference.Include));
            }
            catch (Exception)
            {
                // Any failure, whether a bad name or a missing file, makes the reference count as
                // unresolved.
                return null;
            }
        }

        /// <summary>
        /// The same assembly name always gives the same Guid.
        /// </summary>
        static Guid GetGuid(string assemblyName)
        {
            // MD5 yields exactly the 16 bytes a Guid takes. Lowercasing first gives names that
            // differ only in case the same Guid, so the same assembly reached through different
            // references is stored once.
            using (var md5 = MD5.Create())
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(assemblyName.ToLowerInvariant())));
        }

        /// <summary>
        /// The modules of the assembly; a facade that only forwards its types is searched through
        /// the assemblies it references.
        /// </summary>
        static IEnumerable<Type> GetModules(Assembly assembly)
        {
            var assemblies = new List<Assembly> { assembly };
            // An assembly that exports no types, or whose exported types can't be read, is
            // searched together with those of its referenced assemblies that load.
            if (GetExportedTypes(assembly).Length == 0)
                assemblies.AddRange(assembly.GetReferencedAssemblies().Select(LoadOrNull).Where(a => a != null));
            return assemblies.SelectMany(GetExportedTypes).Where(IsModule);
        }

        static Assembly LoadOrNull(AssemblyName name)
        {
            try { return Assembly.Load(name); }
            catch (Exception) { return null; }
        }

        static Type[] GetExportedTypes(Assembly assembly)
        {
            // A type that can't be loaded makes GetExportedTypes throw, and the whole assembly
            // then counts as exporting nothing.
            try { return assembly.GetExportedTypes(); }
            catch (Exception) { return new Type[0]; }
        }

        static bool IsModule(Type type)
        {
            // The attribute is matched by its simple name only, so its namespace and assembly
            // don't matter.
            return type.CustomAttributes.Any(a => a.AttributeType.Name == "StandardModuleAttribute");
        }

        /// <summary>
        /// The type of the reference with the given qualified name (nested types joined by dots,
        /// generic types with their "`rank"), or null.
        /// </summary>
        public TypeDeclaration Find(Guid guid, string qualifiedName, string rootNamespace)
        {
            lock (this)
            {
                // The root namespace is prefixed before the lookup: root "R" and name "A.B" search
                // "R.A.B".
                string name = string.IsNullOrEmpty(rootNamespace) ? qualifiedName : rootNamespace + "." + qualifiedName;
                // The key includes the Guid because two assemblies can define the same full name.
                // Lowercasing matches the case-insensitive GetType used below.
                string key = guid + ":" + name.ToLowerInvariant();
                TypeDeclaration found;
                if (_found.TryGetValue(key, out found))
                    return found;
                Assembly assembly;
                Type type = _assemblies.TryGetValue(guid, out assembly) ? GetType(assembly, name) : null;
                // Types that aren't visible outside their assembly, such as internal types or
                // types nested in them, are cached as not found.
                found = type == null || !type.IsVisible ? null : Declare(type, guid);
                _found[key] = found;
                return found;
            }
        }

        /// <summary>
        /// Tries the name as given, then with its last dots read as nesting ("A.B.C" as "A.B+C",
        /// then "A+B+C"), ignoring case.
        /// </summary>
        static Type GetType(Assembly assembly, string name)
        {
            var parts = name.Split('.');
            for (int nested = 0; nested < parts.Length; nested++)
            {
                // The loop stops before every part has become a nested one, so the first part
                // always stays a namespace or outer type. A single-part name is tried only as
                // given.
                string candidate = string.Join(".", parts.Take(parts.Length - nested)) + string.Concat(parts.Skip(parts.Length - nested).Select(p => "+" + p));
                // true makes the match ignore case, and false makes a missing type return null
                // instead of throwing.
                Type type = assembly.GetType(candidate, false, true);
                if (type != null)
                    return type;
            }
            return null;
        }

        public string GetQualifiedPath(Type type, string rootNamespace)
        {
            // A nested type's path is its declaring type's path plus that type's name without its
            // generic tick; for example, Outer`1+Inner in namespace N gives "N.Outer". A top-level
            // type's path is its namespace, or empty for the global namespace.
            string path = type.IsNested ? GetQualifiedPath(type.DeclaringType, "") + "." + GetName(type.DeclaringType) : type.Namespace ?? "";
            if (string.IsNullOrEmpty(rootNamespace))
                return path;
            // The root namespace leads the path; an empty path leaves just the root.
            return string.IsNullOrEmpty(path) ? rootNamespace : rootNamespace + "." + path;
        }

        static string GetName(Type type)
        {
            int tick = type.Name.IndexOf('`');
            // Strips the generic arity: "List`1" gives "List".
            return tick < 0 ? type.Name : type.Name.Substring(0, tick);
        }

        static int GetRank(Type type)
        {
            int tick = type.Name.IndexOf('`');
            // The digits after the tick count the type parameters: "Dictionary`2" gives 2, and a
            // name with no tick gives 0.
            return tick < 0 ? 0 : int.Parse(type.Name.Substring(tick + 1));
        }

        /// <summary>
        /// The declaration of a type definition, made once and registered with the type system.
        /// </summary>
        TypeDeclaration Declare(Type type, Guid guid)
        {
            TypeDeclaration declaration;
            // A type is declared once; later calls, including recursive ones from Convert, return
            // the stored declaration.
            if (_declarations.TryGetValue(type, out declaration))
                return declaration;
            string path = GetQualifiedPath(type, "");
            string name = GetName(type);
            // The order of tests matters. Modules are checked first, and value types are tested
            // after enums because enums are value types too.
            if (IsModule(type))
                declaration = new ReferencedModuleDeclaration(guid, path, name, this, type, null);
            else if (type.IsEnum)
                declaration = new Types.EnumDeclaration(guid, path, name, null);
            else if (type.IsInterface)
                declaration = new Types.InterfaceDeclaration(guid, path, name, GetRank(type), null);
            // A generic delegate is read as a class, the kind that can take type arguments.
            else if (type.IsSubclassOf(typeof(MulticastDelegate)) && GetRank(type) == 0)
                declaration = new Types.DelegateDeclaration(guid, path, name, null);
            else if (type.IsValueType)
                declaration = new ReferencedStructureDeclaration(guid, path, name, GetRank(type), this, type);
            else
                declaration = new ReferencedClassDeclaration(guid, path, name, GetRank(type), this, type);
            declaration.AccessModifier = AccessModifier.Public;
            // The declaration is stored both before and after AddType. The second store keeps
            // whatever AddType returns, and that object is the one the parent, type parameters and
            // members below are attached to and the one later lookups get.
            _declarations[type] = declaration;
            declaration = _typeSystem.AddType(declaration);
            _declarations[type] = declaration;
            // A nested type's Parent is its declaring type, declared on demand, so finding an
            // inner type also declares every type around it.
            if (type.IsNested)
                declaration.Parent = Declare(type.DeclaringType, guid);
            // Only generic definitions get type parameters. They are made before any member is
            // read, so member signatures that use them find them in _typeParameters.
            if (declaration is GenericTypeDeclaration && type.IsGenericTypeDefinition)
                (declaration as GenericTypeDeclaration).TypeParameters = type.GetGenericArguments().Select(a => DeclareTypeParameter(a, declaration, guid)).ToList();
            // Only classes, structures and modules read their members and bases when asked.
            if (declaration is Types.EnumDeclaration)
            {
                (declaration as Types.EnumDeclaration).UnderlyingType = Convert(Enum.GetUnderlyingType(type), guid);
                // Reflection gives every enum System.Enum as its base. Its members are read now,
                // and AddMembers types its fields as the enum itself.
                declaration.Bases.Add(Convert(type.BaseType, guid));
                AddMembers(type, declaration, declaration.QualifiedName, false);
            }
            else if (declaration is Types.InterfaceDeclaration || declaration is Types.DelegateDeclaration)
            {
                // Interfaces record their base interfaces as implemented types, while delegates
                // take their reflection base class; both get their members at once.
                if (declaration is Types.InterfaceDeclaration)
                    AddInheritance(type, declaration as GenericTypeDeclaration, declaration.QualifiedName);
                else
                    declaration.Bases.Add(Convert(type.BaseType, guid));
                AddMembers(type, declaration, declaration.QualifiedName, false);
            }
            return declaration;
        }

        Types.TypeParameter DeclareTypeParameter(Type argument, TypeDeclaration owner, Guid guid)
        {
            Types.TypeParameter typeParameter;
            // Reuses a parameter already made for this reflection type, so the T of a generic
            // definition is declared once.
            if (_typeParameters.TryGetValue(argument, out typeParameter))
                return typeParameter;
            typeParameter = new Types.TypeParameter(guid, owner.QualifiedName, argument.Name, null);
            typeParameter.Parent = owner;
            // The parameter is registered before its constraints are converted. A constraint that
            // mentions the parameter itself, as in T As IComparable(Of T), then finds it instead
            // of declaring it again.
            _typeParameters[argument] = typeParameter;
            foreach (var constraint in argument.GetGenericParameterConstraints())
                typeParameter.Constraints.Add(Convert(constraint, guid));
            return typeParameter;
        }

        /// <summary>
        /// The declaration for any type a member uses: arrays and constructed generic types are
        /// built from their parts, a type parameter is the one its owner declares.
        /// </summary>
        TypeDeclaration Convert(Type type, Guid guid)
        {
            // A ByRef or pointer type is read as its element type; AddSignature records ByRef
            // separately from the parameter's Type.
            if (type.IsByRef || type.IsPointer)
                return Convert(type.GetElementType(), guid);
            if (type.IsGenericParameter)
            {
                Types.TypeParameter typeParameter;
                if (_typeParameters.TryGetValue(type, out typeParameter))
                    return typeParameter;
                // A method's type parameter is found only when DeclareMethodTypeParameter
                // registered it; otherwise it has no type owner and the result is null.
                var owner = type.DeclaringMethod == null ? Declare(type.DeclaringType, guid) : null;
                return owner != null ? DeclareTypeParameter(type, owner, guid) : null;
            }
            if (type.IsArray)
            {
                TypeDeclaration elementType = Convert(type.GetElementType(), guid);
                // Each array gets a new ArrayTypeDeclaration, passed through AddType, with its
                // rank; for example, Integer(,) has rank 2. An element type that can't be
                // converted gives null for the whole array.
                return elementType == null ? null : _typeSystem.AddType(new ArrayTypeDeclaration(guid, "", type.GetArrayRank(), elementType, _typeSystem, null));
            }
            if (type.IsGenericType && !type.IsGenericTypeDefinition)
            {
                var genericType = Convert(type.GetGenericTypeDefinition(), guid) as GenericTypeDeclaration;
                var arguments = type.GetGenericArguments().Select(a => Convert(a, guid)).ToList();
                // If the definition or any argument can't be converted, the open generic
                // definition is returned instead of a constructed type. For example, List(Of T),
                // where T is an unregistered method parameter, gives List.
                if (genericType == null || arguments.Contains(null))
                    return genericType;
                return _typeSystem.AddType(new ConstructedTypeDeclaration(guid, genericType.QualifiedPath, "", genericType, arguments, _typeSystem, null));
            }
            TypeDeclaration declaration;
            if (_declarations.TryGetValue(type, out declaration))
                return declaration;
            // The owning assembly is the loaded one whose GetType by full name returns this same
            // Type object. If none does, the type is declared under the Guid of the assembly being
            // read; for example, a framework type met in a library's signature goes under that
            // library unless its own assembly is among the loaded references.
            Guid owningGuid = _assemblies.Where(a => SafeGetType(a.Value, type.FullName) == type).Select(a => a.Key).FirstOrDefault();
            return Declare(type, owningGuid == Guid.Empty ? guid : owningGuid);
        }

        static Type SafeGetType(Assembly assembly, string name)
        {
            try { return name == null ? null : assembly.GetType(name, false); }
            catch (Exception) { return null; }
        }

        /// <summary>
        /// Adds the public methods, constructors, properties, events and fields of the type as
        /// members of the declaration; a module's members are all Shared.
        /// </summary>
        public void AddMembers(Type type, TypeDeclaration target, string qualifiedName, bool isModule)
        {
            lock (this)
            {
                // Members take the Guid of the declaration they are added to.
                Guid guid = target.ProjectGuid;
                // DeclaredOnly leaves inherited members out; they stay on the declarations listed
                // in Bases.
                const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;
                // DefaultMemberAttribute names the property that default access uses, such as an
                // indexer. Passing true searches base classes too.
                var defaultMember = type.GetCustomAttributes(typeof(DefaultMemberAttribute), true).Cast<DefaultMemberAttribute>().Select(a => a.MemberName).FirstOrDefault();
                // Accessor and event methods are special names and are skipped here, since
                // properties and events are read below. Operators are special names too, but they
                // are kept when listed in OperatorTokens.
                foreach (var method in type.GetMethods(flags).Where(m => !m.IsSpecialName || OperatorTokens.ContainsKey(m.Name)))
                {
                    SignatureDeclaration member;
                    if (method.IsSpecialName)
                        member = new Members.OperatorDeclaration(null, null) { OperatorToken = new Token(OperatorTokens[method.Name], new Span()) };
                    else
                        member = new Members.MethodDeclaration(null, null);
                    // The method's type parameters are registered before AddSignature converts its
                    // return and parameter types, so those types map to them instead of to null.
                    if (method.IsGenericMethodDefinition)
                        member.TypeParameters = method.GetGenericArguments().Select(a => DeclareMethodTypeParameter(a, target, guid)).ToList();
                    AddSignature(member, method.Name, method.ReturnType, method.GetParameters(), method.IsStatic || isModule, target, guid);
                }
                // Only public instance constructors are read, so a static constructor never
                // appears. Each constructor is named New and typed as the type itself.
                foreach (var constructor in type.GetConstructors(BindingFlags.Public | BindingFlags.Instance))
                    AddSignature(new Members.ConstructorDeclaration(null, null), "New", type, constructor.GetParameters(), false, target, guid);
                foreach (var property in type.GetProperties(flags))
                {
                    // The public getter decides Shared, or the public setter when there is no
                    // public getter; with neither, only the module flag counts.
                    var accessor = property.GetGetMethod() ?? property.GetSetMethod();
                    var member = new Members.PropertyDeclaration(null, null) { IsDefault = property.Name == defaultMember };
                    AddSignature(member, property.Name, property.PropertyType, property.GetIndexParameters(), (accessor != null && accessor.IsStatic) || isModule, target, guid);
                }
                foreach (var @event in type.GetEvents(flags))
                {
                    var adder = @event.GetAddMethod();
                    // Events get no parameters here. Their type is the handler delegate, and their
                    // add method decides Shared.
                    AddSignature(new Members.EventDeclaration(null, null), @event.Name, @event.EventHandlerType, new ParameterInfo[0], (adder != null && adder.IsStatic) || isModule, target, guid);
                }
                // Special-name fields are skipped; in an enum this drops the instance field that
                // holds the value and leaves the named constants.
                foreach (var field in type.GetFields(flags).Where(f => !f.IsSpecialName))
                {
                    var member = new VariableDeclaration(null) { Name = field.Name, Parent = target, AccessModifier = AccessModifier.Public, IsShared = field.IsStatic || isModule };
                    // Enum constants are typed as the enum rather than as their underlying type.
                    member.Type = type.IsEnum ? target : Convert(field.FieldType, guid);
                    target.Members.Add(member);
                }
            }
        }

        /// <summary>
        /// Unlike DeclareTypeParameter, this does no reuse check and reads no constraints. Each
        /// read of a generic method makes and registers new parameters, owned by the declaring
        /// type.
        /// </summary>
        Types.TypeParameter DeclareMethodTypeParameter(Type argument, TypeDeclaration owner, Guid guid)
        {
            var typeParameter = new Types.TypeParameter(guid, owner.QualifiedName, argument.Name, null) { Parent = owner };
            // Registered so that Convert finds them while the method's signature is converted.
            _typeParameters[argument] = typeParameter;
            return typeParameter;
        }

        void AddSignature(SignatureDeclaration member, string name, Type type, ParameterInfo[] parameters, bool isShared, TypeDeclaration target, Guid guid)
        {
            member.Name = name;
            member.Parent = target;
            member.AccessModifier = AccessModifier.Public;
            member.IsShared = isShared;
            member.Type = Convert(type, guid);
            // Each parameter keeps its name and its converted type. ByRef comes from the
            // reflection type, optional from the metadata flag and ParamArray from the attribute.
            member.ParameterTypes = parameters.Select(p => new ParameterType
            {
                Name = p.Name,
                Type = Convert(p.ParameterType, guid),
                IsByRef = p.ParameterType.IsByRef,
                IsOptional = p.IsOptional,
                IsParamArray = p.IsDefined(typeof(ParamArrayAttribute), false)
            }).ToList();
            target.Members.Add(member);
        }

        /// <summary>
        /// Fills the base class and the implemented interfaces of the type.
        /// </summary>
        public void AddInheritance(Type type, GenericTypeDeclaration target, string qualifiedName)
        {
            lock (this)
            {
                // BaseType is null for interfaces and for Object, which then get no base here.
                if (type.BaseType != null)
                    target.Bases.Add(Convert(type.BaseType, target.ProjectGuid));
                // GetInterfaces lists every interface the type implements, inherited ones
                // included, so the list is flat. Interfaces that can't be converted are left out.
                foreach (var implemented in type.GetInterfaces())
                {
                    var declaration = Convert(implemented, target.ProjectGuid);
                    if (declaration != null)
                        target.ImplementedTypes.Add(declaration);
                }
            }
        }
    }
}
