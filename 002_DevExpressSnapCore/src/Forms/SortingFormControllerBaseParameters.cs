/*
 * Carries the Snap control to the sorting form controllers and exposes it typed as ISnapControl.
 */
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;
using DevExpress.Snap.Core.Forms;
using DevExpress.Utils;
using DevExpress.XtraRichEdit.Forms;
using DevExpress.XtraRichEdit.Model;
namespace DevExpress.Snap.Core.Forms {
	public class SortingFormControllerBaseParameters : FormControllerParameters {
		internal SortingFormControllerBaseParameters(ISnapControl control) : base(control) { }
		/// <summary>
		/// Because new hides rather than overrides, a base-class reference still reaches the base
		/// Control.
		/// </summary>
		public new ISnapControl Control { get { return (ISnapControl)base.Control; } }
	}
}
