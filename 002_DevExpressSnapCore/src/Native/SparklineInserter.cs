/*
 * Inserts an image as an inline picture through the base picture inserter, only changing which
 * history item records the inserted run.
 */
namespace DevExpress.Snap.Core.Native {
	using System.Drawing;
	using DevExpress.Office.Utils;
	using DevExpress.Snap.Core.History;
	using DevExpress.XtraRichEdit.Model;
	using DevExpress.XtraRichEdit.Model.History;

	class SparklineInserter: InlinePictureInserter {
		public SparklineInserter(PieceTable pieceTable, OfficeImage image, Size actualSize)
			: base(pieceTable, image, actualSize) {
		}
		/// <summary>
		/// Returning the sparkline history item is the only behaviour this class adds over the base
		/// inserter.
		/// </summary>
		protected override InlinePictureRunInsertedHistoryItem CreateRunInsertedHistoryItem(PieceTable pieceTable) {
			return new SparklineRunInsertedHistoryItem(pieceTable);
		}
	}
}
