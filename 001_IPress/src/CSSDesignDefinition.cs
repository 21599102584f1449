using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IPress
{
	/// <summary>
	/// The resources of a brand design, loaded from the embedded XAML resource dictionary at <see cref="AssemblyResourcePath"/>.
	/// </summary>
	public class CSSDesignDefinition : ResourceDictionary
	{
		private string _assemblyResourcePath;

		/// <summary>
		/// Gets or sets the name of the embedded design and loads it; a design that is not embedded leaves the dictionary empty.
		/// </summary>
		public string AssemblyResourcePath
		{
			get => _assemblyResourcePath;
			set
			{
				_assemblyResourcePath = value;
				// A name with no embedded resource yields a null stream and leaves the dictionary
				// empty. A null name makes GetManifestResourceStream throw.
				using (var stream = typeof(CSSDesignDefinition).Assembly.GetManifestResourceStream(value))
				{
					if (stream != null)
					{
						this.LoadFromXaml(new StreamReader(stream).ReadToEnd());
					}
				}
			}
		}

		/// <summary>
		/// Equality by resource path lets MergedDictionaries.Contains in App.ApplyBranding
		/// recognise a design that is already applied.
		/// </summary>
		public override bool Equals(object obj)
		{
			return obj is CSSDesignDefinition other && other.AssemblyResourcePath == AssemblyResourcePath;
		}

		public override int GetHashCode()
		{
			// This matches Equals, and a null path hashes to 0.
			return AssemblyResourcePath?.GetHashCode() ?? 0;
		}
	}
}
