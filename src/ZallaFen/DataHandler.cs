/*
 * Converts loosely typed values, such as database fields, to strings, booleans, integers, doubles
 * and dates, and catches any conversion failure so that a fixed fallback is returned instead;
 * IsNumericType classifies a type by its type code.
 */
using System;
using System.Globalization;

namespace ZallaFen
{
	/// <summary>
	/// Conversions that never throw: null, DBNull and unparsable values give the type's empty value.
	/// </summary>
	public class DataHandler
	{
		public enum SupportedDatabases { MSAccess, SQLServer, SQLNativeServer, MySQL, Oracle, PostgreSQL }

		public static string CString(object value)
		{
			// Both null and DBNull give an empty string, so callers never see null.
			if (value == null || value == DBNull.Value)
				return "";
			return value.ToString();
		}
		public static bool CBoolean(object value)
		{
			try { return Convert.ToBoolean(value); }
			catch { return false; }
		}
		public static int CInt(object value)
		{
			// Convert rounds fractions to the nearest even integer, so 2.5 gives 2; DBNull,
			// non-numeric text and out-of-range values give 0.
			try { return Convert.ToInt32(value); }
			catch { return 0; }
		}
		public static double CDouble(object value)
		{
			try { return Convert.ToDouble(value, CultureInfo.InvariantCulture); }
			catch { return 0; }
		}
		public static DateTime CDate(object value)
		{
			try { return Convert.ToDateTime(value); }
			catch { return DateTime.MinValue; }
		}
		public static bool IsNumericType(Type type)
		{
			// Enum types report their underlying integer code and so count as numeric, while
			// nullable types report Object and do not.
			switch (Type.GetTypeCode(type))
			{
				case TypeCode.Byte:
				case TypeCode.SByte:
				case TypeCode.Int16:
				case TypeCode.UInt16:
				case TypeCode.Int32:
				case TypeCode.UInt32:
				case TypeCode.Int64:
				case TypeCode.UInt64:
				case TypeCode.Single:
				case TypeCode.Double:
				case TypeCode.Decimal:
					return true;
				default:
					return false;
			}
		}
	}
}
