// Stand-in for Xamarin.Android's Java.Util.UUID (Mono.Android): a 128-bit UUID, written in lower case as Java does.
namespace Java.Util
{
    public sealed class UUID : Java.Lang.Object
    {
        private readonly System.Guid _value;

        private UUID(System.Guid value)
        {
            _value = value;
        }

        public static UUID FromString(string name)
        {
            return new UUID(System.Guid.Parse(name));
        }

        public override string ToString()
        {
            return _value.ToString("D");
        }

        public override bool Equals(object obj)
        {
            return obj is UUID other && other._value == _value;
        }

        public override int GetHashCode()
        {
            return _value.GetHashCode();
        }
    }
}
