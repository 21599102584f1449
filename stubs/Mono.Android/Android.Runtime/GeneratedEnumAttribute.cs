// Stand-in for Xamarin.Android's Android.Runtime.GeneratedEnumAttribute (Mono.Android): marks a bound enum parameter.
namespace Android.Runtime
{
    [System.AttributeUsage(System.AttributeTargets.Parameter | System.AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : System.Attribute
    {
    }
}
