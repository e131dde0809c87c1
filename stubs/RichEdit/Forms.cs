// Stand-in for the rich-text editor framework's form-controller parameters (a host framework that
// no registry serves).
namespace DevExpress.XtraRichEdit.Forms {
	using DevExpress.XtraRichEdit.Model;

	public class FormControllerParameters {
		protected FormControllerParameters(IRichEditControl control) {
			Control = control;
		}
		public IRichEditControl Control { get; }
	}

	public class TableStyleFormControllerParametersBase : FormControllerParameters {
		protected TableStyleFormControllerParametersBase(IRichEditControl control, TableCellStyle sourceStyle) : base(control) {
			SourceStyle = sourceStyle;
		}
		public TableCellStyle SourceStyle { get; }
	}
}

// Named by part 002's using directives; nothing of the stand-in lives here.
namespace DevExpress.XtraRichEdit.Utils {
}
