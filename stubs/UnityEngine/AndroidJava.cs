// Stand-in for Unity's Android bridge (AndroidJavaObject/AndroidJavaClass): Settings.Secure android_id answers the device id; other calls answer default values.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        readonly string m_className;
        public AndroidJavaObject(string className, params object[] args) { m_className = className; }

        public T Call<T>(string methodName, params object[] args) => Answer<T>(methodName, args);
        public T CallStatic<T>(string methodName, params object[] args) => Answer<T>(methodName, args);
        public T GetStatic<T>(string fieldName) => Answer<T>(fieldName, new object[0]);
        public void Dispose() { }

        T Answer<T>(string member, object[] args)
        {
            // A request for a Java object returns a new stub named after the member path; nothing
            // on the Java side is looked up.
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(m_className + "." + member);
            if (typeof(T) == typeof(string) && member == "getString" && Array.IndexOf(args, "android_id") >= 0)
                return (T)(object)EngineHost.DeviceId.Substring(0, 16);
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
