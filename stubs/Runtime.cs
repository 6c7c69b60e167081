// Stands in for UnityScript's runtime (Boo.Lang.Runtime, UnityScript.Lang) so that the compiled scripts run without it.
using System;
using System.Collections;

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		public static object Coerce(object value, Type toType) => toType.IsInstanceOfType(value) ? value : Convert.ChangeType(value, toType);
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
	}
}
