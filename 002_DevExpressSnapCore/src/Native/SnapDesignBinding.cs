/*
 * Adds a settable SNDataInfo for the selected field to a design-time data binding, and attaches a
 * design-time editor.
 */
namespace DevExpress.Snap.Core.Native {
	using System.ComponentModel;
	using System.Drawing.Design;
	using DevExpress.Snap.Core.Native.Data;
	using DevExpress.Data.Browsing.Design;

	/// <summary>
	/// The editor is named by a type-name string, so it is resolved at design time without a
	/// compile-time reference.
	/// </summary>
	[Editor("DevExpress.Snap.Extensions.Native.ActionLists.SnapDesignBindingEditor,DevExpress.Snap.v18.1.Extensions", typeof(UITypeEditor))]
	public class SnapDesignBinding : DesignBinding {
		public SnapDesignBinding() {
		}
		public SnapDesignBinding(object dataSource, string dataMember) : base(dataSource, dataMember) {
		}
		public SNDataInfo SelectedFieldDataInfo { get; set; }
	}
}
