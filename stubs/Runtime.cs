// Stands in for UnityScript's runtime (Boo.Lang.Runtime, UnityScript.Lang) so that the compiled scripts run without it.
using System;
using System.Collections;

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		public static object Coerce(object value, Type toType) => toType.IsInstanceOfType(value) ? value : Convert.ChangeType(value, toType);

		public static int UnboxInt32(object value) => Convert.ToInt32(value);

		// As in UnityScript, an object compared with a bool is taken as true when it is there and not destroyed.
		public static bool EqualityOperator(object lhs, object rhs) => rhs is bool b ? (bool)(lhs as UnityEngine.Object) == b : Equals(lhs, rhs);
	}
}

namespace UnityScript.Lang
{
	public static class UnityRuntimeServices
	{
		public static IEnumerator GetEnumerator(object obj) => ((IEnumerable)obj).GetEnumerator();

		public static void Update(IEnumerator enumerator, object current)
		{
		}

		public static object GetProperty(object target, string name)
		{
			var type = target.GetType();
			return type.GetField(name)?.GetValue(target) ?? type.GetProperty(name).GetValue(target);
		}
	}
}
