using System;
using System.ComponentModel;
namespace DevExpress.Utils {
	/// <summary>
	/// Description of a member, given by the name of its localized description.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	public class DevExpressSnapCoreLocalizedDescriptionAttribute : DescriptionAttribute {
		public DevExpressSnapCoreLocalizedDescriptionAttribute(string name) : base(name) {
		}
	}
}
