/*
 * A field-creation command that builds each field through the base CreateFieldCommand logic, then
 * sets DisableUpdate on the new field.
 */
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.Commands;
using DevExpress.XtraRichEdit.Model;

namespace DevExpress.Snap.Core.Commands {
    public class CreateFieldForTemplate : CreateFieldCommand {
        public CreateFieldForTemplate(IRichEditControl richEditControl)
            : base(richEditControl) {
        }


        protected override Field CreateField(bool forceVisible, Selection selection, DocumentLogPosition selectionStart) {
            Field field = base.CreateField(forceVisible, selection, selectionStart);
            // The flag is set before the field is returned, so callers always receive a field that
            // already has updates disabled.
            field.DisableUpdate = true;
            return field;
        }
    }

}
