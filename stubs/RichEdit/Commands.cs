// Stand-in for the rich-text editor framework's command layer (a host framework that no registry
// serves): the members part 002 calls and those its jobs need to run, nothing more.
namespace DevExpress.Utils.Commands {
	public interface ICommandUIState {
		bool Enabled { get; set; }
	}

	public class DefaultCommandUIState : ICommandUIState {
		public bool Enabled { get; set; } = true;
	}
}

namespace DevExpress.XtraRichEdit {
	using DevExpress.XtraRichEdit.Model;

	public enum DocumentFormat { Undefined, PlainText, Rtf, OpenXml }

	// The editor control; the caller hands it in.
	public interface IRichEditControl {
		DocumentModel DocumentModel { get; }
		bool ReadOnly { get; }
	}
}

namespace DevExpress.XtraRichEdit.Commands {
	using DevExpress.Utils.Commands;
	using DevExpress.XtraRichEdit.Model;

	public struct RichEditCommandId {
		public static readonly RichEditCommandId CreateField = new RichEditCommandId(1);
		readonly int value;
		public RichEditCommandId(int value) {
			this.value = value;
		}
		public override string ToString() { return value.ToString(); }
	}

	public abstract class RichEditCommand {
		protected RichEditCommand(IRichEditControl control) {
			Control = control;
		}
		public IRichEditControl Control { get; }
		public DocumentModel DocumentModel { get { return Control.DocumentModel; } }
		public abstract RichEditCommandId Id { get; }
		public virtual string ImageName { get { return string.Empty; } }
		public virtual string MenuCaption { get { return string.Empty; } }
		public virtual string Description { get { return string.Empty; } }
		protected bool IsContentEditable { get { return !Control.ReadOnly; } }

		// Runs only while the command's state says it is enabled.
		public void Execute() {
			ICommandUIState state = new DefaultCommandUIState();
			UpdateUIState(state);
			if (state.Enabled)
				ExecuteCore();
		}
		public void UpdateUIState(ICommandUIState state) {
			UpdateUIStateCore(state);
		}
		protected internal abstract void ExecuteCore();
		protected abstract void UpdateUIStateCore(ICommandUIState state);
	}

	public abstract class RichEditMenuItemSimpleCommand : RichEditCommand {
		protected RichEditMenuItemSimpleCommand(IRichEditControl control) : base(control) {
		}
	}

	// Inserts a field over the selection into the main piece table.
	public class CreateFieldCommand : RichEditCommand {
		public CreateFieldCommand(IRichEditControl control) : base(control) {
		}
		public override RichEditCommandId Id { get { return RichEditCommandId.CreateField; } }
		protected internal override void ExecuteCore() {
			Selection selection = DocumentModel.Selection;
			CreateField(false, selection, selection.Start);
		}
		protected override void UpdateUIStateCore(ICommandUIState state) {
			state.Enabled = IsContentEditable;
		}
		protected virtual Field CreateField(bool forceVisible, Selection selection, DocumentLogPosition selectionStart) {
			PieceTable pieceTable = DocumentModel.MainPieceTable;
			Field field = new Field(pieceTable, selectionStart, selection.End);
			pieceTable.Fields.Add(field);
			return field;
		}
	}
}
