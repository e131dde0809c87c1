/*
 * Carries the Snap control to the report structure editor form controller and exposes it typed as
 * ISnapControl.
 */
using DevExpress.Snap.Core.Forms;
using DevExpress.Utils;
using DevExpress.XtraRichEdit.Forms;
using DevExpress.XtraRichEdit.Commands;
using DevExpress.XtraRichEdit.Utils;
namespace DevExpress.Snap.Core.Forms {
	public class ReportStructureEditorFormControllerParameters : FormControllerParameters {
		internal ReportStructureEditorFormControllerParameters(ISnapControl control) : base(control) { }
		/// <summary>
		/// Hides the base Control with a cast. The internal constructor only accepts an
		/// ISnapControl.
		/// </summary>
		[DevExpressSnapCoreLocalizedDescription("ReportStructureEditorFormControllerParametersControl")]
		public new ISnapControl Control { get { return (ISnapControl)base.Control; } }
	}
}
