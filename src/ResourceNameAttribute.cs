using System;

namespace cz.belletix.isor.Frame
{
	/// <summary>Names the resources (base name) that a module assembly's PageTitle and texts come from.</summary>
	[AttributeUsage(AttributeTargets.Assembly)]
	public class ResourceNameAttribute : Attribute
	{
		public ResourceNameAttribute(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }
	}
}
