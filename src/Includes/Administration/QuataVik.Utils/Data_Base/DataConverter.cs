/*
 * Converts loosely typed values into typed results and maps tree node check states to and from
 * bool, int and their nullable forms. ConvertTo never throws and falls back to the type's default
 * value, while ToCheckState and FromCheckState throw ArgumentOutOfRangeException for types they do
 * not handle. No state is kept between calls.
 */
using System.Runtime.CompilerServices;
using QuataVik.FlexibleTreeView.Nodes;


namespace QuataVik.Utils
{
	/// <summary>
    /// Provides data structures checks and conversions.
    /// </summary>
    internal static class DataConverter
    {

        /// <summary>
        /// Tries to convert the specified data to the generic type.
        /// </summary>
        /// <returns>Returns the default value of the generic type if failes.</returns>
        public static T ConvertTo<T>(object pValue)
        {
            T converted;
            // Null and DBNull both yield default(T), e.g. 0 for int.
            if (pValue == null) return default(T);

            System.Type valueType;
            valueType = pValue.GetType();
            if (valueType == typeof(T)) return (T)pValue;
            if (valueType == typeof(System.DBNull)) return default(T);

            try
            {
                T result;
                // Convert.ChangeType turns e.g. the string "42" into 42 for int; any exception, as
                // for "abc", is swallowed below and default(T) is returned, so a failed conversion
                // looks the same as a real default value.
                result = (T)System.Convert.ChangeType(pValue, typeof(T));
				converted = result;
            }
            catch
            {
                T result2 = default(T);
				converted = result2;
            }
			return converted;
        }


		public static eCheckState ToCheckState(object pValue)
		{
			System.Nullable<bool> nullableBool = default(System.Nullable<bool>);
			// Null and DBNull map to Unknown, not Unchecked.
			if (pValue == null || pValue == System.DBNull.Value) return eCheckState.Unknown;

			System.Type valueType = pValue.GetType();
			if (valueType == typeof(QuataVik.FlexibleTreeView.Nodes.eCheckState)) return (QuataVik.FlexibleTreeView.Nodes.eCheckState)pValue;
			if (valueType == typeof(bool)) return (bool)pValue ? QuataVik.FlexibleTreeView.Nodes.eCheckState.Checked : QuataVik.FlexibleTreeView.Nodes.eCheckState.Unchecked;
			if (valueType == typeof(System.Nullable<bool>))
			{
				nullableBool = (System.Nullable<bool>)pValue;
				return (nullableBool.GetValueOrDefault() && nullableBool.HasValue) ? QuataVik.FlexibleTreeView.Nodes.eCheckState.Checked : QuataVik.FlexibleTreeView.Nodes.eCheckState.Unchecked;
			}
			// Int values are cast to the enum without checking that they name a member, mirroring
			// the int output of FromCheckState.
			if (valueType == typeof(int)) return (QuataVik.FlexibleTreeView.Nodes.eCheckState)(int)pValue;
			if (valueType == typeof(System.Nullable<int>))
			{
				return (QuataVik.FlexibleTreeView.Nodes.eCheckState)((System.Nullable<int>)pValue).Value;
			}
			// Any other type, such as string, throws.
			throw new System.ArgumentOutOfRangeException("pNode", string.Format("Can not convert the specified data type to [eCheckState]. Data type: [{0}]", pValue.GetType().Name));
		}


		/// <summary>
		/// pNullable only matters for bool and int, where it picks the nullable form so that
		/// Unknown can become null.
		/// </summary>
		public static object FromCheckState(QuataVik.FlexibleTreeView.Nodes.eCheckState pState, System.Type pType, bool pNullable)
		{
			System.Nullable<int> nullableInt = default(System.Nullable<int>);
			bool isPlainType;
            System.Nullable<bool> nullableBool = default(System.Nullable<bool>);
			System.Nullable<bool> boolResult;
			System.Nullable<int> intResult;
			if (pType == typeof(QuataVik.FlexibleTreeView.Nodes.eCheckState)) return pState;

			isPlainType = pType == typeof(bool);
			// Nullable bool form: Checked gives true, Unchecked false, Unknown null.
			if (pType == typeof(System.Nullable<bool>) || (isPlainType && pNullable != false))
			{
				if (pState != eCheckState.Unknown) nullableBool = pState == eCheckState.Checked;
				else nullableBool = null;
				boolResult = nullableBool;
				return boolResult;
			}
			// Plain bool loses Unknown: Unknown with pNullable false returns false, the same as
			// Unchecked.
			if (isPlainType) return pState == eCheckState.Checked;
			isPlainType = pType == typeof(int);
			if (pType == typeof(System.Nullable<int>) || (isPlainType && pNullable != false))
			{
				if (pState != eCheckState.Unknown) nullableInt = (int)pState;
				else nullableInt = null;
				intResult = nullableInt;
				return intResult;
			}
			// Plain int keeps all three states as their enum numbers.
			if (isPlainType) return (int)pState;
			throw new System.ArgumentOutOfRangeException(string.Format("Can not convert the eCheckState structure to generic data type.Generic type: [{0}]", pType.Name));
		}

	}
}
