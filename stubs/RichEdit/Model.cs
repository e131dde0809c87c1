// Stand-in for the rich-text editor framework's document model (a host framework that no registry
// serves): a piece table with fields and picture runs, a selection, an undo history and a unit
// converter; only what part 002 calls and its jobs need.
namespace DevExpress.Office {
	using DevExpress.Office.Model;

	public class DocumentModelBase<TFormat> {
		public DocumentModelUnitConverter UnitConverter { get; } = new DocumentModelUnitConverter();
	}
}

namespace DevExpress.Office.Model {
	public class DocumentModelUnitConverter {
		public const int ModelUnitsPerInch = 1440;
		public int ModelUnitsToPixels(int value, float dpi) {
			return (int)System.Math.Round(value * dpi / ModelUnitsPerInch);
		}
	}
}

namespace DevExpress.Office.Utils {
	using System.Drawing;

	public class OfficeImage {
		public OfficeImage(Image nativeImage) {
			NativeImage = nativeImage;
		}
		public Image NativeImage { get; }
	}
}

namespace DevExpress.XtraRichEdit.Model {
	using System.Collections.Generic;
	using System.Drawing;
	using DevExpress.Office;
	using DevExpress.Office.Utils;
	using DevExpress.XtraRichEdit.Model.History;

	public struct DocumentLogPosition {
		public DocumentLogPosition(int value) {
			Value = value;
		}
		public int Value { get; }
	}

	public class Selection {
		public DocumentLogPosition Start { get; set; }
		public DocumentLogPosition End { get; set; }
	}

	public class Field {
		public Field(PieceTable pieceTable, DocumentLogPosition start, DocumentLogPosition end) {
			PieceTable = pieceTable;
			Start = start;
			End = end;
		}
		public PieceTable PieceTable { get; }
		public DocumentLogPosition Start { get; }
		public DocumentLogPosition End { get; }
		public bool DisableUpdate { get; set; }
	}

	public class InlinePictureRun {
		public InlinePictureRun(DocumentLogPosition position, OfficeImage image, Size actualSize) {
			Position = position;
			Image = image;
			ActualSize = actualSize;
		}
		public DocumentLogPosition Position { get; }
		public OfficeImage Image { get; }
		public Size ActualSize { get; }
	}

	public class PieceTable {
		public PieceTable(DocumentModel documentModel) {
			DocumentModel = documentModel;
		}
		public DocumentModel DocumentModel { get; }
		public List<Field> Fields { get; } = new List<Field>();
		public List<InlinePictureRun> Runs { get; } = new List<InlinePictureRun>();
	}

	public class DocumentModel : DocumentModelBase<DocumentFormat> {
		public DocumentModel() {
			MainPieceTable = new PieceTable(this);
		}
		public PieceTable MainPieceTable { get; }
		public Selection Selection { get; } = new Selection();
		public DocumentHistory History { get; } = new DocumentHistory();
	}

	public class TableCellStyle {
		public TableCellStyle(string styleName) {
			StyleName = styleName;
		}
		public string StyleName { get; }
	}

	// Inserts a picture run at a position and records the insertion in the document's history.
	public class InlinePictureInserter {
		readonly PieceTable pieceTable;
		readonly OfficeImage image;
		readonly Size actualSize;

		public InlinePictureInserter(PieceTable pieceTable, OfficeImage image, Size actualSize) {
			this.pieceTable = pieceTable;
			this.image = image;
			this.actualSize = actualSize;
		}
		public InlinePictureRun Insert(DocumentLogPosition position) {
			InlinePictureRunInsertedHistoryItem item = CreateRunInsertedHistoryItem(pieceTable);
			item.Run = new InlinePictureRun(position, image, actualSize);
			item.Redo();
			pieceTable.DocumentModel.History.Add(item);
			return item.Run;
		}
		protected virtual InlinePictureRunInsertedHistoryItem CreateRunInsertedHistoryItem(PieceTable pieceTable) {
			return new InlinePictureRunInsertedHistoryItem(pieceTable);
		}
	}
}

namespace DevExpress.XtraRichEdit.Model.History {
	using System.Collections.Generic;

	public abstract class HistoryItem {
		protected HistoryItem(PieceTable pieceTable) {
			PieceTable = pieceTable;
		}
		public PieceTable PieceTable { get; }
		public abstract void Undo();
		public abstract void Redo();
	}

	public class InlinePictureRunInsertedHistoryItem : HistoryItem {
		public InlinePictureRunInsertedHistoryItem(PieceTable pieceTable) : base(pieceTable) {
		}
		public InlinePictureRun Run { get; set; }
		public override void Undo() {
			PieceTable.Runs.Remove(Run);
		}
		public override void Redo() {
			PieceTable.Runs.Add(Run);
		}
	}

	public class DocumentHistory {
		readonly List<HistoryItem> items = new List<HistoryItem>();
		public IReadOnlyList<HistoryItem> Items { get { return items; } }
		public void Add(HistoryItem item) {
			items.Add(item);
		}
		/// <summary>
		/// This stub drops the undone item from the list, so it cannot be redone, whereas the
		/// framework's history keeps undone items available for redo.
		/// </summary>
		public void Undo() {
			HistoryItem item = items[items.Count - 1];
			items.RemoveAt(items.Count - 1);
			item.Undo();
		}
	}
}
