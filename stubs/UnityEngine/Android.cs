// Stand-in for Unity's Android Java bridge (AndroidJavaObject, AndroidJavaClass): there is no Java VM; each call is
// recorded in AndroidJavaObject.Calls so a caller (a test) can read what was sent (e.g. a share intent's text).
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        /// <summary>Every call made through the bridge, in order: the Java class, the method or field, the arguments.</summary>
        public static readonly List<(string className, string member, object[] args)> Calls = new List<(string, string, object[])>();

        public AndroidJavaObject(string className, params object[] args)
        {
            ClassName = className;
            Calls.Add((className, "<init>", args));
        }

        public string ClassName { get; }

        public void Call(string methodName, params object[] args) => Calls.Add((ClassName, methodName, args));

        // A Java method that answers an object answers the receiver's own kind of blank object; others their default.
        public T Call<T>(string methodName, params object[] args)
        {
            Calls.Add((ClassName, methodName, args));
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)this : default;
        }

        // A static field reads as its own name (a string constant) or as a blank object of that name.
        public T GetStatic<T>(string fieldName)
        {
            Calls.Add((ClassName, fieldName, new object[0]));
            if (typeof(T) == typeof(string)) return (T)(object)fieldName;
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(ClassName + "." + fieldName);
            return default;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
