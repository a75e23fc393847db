// Stand-in for Mono.Android's Java.Lang binding types (Java.Lang.Object, Java.Lang.String).
namespace Java.Lang
{
    /// <summary>
    /// Base of every Java-backed object; here it holds no native peer.
    /// </summary>
    public class Object : System.IDisposable
    {
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A Java string, as callbacks such as IValueCallback receive it.
    /// </summary>
    public sealed class String : Object
    {
        readonly string _value;

        public String(string value)
        {
            _value = value;
        }

        public override string ToString()
        {
            return _value;
        }
    }
}

namespace Java.Lang
{
    /// <summary>
    /// Java's unchecked exception, thrown for example when a font asset is missing.
    /// </summary>
    public class RuntimeException : System.Exception
    {
        public RuntimeException(string message) : base(message)
        {
        }
    }
}
