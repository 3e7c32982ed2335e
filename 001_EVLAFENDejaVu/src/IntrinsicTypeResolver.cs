/*
 * Computes the result type of Visual Basic unary and binary operators over the intrinsic .NET
 * types, and maps lowercase type keywords and type characters to fully qualified type names. The
 * TypeSystem given to the constructor resolves mscorlib and looks up each name once, filling the
 * declaration table that the typed properties and all operator tables read. Operator tables are
 * built from name triples in one operand order, and FindTypeConversion tries both orders. Each
 * table is built lazily on first use, or all at once by Init, under a class-wide lock with a
 * second null check. FindOperatorType unwraps enum operands, then picks a table or fixed rule per
 * operator, returning null when no result is defined.
 */
using VBParser;
using EnumDeclaration = EVLAFEN.DejaVu.Types.EnumDeclaration;
using EVLAFEN.DejaVu.Types;
using System.Collections.Generic;

namespace EVLAFEN.DejaVu
{
  /// <summary>
  /// Each instance owns its own set of tables, built from the TypeSystem it was given. Constructing
  /// one performs no lookups, so the TypeSystem only has to be able to resolve mscorlib once Init,
  /// a typed property or FindOperatorType first needs a table.
  /// </summary>
  public class IntrinsicTypeResolver
  {
    /// <summary>
    /// All 23 name constants start with "Global.", which AddIntrinsicType strips before asking the
    /// TypeSystem, so Global.System.Boolean is looked up as System.Boolean. The full prefixed
    /// strings are the keys of the declaration table and also the values of the keyword and
    /// type-character tables.
    /// </summary>
    public const string BoolName = "Global.System.Boolean";
    public const string SByteName = "Global.System.SByte";
    public const string ByteName = "Global.System.Byte";
    public const string Int16Name = "Global.System.Int16";
    public const string Int32Name = "Global.System.Int32";
    public const string Int64Name = "Global.System.Int64";
    public const string UInt16Name = "Global.System.UInt16";
    public const string UInt32Name = "Global.System.UInt32";
    public const string UInt64Name = "Global.System.UInt64";
    public const string StringName = "Global.System.String";
    public const string DateTimeName = "Global.System.DateTime";
    public const string CharName = "Global.System.Char";
    public const string SingleName = "Global.System.Single";
    public const string DoubleName = "Global.System.Double";
    public const string DecimalName = "Global.System.Decimal";
    /// <summary>
    /// Object is the catch-all result in every binary table: each row pairs its own type with
    /// Object and yields Object, so Object combined with any type that has a row resolves to Object
    /// for Plus, Minus, Times, Modulus, both divisions and And/Or/Xor.
    /// </summary>
    public const string ObjectName = "Global.System.Object";
    public const string EnumName = "Global.System.Enum";
    public const string VoidName = "Global.System.Void";
    public const string TypeName = "Global.System.Type";
    public const string ArrayName = "Global.System.Array";
    public const string DelegateName = "Global.System.Delegate";
    public const string IAsyncResultName = "Global.System.IAsyncResult";
    public const string AsyncCallbackName = "Global.System.AsyncCallback";
    /// <summary>
    /// Supplies the reference resolver used to find mscorlib and LookupType, which turns each
    /// unprefixed name into a TypeDeclaration; it is read only while building the declaration
    /// table.
    /// </summary>
    private TypeSystem _typeSystem;
    /// <summary>
    /// Keyed by the prefixed constants, with one entry for each of the 23 constants. Every typed
    /// property and every operator table entry is read from here, so the same TypeDeclaration
    /// references are compared throughout the class.
    /// </summary>
    Dictionary<string, TypeDeclaration> _intrinsicTypeDeclarationTable;
    /// <summary>
    /// Maps seven lowercase keyword spellings such as "integer" to a prefixed constant. The default
    /// string comparer is case-sensitive, so a caller must pass the keyword in lowercase to get a
    /// hit, and keywords that are not listed, such as "boolean", find no entry.
    /// </summary>
    Dictionary<string, string> _intrinsicTypeConversionTable;
    /// <summary>
    /// Maps each listed TypeCharacter value to a prefixed constant; several characters share a
    /// target, for example IntegerSymbol and IntegerChar both give Global.System.Int32.
    /// </summary>
    Dictionary<TypeCharacter, string> _typeCharacterConversionTable;
    /// <summary>
    /// Result table for Minus, Times and Modulus. The outer key is the first operand of a stored
    /// pair, the inner key the second, and the value the result type. Each unordered pair is stored
    /// once, under the type that comes earlier in the init order, so lookups must go through
    /// FindTypeConversion, which also tries the swapped order.
    /// </summary>
    Dictionary
      <TypeDeclaration, Dictionary<TypeDeclaration, TypeDeclaration>>
      _minusTimesModOperationConversionTable;
    /// <summary>
    /// Result table for binary Plus. Its numeric rows equal the Minus table's, but it also has
    /// DateTime and Char rows, and String with String gives String here while the Minus table gives
    /// Double for that pair.
    /// </summary>
    Dictionary
      <TypeDeclaration, Dictionary<TypeDeclaration, TypeDeclaration>>
      _plusOperationConversionTable;
    /// <summary>
    /// Result table for FPDivide, stored in the same one-order layout as the Minus table; integral
    /// and Decimal pairs give Double here rather than staying integral.
    /// </summary>
    Dictionary
      <TypeDeclaration, Dictionary<TypeDeclaration, TypeDeclaration>>
      _fPDivisionOperationConversionTable;
    /// <summary>
    /// Result table for IntegerDivide, stored in the same one-order layout; floating, Decimal and
    /// String partners give Int64 here.
    /// </summary>
    Dictionary
      <TypeDeclaration, Dictionary<TypeDeclaration, TypeDeclaration>>
      _intDivisionOperationConversionTable;
    /// <summary>
    /// Result table for And, Or and Xor once both operands are no longer the same enum; Boolean
    /// with Boolean is its only pair that gives Boolean.
    /// </summary>
    Dictionary
      <TypeDeclaration, Dictionary<TypeDeclaration, TypeDeclaration>>
      _andOrXorOperationConversionTable;
    /// <summary>
    /// The three unary tables are keyed by the operand type alone and hold 14 entries each; Char
    /// and DateTime are absent from all three, so FindOperatorType returns null for them.
    /// </summary>
    Dictionary<TypeDeclaration, TypeDeclaration> _unaryPlusConversionTable;
    Dictionary<TypeDeclaration, TypeDeclaration> _unaryMinusConversionTable;
    Dictionary<TypeDeclaration, TypeDeclaration> _unaryNotConversionTable;

    public IntrinsicTypeResolver(TypeSystem typeSystem)
    {
      // Only stores the reference; no table is built here, so construction succeeds whatever the
      // TypeSystem's state, as long as mscorlib can be resolved by the time a table is first
      // needed.
      _typeSystem = typeSystem;
    }

    public void Init()
    {
      // Builds every table eagerly. The order is not load-bearing: the first call, for And/Or/Xor,
      // already reaches SetOpConValue, whose IntrinsicTypeDeclarationTable getter builds the
      // declaration table first, and the later InitIntrinsicTypeDeclarationTable call then finds
      // it set and returns. Calling Init is optional because each getter builds its table on
      // demand, and a second call adds nothing because each builder returns early once its field
      // is set.
      InitAndOrXorOperationConversionTable();
      InitFPDivisionOperationConversionTable();
      InitIntDivisionOperationConversionTable();
      InitIntrinsicTypeConversionTable();
      InitIntrinsicTypeDeclarationTable();
      InitMinusTimesModOperationConversionTable();
      InitPlusOperationConversionTable();
      InitTypeCharacterConversionTable();
      InitUnaryMinusConversionTable();
      InitUnaryNotConversionTable();
      InitUnaryPlusConversionTable();
    }

    //--------------------------------------------------------------------------
    public TypeDeclaration BooleanType
    {
      // Every typed property indexes the declaration table with its constant, building that table
      // on first use. Each of the 23 constants is added by InitIntrinsicTypeDeclarationTable, so
      // none of these indexers misses a key; the value is whatever LookupType returned for that
      // name.
      get { return IntrinsicTypeDeclarationTable[BoolName]; }
    }

    public TypeDeclaration SByteType
    {
      get { return IntrinsicTypeDeclarationTable[SByteName]; }
    }

    public TypeDeclaration ByteType
    {
      get { return IntrinsicTypeDeclarationTable[ByteName]; }
    }

    public TypeDeclaration Int16Type
    {
      get { return IntrinsicTypeDeclarationTable[Int16Name]; }
    }

    public TypeDeclaration Int32Type
    {
      get { return IntrinsicTypeDeclarationTable[Int32Name]; }
    }

    public TypeDeclaration Int64Type
    {
      get { return IntrinsicTypeDeclarationTable[Int64Name]; }
    }

    public TypeDeclaration UInt16Type
    {
      get { return IntrinsicTypeDeclarationTable[UInt16Name]; }
    }

    public TypeDeclaration UInt32Type
    {
      get { return IntrinsicTypeDeclarationTable[UInt32Name]; }
    }

    public TypeDeclaration UInt64Type
    {
      get { return IntrinsicTypeDeclarationTable[UInt64Name]; }
    }

    public TypeDeclaration StringType
    {
      // Concatenate returns this type for any pair without an Object side, and the Plus table
      // yields it for the DateTime, Char and String pairs.
      get { return IntrinsicTypeDeclarationTable[StringName]; }
    }

    public TypeDeclaration DateTimeType
    {
      // DateTime and Char appear in no operator table except Plus; Power rejects them outright and
      // comparisons reject them unless both sides have the same one of these types.
      get { return IntrinsicTypeDeclarationTable[DateTimeName]; }
    }

    public TypeDeclaration CharType
    {
      get { return IntrinsicTypeDeclarationTable[CharName]; }
    }

    public TypeDeclaration SingleType
    {
      get { return IntrinsicTypeDeclarationTable[SingleName]; }
    }

    public TypeDeclaration DoubleType
    {
      get { return IntrinsicTypeDeclarationTable[DoubleName]; }
    }

    public TypeDeclaration DecimalType
    {
      get { return IntrinsicTypeDeclarationTable[DecimalName]; }
    }

    public TypeDeclaration ObjectType
    {
      get { return IntrinsicTypeDeclarationTable[ObjectName]; }
    }

    public TypeDeclaration EnumType
    {
      // Enum, Void, Type, Array, Delegate, IAsyncResult and AsyncCallback have no entry in any
      // operator table, so every table-driven case of FindOperatorType gives null for them, while
      // Concatenate, Power, the comparisons and AndAlso still return a type.
      get { return IntrinsicTypeDeclarationTable[EnumName]; }
    }

    public TypeDeclaration VoidType
    {
      get { return IntrinsicTypeDeclarationTable[VoidName]; }
    }

    public TypeDeclaration TypeType
    {
      get { return IntrinsicTypeDeclarationTable[TypeName]; }
    }

    public TypeDeclaration ArrayType
    {
      get { return IntrinsicTypeDeclarationTable[ArrayName]; }
    }

    public TypeDeclaration DelegateType
    {
      get { return IntrinsicTypeDeclarationTable[DelegateName]; }
    }

    public TypeDeclaration IAsyncResultType
    {
      get { return IntrinsicTypeDeclarationTable[IAsyncResultName]; }
    }

    public TypeDeclaration AsyncCallbackType
    {
      get { return IntrinsicTypeDeclarationTable[AsyncCallbackName]; }
    }
    
    //--------------------------------------------------------------------------
    // Summary:
    //   Indicates whether the given type is a numeric type according to
    //   the rules set forth in VBSpec.
    public bool IsNumericType(TypeDeclaration type)
    {
      // Tests against eleven declarations: the four signed and four unsigned integral types plus
      // Single, Double and Decimal. Boolean, Char, String, DateTime and Object count as
      // non-numeric here, and an enum declaration is not replaced by its underlying type first,
      // unlike in FindOperatorType.
      return type == UInt16Type || type == Int16Type ||
             type == UInt32Type || type == Int32Type ||
             type == UInt64Type || type == Int64Type ||
             type == SingleType || type == DoubleType ||
             type == DecimalType ||
             type == SByteType  || type == ByteType;
    }

    //--------------------------------------------------------------------------
    public TypeDeclaration FindOperatorType(
      OperatorType operatorType,
      TypeDeclaration operand)
    {
      // Unary overload. Negate and Plus look the operand up after replacing an enum with its
      // underlying type, while Not keeps the enum itself. Any operator other than these three, and
      // any operand missing from the chosen table such as Char or DateTime, gives null. There is
      // no null guard here, and Dictionary.ContainsKey throws ArgumentNullException for a null
      // key, so the operand must not be null.
      switch (operatorType)
      {
        case OperatorType.Negate:
          // Negating an enum value yields the negation type of its underlying type rather than the
          // enum; for an enum over Byte the result is Int16 through the Byte entry of the unary
          // Minus table.
          if (operand is EnumDeclaration)
          {
            operand = (operand as EnumDeclaration).UnderlyingType;
          }
          // Example: UInt32 gives Int64 and UInt64 gives Decimal, since the negated range of an
          // unsigned type does not fit the signed type of the same size.
          if (!UnaryMinusConversionTable.ContainsKey(operand)) return null;
          return UnaryMinusConversionTable[operand];

        case OperatorType.Not:
          // Not on an enum keeps the enum type without consulting the table; Negate and Plus do
          // not get this treatment.
          if (operand is EnumDeclaration)
          {
            return operand;
          }
          // Example: Not on Double or String gives Int64, and Not on Boolean gives Boolean.
          if (!UnaryNotConversionTable.ContainsKey(operand)) return null;
          return UnaryNotConversionTable[operand];

        case OperatorType.Plus:
          // As with Negate, an enum under unary Plus is typed by its underlying type, so an enum
          // over Int32 gives Int32.
          if (operand is EnumDeclaration)
          {
            operand = (operand as EnumDeclaration).UnderlyingType;
          }
          // Unary Plus is the identity except that Boolean gives SByte and String gives Double.
          if (!UnaryPlusConversionTable.ContainsKey(operand)) return null;
          return UnaryPlusConversionTable[operand];

        // Any other OperatorType, including binary operators such as Minus or Concatenate, returns
        // null rather than throwing.
        default:
          return null;
      }
    }

    //--------------------------------------------------------------------------
    public TypeDeclaration FindOperatorType(
      OperatorType operatorType,
      TypeDeclaration firstOperand,
      TypeDeclaration secondOperand)
    {
      // Either operand being null ends the lookup with null before any enum unwrapping or
      // dictionary access, so neither null argument reaches ContainsKey.
      if (firstOperand == null || secondOperand == null)
      {
        return null;
      }
      
      // Bitwise And, Or and Xor on two operands of the same enum keep that enum type. This must
      // run before the unwrapping below, which would turn both into the underlying type and give
      // the table result instead, for example Int32 for an enum over Int32.
      if (firstOperand is EnumDeclaration && secondOperand is EnumDeclaration &&
        firstOperand == secondOperand)
      {
        // Every other operator on two equal enums, and any operator on two different enums, falls
        // through to the unwrapped path.
        switch (operatorType)
        {
          case OperatorType.And:
          case OperatorType.Or:
          case OperatorType.Xor:
            return firstOperand;
          default:
            break;
        }
      }

      // From here on enums count as their underlying types, so an enum over Int16 plus an Int32
      // resolves exactly like Int16 plus Int32, giving Int32.
      if (firstOperand is EnumDeclaration)
      {
        firstOperand = (firstOperand as EnumDeclaration).UnderlyingType;
      }
      if (secondOperand is EnumDeclaration)
      {
        secondOperand = (secondOperand as EnumDeclaration).UnderlyingType;
      }

      // Each case either delegates to one of the pair tables through FindTypeConversion or applies
      // a fixed rule; the table-driven cases give null whenever the pair has no entry in either
      // order.
      switch (operatorType)
      {
        // Plus uses its own table because it also defines DateTime, Char and String pairs.
        // Example: String + Char finds no Char in the String row, then finds String in the Char
        // row and returns String.
        case OperatorType.Plus:
          return FindTypeConversion(
            PlusOperationConversionTable, firstOperand, secondOperand);

        // Minus, Times and Modulus share one table. Example: Int32 with UInt32 gives Int64 and
        // Int64 with UInt64 gives Decimal, while a DateTime or Char operand has no row and gives
        // null.
        case OperatorType.Minus:
        case OperatorType.Times:
        case OperatorType.Modulus:
          return FindTypeConversion(
            MinusTimesModOperationConversionTable, firstOperand, secondOperand);

        // Floating-point division gives Double for every pair of Boolean, integral or Decimal
        // types, Single when one side is Single and the other is Boolean, integral, Decimal or
        // Single, and Object when either side is Object.
        case OperatorType.FPDivide:
          return FindTypeConversion(
            FPDivisionOperationConversionTable, firstOperand, secondOperand);

        // Integer division mostly follows the Minus table, but a Decimal, Single, Double or String
        // partner gives Int64, and a signed type or Boolean with UInt64 gives Int64 rather than
        // Decimal. Example: Int32 integer-divided by Double gives Int64.
        case OperatorType.IntegerDivide:
          return FindTypeConversion(
            IntDivisionOperationConversionTable, firstOperand, secondOperand);

        // Concatenation accepts any pair of non-null types without a table check: Object if either
        // side is Object, otherwise String, so even DateTime with Char gives String.
        case OperatorType.Concatenate:
          if (firstOperand == ObjectType || secondOperand == ObjectType)
          {
            return ObjectType;
          }
          return StringType;
          
        // The shift result depends only on the first operand; the shift count's type is never
        // examined. Example: Byte shifted by anything gives Byte, Double shifted by anything gives
        // Int64.
        case OperatorType.ShiftLeft:
        case OperatorType.ShiftRight:
          // Boolean shifts as SByte, the same mapping Boolean gets in the unary Plus and Minus
          // tables.
          if (firstOperand == BooleanType || firstOperand == SByteType)
          {
            return SByteType;
          }
          if (firstOperand == ByteType)
          {
            return ByteType;
          }
          if (firstOperand == Int16Type)
          {
            return Int16Type;
          }
          if (firstOperand == UInt16Type)
          {
            return UInt16Type;
          }
          if (firstOperand == Int32Type)
          {
            return Int32Type;
          }
          if (firstOperand == UInt32Type)
          {
            return UInt32Type;
          }
          // Int64 and the non-integral left operands Decimal, Single, Double and String all shift
          // as Int64.
          if (firstOperand == Int64Type || firstOperand == DecimalType ||
            firstOperand == SingleType || firstOperand == DoubleType ||
            firstOperand == StringType)
          {
            return Int64Type;
          }
          if (firstOperand == UInt64Type)
          {
            return UInt64Type;
          }
          if (firstOperand == ObjectType)
          {
            return ObjectType;
          }
          // A first operand matched by none of the checks, such as Char, DateTime or a
          // non-intrinsic type, breaks out of the switch and reaches the trailing return null.
          break;

        // Power uses no table: it gives null if either side is DateTime or Char and Double for
        // every other pair, including Boolean, String and Object operands and types absent from
        // the tables.
        case OperatorType.Power:
          if (firstOperand == DateTimeType || firstOperand == CharType ||
            secondOperand == DateTimeType || secondOperand == CharType)
          {
            return null;
          }
          return DoubleType;

        // And, Or and Xor on differing or non-enum operands use their table. Boolean with SByte
        // gives SByte and with Byte gives Int16, and any Decimal, Single, Double or String partner
        // of a non-Object type gives Int64.
        case OperatorType.And:
        case OperatorType.Or:
        case OperatorType.Xor:
          return FindTypeConversion(
            AndOrXorOperationConversionTable, firstOperand, secondOperand);

        // Short-circuit logic, Like, Is and IsNot always type as Boolean once both operands are
        // non-null; the operand types themselves are not checked.
        case OperatorType.AndAlso:
        case OperatorType.OrElse:
        case OperatorType.Like:
        case OperatorType.Is:
        case OperatorType.IsNot:
          return BooleanType;

        case OperatorType.Equal:
        case OperatorType.NotEqual:
        case OperatorType.LessThan:
        case OperatorType.LessThanOrEqual:
        case OperatorType.GreaterThan:
        case OperatorType.GreaterThanOrEqual:
          // A comparison is rejected only when exactly one side is DateTime or Char, which
          // includes DateTime against Char. DateTime with DateTime and Char with Char compare, and
          // any other pair, such as Int32 with String, gives Boolean.
          if ((firstOperand == DateTimeType && secondOperand != DateTimeType) ||
            (firstOperand == CharType && secondOperand != CharType) ||
            (secondOperand == DateTimeType && firstOperand != DateTimeType) ||
            (secondOperand == CharType && firstOperand != CharType))
          {
            return null;
          }
          return BooleanType;

        // Unary-only operators such as Negate and Not land here and give null from this overload.
        default:
          return null;
      }
      // Reached only through the shift case's break, since every other case returns directly.
      return null;
    }

    //--------------------------------------------------------------------------
    private TypeDeclaration FindTypeConversion(
      Dictionary
        <TypeDeclaration, Dictionary<TypeDeclaration, TypeDeclaration>>
        conversionTable,
      TypeDeclaration firstOperand,
      TypeDeclaration secondOperand)
    {
      // Each pair is stored in one order, so the lookup tries (first, second) and then (second,
      // first). A missing row for the first operand returns null at once without trying the swap,
      // so any type used as a column must also have a row of its own; every column type in these
      // tables has one. Example: Int32 with Byte finds the Int32 row lacking Byte, then the Byte
      // row holding Int32, and returns Int32.
      if (!conversionTable.ContainsKey(firstOperand))
      {
        return null;
      }

      // Direct hit in the stored order, for example Byte with Int32.
      if (conversionTable[firstOperand].ContainsKey(secondOperand))
      {
        return conversionTable[firstOperand][secondOperand];
      }

      // The swapped lookup needs a row for the second operand; a type absent from the table
      // altogether, such as DateTime in the Minus table when it is the second operand, ends here
      // with null.
      if (!conversionTable.ContainsKey(secondOperand))
      {
        return null;
      }

      // If both orders were ever stored, the direct order above would win and this entry would not
      // be consulted.
      if (conversionTable[secondOperand].ContainsKey(firstOperand))
      {
        return conversionTable[secondOperand][firstOperand];
      }

      // Both rows exist but neither holds the other, for example Boolean with DateTime in the Plus
      // table.
      return null;
    }

    //--------------------------------------------------------------------------
    private Dictionary<TypeDeclaration, TypeDeclaration>
      UnaryPlusConversionTable
    {
      get
      {
        // Builds on first read. The init method re-checks the field under the lock, so two threads
        // that both see null here do not add the entries twice.
        if (_unaryPlusConversionTable == null)
        {
          InitUnaryPlusConversionTable();
        }
        return _unaryPlusConversionTable;
      }
    }

    private Dictionary<TypeDeclaration, TypeDeclaration>
      UnaryMinusConversionTable
    {
      get
      {
        if (_unaryMinusConversionTable == null)
        {
          InitUnaryMinusConversionTable();
        }
        return _unaryMinusConversionTable;
      }
    }

    private Dictionary<TypeDeclaration, TypeDeclaration>
      UnaryNotConversionTable
    {
      get
      {
        if (_unaryNotConversionTable == null)
        {
          InitUnaryNotConversionTable();
        }
        return _unaryNotConversionTable;
      }
    }

    /// <summary>
    /// Visible to other classes in the assembly; its values are the same prefixed constants that
    /// key the declaration table.
    /// </summary>
    internal Dictionary<TypeCharacter, string> TypeCharacterConversionTable
    {
      get
      {
        if (_typeCharacterConversionTable == null)
        {
          InitTypeCharacterConversionTable();
        }
        return _typeCharacterConversionTable;
      }
    }
    
    /// <summary>
    /// Visible to other classes in the assembly, with the same lazy pattern; its keys are lowercase
    /// and compared case-sensitively.
    /// </summary>
    internal Dictionary<string, string> IntrinsicTypeConversionTable
    {
      get
      {
        if (_intrinsicTypeConversionTable == null)
        {
          InitIntrinsicTypeConversionTable();
        }
        return _intrinsicTypeConversionTable;
      }
    }
      
    /// <summary>
    /// Private because declarations are handed out through the typed properties. SetOpConValue also
    /// reads through this getter, which is what lets the operator tables be built in any order.
    /// </summary>
    private Dictionary<string, TypeDeclaration> IntrinsicTypeDeclarationTable
    {
      get
      {
        if (_intrinsicTypeDeclarationTable == null)
        {
          InitIntrinsicTypeDeclarationTable();
        }
        return _intrinsicTypeDeclarationTable;
      }
    }
      
    private Dictionary
      <TypeDeclaration, Dictionary<TypeDeclaration, TypeDeclaration>>
      MinusTimesModOperationConversionTable
    {
      get
      {
        // Building this table reads the declaration table through its getter, which may in turn
        // build that table first while this builder already holds the lock.
        if (_minusTimesModOperationConversionTable == null)
        {
          InitMinusTimesModOperationConversionTable();
        }
        return _minusTimesModOperationConversionTable;
      }
    }

    private Dictionary
      <TypeDeclaration, Dictionary<TypeDeclaration, TypeDeclaration>>
      PlusOperationConversionTable
    {
      get
      {
        if (_plusOperationConversionTable == null)
        {
          InitPlusOperationConversionTable();
        }
        return _plusOperationConversionTable;
      }
    }

    private Dictionary
      <TypeDeclaration, Dictionary<TypeDeclaration, TypeDeclaration>>
      FPDivisionOperationConversionTable
    {
      get
      {
        if (_fPDivisionOperationConversionTable == null)
        {
          InitFPDivisionOperationConversionTable();
        }
        return _fPDivisionOperationConversionTable;
      }
    }

    private Dictionary
      <TypeDeclaration, Dictionary<TypeDeclaration, TypeDeclaration>>
      IntDivisionOperationConversionTable
    {
      get
      {
        if (_intDivisionOperationConversionTable == null)
        {
          InitIntDivisionOperationConversionTable();
        }
        return _intDivisionOperationConversionTable;
      }
    }

    private Dictionary
      <TypeDeclaration, Dictionary<TypeDeclaration, TypeDeclaration>>
      AndOrXorOperationConversionTable
    {
      get
      {
        if (_andOrXorOperationConversionTable == null)
        {
          InitAndOrXorOperationConversionTable();
        }
        return _andOrXorOperationConversionTable;
      }
    }

    //--------------------------------------------------------------------------
    private void InitUnaryPlusConversionTable()
    {
      // Every builder locks on the class's Type object, one monitor shared by all instances, so
      // builds on different instances are serialized too. Monitor locks are reentrant, so when a
      // builder's first read of a typed property triggers the declaration table build on the same
      // thread, the nested lock does not deadlock.
      lock (typeof(IntrinsicTypeResolver))
      {
        // Second check inside the lock: a thread that waited while another built this table
        // returns here instead of calling Add again, which would throw ArgumentException on a
        // duplicate key.
        if (_unaryPlusConversionTable != null)
        {
          return;
        }
        // The first typed property read below, BooleanType, builds the declaration table if it
        // does not exist yet, nested inside this lock.
        _unaryPlusConversionTable = new Dictionary<TypeDeclaration, TypeDeclaration>();

        // Unary Plus keeps every numeric type as it is, and only Boolean changes, to SByte; the
        // trailing comments list the result and then the operand.
        _unaryPlusConversionTable.Add(BooleanType,   SByteType);     // SByte      Boolean
        _unaryPlusConversionTable.Add(SByteType  ,   SByteType);     // SByte      SByte
        _unaryPlusConversionTable.Add(ByteType   ,   ByteType);      // Byte       Byte
        _unaryPlusConversionTable.Add(Int16Type  ,   Int16Type);     // Short      Short
        _unaryPlusConversionTable.Add(UInt16Type ,   UInt16Type);    // UShort     UShort
        _unaryPlusConversionTable.Add(Int32Type  ,   Int32Type);     // Integer    Integer
        _unaryPlusConversionTable.Add(UInt32Type ,   UInt32Type);    // UInteger   UInteger
        _unaryPlusConversionTable.Add(Int64Type  ,   Int64Type);     // Long       Long
        _unaryPlusConversionTable.Add(UInt64Type ,   UInt64Type);    // ULong      ULong
        _unaryPlusConversionTable.Add(DecimalType,   DecimalType);   // Decimal    Decimal
        _unaryPlusConversionTable.Add(SingleType ,   SingleType);    // Single     Single
        _unaryPlusConversionTable.Add(DoubleType ,   DoubleType);    // Double     Double
        // A String operand gives Double, as it does for unary Minus; Char and DateTime get no
        // entry, so FindOperatorType returns null for them.
        _unaryPlusConversionTable.Add(StringType,    DoubleType);    // Double     String
        _unaryPlusConversionTable.Add(ObjectType ,   ObjectType);    // Object     Object
      }
    }

    //--------------------------------------------------------------------------
    private void InitUnaryMinusConversionTable()
    {
      lock (typeof(IntrinsicTypeResolver))
      {
        if (_unaryMinusConversionTable != null)
        {
          return;
        }
        _unaryMinusConversionTable = new Dictionary<TypeDeclaration, TypeDeclaration>();

        _unaryMinusConversionTable.Add(BooleanType,   SByteType);     // SByte      Boolean
        _unaryMinusConversionTable.Add(SByteType  ,   SByteType);     // SByte      SByte
        // Negation widens each unsigned type to the next larger signed one: Byte to Int16, UInt16
        // to Int32, UInt32 to Int64, since for example -65535 does not fit Int16.
        _unaryMinusConversionTable.Add(ByteType   ,   Int16Type);     // Short      Byte
        _unaryMinusConversionTable.Add(Int16Type  ,   Int16Type);     // Short      Short
        _unaryMinusConversionTable.Add(UInt16Type ,   Int32Type);     // Integer    UShort
        _unaryMinusConversionTable.Add(Int32Type  ,   Int32Type);     // Integer    Integer
        _unaryMinusConversionTable.Add(UInt32Type ,   Int64Type);     // Long       UInteger
        _unaryMinusConversionTable.Add(Int64Type  ,   Int64Type);     // Long       Long
        // UInt64 has no wider signed integral type, so its negation goes to Decimal.
        _unaryMinusConversionTable.Add(UInt64Type ,   DecimalType);   // Decimal    ULong
        _unaryMinusConversionTable.Add(DecimalType,   DecimalType);   // Decimal    Decimal
        _unaryMinusConversionTable.Add(SingleType ,   SingleType);    // Single     Single
        _unaryMinusConversionTable.Add(DoubleType ,   DoubleType);    // Double     Double
        // String negates to Double, the same result unary Plus gives it; Object stays Object.
        _unaryMinusConversionTable.Add(StringType,    DoubleType);    // Double     String
        _unaryMinusConversionTable.Add(ObjectType ,   ObjectType);    // Object     Object
      }
    }
    
    //--------------------------------------------------------------------------
    private void InitUnaryNotConversionTable()
    {
      lock (typeof(IntrinsicTypeResolver))
      {
        if (_unaryNotConversionTable != null)
        {
          return;
        }
        _unaryNotConversionTable = new Dictionary<TypeDeclaration, TypeDeclaration>();

        // Not keeps Boolean and every integral type unchanged, signed or unsigned.
        _unaryNotConversionTable.Add(BooleanType,   BooleanType);   // Boolean    Boolean
        _unaryNotConversionTable.Add(SByteType  ,   SByteType);     // SByte      SByte
        _unaryNotConversionTable.Add(ByteType   ,   ByteType);      // Byte       Byte
        _unaryNotConversionTable.Add(Int16Type  ,   Int16Type);     // Short      Short
        _unaryNotConversionTable.Add(UInt16Type ,   UInt16Type);    // UShort     UShort
        _unaryNotConversionTable.Add(Int32Type  ,   Int32Type);     // Integer    Integer
        _unaryNotConversionTable.Add(UInt32Type ,   UInt32Type);    // UInteger   UInteger
        _unaryNotConversionTable.Add(Int64Type  ,   Int64Type);     // Long       Long
        _unaryNotConversionTable.Add(UInt64Type ,   UInt64Type);    // ULong      ULong
        // Decimal, Single, Double and String all become Int64 under Not.
        _unaryNotConversionTable.Add(DecimalType,   Int64Type);     // Long       Decimal
        _unaryNotConversionTable.Add(SingleType ,   Int64Type);     // Long       Single
        _unaryNotConversionTable.Add(DoubleType ,   Int64Type);     // Long       Double
        // String becomes Int64 under Not but Double under unary Plus and Minus.
        _unaryNotConversionTable.Add(StringType,    Int64Type);     // Long       String
        _unaryNotConversionTable.Add(ObjectType ,   ObjectType);    // Object     Object
      }
    }

    //--------------------------------------------------------------------------
    private void InitFPDivisionOperationConversionTable()
    {
      lock (typeof(IntrinsicTypeResolver))
      {
        if (_fPDivisionOperationConversionTable != null)
        {
          return;
        }
        // Only the outer dictionary is created here; each row's inner dictionary is created by
        // SetOpConValue on that row's first entry.
        _fPDivisionOperationConversionTable = 
          new Dictionary<
            TypeDeclaration, 
            Dictionary<TypeDeclaration, TypeDeclaration>>();

        // Rows follow a fixed type order starting with Boolean, and each row pairs its type only
        // with itself and the types after it; earlier pairs are reached through
        // FindTypeConversion's swapped lookup. Example: Double with Boolean is stored only as the
        // Boolean, Double entry.
        SetOpConValue(_fPDivisionOperationConversionTable, BoolName,     BoolName,     DoubleName);  // Double          | Boolean    Boolean
        SetOpConValue(_fPDivisionOperationConversionTable, BoolName,     SByteName,    DoubleName);  // Double          | Boolean    SByte
        SetOpConValue(_fPDivisionOperationConversionTable, BoolName,     ByteName,     DoubleName);  // Double          | Boolean    Byte
        SetOpConValue(_fPDivisionOperationConversionTable, BoolName,     Int16Name,    DoubleName);  // Double          | Boolean    Short
        SetOpConValue(_fPDivisionOperationConversionTable, BoolName,     UInt16Name,   DoubleName);  // Double          | Boolean    UShort
        SetOpConValue(_fPDivisionOperationConversionTable, BoolName,     Int32Name,    DoubleName);  // Double          | Boolean    Integer
        SetOpConValue(_fPDivisionOperationConversionTable, BoolName,     UInt32Name,   DoubleName);  // Double          | Boolean    UInteger
        SetOpConValue(_fPDivisionOperationConversionTable, BoolName,     Int64Name,    DoubleName);  // Double          | Boolean    Long
        SetOpConValue(_fPDivisionOperationConversionTable, BoolName,     UInt64Name,   DoubleName);  // Double          | Boolean    ULong
        SetOpConValue(_fPDivisionOperationConversionTable, BoolName,     DecimalName,  DoubleName);  // Double          | Boolean    Decimal
        // Single is the one partner that keeps division out of Double for Boolean, integral and
        // Decimal rows: Boolean with Single gives Single.
        SetOpConValue(_fPDivisionOperationConversionTable, BoolName,     SingleName,   SingleName);  // Single          | Boolean    Single
        SetOpConValue(_fPDivisionOperationConversionTable, BoolName,     DoubleName,   DoubleName);  // Double          | Boolean    Double
        SetOpConValue(_fPDivisionOperationConversionTable, BoolName,     StringName,   DoubleName);  // Double          | Boolean    String
        // Every row of this table ends with its Object pair yielding Object.
        SetOpConValue(_fPDivisionOperationConversionTable, BoolName,     ObjectName,   ObjectName);  // Object          | Boolean    Object

        SetOpConValue(_fPDivisionOperationConversionTable, SByteName,    SByteName,    DoubleName);  // Double          | SByte      SByte
        SetOpConValue(_fPDivisionOperationConversionTable, SByteName,    ByteName,     DoubleName);  // Double          | SByte      Byte
        SetOpConValue(_fPDivisionOperationConversionTable, SByteName,    Int16Name,    DoubleName);  // Double          | SByte      Short
        SetOpConValue(_fPDivisionOperationConversionTable, SByteName,    UInt16Name,   DoubleName);  // Double          | SByte      UShort
        SetOpConValue(_fPDivisionOperationConversionTable, SByteName,    Int32Name,    DoubleName);  // Double          | SByte      Integer
        SetOpConValue(_fPDivisionOperationConversionTable, SByteName,    UInt32Name,   DoubleName);  // Double          | SByte      UInteger
        SetOpConValue(_fPDivisionOperationConversionTable, SByteName,    Int64Name,    DoubleName);  // Double          | SByte      Long
        SetOpConValue(_fPDivisionOperationConversionTable, SByteName,    UInt64Name,   DoubleName);  // Double          | SByte      ULong
        SetOpConValue(_fPDivisionOperationConversionTable, SByteName,    DecimalName,  DoubleName);  // Double          | SByte      Decimal
        SetOpConValue(_fPDivisionOperationConversionTable, SByteName,    SingleName,   SingleName);  // Single          | SByte      Single
        SetOpConValue(_fPDivisionOperationConversionTable, SByteName,    DoubleName,   DoubleName);  // Double          | SByte      Double
        SetOpConValue(_fPDivisionOperationConversionTable, SByteName,    StringName,   DoubleName);  // Double          | SByte      String
        SetOpConValue(_fPDivisionOperationConversionTable, SByteName,    ObjectName,   ObjectName);  // Object          | SByte      Object

        SetOpConValue(_fPDivisionOperationConversionTable, ByteName,     ByteName,     DoubleName);  // Double          | Byte       Byte
        SetOpConValue(_fPDivisionOperationConversionTable, ByteName,     Int16Name,    DoubleName);  // Double          | Byte       Short
        SetOpConValue(_fPDivisionOperationConversionTable, ByteName,     UInt16Name,   DoubleName);  // Double          | Byte       UShort
        SetOpConValue(_fPDivisionOperationConversionTable, ByteName,     Int32Name,    DoubleName);  // Double          | Byte       Integer
        SetOpConValue(_fPDivisionOperationConversionTable, ByteName,     UInt32Name,   DoubleName);  // Double          | Byte       UInteger
        SetOpConValue(_fPDivisionOperationConversionTable, ByteName,     Int64Name,    DoubleName);  // Double          | Byte       Long
        SetOpConValue(_fPDivisionOperationConversionTable, ByteName,     UInt64Name,   DoubleName);  // Double          | Byte       ULong
        SetOpConValue(_fPDivisionOperationConversionTable, ByteName,     DecimalName,  DoubleName);  // Double          | Byte       Decimal
        SetOpConValue(_fPDivisionOperationConversionTable, ByteName,     SingleName,   SingleName);  // Single          | Byte       Single
        SetOpConValue(_fPDivisionOperationConversionTable, ByteName,     DoubleName,   DoubleName);  // Double          | Byte       Double
        SetOpConValue(_fPDivisionOperationConversionTable, ByteName,     StringName,   DoubleName);  // Double          | Byte       String
        SetOpConValue(_fPDivisionOperationConversionTable, ByteName,     ObjectName,   ObjectName);  // Object          | Byte       Object

        SetOpConValue(_fPDivisionOperationConversionTable, Int16Name,    Int16Name,    DoubleName);  // Double          | Short      Short
        SetOpConValue(_fPDivisionOperationConversionTable, Int16Name,    UInt16Name,   DoubleName);  // Double          | Short      UShort
        SetOpConValue(_fPDivisionOperationConversionTable, Int16Name,    Int32Name,    DoubleName);  // Double          | Short      Integer
        SetOpConValue(_fPDivisionOperationConversionTable, Int16Name,    UInt32Name,   DoubleName);  // Double          | Short      UInteger
        SetOpConValue(_fPDivisionOperationConversionTable, Int16Name,    Int64Name,    DoubleName);  // Double          | Short      Long
        SetOpConValue(_fPDivisionOperationConversionTable, Int16Name,    UInt64Name,   DoubleName);  // Double          | Short      ULong
        SetOpConValue(_fPDivisionOperationConversionTable, Int16Name,    DecimalName,  DoubleName);  // Double          | Short      Decimal
        SetOpConValue(_fPDivisionOperationConversionTable, Int16Name,    SingleName,   SingleName);  // Single          | Short      Single
        SetOpConValue(_fPDivisionOperationConversionTable, Int16Name,    DoubleName,   DoubleName);  // Double          | Short      Double
        SetOpConValue(_fPDivisionOperationConversionTable, Int16Name,    StringName,   DoubleName);  // Double          | Short      String
        SetOpConValue(_fPDivisionOperationConversionTable, Int16Name,    ObjectName,   ObjectName);  // Object          | Short      Object
                                                                                                    
        SetOpConValue(_fPDivisionOperationConversionTable, UInt16Name,   UInt16Name,   DoubleName);  // Double          | UShort     UShort
        SetOpConValue(_fPDivisionOperationConversionTable, UInt16Name,   Int32Name,    DoubleName);  // Double          | UShort     Integer
        SetOpConValue(_fPDivisionOperationConversionTable, UInt16Name,   UInt32Name,   DoubleName);  // Double          | UShort     UInteger
        SetOpConValue(_fPDivisionOperationConversionTable, UInt16Name,   Int64Name,    DoubleName);  // Double          | UShort     Long
        SetOpConValue(_fPDivisionOperationConversionTable, UInt16Name,   UInt64Name,   DoubleName);  // Double          | UShort     ULong
        SetOpConValue(_fPDivisionOperationConversionTable, UInt16Name,   DecimalName,  DoubleName);  // Double          | UShort     Decimal
        SetOpConValue(_fPDivisionOperationConversionTable, UInt16Name,   SingleName,   SingleName);  // Single          | UShort     Single
        SetOpConValue(_fPDivisionOperationConversionTable, UInt16Name,   DoubleName,   DoubleName);  // Double          | UShort     Double
        SetOpConValue(_fPDivisionOperationConversionTable, UInt16Name,   StringName,   DoubleName);  // Double          | UShort     String
        SetOpConValue(_fPDivisionOperationConversionTable, UInt16Name,   ObjectName,   ObjectName);  // Object          | UShort     Object
                                                                                                    
        SetOpConValue(_fPDivisionOperationConversionTable, Int32Name,    Int32Name,    DoubleName);  // Double          | Integer    Integer
        SetOpConValue(_fPDivisionOperationConversionTable, Int32Name,    UInt32Name,   DoubleName);  // Double          | Integer    UInteger
        SetOpConValue(_fPDivisionOperationConversionTable, Int32Name,    Int64Name,    DoubleName);  // Double          | Integer    Long
        SetOpConValue(_fPDivisionOperationConversionTable, Int32Name,    UInt64Name,   DoubleName);  // Double          | Integer    ULong
        SetOpConValue(_fPDivisionOperationConversionTable, Int32Name,    DecimalName,  DoubleName);  // Double          | Integer    Decimal
        SetOpConValue(_fPDivisionOperationConversionTable, Int32Name,    SingleName,   SingleName);  // Single          | Integer    Single
        SetOpConValue(_fPDivisionOperationConversionTable, Int32Name,    DoubleName,   DoubleName);  // Double          | Integer    Double
        SetOpConValue(_fPDivisionOperationConversionTable, Int32Name,    StringName,   DoubleName);  // Double          | Integer    String
        SetOpConValue(_fPDivisionOperationConversionTable, Int32Name,    ObjectName,   ObjectName);  // Object          | Integer    Object
                                                                                                    
        SetOpConValue(_fPDivisionOperationConversionTable, UInt32Name,   UInt32Name,   DoubleName);  // Double          | UInteger   UInteger
        SetOpConValue(_fPDivisionOperationConversionTable, UInt32Name,   Int64Name,    DoubleName);  // Double          | UInteger   Long
        SetOpConValue(_fPDivisionOperationConversionTable, UInt32Name,   UInt64Name,   DoubleName);  // Double          | UInteger   ULong
        SetOpConValue(_fPDivisionOperationConversionTable, UInt32Name,   DecimalName,  DoubleName);  // Double          | UInteger   Decimal
        SetOpConValue(_fPDivisionOperationConversionTable, UInt32Name,   SingleName,   SingleName);  // Single          | UInteger   Single
        SetOpConValue(_fPDivisionOperationConversionTable, UInt32Name,   DoubleName,   DoubleName);  // Double          | UInteger   Double
        SetOpConValue(_fPDivisionOperationConversionTable, UInt32Name,   StringName,   DoubleName);  // Double          | UInteger   String
        SetOpConValue(_fPDivisionOperationConversionTable, UInt32Name,   ObjectName,   ObjectName);  // Object          | UInteger   Object
                                                                                                    
        SetOpConValue(_fPDivisionOperationConversionTable, Int64Name,    Int64Name,    DoubleName);  // Double          | Long       Long
        SetOpConValue(_fPDivisionOperationConversionTable, Int64Name,    UInt64Name,   DoubleName);  // Double          | Long       ULong
        SetOpConValue(_fPDivisionOperationConversionTable, Int64Name,    DecimalName,  DoubleName);  // Double          | Long       Decimal
        SetOpConValue(_fPDivisionOperationConversionTable, Int64Name,    SingleName,   SingleName);  // Single          | Long       Single
        SetOpConValue(_fPDivisionOperationConversionTable, Int64Name,    DoubleName,   DoubleName);  // Double          | Long       Double
        SetOpConValue(_fPDivisionOperationConversionTable, Int64Name,    StringName,   DoubleName);  // Double          | Long       String
        SetOpConValue(_fPDivisionOperationConversionTable, Int64Name,    ObjectName,   ObjectName);  // Object          | Long       Object
                                                                                                    
        SetOpConValue(_fPDivisionOperationConversionTable, UInt64Name,   UInt64Name,   DoubleName);  // Double          | ULong      ULong
        SetOpConValue(_fPDivisionOperationConversionTable, UInt64Name,   DecimalName,  DoubleName);  // Double          | ULong      Decimal
        SetOpConValue(_fPDivisionOperationConversionTable, UInt64Name,   SingleName,   SingleName);  // Single          | ULong      Single
        SetOpConValue(_fPDivisionOperationConversionTable, UInt64Name,   DoubleName,   DoubleName);  // Double          | ULong      Double
        SetOpConValue(_fPDivisionOperationConversionTable, UInt64Name,   StringName,   DoubleName);  // Double          | ULong      String
        SetOpConValue(_fPDivisionOperationConversionTable, UInt64Name,   ObjectName,   ObjectName);  // Object          | ULong      Object
                                                                                                    
        // Decimal divided by Decimal gives Double here, whereas the Minus table keeps Decimal with
        // Decimal as Decimal.
        SetOpConValue(_fPDivisionOperationConversionTable, DecimalName,  DecimalName,  DoubleName);  // Double          | Decimal    Decimal
        SetOpConValue(_fPDivisionOperationConversionTable, DecimalName,  SingleName,   SingleName);  // Single          | Decimal    Single
        SetOpConValue(_fPDivisionOperationConversionTable, DecimalName,  DoubleName,   DoubleName);  // Double          | Decimal    Double
        SetOpConValue(_fPDivisionOperationConversionTable, DecimalName,  StringName,   DoubleName);  // Double          | Decimal    String
        SetOpConValue(_fPDivisionOperationConversionTable, DecimalName,  ObjectName,   ObjectName);  // Object          | Decimal    Object
                                                                                                    
        SetOpConValue(_fPDivisionOperationConversionTable, SingleName,   SingleName,   SingleName);  // Single          | Single     Single
        // Single with Double gives Double, the wider of the two floating types.
        SetOpConValue(_fPDivisionOperationConversionTable, SingleName,   DoubleName,   DoubleName);  // Double          | Single     Double
        SetOpConValue(_fPDivisionOperationConversionTable, SingleName,   StringName,   DoubleName);  // Double          | Single     String
        SetOpConValue(_fPDivisionOperationConversionTable, SingleName,   ObjectName,   ObjectName);  // Object          | Single     Object

        SetOpConValue(_fPDivisionOperationConversionTable, DoubleName,   DoubleName  , DoubleName);  // Double          | Double     Double
        SetOpConValue(_fPDivisionOperationConversionTable, DoubleName,   StringName,   DoubleName);  // Double          | Double     String
        SetOpConValue(_fPDivisionOperationConversionTable, DoubleName,   ObjectName,   ObjectName);  // Object          | Double     Object
                                                                                                    
        // String with String gives Double; Char and DateTime have no rows, so floating-point
        // division involving them gives null.
        SetOpConValue(_fPDivisionOperationConversionTable, StringName,   StringName,   DoubleName);  // Double          | String     String
        SetOpConValue(_fPDivisionOperationConversionTable, StringName,   ObjectName,   ObjectName);  // Object          | String     Object
                                                                                                    
        // Object needs this row of its own so that FindTypeConversion can start from Object as the
        // first operand; without it an Object-first lookup would return null before trying the
        // swap.
        SetOpConValue(_fPDivisionOperationConversionTable, ObjectName,   ObjectName,   ObjectName);  // Object          | Object     Object
      }
    }

    //--------------------------------------------------------------------------
    private void InitIntDivisionOperationConversionTable()
    {
      lock (typeof(IntrinsicTypeResolver))
      {
        if (_intDivisionOperationConversionTable != null)
        {
          return;
        }
        _intDivisionOperationConversionTable = 
          new Dictionary
            <TypeDeclaration, 
            Dictionary<TypeDeclaration, TypeDeclaration>>();

        // Boolean with Boolean gives SByte, and the integral pairs in these early rows widen the
        // same way as in the Minus table.
        SetOpConValue(_intDivisionOperationConversionTable, BoolName,    BoolName,     SByteName);   // SByte           | Boolean    Boolean
        SetOpConValue(_intDivisionOperationConversionTable, BoolName,    SByteName,    SByteName);   // SByte           | Boolean    SByte
        SetOpConValue(_intDivisionOperationConversionTable, BoolName,    ByteName,     Int16Name);   // Short           | Boolean    Byte
        SetOpConValue(_intDivisionOperationConversionTable, BoolName,    Int16Name,    Int16Name);   // Short           | Boolean    Short
        SetOpConValue(_intDivisionOperationConversionTable, BoolName,    UInt16Name,   Int32Name);   // Integer         | Boolean    UShort
        SetOpConValue(_intDivisionOperationConversionTable, BoolName,    Int32Name,    Int32Name);   // Integer         | Boolean    Integer
        SetOpConValue(_intDivisionOperationConversionTable, BoolName,    UInt32Name,   Int64Name);   // Long            | Boolean    UInteger
        SetOpConValue(_intDivisionOperationConversionTable, BoolName,    Int64Name,    Int64Name);   // Long            | Boolean    Long
        // Boolean with UInt64 gives Int64 here, whereas the Minus and Plus tables give Decimal for
        // the same pair.
        SetOpConValue(_intDivisionOperationConversionTable, BoolName,    UInt64Name,   Int64Name);   // Long            | Boolean    ULong
        // Decimal, Single, Double and String partners all give Int64 for integer division.
        SetOpConValue(_intDivisionOperationConversionTable, BoolName,    DecimalName,  Int64Name);   // Long            | Boolean    Decimal
        SetOpConValue(_intDivisionOperationConversionTable, BoolName,    SingleName,   Int64Name);   // Long            | Boolean    Single
        SetOpConValue(_intDivisionOperationConversionTable, BoolName,    DoubleName,   Int64Name);   // Long            | Boolean    Double
        SetOpConValue(_intDivisionOperationConversionTable, BoolName,    StringName,   Int64Name);   // Long            | Boolean    String
        SetOpConValue(_intDivisionOperationConversionTable, BoolName,    ObjectName,   ObjectName);   // Object          | Boolean    Object

        SetOpConValue(_intDivisionOperationConversionTable, SByteName,   SByteName,    SByteName);   // SByte           | SByte      SByte
        SetOpConValue(_intDivisionOperationConversionTable, SByteName,   ByteName,     Int16Name);   // Short           | SByte      Byte
        SetOpConValue(_intDivisionOperationConversionTable, SByteName,   Int16Name,    Int16Name);   // Short           | SByte      Short
        SetOpConValue(_intDivisionOperationConversionTable, SByteName,   UInt16Name,   Int32Name);   // Integer         | SByte      UShort
        SetOpConValue(_intDivisionOperationConversionTable, SByteName,   Int32Name,    Int32Name);   // Integer         | SByte      Integer
        SetOpConValue(_intDivisionOperationConversionTable, SByteName,   UInt32Name,   Int64Name);   // Long            | SByte      UInteger
        SetOpConValue(_intDivisionOperationConversionTable, SByteName,   Int64Name,    Int64Name);   // Long            | SByte      Long
        SetOpConValue(_intDivisionOperationConversionTable, SByteName,   UInt64Name,   Int64Name);   // Long            | SByte      ULong
        SetOpConValue(_intDivisionOperationConversionTable, SByteName,   DecimalName,  Int64Name);   // Long            | SByte      Decimal
        SetOpConValue(_intDivisionOperationConversionTable, SByteName,   SingleName,   Int64Name);   // Long            | SByte      Single
        SetOpConValue(_intDivisionOperationConversionTable, SByteName,   DoubleName,   Int64Name);   // Long            | SByte      Double
        SetOpConValue(_intDivisionOperationConversionTable, SByteName,   StringName,   Int64Name);   // Long            | SByte      String
        SetOpConValue(_intDivisionOperationConversionTable, SByteName,   ObjectName,   ObjectName);   // Object          | SByte      Object

        // Byte with an unsigned type keeps the wider unsigned type, so Byte with UInt16 gives
        // UInt16 and Byte with UInt64 gives UInt64.
        SetOpConValue(_intDivisionOperationConversionTable, ByteName,    ByteName,     ByteName);    // Byte            | Byte       Byte
        SetOpConValue(_intDivisionOperationConversionTable, ByteName,    Int16Name,    Int16Name);   // Short           | Byte       Short
        SetOpConValue(_intDivisionOperationConversionTable, ByteName,    UInt16Name,   UInt16Name);   // UShort          | Byte       UShort
        SetOpConValue(_intDivisionOperationConversionTable, ByteName,    Int32Name,    Int32Name);   // Integer         | Byte       Integer
        SetOpConValue(_intDivisionOperationConversionTable, ByteName,    UInt32Name,   UInt32Name);   // UInteger        | Byte       UInteger
        SetOpConValue(_intDivisionOperationConversionTable, ByteName,    Int64Name,    Int64Name);   // Long            | Byte       Long
        SetOpConValue(_intDivisionOperationConversionTable, ByteName,    UInt64Name,   UInt64Name);   // ULong           | Byte       ULong
        SetOpConValue(_intDivisionOperationConversionTable, ByteName,    DecimalName,  Int64Name);   // Long            | Byte       Decimal
        SetOpConValue(_intDivisionOperationConversionTable, ByteName,    SingleName,   Int64Name);   // Long            | Byte       Single
        SetOpConValue(_intDivisionOperationConversionTable, ByteName,    DoubleName,   Int64Name);   // Long            | Byte       Double
        SetOpConValue(_intDivisionOperationConversionTable, ByteName,    StringName,   Int64Name);   // Long            | Byte       String
        SetOpConValue(_intDivisionOperationConversionTable, ByteName,    ObjectName,   ObjectName);   // Object          | Byte       Object
                                                                                                    
        SetOpConValue(_intDivisionOperationConversionTable, Int16Name,   Int16Name,    Int16Name);   // Short           | Short      Short
        SetOpConValue(_intDivisionOperationConversionTable, Int16Name,   UInt16Name,   Int32Name);   // Integer         | Short      UShort
        SetOpConValue(_intDivisionOperationConversionTable, Int16Name,   Int32Name,    Int32Name);   // Integer         | Short      Integer
        SetOpConValue(_intDivisionOperationConversionTable, Int16Name,   UInt32Name,   Int64Name);   // Long            | Short      UInteger
        SetOpConValue(_intDivisionOperationConversionTable, Int16Name,   Int64Name,    Int64Name);   // Long            | Short      Long
        SetOpConValue(_intDivisionOperationConversionTable, Int16Name,   UInt64Name,   Int64Name);   // Long            | Short      ULong
        SetOpConValue(_intDivisionOperationConversionTable, Int16Name,   DecimalName,  Int64Name);   // Long            | Short      Decimal
        SetOpConValue(_intDivisionOperationConversionTable, Int16Name,   SingleName,   Int64Name);   // Long            | Short      Single
        SetOpConValue(_intDivisionOperationConversionTable, Int16Name,   DoubleName,   Int64Name);   // Long            | Short      Double
        SetOpConValue(_intDivisionOperationConversionTable, Int16Name,   StringName,   Int64Name);   // Long            | Short      String
        SetOpConValue(_intDivisionOperationConversionTable, Int16Name,   ObjectName,   ObjectName);   // Object          | Short      Object
                                                                                                    
        SetOpConValue(_intDivisionOperationConversionTable, UInt16Name,  UInt16Name,   UInt16Name);  // UShort          | UShort     UShort
        SetOpConValue(_intDivisionOperationConversionTable, UInt16Name,  Int32Name,    Int32Name);   // Integer         | UShort     Integer
        SetOpConValue(_intDivisionOperationConversionTable, UInt16Name,  UInt32Name,   UInt32Name);  // UInteger        | UShort     UInteger
        SetOpConValue(_intDivisionOperationConversionTable, UInt16Name,  Int64Name,    Int64Name);   // Long            | UShort     Long
        SetOpConValue(_intDivisionOperationConversionTable, UInt16Name,  UInt64Name,   UInt64Name);  // ULong           | UShort     ULong
        SetOpConValue(_intDivisionOperationConversionTable, UInt16Name,  DecimalName,  Int64Name);   // Long            | UShort     Decimal
        SetOpConValue(_intDivisionOperationConversionTable, UInt16Name,  SingleName,   Int64Name);   // Long            | UShort     Single
        SetOpConValue(_intDivisionOperationConversionTable, UInt16Name,  DoubleName,   Int64Name);   // Long            | UShort     Double
        SetOpConValue(_intDivisionOperationConversionTable, UInt16Name,  StringName,   Int64Name);   // Long            | UShort     String
        SetOpConValue(_intDivisionOperationConversionTable, UInt16Name,  ObjectName,   ObjectName);   // Object          | UShort     Object
                                                                                                    
        SetOpConValue(_intDivisionOperationConversionTable, Int32Name,   Int32Name,    Int32Name);   // Integer         | Integer    Integer
        SetOpConValue(_intDivisionOperationConversionTable, Int32Name,   UInt32Name,   Int64Name);   // Long            | Integer    UInteger
        SetOpConValue(_intDivisionOperationConversionTable, Int32Name,   Int64Name,    Int64Name);   // Long            | Integer    Long
        SetOpConValue(_intDivisionOperationConversionTable, Int32Name,   UInt64Name,   Int64Name);   // Long            | Integer    ULong
        SetOpConValue(_intDivisionOperationConversionTable, Int32Name,   DecimalName,  Int64Name);   // Long            | Integer    Decimal
        SetOpConValue(_intDivisionOperationConversionTable, Int32Name,   SingleName,   Int64Name);   // Long            | Integer    Single
        SetOpConValue(_intDivisionOperationConversionTable, Int32Name,   DoubleName,   Int64Name);   // Long            | Integer    Double
        SetOpConValue(_intDivisionOperationConversionTable, Int32Name,   StringName,   Int64Name);   // Long            | Integer    String
        SetOpConValue(_intDivisionOperationConversionTable, Int32Name,   ObjectName,   ObjectName);   // Object          | Integer    Object
                                                                                                    
        SetOpConValue(_intDivisionOperationConversionTable, UInt32Name,  UInt32Name,   UInt32Name);  // UInteger        | UInteger   UInteger
        SetOpConValue(_intDivisionOperationConversionTable, UInt32Name,  Int64Name,    Int64Name);   // Long            | UInteger   Long
        SetOpConValue(_intDivisionOperationConversionTable, UInt32Name,  UInt64Name,   UInt64Name);  // ULong           | UInteger   ULong
        SetOpConValue(_intDivisionOperationConversionTable, UInt32Name,  DecimalName,  Int64Name);   // Long            | UInteger   Decimal
        SetOpConValue(_intDivisionOperationConversionTable, UInt32Name,  SingleName,   Int64Name);   // Long            | UInteger   Single
        SetOpConValue(_intDivisionOperationConversionTable, UInt32Name,  DoubleName,   Int64Name);   // Long            | UInteger   Double
        SetOpConValue(_intDivisionOperationConversionTable, UInt32Name,  StringName,   Int64Name);   // Long            | UInteger   String
        SetOpConValue(_intDivisionOperationConversionTable, UInt32Name,  ObjectName,   ObjectName);   // Object          | UInteger   Object
                                                                                                    
        SetOpConValue(_intDivisionOperationConversionTable, Int64Name,   Int64Name,    Int64Name);   // Long            | Long       Long
        // Int64 with UInt64 gives Int64 for integer division, not Decimal as in the Minus table.
        SetOpConValue(_intDivisionOperationConversionTable, Int64Name,   UInt64Name,   Int64Name);   // Long            | Long       ULong
        SetOpConValue(_intDivisionOperationConversionTable, Int64Name,   DecimalName,  Int64Name);   // Long            | Long       Decimal
        SetOpConValue(_intDivisionOperationConversionTable, Int64Name,   SingleName,   Int64Name);   // Long            | Long       Single
        SetOpConValue(_intDivisionOperationConversionTable, Int64Name,   DoubleName,   Int64Name);   // Long            | Long       Double
        SetOpConValue(_intDivisionOperationConversionTable, Int64Name,   StringName,   Int64Name);   // Long            | Long       String
        SetOpConValue(_intDivisionOperationConversionTable, Int64Name,   ObjectName,   ObjectName);   // Object          | Long       Object
                                                                                                    
        SetOpConValue(_intDivisionOperationConversionTable, UInt64Name,  UInt64Name,   UInt64Name);  // ULong           | ULong      ULong
        SetOpConValue(_intDivisionOperationConversionTable, UInt64Name,  DecimalName,  Int64Name);   // Long            | ULong      Decimal
        SetOpConValue(_intDivisionOperationConversionTable, UInt64Name,  SingleName,   Int64Name);   // Long            | ULong      Single
        SetOpConValue(_intDivisionOperationConversionTable, UInt64Name,  DoubleName,   Int64Name);   // Long            | ULong      Double
        SetOpConValue(_intDivisionOperationConversionTable, UInt64Name,  StringName,   Int64Name);   // Long            | ULong      String
        SetOpConValue(_intDivisionOperationConversionTable, UInt64Name,  ObjectName,   ObjectName);   // Object          | ULong      Object
                                                                                                    
        // Decimal with Decimal gives Int64.
        SetOpConValue(_intDivisionOperationConversionTable, DecimalName, DecimalName,  Int64Name);   // Long            | Decimal    Decimal
        SetOpConValue(_intDivisionOperationConversionTable, DecimalName, SingleName,   Int64Name);   // Long            | Decimal    Single
        SetOpConValue(_intDivisionOperationConversionTable, DecimalName, DoubleName,   Int64Name);   // Long            | Decimal    Double
        SetOpConValue(_intDivisionOperationConversionTable, DecimalName, StringName,   Int64Name);   // Long            | Decimal    String
        SetOpConValue(_intDivisionOperationConversionTable, DecimalName, ObjectName,   ObjectName);   // Object          | Decimal    Object
                                                                                                    
        SetOpConValue(_intDivisionOperationConversionTable, SingleName,  SingleName,   Int64Name);   // Long            | Single     Single
        SetOpConValue(_intDivisionOperationConversionTable, SingleName,  DoubleName,   Int64Name);   // Long            | Single     Double
        SetOpConValue(_intDivisionOperationConversionTable, SingleName,  StringName,   Int64Name);   // Long            | Single     String
        SetOpConValue(_intDivisionOperationConversionTable, SingleName,  ObjectName,   ObjectName);   // Object          | Single     Object

        SetOpConValue(_intDivisionOperationConversionTable, DoubleName,  DoubleName  , Int64Name);   // Long            | Double     Double
        SetOpConValue(_intDivisionOperationConversionTable, DoubleName,  StringName,   Int64Name);   // Long            | Double     String
        SetOpConValue(_intDivisionOperationConversionTable, DoubleName,  ObjectName,   ObjectName);  // Object          | Double     Object
                                                                                                    
        // String with String gives Int64; String has no Char or DateTime entries here.
        SetOpConValue(_intDivisionOperationConversionTable, StringName,  StringName,   Int64Name  ); // Long            | String     String
        SetOpConValue(_intDivisionOperationConversionTable, StringName,  ObjectName,   ObjectName);   // Object          | String     Object
                                                                                                    
        SetOpConValue(_intDivisionOperationConversionTable, ObjectName,  ObjectName,   ObjectName);   // Object          | Object     Object
      }
    }

    //--------------------------------------------------------------------------
    private void InitMinusTimesModOperationConversionTable()
    {
      lock (typeof(IntrinsicTypeResolver))
      {
        if (_minusTimesModOperationConversionTable != null)
        {
          return;
        }
        _minusTimesModOperationConversionTable = 
          new Dictionary
            <TypeDeclaration, 
            Dictionary<TypeDeclaration, TypeDeclaration>>();


        // Boolean behaves like SByte in this table: Boolean with Boolean gives SByte, and Boolean
        // with each other type gives the same result as the SByte row.
        SetOpConValue(_minusTimesModOperationConversionTable, BoolName,  BoolName,    SByteName);   // SByte           | Boolean    Boolean
        SetOpConValue(_minusTimesModOperationConversionTable, BoolName,  SByteName,   SByteName);   // SByte           | Boolean    SByte
        SetOpConValue(_minusTimesModOperationConversionTable, BoolName,  ByteName,    Int16Name);   // Short           | Boolean    Byte
        SetOpConValue(_minusTimesModOperationConversionTable, BoolName,  Int16Name,   Int16Name);   // Short           | Boolean    Short
        SetOpConValue(_minusTimesModOperationConversionTable, BoolName,  UInt16Name,  Int32Name);   // Integer         | Boolean    UShort
        SetOpConValue(_minusTimesModOperationConversionTable, BoolName,  Int32Name,   Int32Name);   // Integer         | Boolean    Integer
        SetOpConValue(_minusTimesModOperationConversionTable, BoolName,  UInt32Name,  Int64Name);   // Long            | Boolean    UInteger
        SetOpConValue(_minusTimesModOperationConversionTable, BoolName,  Int64Name,   Int64Name);   // Long            | Boolean    Long
        // A signed type or Boolean with UInt64 goes to Decimal, since no integral type holds both
        // the negative range and the full UInt64 range.
        SetOpConValue(_minusTimesModOperationConversionTable, BoolName,  UInt64Name,  DecimalName); // Decimal         | Boolean    ULong
        SetOpConValue(_minusTimesModOperationConversionTable, BoolName,  DecimalName, DecimalName); // Decimal         | Boolean    Decimal
        SetOpConValue(_minusTimesModOperationConversionTable, BoolName,  SingleName,  SingleName);   // Single          | Boolean    Single
        SetOpConValue(_minusTimesModOperationConversionTable, BoolName,  DoubleName,  DoubleName);   // Double          | Boolean    Double
        SetOpConValue(_minusTimesModOperationConversionTable, BoolName,  StringName,  DoubleName);   // Double          | Boolean    String
        SetOpConValue(_minusTimesModOperationConversionTable, BoolName,  ObjectName,  ObjectName);   // Object          | Boolean    Object
                                                                                                    
        SetOpConValue(_minusTimesModOperationConversionTable, SByteName, SByteName,   SByteName);    // SByte           | SByte      SByte
        // Mixed-sign pairs widen to the next signed size: SByte with Byte gives Int16, Int16 with
        // UInt16 gives Int32, and Int32 with UInt32 gives Int64.
        SetOpConValue(_minusTimesModOperationConversionTable, SByteName, ByteName,    Int16Name);    // Short           | SByte      Byte
        SetOpConValue(_minusTimesModOperationConversionTable, SByteName, Int16Name,   Int16Name);    // Short           | SByte      Short
        SetOpConValue(_minusTimesModOperationConversionTable, SByteName, UInt16Name,  Int32Name);    // Integer         | SByte      UShort
        SetOpConValue(_minusTimesModOperationConversionTable, SByteName, Int32Name,   Int32Name);    // Integer         | SByte      Integer
        SetOpConValue(_minusTimesModOperationConversionTable, SByteName, UInt32Name,  Int64Name);    // Long            | SByte      UInteger
        SetOpConValue(_minusTimesModOperationConversionTable, SByteName, Int64Name,   Int64Name);    // Long            | SByte      Long
        SetOpConValue(_minusTimesModOperationConversionTable, SByteName, UInt64Name,  DecimalName);  // Decimal         | SByte      ULong
        SetOpConValue(_minusTimesModOperationConversionTable, SByteName, DecimalName, DecimalName);  // Decimal         | SByte      Decimal
        SetOpConValue(_minusTimesModOperationConversionTable, SByteName, SingleName,  SingleName);    // Single          | SByte      Single
        SetOpConValue(_minusTimesModOperationConversionTable, SByteName, DoubleName,  DoubleName);    // Double          | SByte      Double
        SetOpConValue(_minusTimesModOperationConversionTable, SByteName, StringName,  DoubleName);    // Double          | SByte      String
        SetOpConValue(_minusTimesModOperationConversionTable, SByteName, ObjectName,  ObjectName);    // Object          | SByte      Object
                                                                                                     
        // Byte with a wider unsigned type keeps that unsigned type, while Byte with a signed type
        // takes the signed one, for example Byte with Int16 gives Int16.
        SetOpConValue(_minusTimesModOperationConversionTable, ByteName,  ByteName,    ByteName);     // Byte            | Byte       Byte
        SetOpConValue(_minusTimesModOperationConversionTable, ByteName,  Int16Name,   Int16Name);    // Short           | Byte       Short
        SetOpConValue(_minusTimesModOperationConversionTable, ByteName,  UInt16Name,  UInt16Name);   // UShort          | Byte       UShort
        SetOpConValue(_minusTimesModOperationConversionTable, ByteName,  Int32Name,   Int32Name);    // Integer         | Byte       Integer
        SetOpConValue(_minusTimesModOperationConversionTable, ByteName,  UInt32Name,  UInt32Name);   // UInteger        | Byte       UInteger
        SetOpConValue(_minusTimesModOperationConversionTable, ByteName,  Int64Name,   Int64Name);    // Long            | Byte       Long
        SetOpConValue(_minusTimesModOperationConversionTable, ByteName,  UInt64Name,  UInt64Name);   // ULong           | Byte       ULong
        SetOpConValue(_minusTimesModOperationConversionTable, ByteName,  DecimalName, DecimalName);  // Decimal         | Byte       Decimal
        SetOpConValue(_minusTimesModOperationConversionTable, ByteName,  SingleName,  SingleName);    // Single          | Byte       Single
        SetOpConValue(_minusTimesModOperationConversionTable, ByteName,  DoubleName,  DoubleName);    // Double          | Byte       Double
        SetOpConValue(_minusTimesModOperationConversionTable, ByteName,  StringName,  DoubleName);    // Double          | Byte       String
        SetOpConValue(_minusTimesModOperationConversionTable, ByteName,  ObjectName,  ObjectName);    // Object          | Byte       Object

        SetOpConValue(_minusTimesModOperationConversionTable, Int16Name, Int16Name,   Int16Name);    // Short           | Short      Short
        SetOpConValue(_minusTimesModOperationConversionTable, Int16Name, UInt16Name,  Int32Name);    // Integer         | Short      UShort
        SetOpConValue(_minusTimesModOperationConversionTable, Int16Name, Int32Name,   Int32Name);    // Integer         | Short      Integer
        SetOpConValue(_minusTimesModOperationConversionTable, Int16Name, UInt32Name,  Int64Name);    // Long            | Short      UInteger
        SetOpConValue(_minusTimesModOperationConversionTable, Int16Name, Int64Name,   Int64Name);    // Long            | Short      Long
        SetOpConValue(_minusTimesModOperationConversionTable, Int16Name, UInt64Name,  DecimalName);  // Decimal         | Short      ULong
        SetOpConValue(_minusTimesModOperationConversionTable, Int16Name, DecimalName, DecimalName);  // Decimal         | Short      Decimal
        SetOpConValue(_minusTimesModOperationConversionTable, Int16Name, SingleName,  SingleName);    // Single          | Short      Single
        SetOpConValue(_minusTimesModOperationConversionTable, Int16Name, DoubleName,  DoubleName);    // Double          | Short      Double
        SetOpConValue(_minusTimesModOperationConversionTable, Int16Name, StringName,  DoubleName);    // Double          | Short      String
        SetOpConValue(_minusTimesModOperationConversionTable, Int16Name, ObjectName,  ObjectName);    // Object          | Short      Object
                                                                                                     
        SetOpConValue(_minusTimesModOperationConversionTable, UInt16Name, UInt16Name,   UInt16Name);  // UShort          | UShort     UShort
        SetOpConValue(_minusTimesModOperationConversionTable, UInt16Name, Int32Name,    Int32Name);   // Integer         | UShort     Integer
        SetOpConValue(_minusTimesModOperationConversionTable, UInt16Name, UInt32Name,   UInt32Name);  // UInteger        | UShort     UInteger
        SetOpConValue(_minusTimesModOperationConversionTable, UInt16Name, Int64Name,    Int64Name);   // Long            | UShort     Long
        SetOpConValue(_minusTimesModOperationConversionTable, UInt16Name, UInt64Name,   UInt64Name);  // ULong           | UShort     ULong
        SetOpConValue(_minusTimesModOperationConversionTable, UInt16Name, DecimalName,  DecimalName); // Decimal         | UShort     Decimal
        SetOpConValue(_minusTimesModOperationConversionTable, UInt16Name, SingleName,   SingleName);  // Single          | UShort     Single
        SetOpConValue(_minusTimesModOperationConversionTable, UInt16Name, DoubleName,   DoubleName);  // Double          | UShort     Double
        SetOpConValue(_minusTimesModOperationConversionTable, UInt16Name, StringName,   DoubleName);  // Double          | UShort     String
        SetOpConValue(_minusTimesModOperationConversionTable, UInt16Name, ObjectName,   ObjectName);  // Object          | UShort     Object
                                                                                                    
        SetOpConValue(_minusTimesModOperationConversionTable, Int32Name, Int32Name,   Int32Name);    // Integer         | Integer    Integer
        SetOpConValue(_minusTimesModOperationConversionTable, Int32Name, UInt32Name,  Int64Name);    // Long            | Integer    UInteger
        SetOpConValue(_minusTimesModOperationConversionTable, Int32Name, Int64Name,   Int64Name);    // Long            | Integer    Long
        SetOpConValue(_minusTimesModOperationConversionTable, Int32Name, UInt64Name,  DecimalName);  // Decimal         | Integer    ULong
        SetOpConValue(_minusTimesModOperationConversionTable, Int32Name, DecimalName, DecimalName);  // Decimal         | Integer    Decimal
        SetOpConValue(_minusTimesModOperationConversionTable, Int32Name, SingleName,  SingleName);    // Single          | Integer    Single
        SetOpConValue(_minusTimesModOperationConversionTable, Int32Name, DoubleName,  DoubleName);    // Double          | Integer    Double
        SetOpConValue(_minusTimesModOperationConversionTable, Int32Name, StringName,  DoubleName);    // Double          | Integer    String
        SetOpConValue(_minusTimesModOperationConversionTable, Int32Name, ObjectName,  ObjectName);    // Object          | Integer    Object
                                                                                                    
        SetOpConValue(_minusTimesModOperationConversionTable, UInt32Name, UInt32Name,   UInt32Name);  // UInteger        | UInteger   UInteger
        SetOpConValue(_minusTimesModOperationConversionTable, UInt32Name, Int64Name,    Int64Name);   // Long            | UInteger   Long
        SetOpConValue(_minusTimesModOperationConversionTable, UInt32Name, UInt64Name,   UInt64Name);  // ULong           | UInteger   ULong
        SetOpConValue(_minusTimesModOperationConversionTable, UInt32Name, DecimalName,  DecimalName); // Decimal         | UInteger   Decimal
        SetOpConValue(_minusTimesModOperationConversionTable, UInt32Name, SingleName,   SingleName);  // Single          | UInteger   Single
        SetOpConValue(_minusTimesModOperationConversionTable, UInt32Name, DoubleName,   DoubleName);  // Double          | UInteger   Double
        SetOpConValue(_minusTimesModOperationConversionTable, UInt32Name, StringName,   DoubleName);  // Double          | UInteger   String
        SetOpConValue(_minusTimesModOperationConversionTable, UInt32Name, ObjectName,   ObjectName);  // Object          | UInteger   Object
                                                                                                    
        SetOpConValue(_minusTimesModOperationConversionTable, Int64Name, Int64Name,   Int64Name);    // Long            | Long       Long
        // Int64 with UInt64 is the widest mixed-sign pair and also goes to Decimal.
        SetOpConValue(_minusTimesModOperationConversionTable, Int64Name, UInt64Name,  DecimalName);  // Decimal         | Long       ULong
        SetOpConValue(_minusTimesModOperationConversionTable, Int64Name, DecimalName, DecimalName);  // Decimal         | Long       Decimal
        SetOpConValue(_minusTimesModOperationConversionTable, Int64Name, SingleName,  SingleName);    // Single          | Long       Single
        SetOpConValue(_minusTimesModOperationConversionTable, Int64Name, DoubleName,  DoubleName);    // Double          | Long       Double
        SetOpConValue(_minusTimesModOperationConversionTable, Int64Name, StringName,  DoubleName);    // Double          | Long       String
        SetOpConValue(_minusTimesModOperationConversionTable, Int64Name, ObjectName,  ObjectName);    // Object          | Long       Object
                                                                                                    
        SetOpConValue(_minusTimesModOperationConversionTable, UInt64Name, UInt64Name,   UInt64Name);  // ULong           | ULong      ULong
        SetOpConValue(_minusTimesModOperationConversionTable, UInt64Name, DecimalName,  DecimalName); // Decimal         | ULong      Decimal
        SetOpConValue(_minusTimesModOperationConversionTable, UInt64Name, SingleName,   SingleName);  // Single          | ULong      Single
        SetOpConValue(_minusTimesModOperationConversionTable, UInt64Name, DoubleName,   DoubleName);  // Double          | ULong      Double
        SetOpConValue(_minusTimesModOperationConversionTable, UInt64Name, StringName,   DoubleName);  // Double          | ULong      String
        SetOpConValue(_minusTimesModOperationConversionTable, UInt64Name, ObjectName,   ObjectName);  // Object          | ULong      Object
                                                                                                    
        // Decimal stays Decimal against itself and the integral types but gives way to Single and
        // Double.
        SetOpConValue(_minusTimesModOperationConversionTable, DecimalName, DecimalName,  DecimalName);// Decimal         | Decimal    Decimal
        SetOpConValue(_minusTimesModOperationConversionTable, DecimalName, SingleName,   SingleName); // Single          | Decimal    Single
        SetOpConValue(_minusTimesModOperationConversionTable, DecimalName, DoubleName,   DoubleName); // Double          | Decimal    Double
        SetOpConValue(_minusTimesModOperationConversionTable, DecimalName, StringName,   DoubleName); // Double          | Decimal    String
        SetOpConValue(_minusTimesModOperationConversionTable, DecimalName, ObjectName,   ObjectName); // Object          | Decimal    Object
                                                                                                    
        SetOpConValue(_minusTimesModOperationConversionTable, SingleName,  SingleName,   SingleName); // Single          | Single     Single
        SetOpConValue(_minusTimesModOperationConversionTable, SingleName,  DoubleName,   DoubleName); // Double          | Single     Double
        SetOpConValue(_minusTimesModOperationConversionTable, SingleName,  StringName,   DoubleName); // Double          | Single     String
        SetOpConValue(_minusTimesModOperationConversionTable, SingleName,  ObjectName,   ObjectName); // Object          | Single     Object

        SetOpConValue(_minusTimesModOperationConversionTable, DoubleName,  DoubleName  , DoubleName); // Double          | Double     Double
        SetOpConValue(_minusTimesModOperationConversionTable, DoubleName,  StringName,   DoubleName); // Double          | Double     String
        SetOpConValue(_minusTimesModOperationConversionTable, DoubleName,  ObjectName,   ObjectName); // Object          | Double     Object
                                                                                                     
        // String with String gives Double for Minus, Times and Modulus, where the Plus table gives
        // String.
        SetOpConValue(_minusTimesModOperationConversionTable, StringName,  StringName,   DoubleName); // Double          | String     String
        SetOpConValue(_minusTimesModOperationConversionTable, StringName,  ObjectName,   ObjectName); // Object          | String     Object
                                                                                                     
        SetOpConValue(_minusTimesModOperationConversionTable, ObjectName,  ObjectName,   ObjectName); // Object          | Object     Object
      }
    }

    //--------------------------------------------------------------------------
    private void InitPlusOperationConversionTable()
    {
      lock (typeof(IntrinsicTypeResolver))
      {
        if (_plusOperationConversionTable != null)
        {
          return;
        }
        _plusOperationConversionTable = 
          new Dictionary
            <TypeDeclaration, 
            Dictionary<TypeDeclaration, TypeDeclaration>>();

        // The numeric rows here match the Minus table pair for pair; Plus differs only in its
        // DateTime and Char rows and in String with String.
        SetOpConValue(_plusOperationConversionTable, BoolName,     BoolName,     SByteName);  // SByte           | Boolean    Boolean
        SetOpConValue(_plusOperationConversionTable, BoolName,     SByteName,    SByteName);  // SByte           | Boolean    SByte
        SetOpConValue(_plusOperationConversionTable, BoolName,     ByteName,     Int16Name);  // Short           | Boolean    Byte
        SetOpConValue(_plusOperationConversionTable, BoolName,     Int16Name,    Int16Name);  // Short           | Boolean    Short
        SetOpConValue(_plusOperationConversionTable, BoolName,     UInt16Name,   Int32Name);  // Integer         | Boolean    UShort
        SetOpConValue(_plusOperationConversionTable, BoolName,     Int32Name,    Int32Name);  // Integer         | Boolean    Integer
        SetOpConValue(_plusOperationConversionTable, BoolName,     UInt32Name,   Int64Name);  // Long            | Boolean    UInteger
        SetOpConValue(_plusOperationConversionTable, BoolName,     Int64Name,    Int64Name);  // Long            | Boolean    Long
        SetOpConValue(_plusOperationConversionTable, BoolName,     UInt64Name,   DecimalName);// Decimal         | Boolean    ULong
        SetOpConValue(_plusOperationConversionTable, BoolName,     DecimalName,  DecimalName);// Decimal         | Boolean    Decimal
        SetOpConValue(_plusOperationConversionTable, BoolName,     SingleName,   SingleName); // Single          | Boolean    Single
        SetOpConValue(_plusOperationConversionTable, BoolName,     DoubleName,   DoubleName); // Double          | Boolean    Double
        SetOpConValue(_plusOperationConversionTable, BoolName,     StringName,   DoubleName); // Double          | Boolean    String
        SetOpConValue(_plusOperationConversionTable, BoolName,     ObjectName,   ObjectName); // Object          | Boolean    Object
                                                                                              
        SetOpConValue(_plusOperationConversionTable, SByteName,    SByteName,    SByteName);  // SByte          | SByte      SByte
        SetOpConValue(_plusOperationConversionTable, SByteName,    ByteName,     Int16Name);  // Short          | SByte      Byte
        SetOpConValue(_plusOperationConversionTable, SByteName,    Int16Name,    Int16Name);  // Short          | SByte      Short
        SetOpConValue(_plusOperationConversionTable, SByteName,    UInt16Name,   Int32Name);  // Integer        | SByte      UShort
        SetOpConValue(_plusOperationConversionTable, SByteName,    Int32Name,    Int32Name);  // Integer        | SByte      Integer
        SetOpConValue(_plusOperationConversionTable, SByteName,    UInt32Name,   Int64Name);  // Long           | SByte      UInteger
        SetOpConValue(_plusOperationConversionTable, SByteName,    Int64Name,    Int64Name);  // Long           | SByte      Long
        SetOpConValue(_plusOperationConversionTable, SByteName,    UInt64Name,   DecimalName);// Decimal        | SByte      ULong
        SetOpConValue(_plusOperationConversionTable, SByteName,    DecimalName,  DecimalName);// Decimal        | SByte      Decimal
        SetOpConValue(_plusOperationConversionTable, SByteName,    SingleName,   SingleName); // Single         | SByte      Single
        SetOpConValue(_plusOperationConversionTable, SByteName,    DoubleName,   DoubleName); // Double         | SByte      Double
        SetOpConValue(_plusOperationConversionTable, SByteName,    StringName,   DoubleName); // Double         | SByte      String
        SetOpConValue(_plusOperationConversionTable, SByteName,    ObjectName,   ObjectName); // Object         | SByte      Object
                                                                                              
        SetOpConValue(_plusOperationConversionTable, ByteName,     ByteName,     ByteName);   // Byte           | Byte       Byte
        SetOpConValue(_plusOperationConversionTable, ByteName,     Int16Name,    Int16Name);  // Short          | Byte       Short
        SetOpConValue(_plusOperationConversionTable, ByteName,     UInt16Name,   UInt16Name); // UShort         | Byte       UShort
        SetOpConValue(_plusOperationConversionTable, ByteName,     Int32Name,    Int32Name);  // Integer        | Byte       Integer
        SetOpConValue(_plusOperationConversionTable, ByteName,     UInt32Name,   UInt32Name); // UInteger       | Byte       UInteger
        SetOpConValue(_plusOperationConversionTable, ByteName,     Int64Name,    Int64Name);  // Long           | Byte       Long
        SetOpConValue(_plusOperationConversionTable, ByteName,     UInt64Name,   UInt64Name); // ULong          | Byte       ULong
        SetOpConValue(_plusOperationConversionTable, ByteName,     DecimalName,  DecimalName);// Decimal        | Byte       Decimal
        SetOpConValue(_plusOperationConversionTable, ByteName,     SingleName,   SingleName); // Single         | Byte       Single
        SetOpConValue(_plusOperationConversionTable, ByteName,     DoubleName,   DoubleName); // Double         | Byte       Double
        SetOpConValue(_plusOperationConversionTable, ByteName,     StringName,   DoubleName); // Double         | Byte       String
        SetOpConValue(_plusOperationConversionTable, ByteName,     ObjectName,   ObjectName); // Object         | Byte       Object
                                                                                              
        SetOpConValue(_plusOperationConversionTable, Int16Name,    Int16Name,    Int16Name);  // Short          | Short      Short
        SetOpConValue(_plusOperationConversionTable, Int16Name,    UInt16Name,   Int32Name);  // Integer        | Short      UShort
        SetOpConValue(_plusOperationConversionTable, Int16Name,    Int32Name,    Int32Name);  // Integer        | Short      Integer
        SetOpConValue(_plusOperationConversionTable, Int16Name,    UInt32Name,   Int64Name);  // Long           | Short      UInteger
        SetOpConValue(_plusOperationConversionTable, Int16Name,    Int64Name,    Int64Name);  // Long           | Short      Long
        SetOpConValue(_plusOperationConversionTable, Int16Name,    UInt64Name,   DecimalName);// Decimal        | Short      ULong
        SetOpConValue(_plusOperationConversionTable, Int16Name,    DecimalName,  DecimalName);// Decimal        | Short      Decimal
        SetOpConValue(_plusOperationConversionTable, Int16Name,    SingleName,   SingleName); // Single         | Short      Single
        SetOpConValue(_plusOperationConversionTable, Int16Name,    DoubleName,   DoubleName); // Double         | Short      Double
        SetOpConValue(_plusOperationConversionTable, Int16Name,    StringName,   DoubleName); // Double         | Short      String
        SetOpConValue(_plusOperationConversionTable, Int16Name,    ObjectName,   ObjectName); // Object         | Short      Object

        SetOpConValue(_plusOperationConversionTable, UInt16Name,   UInt16Name,   UInt16Name); // UShort         | UShort     UShort
        SetOpConValue(_plusOperationConversionTable, UInt16Name,   Int32Name,    Int32Name);  // Integer        | UShort     Integer
        SetOpConValue(_plusOperationConversionTable, UInt16Name,   UInt32Name,   UInt32Name); // UInteger       | UShort     UInteger
        SetOpConValue(_plusOperationConversionTable, UInt16Name,   Int64Name,    Int64Name);  // Long           | UShort     Long
        SetOpConValue(_plusOperationConversionTable, UInt16Name,   UInt64Name,   UInt64Name); // ULong          | UShort     ULong
        SetOpConValue(_plusOperationConversionTable, UInt16Name,   DecimalName,  DecimalName);// Decimal        | UShort     Decimal
        SetOpConValue(_plusOperationConversionTable, UInt16Name,   SingleName,   SingleName); // Single         | UShort     Single
        SetOpConValue(_plusOperationConversionTable, UInt16Name,   DoubleName,   DoubleName); // Double         | UShort     Double
        SetOpConValue(_plusOperationConversionTable, UInt16Name,   StringName,   DoubleName); // Double         | UShort     String
        SetOpConValue(_plusOperationConversionTable, UInt16Name,   ObjectName,   ObjectName); // Object         | UShort     Object
                                                                                              
        SetOpConValue(_plusOperationConversionTable, Int32Name,    Int32Name,    Int32Name);  // Integer        | Integer    Integer
        SetOpConValue(_plusOperationConversionTable, Int32Name,    UInt32Name,   Int64Name);  // Long           | Integer    UInteger
        SetOpConValue(_plusOperationConversionTable, Int32Name,    Int64Name,    Int64Name);  // Long           | Integer    Long
        SetOpConValue(_plusOperationConversionTable, Int32Name,    UInt64Name,   DecimalName);// Decimal        | Integer    ULong
        SetOpConValue(_plusOperationConversionTable, Int32Name,    DecimalName,  DecimalName);// Decimal        | Integer    Decimal
        SetOpConValue(_plusOperationConversionTable, Int32Name,    SingleName,   SingleName); // Single         | Integer    Single
        SetOpConValue(_plusOperationConversionTable, Int32Name,    DoubleName,   DoubleName); // Double         | Integer    Double
        SetOpConValue(_plusOperationConversionTable, Int32Name,    StringName,   DoubleName); // Double         | Integer    String
        SetOpConValue(_plusOperationConversionTable, Int32Name,    ObjectName,   ObjectName); // Object         | Integer    Object
                                                                                              
        SetOpConValue(_plusOperationConversionTable, UInt32Name,   UInt32Name,   UInt32Name); // UInteger       | UInteger   UInteger
        SetOpConValue(_plusOperationConversionTable, UInt32Name,   Int64Name,    Int64Name);  // Long           | UInteger   Long
        SetOpConValue(_plusOperationConversionTable, UInt32Name,   UInt64Name,   UInt64Name); // ULong          | UInteger   ULong
        SetOpConValue(_plusOperationConversionTable, UInt32Name,   DecimalName,  DecimalName);// Decimal        | UInteger   Decimal
        SetOpConValue(_plusOperationConversionTable, UInt32Name,   SingleName,   SingleName); // Single         | UInteger   Single
        SetOpConValue(_plusOperationConversionTable, UInt32Name,   DoubleName,   DoubleName); // Double         | UInteger   Double
        SetOpConValue(_plusOperationConversionTable, UInt32Name,   StringName,   DoubleName); // Double         | UInteger   String
        SetOpConValue(_plusOperationConversionTable, UInt32Name,   ObjectName,   ObjectName); // Object         | UInteger   Object
                                                                                              
        SetOpConValue(_plusOperationConversionTable, Int64Name,    Int64Name,    Int64Name);  // Long           | Long       Long
        SetOpConValue(_plusOperationConversionTable, Int64Name,    UInt64Name,   DecimalName);// Decimal        | Long       ULong
        SetOpConValue(_plusOperationConversionTable, Int64Name,    DecimalName,  DecimalName);// Decimal        | Long       Decimal
        SetOpConValue(_plusOperationConversionTable, Int64Name,    SingleName,   SingleName); // Single         | Long       Single
        SetOpConValue(_plusOperationConversionTable, Int64Name,    DoubleName,   DoubleName); // Double         | Long       Double
        SetOpConValue(_plusOperationConversionTable, Int64Name,    StringName,   DoubleName); // Double         | Long       String
        SetOpConValue(_plusOperationConversionTable, Int64Name,    ObjectName,   ObjectName); // Object         | Long       Object
                                                                                              
        SetOpConValue(_plusOperationConversionTable, UInt64Name,   UInt64Name,   UInt64Name); // ULong          | ULong      ULong
        SetOpConValue(_plusOperationConversionTable, UInt64Name,   DecimalName,  DecimalName);// Decimal        | ULong      Decimal
        SetOpConValue(_plusOperationConversionTable, UInt64Name,   SingleName,   SingleName); // Single         | ULong      Single
        SetOpConValue(_plusOperationConversionTable, UInt64Name,   DoubleName,   DoubleName); // Double         | ULong      Double
        SetOpConValue(_plusOperationConversionTable, UInt64Name,   StringName,   DoubleName); // Double         | ULong      String
        SetOpConValue(_plusOperationConversionTable, UInt64Name,   ObjectName,   ObjectName); // Object         | ULong      Object
                                                                                             
        SetOpConValue(_plusOperationConversionTable, DecimalName,  DecimalName,  DecimalName);// Decimal        | Decimal    Decimal
        SetOpConValue(_plusOperationConversionTable, DecimalName,  SingleName,   SingleName); // Single         | Decimal    Single
        SetOpConValue(_plusOperationConversionTable, DecimalName,  DoubleName,   DoubleName); // Double         | Decimal    Double
        SetOpConValue(_plusOperationConversionTable, DecimalName,  StringName,   DoubleName); // Double         | Decimal    String
        SetOpConValue(_plusOperationConversionTable, DecimalName,  ObjectName,   ObjectName); // Object         | Decimal    Object
                                                                                             
        SetOpConValue(_plusOperationConversionTable, SingleName,   SingleName,   SingleName); // Single         | Single     Single
        SetOpConValue(_plusOperationConversionTable, SingleName,   DoubleName,   DoubleName); // Double         | Single     Double
        SetOpConValue(_plusOperationConversionTable, SingleName,   StringName,   DoubleName); // Double         | Single     String
        SetOpConValue(_plusOperationConversionTable, SingleName,   ObjectName,   ObjectName); // Object         | Single     Object

        SetOpConValue(_plusOperationConversionTable, DoubleName,   DoubleName  , DoubleName); // Double         | Double     Double
        SetOpConValue(_plusOperationConversionTable, DoubleName,   StringName,   DoubleName); // Double         | Double     String
        SetOpConValue(_plusOperationConversionTable, DoubleName,   ObjectName,   ObjectName); // Object         | Double     Object

        // DateTime pairs only with itself, String and Object: DateTime with DateTime or String
        // gives String, and DateTime with a numeric or Char type finds no entry in either row and
        // gives null.
        SetOpConValue(_plusOperationConversionTable, DateTimeName, DateTimeName, StringName); // String         | DateTime   DateTime
        SetOpConValue(_plusOperationConversionTable, DateTimeName, StringName,   StringName); // String         | DateTime   String
        SetOpConValue(_plusOperationConversionTable, DateTimeName, ObjectName,   ObjectName); // Object         | DateTime   Object

        // Char with Char and Char with String give String; Char with a numeric type gives null for
        // the same reason as DateTime.
        SetOpConValue(_plusOperationConversionTable, CharName,     CharName,     StringName); // String         | Char       Char
        SetOpConValue(_plusOperationConversionTable, CharName,     StringName,   StringName); // String         | Char       String
        SetOpConValue(_plusOperationConversionTable, CharName,     ObjectName,   ObjectName); // Object         | Char       Object
                                                                                            
        // String with String gives String, while a numeric row paired with String, such as Int32
        // with String, still gives Double.
        SetOpConValue(_plusOperationConversionTable, StringName,   StringName,   StringName); // String         | String     String
        SetOpConValue(_plusOperationConversionTable, StringName,   ObjectName,   ObjectName); // Object         | String     Object
                                                                                            
        // Object with Object closes the table, giving Object its own row for Object-first lookups.
        SetOpConValue(_plusOperationConversionTable, ObjectName,   ObjectName,   ObjectName); // Object         | Object     Object
      }
    }
    
    //--------------------------------------------------------------------------
    private void InitAndOrXorOperationConversionTable()
    {
      lock (typeof(IntrinsicTypeResolver))
      {
        if (_andOrXorOperationConversionTable != null)
        {
          return;
        }
        _andOrXorOperationConversionTable = 
          new Dictionary
            <TypeDeclaration, 
            Dictionary<TypeDeclaration, TypeDeclaration>>();


        // Boolean with Boolean is the only pair here yielding Boolean; Boolean with SByte gives
        // SByte and Boolean with Byte gives Int16.
        SetOpConValue(_andOrXorOperationConversionTable, BoolName,  BoolName,    BoolName);     // Boolean         | Boolean    Boolean
        SetOpConValue(_andOrXorOperationConversionTable, BoolName,  SByteName,   SByteName);    // SByte           | Boolean    SByte
        SetOpConValue(_andOrXorOperationConversionTable, BoolName,  ByteName,    Int16Name);    // Short           | Boolean    Byte
        SetOpConValue(_andOrXorOperationConversionTable, BoolName,  Int16Name,   Int16Name);    // Short           | Boolean    Short
        SetOpConValue(_andOrXorOperationConversionTable, BoolName,  UInt16Name,  Int32Name);    // Integer         | Boolean    UShort
        SetOpConValue(_andOrXorOperationConversionTable, BoolName,  Int32Name,   Int32Name);    // Integer         | Boolean    Integer
        SetOpConValue(_andOrXorOperationConversionTable, BoolName,  UInt32Name,  Int64Name);    // Long            | Boolean    UInteger
        SetOpConValue(_andOrXorOperationConversionTable, BoolName,  Int64Name,   Int64Name);    // Long            | Boolean    Long
        // Boolean with UInt64, like every signed type with UInt64, gives Int64 here rather than
        // Decimal.
        SetOpConValue(_andOrXorOperationConversionTable, BoolName,  UInt64Name,  Int64Name);    // Long            | Boolean    ULong
        SetOpConValue(_andOrXorOperationConversionTable, BoolName,  DecimalName, Int64Name);    // Long            | Boolean    Decimal
        SetOpConValue(_andOrXorOperationConversionTable, BoolName,  SingleName,  Int64Name);    // Long            | Boolean    Single
        SetOpConValue(_andOrXorOperationConversionTable, BoolName,  DoubleName,  Int64Name);    // Long            | Boolean    Double
        SetOpConValue(_andOrXorOperationConversionTable, BoolName,  StringName,  Int64Name);    // Long            | Boolean    String
        SetOpConValue(_andOrXorOperationConversionTable, BoolName,  ObjectName,  ObjectName);   // Object          | Boolean    Object

        SetOpConValue(_andOrXorOperationConversionTable, SByteName, SByteName,   SByteName);    // SByte           | SByte      SByte
        SetOpConValue(_andOrXorOperationConversionTable, SByteName, ByteName,    Int16Name);    // Short           | SByte      Byte
        SetOpConValue(_andOrXorOperationConversionTable, SByteName, Int16Name,   Int16Name);    // Short           | SByte      Short
        SetOpConValue(_andOrXorOperationConversionTable, SByteName, UInt16Name,  Int32Name);    // Integer         | SByte      UShort
        SetOpConValue(_andOrXorOperationConversionTable, SByteName, Int32Name,   Int32Name);    // Integer         | SByte      Integer
        SetOpConValue(_andOrXorOperationConversionTable, SByteName, UInt32Name,  Int64Name);    // Long            | SByte      UInteger
        SetOpConValue(_andOrXorOperationConversionTable, SByteName, Int64Name,   Int64Name);    // Long            | SByte      Long
        SetOpConValue(_andOrXorOperationConversionTable, SByteName, UInt64Name,  Int64Name);    // Long            | SByte      ULong
        SetOpConValue(_andOrXorOperationConversionTable, SByteName, DecimalName, Int64Name);    // Long            | SByte      Decimal
        SetOpConValue(_andOrXorOperationConversionTable, SByteName, SingleName,  Int64Name);    // Long            | SByte      Single
        SetOpConValue(_andOrXorOperationConversionTable, SByteName, DoubleName,  Int64Name);    // Long            | SByte      Double
        SetOpConValue(_andOrXorOperationConversionTable, SByteName, StringName,  Int64Name);    // Long            | SByte      String
        SetOpConValue(_andOrXorOperationConversionTable, SByteName, ObjectName,  ObjectName);   // Object          | SByte      Object
                                                                                                
        SetOpConValue(_andOrXorOperationConversionTable, ByteName,  ByteName,    ByteName);     // Byte            | Byte       Byte
        SetOpConValue(_andOrXorOperationConversionTable, ByteName,  Int16Name,   Int16Name);    // Short           | Byte       Short
        SetOpConValue(_andOrXorOperationConversionTable, ByteName,  UInt16Name,  UInt16Name);   // UShort          | Byte       UShort
        SetOpConValue(_andOrXorOperationConversionTable, ByteName,  Int32Name,   Int32Name);    // Integer         | Byte       Integer
        SetOpConValue(_andOrXorOperationConversionTable, ByteName,  UInt32Name,  UInt32Name);   // UInteger        | Byte       UInteger
        SetOpConValue(_andOrXorOperationConversionTable, ByteName,  Int64Name,   Int64Name);    // Long            | Byte       Long
        SetOpConValue(_andOrXorOperationConversionTable, ByteName,  UInt64Name,  UInt64Name);   // ULong           | Byte       ULong
        // Decimal, Single, Double and String partners give Int64 for And, Or and Xor.
        SetOpConValue(_andOrXorOperationConversionTable, ByteName,  DecimalName, Int64Name);    // Long            | Byte       Decimal
        SetOpConValue(_andOrXorOperationConversionTable, ByteName,  SingleName,  Int64Name);    // Long            | Byte       Single
        SetOpConValue(_andOrXorOperationConversionTable, ByteName,  DoubleName,  Int64Name);    // Long            | Byte       Double
        SetOpConValue(_andOrXorOperationConversionTable, ByteName,  StringName,  Int64Name);    // Long            | Byte       String
        SetOpConValue(_andOrXorOperationConversionTable, ByteName,  ObjectName,  ObjectName);   // Object          | Byte       Object
                                                                                                
        SetOpConValue(_andOrXorOperationConversionTable, Int16Name, Int16Name,   Int16Name);    // Short           | Short      Short
        SetOpConValue(_andOrXorOperationConversionTable, Int16Name, UInt16Name,  Int32Name);    // Integer         | Short      UShort
        SetOpConValue(_andOrXorOperationConversionTable, Int16Name, Int32Name,   Int32Name);    // Integer         | Short      Integer
        SetOpConValue(_andOrXorOperationConversionTable, Int16Name, UInt32Name,  Int64Name);    // Long            | Short      UInteger
        SetOpConValue(_andOrXorOperationConversionTable, Int16Name, Int64Name,   Int64Name);    // Long            | Short      Long
        SetOpConValue(_andOrXorOperationConversionTable, Int16Name, UInt64Name,  Int64Name);    // Long            | Short      ULong
        SetOpConValue(_andOrXorOperationConversionTable, Int16Name, DecimalName, Int64Name);    // Long            | Short      Decimal
        SetOpConValue(_andOrXorOperationConversionTable, Int16Name, SingleName,  Int64Name);    // Long            | Short      Single
        SetOpConValue(_andOrXorOperationConversionTable, Int16Name, DoubleName,  Int64Name);    // Long            | Short      Double
        SetOpConValue(_andOrXorOperationConversionTable, Int16Name, StringName,  Int64Name);    // Long            | Short      String
        SetOpConValue(_andOrXorOperationConversionTable, Int16Name, ObjectName,  ObjectName);   // Object          | Short      Object
                                                                                                
        SetOpConValue(_andOrXorOperationConversionTable, UInt16Name,UInt16Name,  UInt16Name);  // UShort          | UShort     UShort
        SetOpConValue(_andOrXorOperationConversionTable, UInt16Name,Int32Name,   Int32Name);   // Integer         | UShort     Integer
        SetOpConValue(_andOrXorOperationConversionTable, UInt16Name,UInt32Name,  UInt32Name);  // UInteger        | UShort     UInteger
        SetOpConValue(_andOrXorOperationConversionTable, UInt16Name,Int64Name,   Int64Name);   // Long            | UShort     Long
        SetOpConValue(_andOrXorOperationConversionTable, UInt16Name,UInt64Name,  UInt64Name);  // ULong           | UShort     ULong
        SetOpConValue(_andOrXorOperationConversionTable, UInt16Name,DecimalName, Int64Name);   // Long            | UShort     Decimal
        SetOpConValue(_andOrXorOperationConversionTable, UInt16Name,SingleName,  Int64Name);   // Long            | UShort     Single
        SetOpConValue(_andOrXorOperationConversionTable, UInt16Name,DoubleName,  Int64Name);   // Long            | UShort     Double
        SetOpConValue(_andOrXorOperationConversionTable, UInt16Name,StringName,  Int64Name);   // Long            | UShort     String
        SetOpConValue(_andOrXorOperationConversionTable, UInt16Name,ObjectName,  ObjectName);  // Object          | UShort     Object
                                                                                                
        SetOpConValue(_andOrXorOperationConversionTable, Int32Name,Int32Name,    Int32Name);   // Integer         | Integer    Integer
        SetOpConValue(_andOrXorOperationConversionTable, Int32Name,UInt32Name,   Int64Name);   // Long            | Integer    UInteger
        SetOpConValue(_andOrXorOperationConversionTable, Int32Name,Int64Name,    Int64Name);   // Long            | Integer    Long
        SetOpConValue(_andOrXorOperationConversionTable, Int32Name,UInt64Name,   Int64Name);   // Long            | Integer    ULong
        SetOpConValue(_andOrXorOperationConversionTable, Int32Name,DecimalName,  Int64Name);   // Long            | Integer    Decimal
        SetOpConValue(_andOrXorOperationConversionTable, Int32Name,SingleName,   Int64Name);   // Long            | Integer    Single
        SetOpConValue(_andOrXorOperationConversionTable, Int32Name,DoubleName,   Int64Name);   // Long            | Integer    Double
        SetOpConValue(_andOrXorOperationConversionTable, Int32Name,StringName,   Int64Name);   // Long            | Integer    String
        SetOpConValue(_andOrXorOperationConversionTable, Int32Name,ObjectName,   ObjectName);  // Object          | Integer    Object
                                                                                               
        SetOpConValue(_andOrXorOperationConversionTable, UInt32Name,UInt32Name,  UInt32Name);  // UInteger        | UInteger   UInteger
        SetOpConValue(_andOrXorOperationConversionTable, UInt32Name,Int64Name,   Int64Name);   // Long            | UInteger   Long
        SetOpConValue(_andOrXorOperationConversionTable, UInt32Name,UInt64Name,  UInt64Name);  // ULong           | UInteger   ULong
        SetOpConValue(_andOrXorOperationConversionTable, UInt32Name,DecimalName, Int64Name);   // Long            | UInteger   Decimal
        SetOpConValue(_andOrXorOperationConversionTable, UInt32Name,SingleName,  Int64Name);   // Long            | UInteger   Single
        SetOpConValue(_andOrXorOperationConversionTable, UInt32Name,DoubleName,  Int64Name);   // Long            | UInteger   Double
        SetOpConValue(_andOrXorOperationConversionTable, UInt32Name,StringName,  Int64Name);   // Long            | UInteger   String
        SetOpConValue(_andOrXorOperationConversionTable, UInt32Name,ObjectName,  ObjectName);  // Object          | UInteger   Object
                                                                                               
        SetOpConValue(_andOrXorOperationConversionTable, Int64Name, Int64Name,   Int64Name);   // Long            | Long       Long
        SetOpConValue(_andOrXorOperationConversionTable, Int64Name, UInt64Name,  Int64Name);   // Long            | Long       ULong
        SetOpConValue(_andOrXorOperationConversionTable, Int64Name, DecimalName, Int64Name);   // Long            | Long       Decimal
        SetOpConValue(_andOrXorOperationConversionTable, Int64Name, SingleName,  Int64Name);   // Long            | Long       Single
        SetOpConValue(_andOrXorOperationConversionTable, Int64Name, DoubleName,  Int64Name);   // Long            | Long       Double
        SetOpConValue(_andOrXorOperationConversionTable, Int64Name, StringName,  Int64Name);   // Long            | Long       String
        SetOpConValue(_andOrXorOperationConversionTable, Int64Name, ObjectName,  ObjectName);  // Object          | Long       Object
                          
        SetOpConValue(_andOrXorOperationConversionTable, UInt64Name,UInt64Name,  UInt64Name);  // ULong           | ULong      ULong
        SetOpConValue(_andOrXorOperationConversionTable, UInt64Name,DecimalName, Int64Name);   // Long            | ULong      Decimal
        SetOpConValue(_andOrXorOperationConversionTable, UInt64Name,SingleName,  Int64Name);   // Long            | ULong      Single
        SetOpConValue(_andOrXorOperationConversionTable, UInt64Name,DoubleName,  Int64Name);   // Long            | ULong      Double
        SetOpConValue(_andOrXorOperationConversionTable, UInt64Name,StringName,  Int64Name);   // Long            | ULong      String
        SetOpConValue(_andOrXorOperationConversionTable, UInt64Name,ObjectName,  ObjectName);  // Object          | ULong      Object
                                                                                               
        // Decimal with Decimal gives Int64, as do the floating pairs that follow.
        SetOpConValue(_andOrXorOperationConversionTable, DecimalName,DecimalName,Int64Name);  // Long            | Decimal    Decimal
        SetOpConValue(_andOrXorOperationConversionTable, DecimalName,SingleName, Int64Name);  // Long            | Decimal    Single
        SetOpConValue(_andOrXorOperationConversionTable, DecimalName,DoubleName, Int64Name);  // Long            | Decimal    Double
        SetOpConValue(_andOrXorOperationConversionTable, DecimalName,StringName, Int64Name);  // Long            | Decimal    String
        SetOpConValue(_andOrXorOperationConversionTable, DecimalName,ObjectName, ObjectName); // Object          | Decimal    Object
                                                                                               
        SetOpConValue(_andOrXorOperationConversionTable, SingleName, SingleName, Int64Name);  // Long            | Single     Single
        SetOpConValue(_andOrXorOperationConversionTable, SingleName, DoubleName, Int64Name);  // Long            | Single     Double
        SetOpConValue(_andOrXorOperationConversionTable, SingleName, StringName, Int64Name);  // Long            | Single     String
        SetOpConValue(_andOrXorOperationConversionTable, SingleName, ObjectName, ObjectName); // Object          | Single     Object

        SetOpConValue(_andOrXorOperationConversionTable, DoubleName, DoubleName  , Int64Name); // Long            | Double     Double
        SetOpConValue(_andOrXorOperationConversionTable, DoubleName, StringName,   Int64Name); // Long            | Double     String
        SetOpConValue(_andOrXorOperationConversionTable, DoubleName, ObjectName,   ObjectName);// Object          | Double     Object
                                                                                               
        // String with String gives Int64; String with Object gives Object.
        SetOpConValue(_andOrXorOperationConversionTable, StringName, StringName,   Int64Name); // Long            | String     String
        SetOpConValue(_andOrXorOperationConversionTable, StringName, ObjectName,   ObjectName);// Object          | String     Object
                                                                                               
        SetOpConValue(_andOrXorOperationConversionTable, ObjectName, ObjectName,   ObjectName);// Object          | Object     Object
      }
    }

    //--------------------------------------------------------------------------
    private void InitIntrinsicTypeDeclarationTable()
    {
      lock (typeof(IntrinsicTypeResolver))
      {
        if (_intrinsicTypeDeclarationTable != null)
        {
          return;
        }

        // The Guid returned for the mscorlib reference is passed to every LookupType call below.
        System.Guid mscorlibGuid = 
          _typeSystem.ReferenceResolver.Resolve(
            new Reference() { Include = "mscorlib" });

        // The dictionary is created only after the Guid is obtained; if resolving throws, the
        // field stays null and the next access tries the build again.
        _intrinsicTypeDeclarationTable = new Dictionary<string, TypeDeclaration>();

        // Adds each of the 23 constants once; Dictionary.Add throws ArgumentException if a name is
        // added twice. Whatever LookupType returns is stored as is and later handed out by the
        // typed properties and the operator tables.
        AddIntrinsicType(BoolName      , mscorlibGuid);
        AddIntrinsicType(SByteName     , mscorlibGuid);
        AddIntrinsicType(ByteName      , mscorlibGuid);
        AddIntrinsicType(Int16Name     , mscorlibGuid);
        AddIntrinsicType(UInt16Name    , mscorlibGuid);
        AddIntrinsicType(Int32Name     , mscorlibGuid);
        AddIntrinsicType(UInt32Name    , mscorlibGuid);
        AddIntrinsicType(Int64Name     , mscorlibGuid);
        AddIntrinsicType(UInt64Name    , mscorlibGuid);
        AddIntrinsicType(DecimalName   , mscorlibGuid);
        AddIntrinsicType(SingleName    , mscorlibGuid);
        AddIntrinsicType(DoubleName    , mscorlibGuid);
        AddIntrinsicType(DateTimeName  , mscorlibGuid);
        AddIntrinsicType(CharName    ,   mscorlibGuid);
        AddIntrinsicType(StringName    , mscorlibGuid);
        AddIntrinsicType(ObjectName    , mscorlibGuid);
        AddIntrinsicType(EnumName      , mscorlibGuid);
        AddIntrinsicType(VoidName      , mscorlibGuid);
        AddIntrinsicType(TypeName      , mscorlibGuid);
        AddIntrinsicType(ArrayName     , mscorlibGuid);
        AddIntrinsicType(DelegateName  , mscorlibGuid);
        AddIntrinsicType(IAsyncResultName, mscorlibGuid);
        AddIntrinsicType(AsyncCallbackName, mscorlibGuid);
      }
    }

    private void AddIntrinsicType(string typeName, System.Guid mscorlibGuid)
    {
      // Drops the "Global." prefix, seven characters including the dot, so "Global.System.Char"
      // becomes "System.Char". A name without the prefix is passed through unchanged, and the
      // table key is always the original string.
      string name = typeName.StartsWith("Global") ? 
        typeName.Substring(7) : typeName;
      // Requires _intrinsicTypeDeclarationTable to exist already;
      // InitIntrinsicTypeDeclarationTable calls this only after creating it and while holding the
      // lock.
      _intrinsicTypeDeclarationTable.Add(
        typeName, 
        _typeSystem.LookupType(name, mscorlibGuid));
    }

    //--------------------------------------------------------------------------
    private void InitIntrinsicTypeConversionTable()
    {
      lock (typeof(IntrinsicTypeResolver))
      {
        if (_intrinsicTypeConversionTable != null)
        {
          return;
        }
        // Values are name constants rather than declarations, so this table needs no TypeSystem; a
        // value can then be used as a key of the declaration table.
        _intrinsicTypeConversionTable = new Dictionary<string, string>();

        // Only date, short, ushort, integer, uinteger, long and ulong are mapped; reading any
        // other key through the indexer throws KeyNotFoundException.
        _intrinsicTypeConversionTable.Add("date",     DateTimeName);
        _intrinsicTypeConversionTable.Add("short",    Int16Name);
        _intrinsicTypeConversionTable.Add("ushort",   UInt16Name);
        _intrinsicTypeConversionTable.Add("integer",  Int32Name);
        _intrinsicTypeConversionTable.Add("uinteger", UInt32Name);
        _intrinsicTypeConversionTable.Add("long",     Int64Name);
        _intrinsicTypeConversionTable.Add("ulong",    UInt64Name);
      }
    }

    //--------------------------------------------------------------------------
    private void InitTypeCharacterConversionTable()
    {
      lock (typeof(IntrinsicTypeResolver))
      {
        if (_typeCharacterConversionTable != null)
        {
          return;
        }
        _typeCharacterConversionTable = new Dictionary<TypeCharacter, string>();
        
        // Integer, Long, Single, Double and Decimal each have a Symbol and a Char entry mapping to
        // the same name; String has only a symbol, and Short and the three unsigned types have
        // only a char.
        _typeCharacterConversionTable.Add(TypeCharacter.StringSymbol         ,  StringName);
        _typeCharacterConversionTable.Add(TypeCharacter.IntegerSymbol        ,  Int32Name);
        _typeCharacterConversionTable.Add(TypeCharacter.LongSymbol           ,  Int64Name);
        _typeCharacterConversionTable.Add(TypeCharacter.ShortChar            ,  Int16Name);
        _typeCharacterConversionTable.Add(TypeCharacter.IntegerChar          ,  Int32Name);
        _typeCharacterConversionTable.Add(TypeCharacter.LongChar             ,  Int64Name);
        _typeCharacterConversionTable.Add(TypeCharacter.SingleSymbol         ,  SingleName);
        _typeCharacterConversionTable.Add(TypeCharacter.DoubleSymbol         ,  DoubleName);
        _typeCharacterConversionTable.Add(TypeCharacter.DecimalSymbol        ,  DecimalName);
        _typeCharacterConversionTable.Add(TypeCharacter.SingleChar           ,  SingleName);
        _typeCharacterConversionTable.Add(TypeCharacter.DoubleChar           ,  DoubleName);
        _typeCharacterConversionTable.Add(TypeCharacter.DecimalChar          ,  DecimalName);
        _typeCharacterConversionTable.Add(TypeCharacter.UnsignedShortChar    ,  UInt16Name);
        _typeCharacterConversionTable.Add(TypeCharacter.UnsignedIntegerChar  ,  UInt32Name);
        _typeCharacterConversionTable.Add(TypeCharacter.UnsignedLongChar     ,  UInt64Name);
      }
    }

    //--------------------------------------------------------------------------
    private void SetOpConValue(
      Dictionary<TypeDeclaration,Dictionary<TypeDeclaration,TypeDeclaration>> 
        operationConversionTable,      
      string firstOperand, 
      string secondOperand, 
      string value)
    {
      // All three names must be keys of the declaration table, or the indexer throws
      // KeyNotFoundException; reading through the getter builds that table first if needed.
      TypeDeclaration first = IntrinsicTypeDeclarationTable[firstOperand];
      TypeDeclaration second = IntrinsicTypeDeclarationTable[secondOperand];
      TypeDeclaration third = IntrinsicTypeDeclarationTable[value];
      // Rows are created on demand, so a row exists for each type that appears as the first name
      // of at least one entry.
      if (!operationConversionTable.ContainsKey(first))
      {
        operationConversionTable.Add(
          first, 
          new Dictionary<TypeDeclaration, TypeDeclaration>());
      }
      // Add throws ArgumentException if the same ordered pair is set twice, so each table lists a
      // pair once; the swapped pair is a separate key.
      operationConversionTable[first].Add(second, third);
    }
  }
}
