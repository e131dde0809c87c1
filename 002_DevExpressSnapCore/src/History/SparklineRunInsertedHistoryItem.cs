using DevExpress.XtraRichEdit.Model;
using DevExpress.XtraRichEdit.Model.History;
namespace DevExpress.Snap.Core.History {
	/// <summary>
	/// Records the insertion of a sparkline run, so undo takes the sparkline out again.
	/// </summary>
	public class SparklineRunInsertedHistoryItem : InlinePictureRunInsertedHistoryItem {
		public SparklineRunInsertedHistoryItem(PieceTable pieceTable)
			: base(pieceTable) {
		}
	}
}
