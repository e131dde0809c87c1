/*
 * Passes the control and the table cell style being edited unchanged to the shared table style
 * parameters base.
 */
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.Forms;
using DevExpress.XtraRichEdit.Model;
namespace DevExpress.Snap.Core.Forms {
	public class TableCellStyleFormControllerParameters : TableStyleFormControllerParametersBase {
		public TableCellStyleFormControllerParameters(IRichEditControl control, TableCellStyle sourceCellStyle)
			: base(control, sourceCellStyle) {
		}
	}
}
