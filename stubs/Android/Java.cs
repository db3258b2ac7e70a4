// Stands in for Android's Java bridge (Mono.Android): the Java types that the app uses.
using System;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public void Dispose()
        {
        }
    }
}

namespace Java.IO
{
    public class IOException : Exception
    {
        public IOException(string message)
            : base(message)
        {
        }
    }
}

namespace Java.Util
{
    public sealed class UUID : Java.Lang.Object
    {
        readonly Guid value;

        UUID(Guid value)
        {
            this.value = value;
        }

        public static UUID FromString(string name)
        {
            return new UUID(Guid.Parse(name));
        }
    }
}
