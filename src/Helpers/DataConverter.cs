using System;

namespace QuataVik.FlexibleTreeView.Helpers {

    /// <summary>
    /// A helper class to help solving conversion issues.
    /// </summary>
    static class DataConverter {

        /// <summary>
        /// Converts an object value to the specified type, or to the default value of that type if it cannot be converted.
        /// </summary>
        /// <typeparam name="T">The type of the return value.</typeparam>
        /// <param name="value">An object value to convert to a specified type.</param>
        public static T DirectCast<T>( Object value ) {
            if ( value == null ) return default( T );
            Type t = value.GetType();
            // Only an exact runtime type match is cast directly; derived types fall through to
            // Convert.ChangeType.
            if ( t == typeof( T ) ) return (T) value;
            // DBNull from a data source maps to default(T), like null.
            if ( t == typeof( DBNull ) ) return default( T );
            
            try {
                // Any failure here, such as a non-IConvertible value, a bad format or an overflow,
                // yields default(T) instead of throwing.
                return (T) Convert.ChangeType( value, typeof( T ) );
            } catch {
                return default( T );
            }
        }

        /// <summary>
        /// Converts a given object value to its check-state representation.
        /// </summary>
        /// <param name="value">An <see cref="Object" /> value to convert to its check-state representation.</param>
        public static Nodes.eCheckState ConvertValue( Object value ) {
            if ( value == null || value == DBNull.Value ) { return Nodes.eCheckState.Unknown; }
            Type t = value.GetType();
            // eCheckState
            if ( t == typeof( Nodes.eCheckState ) ) { return (Nodes.eCheckState) value; }
            // Boolean
            if ( t == typeof( Boolean ) ) { return ( (Boolean) value ) ? Nodes.eCheckState.Checked : Nodes.eCheckState.Unchecked; }
            // Boolean?
            if ( t == typeof( Boolean? ) ) { return ( (Boolean?) value ).GetValueOrDefault() ? Nodes.eCheckState.Checked : Nodes.eCheckState.Unchecked; }
            // Int32
            if ( t == typeof( Int32 ) ) { return (Nodes.eCheckState) (Int32) value; }
            // Int32?
            if ( t == typeof( Int32? ) ) { return (Nodes.eCheckState) ( (Int32?) value ).Value; }
            // Any other type, such as Int64 or String, throws instead of being converted.
            throw new ArgumentOutOfRangeException( Properties.Resources.ExNotValidValue, Properties.Resources.ValueMustBeConvertableTo + value.GetType().Name + Properties.Resources.CheckState );
        }

        /// <summary>
        /// Converts an instance of type <see cref="Nodes.eCheckState" /> to its value representation.
        /// </summary>
        /// <param name="state">The <see cref="Nodes.eCheckState" /> value to convert to a specified type and value.</param>
        /// <param name="type">The representation <see cref="Type" /> of the check state.</param>
        /// <param name="nullable">True when the specified <see cref="Type" /> can hold nullable values. False otherwise.</param>
        public static Object ToObject( Nodes.eCheckState state, Type type, Boolean nullable ) {
            // eCheckState
            if ( type == typeof( Nodes.eCheckState ) ) { return state; }
            // Boolean, Boolean?
            Boolean Boolean = type == typeof( Boolean );
            if ( type == typeof( Boolean? ) || ( Boolean && nullable ) ) { return ( state == Nodes.eCheckState.Unknown ) ? (Boolean?) null : state == Nodes.eCheckState.Checked; }
            // With nullable false, Unknown has no Boolean form and becomes false, the same as
            // Unchecked.
            if ( Boolean ) { return state == Nodes.eCheckState.Checked; }
            // Int32, Int32?
            Boolean int32 = type == typeof( Int32 );
            // The null branch boxes to a null reference, so callers receive null rather than a
            // boxed Int32?.
            if ( type == typeof( Int32? ) || ( int32 && nullable ) ) { return ( state == Nodes.eCheckState.Unknown ) ? (Int32?) null : (Int32?) state; }
            // With nullable false, Unknown keeps its own numeric enum value instead of becoming
            // null.
            if ( int32 ) { return (Int32) state; }
            // Only eCheckState, Boolean and Int32 targets are supported.
            throw new ArgumentOutOfRangeException( Properties.Resources.TypeMustBeConvertableTo + type.Name + Properties.Resources.CheckState );
        }

    }

}
