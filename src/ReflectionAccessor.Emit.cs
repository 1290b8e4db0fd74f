using System;
using System.Reflection;
using System.Reflection.Emit;

internal static partial class ReflectionAccessor
{
    private sealed partial class AccessorBuildContext
    {
        /// <summary>Loads the field of the instance on the stack.</summary>
        public void EmitCallGetField(ILGenerator il)
        {
            il.Emit(OpCodes.Ldfld, Field);
        }

        /// <summary>Stores the value on the stack into the field of the instance below it.</summary>
        public void EmitCallSetField(ILGenerator il)
        {
            il.Emit(OpCodes.Stfld, Field);
        }

        /// <summary>object (object instance): casts the instance, reads the member and boxes a value type.</summary>
        public void EmitCreateTypedFunctionGetter(ILGenerator il)
        {
            il.Emit(OpCodes.Ldarg_0);
            // Leaves the typed instance on the stack for the field load or accessor call. An
            // instance of the wrong type throws InvalidCastException.
            il.Emit(OpCodes.Castclass, DeclaringType);
            GetterEmitter(il);
            // The delegate returns object, so value types must be boxed.
            if (MemberType.IsValueType)
            {
                il.Emit(OpCodes.Box, MemberType);
            }
            il.Emit(OpCodes.Ret);
        }

        /// <summary>void (object instance, object value): casts both and writes the member.</summary>
        public void EmitCreateTypedFunctionSetter(ILGenerator il)
        {
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Castclass, DeclaringType);
            il.Emit(OpCodes.Ldarg_1);
            // Unboxes value types and casts reference types to the member type.
            il.Emit(OpCodes.Unbox_Any, MemberType);
            SetterEmitter(il);
            il.Emit(OpCodes.Ret);
        }

        /// <summary>Builds a dynamic method owned by the declaring type whose body <paramref name="emitBody" /> writes.</summary>
        public Delegate EmitFuncDynamicMethod(Type returnType, Type[] parameterTypes, string name, Type delegateType, Action<ILGenerator> emitBody)
        {
            // Making DeclaringType the owner and passing skipVisibility true lets the body reach
            // private fields and accessors.
            DynamicMethod method = new DynamicMethod(name, returnType, parameterTypes, DeclaringType, true);
            emitBody(method.GetILGenerator());
            return method.CreateDelegate(delegateType);
        }
    }

    private sealed partial class PropertyMethods
    {
        public void EmitCallGetMethod(ILGenerator il)
        {
            EmitCall(il, GetMethod2);
        }

        public void EmitCallSetVoidMethod(ILGenerator il)
        {
            EmitCall(il, SetMethod);
        }

        private static void EmitCall(ILGenerator il, MethodInfo method)
        {
            // Uses callvirt for virtual accessors so that overrides in the runtime type run.
            il.Emit(method.IsVirtual ? OpCodes.Callvirt : OpCodes.Call, method);
        }
    }
}
