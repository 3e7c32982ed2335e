/*
 * Maps VB type syntax and dotted type names to shared TypeDeclaration objects for a set of
 * projects. The constructor runs the whole resolve pipeline in stage order and reports each stage
 * through ResolveStatusChanged. The stage objects receive this instance, so they can call back
 * into it to register types with AddType and look them up with the GetType overloads. Syntax-based
 * lookups dispatch on the tree node kind and end in ResolveType, which tries global names,
 * enclosing namespaces, file imports and project imports in turn. Registered types live in one
 * Types dictionary keyed by lowercased project GUID and name, and lookups that miss it fall back
 * to the ReferenceResolver.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EVLAFEN.DejaVu.Types;
using VBParser;
using ModuleDeclaration = EVLAFEN.DejaVu.Types.ModuleDeclaration;
using SignatureDeclaration = EVLAFEN.DejaVu.Members.SignatureDeclaration;
using TypeParameter = EVLAFEN.DejaVu.Types.TypeParameter;
using EVLAFEN.DejaVu.Members;
using EVLAFEN.DejaVu.ResolveResults;
using EVLAFEN.DejaVu.Scopes;

namespace EVLAFEN.DejaVu
{
    public class TypeSystem
    {
        /// <summary>
        /// Raised by SetResolveStatus on each stage change; since every stage runs inside the
        /// constructor, only a handler passed to the constructor sees them.
        /// </summary>
        public event Action<ResolveStatus> ResolveStatusChanged;

        public TypeSystem(List<Project> projects)
            : this(projects, null)
        { }

        /// <summary>
        /// Both dictionaries and the IntrinsicTypeResolver are created before Resolve because the
        /// stages it starts receive this partly built instance and can reach AddType and the
        /// lookups; the handler is attached first so it receives every status from ScopeBuilding to
        /// Done.
        /// </summary>
        public TypeSystem(List<Project> projects, Action<ResolveStatus> statusChangedHandler)
        {
            Types = new Dictionary<string, TypeDeclaration>();
            Modules = new Dictionary<Guid, Dictionary<string, List<ModuleDeclaration>>>();
            IntrinsicTypeResolver = new IntrinsicTypeResolver(this);
            if (statusChangedHandler != null)
                this.ResolveStatusChanged += statusChangedHandler;
            Resolve(projects);
        }

        public ResolveStatus ResolveStatus { get; private set; }

        /// <summary>
        /// The status is stored before the event is raised, so a handler reading ResolveStatus sees
        /// the new stage.
        /// </summary>
        public void SetResolveStatus(ResolveStatus resolveStatus)
        {
            ResolveStatus = resolveStatus;
            if (ResolveStatusChanged != null)
                ResolveStatusChanged(ResolveStatus);
        }

        /// <summary>
        /// Order matters: GetScope needs the ScopeResolver created by the first stage, and
        /// LookupType can only fall back to the ReferenceResolver once the second stage has set it.
        /// The TypeScanner and MemberAndVariableResolver instances are not kept after construction.
        /// </summary>
        private void Resolve(List<Project> projects)
        {
            SetResolveStatus(ResolveStatus.ScopeBuilding);
            ScopeResolver = new ScopeResolver(projects);
            SetResolveStatus(ResolveStatus.ReferenceResolving);
            ReferenceResolver = new ReferenceResolver(this, projects);
            SetResolveStatus(ResolveStatus.TypeScanning);
            new TypeScanner(this, projects);
            SetResolveStatus(ResolveStatus.TypeBuilding);
            new MemberAndVariableResolver(this, projects);
            SetResolveStatus(ResolveStatus.Resolving);
            new TypeInstanceResolver(this).Resolve(projects);
            SetResolveStatus(ResolveStatus.Done);
        }

        /// <summary>
        /// Works only after Resolve has created the ScopeResolver; before that the property is
        /// null.
        /// </summary>
        public Scope GetScope(Tree node)
        {
            return ScopeResolver.GetScope(node);
        }

        public IntrinsicTypeResolver IntrinsicTypeResolver { get; private set; }
        
        /// <summary>
        /// Project GUID, then lowercased QualifiedPath of the module, then the modules found there;
        /// GetModules matches that path against a containing namespace so a module's contents can
        /// be reached without naming the module.
        /// </summary>
        private Dictionary<Guid, Dictionary<string, List<ModuleDeclaration>>> Modules { get; set; }

         
        /// <summary>
        /// Keys are lowercased type keys, so two declarations that differ only in case share one
        /// entry.
        /// </summary>
        public Dictionary<string, TypeDeclaration> Types { get; set; }

        internal ReferenceResolver ReferenceResolver { get; set; }
        private ScopeResolver ScopeResolver { get; set; }

        /// <summary>
        /// The first declaration registered under a key wins: a later one with the same key,
        /// ignoring case, is dropped and the existing one returned, so callers should use the
        /// return value. A module is indexed only when it is newly added.
        /// </summary>
        public TypeDeclaration AddType(TypeDeclaration type)
        {
            string key = type.Key.ToLower();
            if (Types.ContainsKey(key))
                return Types[key];
            Types.Add(key, type);

            if (type is ModuleDeclaration)
            {
                AddModule(type as ModuleDeclaration);
            }

            return type;
        }

        /// <summary>
        /// The nested dictionary and list are created on first use, and the Contains check keeps a
        /// module from being listed twice under the same path.
        /// </summary>
        private void AddModule(ModuleDeclaration module)
        {
            if (!Modules.ContainsKey(module.ProjectGuid))
                Modules[module.ProjectGuid] = new Dictionary<string, List<ModuleDeclaration>>();

            if (!Modules[module.ProjectGuid].ContainsKey(module.QualifiedPath.ToLower()))
                Modules[module.ProjectGuid][module.QualifiedPath.ToLower()] = new List<ModuleDeclaration>();

            if (Modules[module.ProjectGuid][module.QualifiedPath.ToLower()].Contains(module))
                return;

            Modules[module.ProjectGuid][module.QualifiedPath.ToLower()].Add(module);
        }

        /// <summary>
        /// Searches only the projects in the given project's ReferencedGuids, in that order, for
        /// modules whose path equals containingNamespace ignoring case. Public modules always
        /// qualify, Friend modules only when they belong to the given project itself, and any other
        /// access level is skipped.
        /// </summary>
        public IEnumerable<ModuleDeclaration> GetModules(string containingNamespace, Project project)
        {
            return project.ReferencedGuids.Where(guid => Modules.ContainsKey(guid)).Select(guid => Modules[guid]).Where(d => d.ContainsKey(containingNamespace.ToLower())).SelectMany(d => d[containingNamespace.ToLower()]).Where(m => m.AccessModifier == AccessModifier.Public || (m.AccessModifier == AccessModifier.Friend && m.ProjectGuid == project.Guid));
        }

        /// <summary>
        /// Without an As clause the type comes from the variable name's type character; with one,
        /// the variable name's array suffix is applied, so Dim a(3) As Integer gives a rank-1 array
        /// of Integer.
        /// </summary>
        public ResolveResult GetType(TypeName typeName, VariableName variableName, string qualifiedPath, CodeFile codeFile, bool createIfNonExisting = true)
        {
            if (typeName == null)
                return GetTypeFromVariableName(variableName, qualifiedPath, codeFile, createIfNonExisting);
            else
                return GetTypeFromTypeName(typeName, variableName.ArrayType, qualifiedPath, codeFile, createIfNonExisting);
        }

        /// <summary>
        /// Null input gives null, and a tree kind other than the four handled here throws.
        /// </summary>
        public ResolveResult GetType(TypeName typeName, string qualifiedPath, CodeFile codeFile, bool createIfNonExisting = true)
        {
            if (typeName == null)
                return null;
            switch (typeName.Type)
            {
                case TreeType.IntrinsicTypeName:
                    return GetTypeFromIntrinsicTypeName(typeName as IntrinsicTypeName, qualifiedPath, codeFile, createIfNonExisting);
                    
                case TreeType.NamedTypeName:
                    return GetType((typeName as NamedTypeName).Name, qualifiedPath, codeFile, createIfNonExisting);
                case TreeType.ConstructedTypeName:
                    return GetTypeFromConstructedName(typeName as ConstructedTypeName, qualifiedPath, codeFile, createIfNonExisting);
                case TreeType.ArrayTypeName:
                    return GetTypeFromArrayTypeName(typeName as ArrayTypeName, qualifiedPath, codeFile, createIfNonExisting);
                default:
                    throw new Exception("unhandeled treetype");
            }
        }

        /// <summary>
        /// Simple names go through their scope so type parameters are checked first; qualified
        /// names skip that check and do not pass createIfNonExisting on.
        /// </summary>
        public ResolveResult GetType(Name typeName, string qualifiedPath, CodeFile codeFile, bool createIfNonExisting = true)
        {
            if (typeName == null)
                return null;
            switch (typeName.Type)
            {
                case TreeType.SimpleName:
                    return GetTypeFromSimpleName(typeName as SimpleName, qualifiedPath, codeFile, createIfNonExisting);
                case TreeType.QualifiedName:
                    return GetTypeFromQualifiedName(typeName as QualifiedName, qualifiedPath, codeFile);
                default:
                    throw new Exception("unhandeled treetype");
            }
        }

        public ResolveResult GetType(Parameter parameter, string qualifiedPath, CodeFile codeFile, bool createIfNonExisting = true)
        {
            return GetType(parameter.ParameterType, parameter.VariableName, qualifiedPath, codeFile, createIfNonExisting);
        }

        /// <summary>
        /// A type parameter of the nearest generic signature in scope shadows every other type of
        /// that name; the match compares names exactly, with case. Otherwise the import-aware
        /// search in ResolveType decides.
        /// </summary>
        public TypeDeclaration GetType(string name, string qualifiedPath, TypeDeclaration callingType, CodeFile codeFile, bool createIfNonExisting, Scope scope)
        {
            if (scope != null)
            {
                SignatureDeclaration sgn = scope.GetTypeParameterSignature();
                if (sgn != null)
                {
                    TypeParameter tp = sgn.TypeParameters.FirstOrDefault(t => t.Name == name);
                    if (tp != null)
                        return tp;
                }
            }
            TypeDeclaration outp = ResolveType(name, qualifiedPath, callingType, codeFile);
            return outp;
        }

        /// <summary>
        /// If the element type cannot be resolved, no array type is built and null is returned.
        /// </summary>
        private ResolveResult GetTypeFromTypeName(TypeName typeName, ArrayTypeName arrayType, string qualifiedPath, CodeFile codeFile, bool createIfNonExisting)
        {
            if (arrayType == null)
            {
                return GetType(typeName, qualifiedPath, codeFile, createIfNonExisting);
            }
            else
            {
                ResolveResult resolveResult = GetType(typeName, qualifiedPath, codeFile, createIfNonExisting);
                if (resolveResult == null)
                    return null;
                return GetArrayType(arrayType, resolveResult.Type, qualifiedPath, codeFile, createIfNonExisting);
            }
        }

        /// <summary>
        /// Walks down to the innermost non-array element, Integer in Integer(,)(), resolves it
        /// once, then rebuilds the array levels starting from the outermost node.
        /// </summary>
        private ResolveResult GetTypeFromArrayTypeName(ArrayTypeName typeName, string qualifiedPath, CodeFile codeFile, bool createIfNonExisting)
        {
            TypeName elementTypeName = typeName;
            do
            {
                elementTypeName = (elementTypeName as ArrayTypeName).ElementTypeName;
            }
            while (elementTypeName is ArrayTypeName);
            ResolveResult resolveResult = GetType(elementTypeName, qualifiedPath, codeFile, createIfNonExisting);
            if (resolveResult == null)
                return null;
            return GetArrayType(typeName, resolveResult.Type, qualifiedPath, codeFile, createIfNonExisting);
        }

        private ResolveResult GetArrayType(ArrayTypeName arrayTypeName, TypeDeclaration elementType, string qualifiedPath, CodeFile codeFile, bool createIfNonExisting)
        {
            ArrayTypeName arrayType = arrayTypeName;
            // Every level is keyed under the element type's project GUID, not under the calling
            // file's project.
            Guid guid = elementType.ProjectGuid;
            // Each array level becomes its own ArrayTypeDeclaration keyed by its rank, so
            // Integer(,)(), whose outer node is the last parentheses, produces a rank-1 array
            // whose result is then wrapped in a rank-2 array.
            int rank = arrayType.Arguments.Count;
            ArrayTypeDeclaration outp = GetArrayType(guid, rank, qualifiedPath, elementType, createIfNonExisting);
            arrayType = arrayType.ElementTypeName as ArrayTypeName;

            // A level that is not registered while createIfNonExisting is false gives null and
            // ends the loop, so no outer level is built on it.
            while (arrayType != null && outp != null)
            {
                rank = arrayType.Arguments.Count;
                ArrayTypeDeclaration type = GetArrayType(guid, rank, qualifiedPath, outp, createIfNonExisting);
                arrayType = arrayType.ElementTypeName as ArrayTypeName;
                outp = type;
            }

            return new TypeReferenceResult(outp, arrayTypeName);

        }

        private ResolveResult GetTypeFromIntrinsicTypeName(IntrinsicTypeName typeName, string qualifiedPath, CodeFile codeFile, bool createIfNonExisting)
        {
            if (typeName == null)
                return null;
            // The parser's intrinsic enum name is mapped through the intrinsic table, and the
            // calling type taken from the node's scope is used for the visibility check.
            string nameofIntrinsic = typeName.IntrinsicType.ToString();
            TypeDeclaration intrinsicType = GetIntrinsicType(nameofIntrinsic, qualifiedPath, GetScope(typeName).GetScopeType(), codeFile, createIfNonExisting);
            return intrinsicType != null ? new TypeReferenceResult(intrinsicType, typeName) : null;
        }

        private ResolveResult GetTypeFromQualifiedName(QualifiedName typeName, string qualifiedPath, CodeFile codeFile)
        {
            if (typeName == null)
                return null;
            string name = SerializationHelper.SerializeName(typeName);
            TypeDeclaration type = ResolveType(name, qualifiedPath, GetScope(typeName).GetScopeType(), codeFile);
            return type != null ? new TypeReferenceResult(type, typeName) : null;
        }

        private ResolveResult GetTypeFromSimpleName(SimpleName typeName, string qualifiedPath, CodeFile codeFile, bool createIfNonExisting)
        {
            if (typeName == null)
                return null;
            TypeDeclaration type = GetType(typeName.Name, qualifiedPath, GetScope(typeName).GetScopeType(), codeFile, createIfNonExisting, GetScope(typeName));
            return type != null ? new TypeReferenceResult(type, typeName) : null;
        }

        private ResolveResult GetTypeFromConstructedName(ConstructedTypeName typeName, string qualifiedPath, CodeFile codeFile, bool createIfNonExisting)
        {
            // For List(Of String) the rank is 1, so the generic definition is looked up as List`1.
            int rank = typeName.TypeArguments.Count;
            ResolveResult genericType = GetGenericType(typeName, rank, qualifiedPath, GetScope(typeName).GetScopeType(), codeFile);
            if (genericType == null)
                return null;
            List<TypeDeclaration> typeArguments = new List<TypeDeclaration>();
            // Type arguments are always resolved with createIfNonExisting set to true, whatever
            // the caller passed, so nested constructed or array arguments get registered. A
            // construction with an argument that cannot be resolved is not resolved either.
            foreach (TypeName arg in typeName.TypeArguments)
            {
                ResolveResult typeArgument = GetType(arg, qualifiedPath, codeFile, true);
                if (typeArgument == null)
                    return null;
                typeArguments.Add(typeArgument.Type);
            }
            // The construction is built first only to compute its key; if that key is already
            // registered, the existing declaration is returned and this one discarded, so each
            // distinct construction maps to one shared object. A new one is stored directly in
            // Types rather than through AddType.
            TypeReferenceResult nonExistingConstruction = new TypeReferenceResult(new ConstructedTypeDeclaration(codeFile.Project.Guid, qualifiedPath, "", genericType.Type as GenericTypeDeclaration, typeArguments, this, codeFile), typeName);
            string key = nonExistingConstruction.Type.Key.ToLower();
            if (Types.ContainsKey(key))
                return new TypeReferenceResult(Types[key], typeName);
            if (!createIfNonExisting)
                return null;
            Types.Add(key, nonExistingConstruction.Type);
            return nonExistingConstruction;
        }

        private ArrayTypeDeclaration GetArrayType(Guid projectId, int rank, string qualifiedPath, TypeDeclaration elementType, bool createIfNonExisting)
        {
            // Same probe-by-key pattern as constructed types, so every array of a given rank and
            // element type is shared. If the key holds a declaration that is not an array, the as
            // cast gives null.
            ArrayTypeDeclaration arrayTypeDec = new ArrayTypeDeclaration(projectId, qualifiedPath, rank, elementType, this, elementType.CodeFile);
            string key = arrayTypeDec.Key.ToLower();
            if (Types.ContainsKey(key))
                return Types[key] as ArrayTypeDeclaration;
            if (!createIfNonExisting)
                return null;
            Types.Add(key, arrayTypeDec);
            return arrayTypeDec;
        }

        private ResolveResult GetGenericType(ConstructedTypeName typeName, int rank, string qualifiedPath, TypeDeclaration callingType, CodeFile codeFile)
        {
            string name = SerializationHelper.SerializeName(((NamedTypeName)typeName).Name);
            string genericName = GetGenericName(name, rank);
            TypeDeclaration type = ResolveType(genericName, qualifiedPath, callingType, codeFile);
            return type != null ? new TypeReferenceResult(type, typeName) : null;
        }

        private TypeDeclaration GetIntrinsicType(string name, string qualifiedPath, TypeDeclaration callingType, CodeFile codeFile, bool createIfNonExisting)
        {
            // The table is keyed in lower case, and names it lacks are resolved as written. The
            // scope passed on is null, so type parameters never shadow intrinsic names.
            string lowerCaseName = name.ToLower();
            if (IntrinsicTypeResolver.IntrinsicTypeConversionTable.ContainsKey(lowerCaseName))
                return GetType(IntrinsicTypeResolver.IntrinsicTypeConversionTable[lowerCaseName], qualifiedPath, callingType, codeFile, createIfNonExisting, null);

            return GetType(name, qualifiedPath, callingType, codeFile, createIfNonExisting, null);
        }

        /// <summary>
        /// Only a variable name whose type character appears in the table gets a type; any other
        /// variable name yields null.
        /// </summary>
        private ResolveResult GetTypeFromVariableName(VariableName variableName, string qualifiedPath, CodeFile codeFile, bool createIfNonExisting)
        {
            Scope localScope = GetScope(variableName);
            TypeDeclaration localVariableType = localScope.GetScopeType();
            if (IntrinsicTypeResolver.TypeCharacterConversionTable.ContainsKey(variableName.Name.TypeCharacter))
            {
                TypeDeclaration declaredType = GetType(IntrinsicTypeResolver.TypeCharacterConversionTable[variableName.Name.TypeCharacter],
                    qualifiedPath, localVariableType, codeFile, createIfNonExisting, GetScope(variableName));
                
                if (variableName.ArrayType == null)
                    return new TypeReferenceResult(declaredType, variableName);
                else
                    return new TypeReferenceResult(GetArrayType(variableName.ArrayType, declaredType, qualifiedPath, codeFile, createIfNonExisting).Type, variableName);
            }
            return null;
        }

        /// <summary>
        /// Tries each source in a fixed order and returns the first hit: a Global. prefix, the
        /// enclosing namespaces of qualifiedPath and then the root, the file's alias imports, its
        /// plain imports, then the project's alias imports and plain imports. A type found locally
        /// therefore hides one reached through an import, and an alias hides a plain import at the
        /// same level.
        /// </summary>
        private TypeDeclaration ResolveType(string name, string qualifiedPath, TypeDeclaration callingType, CodeFile codeFile)
        {
            TypeDeclaration type = ResolveSpecialNames(name, callingType, codeFile);
            if (type != null)
                return type;

            type = ResolveLocallyUsingPath(name, qualifiedPath, callingType, codeFile);
            if (type != null)
                return type;

            foreach (Import import in codeFile.Imports.Where(import => !string.IsNullOrEmpty(import.Alias)))
            {
                type = ResolveUsingAliasImport(name, import, callingType, codeFile);
                if (type != null)
                    return type;
            }

            foreach (Import import in codeFile.Imports.Where(import => string.IsNullOrEmpty(import.Alias)))
            {
                type = ResolveUsingImport(name, import.Namespace, callingType, codeFile);
                if (type != null)
                    return type;
            }

            foreach (Import import in codeFile.Project.Imports.Where(import => !string.IsNullOrEmpty(import.Alias)))
            {
                type = ResolveUsingAliasImport(name, import, callingType, codeFile);
                if (type != null)
                    return type;
            }

            foreach (Import import in codeFile.Project.Imports.Where(import => string.IsNullOrEmpty(import.Alias)))
            {
                type = ResolveUsingImport(name, import.Namespace, callingType, codeFile);
                if (type != null)
                    return type;
            }

            return null;
        }

        /// <summary>
        /// Global.System.String becomes System.String and is looked up from the root only; the
        /// prefix test ignores case, and the 7 characters cut equal the prefix length.
        /// </summary>
        private TypeDeclaration ResolveSpecialNames(string name, TypeDeclaration callingType, CodeFile codeFile)
        {
            if (!name.ToLower().StartsWith("global."))
                return null;
            string nameWithoutGlobal = name.Substring(7);
            return LookupTypePotentiallyNestedInModule("", nameWithoutGlobal, callingType, codeFile);
        }

        /// <summary>
        /// The alias must be the whole first segment: with alias Col, the names Col and Col.List
        /// match, but Coll.X leaves l.X and is rejected. Col alone resolves to the aliased
        /// namespace itself, and Col.List to that namespace plus List.
        /// </summary>
        private TypeDeclaration ResolveUsingAliasImport(string name, Import import, TypeDeclaration callingType, CodeFile codeFile)
        {
            if (!name.StartsWith(import.Alias, StringComparison.OrdinalIgnoreCase))
                return null;
            string aliasLess = name.Substring(import.Alias.Length);
            if (aliasLess.Length != 0 && !aliasLess.StartsWith("."))
                return null;
            if (aliasLess.Length != 0)
                aliasLess = aliasLess.Substring(1);
            return LookupTypePotentiallyNestedInModule("", Combine(import.Namespace, aliasLess), callingType, codeFile);
        }

        /// <summary>
        /// An import of System plus the name Text.StringBuilder gives System.Text.StringBuilder.
        /// </summary>
        private TypeDeclaration ResolveUsingImport(string name, string import, TypeDeclaration callingType, CodeFile codeFile)
        {
            string modNameWithImports = Combine(import, name);
            return LookupTypePotentiallyNestedInModule("", modNameWithImports, callingType, codeFile);
        }

        /// <summary>
        /// Each enclosing namespace from the helper is tried as a qualifier before the bare name is
        /// looked up from the root.
        /// </summary>
        private TypeDeclaration ResolveLocallyUsingPath(string name, string qualifiedPath, TypeDeclaration callingType, CodeFile codeFile)
        {
            List<string> superNamespaces = ResolveHelper.CreateSuperNamespaces(qualifiedPath);
            foreach (string lookupPath in superNamespaces)
            {
                TypeDeclaration outp = LookupTypePotentiallyNestedInModule(lookupPath, name, callingType, codeFile);
                if (outp != null)
                    return outp;
            }
            return LookupTypePotentiallyNestedInModule("", name, callingType, codeFile);
        }

        /// <summary>
        /// After a direct lookup, the name is split to reach types nested in modules. For name
        /// A.B.C and qualifier N, the loop looks, for each visible module M, for N.A.B.C.M in
        /// N.A.B.C, then for N.A.B.M.C in N.A.B, N.A.M.B.C in N.A and N.M.A.B.C in N, stopping at
        /// the first hit.
        /// </summary>
        private TypeDeclaration LookupTypePotentiallyNestedInModule(string qualifier, string name, TypeDeclaration callingType, CodeFile codeFile)
        {
            TypeDeclaration outp = LookupType(Combine(qualifier, name), callingType, codeFile);
            if (outp != null)
                return outp;

            string[] nameParts = GetNameParts(name);
            for (int i = 0; i <= nameParts.Length; i++)
            {
                string potentialModuleLocation = CreateStartOfName(nameParts, i);
                potentialModuleLocation = Combine(qualifier, potentialModuleLocation);
                string namePart = CreateEndOfName(nameParts, i);
                outp = LookUpInModules(callingType, codeFile, potentialModuleLocation, namePart);
                if (outp != null)
                    return outp;
            }

            return null;
        }

        private static string CreateStartOfName(string[] nameParts, int index)
        {
            // The guard keeps Aggregate off an empty sequence, where it would throw; index 0 takes
            // every part and the last index takes none.
            if (index == nameParts.Length)
                return "";
            return nameParts.Take(nameParts.Length - index).Aggregate((s1, s2) => Combine(s1, s2));
        }

        private static string CreateEndOfName(string[] nameParts, int index)
        {
            // Index 0 gives an empty tail, and index n takes the last n parts joined with dots.
            if (index == 0)
                return "";
            return nameParts.Skip(nameParts.Length - index).Aggregate((s1, s2) => Combine(s1, s2));
        }

        private TypeDeclaration LookUpInModules(TypeDeclaration callingType, CodeFile codeFile, string potentialModuleLocation, string name)
        {
            // Only modules visible to the file's project are tried, in the order GetModules yields
            // them.
            foreach (ModuleDeclaration module in GetModules(potentialModuleLocation, codeFile.Project))
            {

                TypeDeclaration type = LookupType(Combine(potentialModuleLocation, Combine(module.Name, name)), callingType, codeFile);
                if (type != null)
                    return type;
            }
            return null;
        }

        private static string[] GetNameParts(string name)
        {
           
            // Splits on dots, so A.B gives two parts and a name without dots gives a single part.
            return name.Split(new char[] { '.' }) ?? new string[] { name };
        }

        private TypeDeclaration LookupType(string name, TypeDeclaration callingType, CodeFile codeFile)
        {
            // Referenced projects are tried in order, and the first visible match wins, even when
            // a later project has a type of the same name.
            foreach (Guid guid in codeFile.Project.ReferencedGuids)
            {
                TypeDeclaration outp = LookupType(name, callingType, guid);
                if (outp != null)
                    return outp;
            }
            return null;
        }

        private TypeDeclaration LookupType(string name, TypeDeclaration callingType, Guid guid)
        {
            TypeDeclaration type = LookupType(name, guid);
            // A type that exists but is not visible to the calling type counts as not found, so
            // the search goes on to the next project.
            return type != null && type.IsVisibleTo(callingType) ? type : null;
        }

        internal TypeDeclaration LookupType(string name, Guid guid)
        {
            // Registered types are matched ignoring case; a miss falls back to the
            // ReferenceResolver, which is null until its stage in Resolve has run. A type found
            // that way is returned without being added to Types.
            string key = GetTypeKey(name, guid).ToLower();
            if(Types.ContainsKey(key))
                return Types[key];

            TypeDeclaration type;
            if (ReferenceResolver != null)
            {
                type = ReferenceResolver.Find(guid, name, "");
                if (type != null)
                    return type;
            }

            return null;
        }

        private static string GetGenericName(string name, int rank)
        {
            // Dictionary with rank 2 gives Dictionary`2, the name a generic definition is looked
            // up under.
            return string.Format("{0}`{1}", name, rank);
        }

        private static string GetTypeKey(string name, Guid guid)
        {
            // The project GUID comes before the dotted name, separated by a colon; callers
            // lowercase the result before using it as a key.
            return string.Format("{0}:{1}", guid, name);
        }

        private static string Combine(string space, string name)
        {
            // Joins with a dot but drops an empty side: ("", "X") gives X and ("N", "") gives N,
            // which keeps root lookups and empty name tails free of stray dots.
            if (string.IsNullOrEmpty(space) && string.IsNullOrEmpty(name))
                return "";
            if (string.IsNullOrEmpty(space))
                return name;
            if (string.IsNullOrEmpty(name))
                return space;
            return string.Format("{0}.{1}", space, name);
        }
    }
}
