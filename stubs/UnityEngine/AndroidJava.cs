// Stand-in for the game engine (UnityEngine): the Java bridge; every call goes to Dispatcher (set by the publisher-SDK stand-in).
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		/// <summary>Answers every call: (Java class name, method or field name, arguments).</summary>
		public static Func<string, string, object[], object> Dispatcher;

		readonly string m_ClassName;

		/// <summary>
		/// Ignores args and creates nothing, unlike Unity, which constructs the Java object.
		/// </summary>
		public AndroidJavaObject(string className, params object[] args)
		{
			m_ClassName = className;
		}

		object Dispatch(string name, object[] args)
		{
			Func<string, string, object[], object> dispatcher = Dispatcher;
			if (dispatcher == null)
			{
				return null;
			}
			return dispatcher(m_ClassName, name, args ?? new object[0]);
		}

		static T As<T>(object result)
		{
			if (result == null)
			{
				return default(T);
			}
			if (result is T)
			{
				return (T)result;
			}
			if (result is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(T)))
			{
				return (T)Convert.ChangeType(result, typeof(T));
			}
			return default(T);
		}

		public void Call(string methodName, params object[] args)
		{
			Dispatch(methodName, args);
		}

		public T Call<T>(string methodName, params object[] args)
		{
			return As<T>(Dispatch(methodName, args));
		}

		public void CallStatic(string methodName, params object[] args)
		{
			Dispatch(methodName, args);
		}

		public T Get<T>(string fieldName)
		{
			return As<T>(Dispatch(fieldName, new object[0]));
		}

		public T GetStatic<T>(string fieldName)
		{
			return As<T>(Dispatch(fieldName, new object[0]));
		}

		/// <summary>
		/// Empty here; Unity releases the Java reference.
		/// </summary>
		public void Dispose()
		{
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}
