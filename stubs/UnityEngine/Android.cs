// Stand-in for Unity's Java bridge (Unity engine): there is no Java VM on a desktop player, and
// Application.platform is not Android, so src's Android branches never call these; a call does
// nothing and a Java value read is null.
using System;

namespace UnityEngine
{
	public static class AndroidJNI
	{
		/// <summary>0: JNI_OK.</summary>
		public static int AttachCurrentThread()
		{
			return 0;
		}
	}

	public class AndroidJavaObject : IDisposable
	{
		internal string m_ClassName;

		internal AndroidJavaObject(string className)
		{
			m_ClassName = className;
		}

		public void Call(string methodName, params object[] args)
		{
		}

		public T GetStatic<T>(string fieldName)
		{
			return default(T);
		}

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
