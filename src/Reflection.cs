/*
 * Reads, writes and invokes members by name or by MemberInfo through reflection, caching lookups
 * in static dictionaries. Names are resolved by FindPropertyOrField or Type.GetMethod. Getters and
 * setters come from GetAccessor, which builds an IL-emitted delegate pair per MemberInfo through
 * AccessorBuildContext and keeps it. A failed lookup is cached as null, so later calls with the
 * same key skip the search. Only accessorDictionary is guarded by a lock.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Reflection.Emit;
using System.Collections.Generic;

internal static partial class ReflectionAccessor
{
    /// <summary>
    /// Shared by two key forms. GetMemberValue uses "type|member|flags" and stores null for a
    /// missing member; GetValue uses the declaring type name directly followed by the member name.
    /// </summary>
    private static readonly IDictionary<string, Func<object, object>> funcDictionary = new Dictionary<string, Func<object, object>>();
    /// <summary>
    /// InvokeMethod lookups keyed "type|method|flags", where null records a method that was not
    /// found.
    /// </summary>
    private static readonly IDictionary<string, MemberInfo> methodInfoDictionary = new Dictionary<string, MemberInfo>();
    /// <summary>
    /// GetStaticValue lookups keyed "type|member", where null records that no static property or
    /// field exists.
    /// </summary>
    private static readonly IDictionary<string, MemberInfo> getterMemberInfoDictionary = new Dictionary<string, MemberInfo>();
    /// <summary>
    /// One getter/setter pair per MemberInfo, added only inside GetAccessor's lock.
    /// </summary>
    private static readonly Dictionary<MemberInfo, Accessor> accessorDictionary = new Dictionary<MemberInfo, Accessor>();

    public static BindingFlags PublicReadFlags = BindingFlags.Instance
                        | BindingFlags.Public
                        | BindingFlags.GetField
                        | BindingFlags.GetProperty;
    /// <summary>
    /// These flags add NonPublic to the instance read flags.
    /// </summary>
    public static readonly BindingFlags AllReadFlags = BindingFlags.Instance
                        | BindingFlags.Public
                        | BindingFlags.NonPublic
                        | BindingFlags.GetField
                        | BindingFlags.GetProperty;
    public static readonly BindingFlags AllMethodFlags = BindingFlags.Instance
                        | BindingFlags.Public
                        | BindingFlags.NonPublic
                        | BindingFlags.InvokeMethod;


    /// <summary>
    /// Both arguments are validated through ArgumentChecks before any lookup runs.
    /// </summary>
    private static void CheckArguments(object cause, string memberName)
    {
        ArgumentChecks.RequireNotNull(cause, "cause");
        ArgumentChecks.RequireNotNullOrEmpty(memberName, "memberName");
    }



    /// <summary>
    /// Returns null instead of throwing when nothing matches.
    /// </summary>
    public static MemberInfo FindMember(object cause, string memberName, BindingFlags flags)
    {
        return FindMemberChecked(cause, memberName, flags, false);
    }

    public static MemberInfo FindMemberChecked(object cause, string memberName, BindingFlags flags, bool throwExceptionIfMemberNotFound)
    {
        CheckArguments(cause, memberName);

        // The runtime type of cause is searched, so members declared on a subclass are found.
        return FindPropertyOrField(cause.GetType(), memberName, flags, throwExceptionIfMemberNotFound);
    }



    /// <summary>
    /// Properties are tried before fields, so a matching property always wins. Type.GetProperty
    /// throws AmbiguousMatchException when several properties match, such as overloaded indexers.
    /// </summary>
    public static MemberInfo FindPropertyOrField(Type causeType, string memberName, BindingFlags flags, bool throwExceptionIfMemberNotFound)
    {
        // Check for a property, then for a field

        MemberInfo m = causeType.GetProperty(memberName, flags);
        if (m != null) return m;

        m = causeType.GetField(memberName, flags);
        if (m != null) return m;

        // Nothing found - return null or throw an exception

        if (throwExceptionIfMemberNotFound == true)
            throw new ArgumentException(string.Format("Member '{0}' not found on object {1}",
                                                                        memberName, causeType));

        return null;
    }



    /// <summary>
    /// Passing true makes a missing member throw ArgumentException. Otherwise the member is either
    /// a PropertyInfo or a FieldInfo, so the cast cannot fail.
    /// </summary>
    public static Type GetMemberType(object object1, string memberName, BindingFlags bindingFlags)
    {
        MemberInfo m = ReflectionAccessor.FindMemberChecked(object1, memberName, bindingFlags, true);

        PropertyInfo p = m as PropertyInfo;
        if (p != null) return p.PropertyType;
        return ((FieldInfo)m).FieldType;
    }



    /// <returns>true if the name contains a period separating the type and the member</returns>
    public static bool SplitTypeName(string propertyName, out string typeHalf, out string memberHalf)
    {
        // Both outputs stay null whenever the method returns false.
        typeHalf = null;
        memberHalf = null;

        string assemblyHalf = null;
        // Handle an assembly name, if there is one
        int lastCommaPosition = propertyName.LastIndexOf(',');
        // Everything from the last comma on, comma included, is put back on the type half.
        // "NS.Color.Red, Asm" gives typeHalf "NS.Color, Asm" and memberHalf "Red".
        if (lastCommaPosition != -1)
        {
            // Store it for later
            assemblyHalf = propertyName.Substring(lastCommaPosition);
            // Remove it from the full name
            propertyName = propertyName.Substring(0, lastCommaPosition).Trim();
        }

        // The split is at the last period, so "A.B.C" gives type "A.B" and member "C".
        int lastPeriodPosition = propertyName.LastIndexOf('.');
        if (lastPeriodPosition == -1)
        {
            // No name like foo.CurrentSelection or foo.Foo.CurrentSelection (the two patterns supported here)
            // Therefore an error
            return false;
        }

        // member half - The name of a property or an enum value
        memberHalf = propertyName.Substring((lastPeriodPosition + 1)).Trim();

        // type half - The name of the type
        typeHalf = propertyName.Substring(0, lastPeriodPosition).Trim();

        // Re-insert the assembly half
        typeHalf = typeHalf + assemblyHalf;

        return true;
    }


    public static object GetStaticValue(Type type1, string memberName)
    {
        // No flags are in this key, because the flags used below are fixed.
        string dictionaryIndex = type1.ToString() + "|" + memberName;

        // A cached null means there is no static member

        MemberInfo getterMemberInfo;
        if (getterMemberInfoDictionary.TryGetValue(dictionaryIndex, out getterMemberInfo) == false)
        {

            // Only static members are searched, public and non-public alike.
            getterMemberInfo = ReflectionAccessor.FindPropertyOrField(type1, memberName, BindingFlags.Static
                                | BindingFlags.Public
                                | BindingFlags.NonPublic
                                | BindingFlags.GetField
                                | BindingFlags.GetProperty, false);

            if (getterMemberInfo == null)
            {
                // In the case there is no static member, add null
                getterMemberInfoDictionary.Add(dictionaryIndex, null);
                return null;
            }
            else
            {
                // Add result to the static dictionary
                getterMemberInfoDictionary.Add(dictionaryIndex, getterMemberInfo);
            }
        }

        // Support enum values
        FieldInfo f = getterMemberInfo as FieldInfo;
        // GetValue(null) on a static field covers enum members and ordinary static fields alike.
        if (f != null) return f.GetValue(null);

        // Support static properties
        PropertyInfo pi = getterMemberInfo as PropertyInfo;
        if (pi != null) return pi.GetValue(null, null);


        // Reached on later calls for a member whose miss was cached as null.
        return null;
    }




    public static object GetMemberValue(object cause, string memberName, BindingFlags flags)
    {
        ReflectionAccessor.CheckArguments(cause, memberName);

        // Create a key for the cache
        string dictionaryIndex = cause.GetType().ToString() + "|" + memberName + "|" + flags;

        // Attempt to get a function from the dictionary

        Func<object, object> func;
        // A null entry returns null without searching again.
        if (funcDictionary.TryGetValue(dictionaryIndex, out func))
        {
            // sucessfully found a value
            if (func != null)
                return func(cause);
            else
                return null;
        }

        // No function has been created - create a function to get the member

        MemberInfo memberInfo = FindMemberChecked(cause, memberName, flags, false);
        if (memberInfo == null)
        {
            // Store null so the item can be found next time
            funcDictionary.Add(dictionaryIndex, null);
            return null;
        }
        // The getter comes from the per-MemberInfo accessor cache and is stored here under the
        // name key for later calls.
        func = CreateGetter(memberInfo);
        funcDictionary.Add(dictionaryIndex, func);


        // Make the function call
        return func(cause);
    }

    /// <summary>
    /// Unlike GetMemberValue, this skips the name search and keys on the member itself. The entry
    /// shares funcDictionary with GetMemberValue.
    /// </summary>
    public static object GetValue(object cause, MemberInfo memberInfo)
    {
        ArgumentChecks.RequireNotNull(cause, "cause");
        ArgumentChecks.RequireNotNull(memberInfo, "memberInfo");

        // Create a key for the cache
        string dictionaryIndex = memberInfo.DeclaringType.ToString() + memberInfo.Name;

        // get the method from the dictionary, or create a new one
        Func<object, object> getFunction;
        funcDictionary.TryGetValue(dictionaryIndex, out getFunction);
        // A missing entry leads to CreateGetter, which reuses any Accessor already built for this
        // MemberInfo.
        if (getFunction == null)
        {
            getFunction = CreateGetter(memberInfo);
            funcDictionary.Add(dictionaryIndex, getFunction);
        }

        // Make the function call
        return getFunction(cause);
    }

    public static void SetValue(object cause, MemberInfo memberInfo, object newValue)
    {
        ArgumentChecks.RequireNotNull(cause, "cause");
        ArgumentChecks.RequireNotNull(memberInfo, "memberInfo");

        // The returned pair is cached per MemberInfo. Readonly fields, properties without a set
        // method and indexed properties give a null setter, so nothing is written.
        Action<object, object> setFunction = CreateSetter(memberInfo);

        // Make the function call
        if (setFunction != null)
            setFunction(cause, newValue);
    }


    public static Func<object, object> CreateGetter(MemberInfo memberInfo)
    {
        return GetAccessor(memberInfo).Getter;
    }


    public static Action<object, object> CreateSetter(MemberInfo memberInfo)
    {
        return GetAccessor(memberInfo).Setter;
    }


    /// <summary>
    /// Returns false when no method matches, and true after the call, discarding its result.
    /// Exceptions from the method arrive wrapped in TargetInvocationException.
    /// </summary>
    public static bool InvokeMethod(object cause, string methodName, BindingFlags flags, object[] parameters)
    {
        CheckArguments(cause, methodName);

        string dictionaryIndex = cause.GetType().ToString() + "|" + methodName + "|" + flags;

        MemberInfo methodInfo;
        if (methodInfoDictionary.TryGetValue(dictionaryIndex, out methodInfo) == false)
        {
            methodInfo = cause.GetType().GetMethod(methodName, flags);
            if (methodInfo == null)
            {
                // Store null so the lookup is not repeated
                methodInfoDictionary.Add(dictionaryIndex, null);
                return false;
            }
            methodInfoDictionary.Add(dictionaryIndex, methodInfo);
        }

        // Only a cached miss reaches this with null.
        if (methodInfo == null)
            return false;

        ((MethodInfo)methodInfo).Invoke(cause, parameters);
        return true;
    }


    /// <summary>
    /// The first TryGetValue runs without the lock. The second repeats it under the lock, so each
    /// MemberInfo gets exactly one Accessor added.
    /// </summary>
    private static Accessor GetAccessor(MemberInfo memberInfo)
    {
        ArgumentChecks.RequireNotNull(memberInfo, "memberInfo");

        Accessor accessor;
        if (accessorDictionary.TryGetValue(memberInfo, out accessor) == false)
        {
            lock (accessorDictionary)
            {
                if (accessorDictionary.TryGetValue(memberInfo, out accessor) == false)
                {
                    accessor = BuildAccessor(memberInfo);

                    // Store it in the dictionary
                    accessorDictionary.Add(memberInfo, accessor);
                }
            }
        }

        return accessor;
    }


    /// <summary>
    /// Members declared on value types are rejected. A field gets a setter unless it is readonly. A
    /// property gets a getter or setter only when that accessor exists (non-public included) and it
    /// has no index parameters. Any other member kind throws ArgumentException.
    /// </summary>
    private static Accessor BuildAccessor(MemberInfo memberInfo)
    {
        AccessorBuildContext context = new AccessorBuildContext();
        context.Member = memberInfo;
        context.DeclaringType = context.Member.DeclaringType;
        if (context.DeclaringType.IsValueType) throw new ArgumentException(string.Format("Object contains a structure - a class is required.  Property is on object {0}", context.DeclaringType), "memberInfo");

        context.Field = context.Member as FieldInfo;

        bool hasGetter = true;
        bool hasSetter;

        if (context.Field != null)
        {
            // InitOnly marks readonly fields.
            hasSetter = (context.Field.Attributes & FieldAttributes.InitOnly) == 0;
            context.MemberType = context.Field.FieldType;
            context.GetterEmitter = context.EmitCallGetField;
            context.SetterEmitter = context.EmitCallSetField;
        }
        else
        {
            PropertyInfo pInfo = context.Member as PropertyInfo;
            if (pInfo != null)
            {
                PropertyMethods gmInfo = new PropertyMethods();

                // Indexed properties get neither a getter nor a setter.
                bool hasNoIndexParameters = pInfo.GetIndexParameters().Length == 0;
                gmInfo.GetMethod2 = pInfo.GetGetMethod(true);
                gmInfo.SetMethod = pInfo.GetSetMethod(true);
                hasGetter = hasNoIndexParameters && gmInfo.GetMethod2 != null;
                hasSetter = hasNoIndexParameters && gmInfo.SetMethod != null;
                context.MemberType = pInfo.PropertyType;
                context.GetterEmitter = gmInfo.EmitCallGetMethod;
                context.SetterEmitter = gmInfo.EmitCallSetVoidMethod;
            }
            else
            {
                throw new ArgumentException(string.Format("Support for objects of type {0} not implemented.", context.Member.GetType()), "memberInfo");
            }
        }

        Func<object, object> getter = null;
        Action<object, object> setter = null;

        // Each delegate is a dynamic method built by EmitFuncDynamicMethod with the Func<object,
        // object> or Action<object, object> signature. The member-specific IL comes from the
        // GetterEmitter or SetterEmitter chosen above.
        if (hasGetter)
            getter = (Func<object, object>)context.EmitFuncDynamicMethod(typeof(object), new Type[] { typeof(object) }, "__funcgetter", typeof(Func<object, object>), context.EmitCreateTypedFunctionGetter);
        if (hasSetter)
            setter = (Action<object, object>)context.EmitFuncDynamicMethod(typeof(void), new[] { typeof(object), typeof(object) }, "__actionsetter", typeof(Action<object, object>), context.EmitCreateTypedFunctionSetter);

        return new Accessor(getter, setter);
    }


    /// <summary>
    /// Returns int for List&lt;int&gt;. For a non-generic type, or one with several arguments such
    /// as Dictionary&lt;string, int&gt;, it returns null.
    /// </summary>
    public static Type GetSingleGenericArgument(Type enumerationObject)
    {
        if (enumerationObject.IsGenericType)
        {
            Type[] arrayType = enumerationObject.GetGenericArguments();
            if (arrayType.Length == 1)
                return arrayType[0];
        }
        return null;
    }

    /// <summary>
    /// True only for constructed Nullable&lt;T&gt; types such as int?.
    /// </summary>
    public static bool IsNullableType(Type enumerationObject) => Nullable.GetUnderlyingType(enumerationObject) != null;


    /// <summary>
    /// Either delegate may be null when the member has no usable getter or setter.
    /// </summary>
    private struct Accessor
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public readonly Func<object, object> Getter;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public readonly Action<object, object> Setter;
        public Accessor(Func<object, object> getter, Action<object, object> setter)
        {
            Getter = getter;
            Setter = setter;
        }
    }

    private sealed partial class AccessorBuildContext
    {
        /// <summary>
        /// Set only when the member is a field; null for properties.
        /// </summary>
        public FieldInfo Field;
        public Type DeclaringType;
        public MemberInfo Member;
        /// <summary>
        /// Bound to field or property IL emission in BuildAccessor, and used to build the typed
        /// getter.
        /// </summary>
        public Action<ILGenerator> GetterEmitter;
        /// <summary>
        /// FieldType or PropertyType of the member.
        /// </summary>
        public Type MemberType;
        public Action<ILGenerator> SetterEmitter;
    }

    private sealed partial class PropertyMethods
    {
        /// <summary>
        /// Both are fetched with nonPublic true, so private accessors count, and either may be
        /// null.
        /// </summary>
        public MethodInfo GetMethod2;
        public MethodInfo SetMethod;
    }
}
