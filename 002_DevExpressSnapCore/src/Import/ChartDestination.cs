namespace DevExpress.Snap.Core.Import {
	using DevExpress.XtraRichEdit.Import.OpenXml;

	/// <summary>
	/// Reads an embedded chart element of a Snap run.
	/// </summary>
	public class ChartDestination : LeafElementDestination {
		public ChartDestination(WordProcessingMLBaseImporter importer)
			: base(importer) {
		}
	}

	/// <summary>
	/// Reads an embedded sparkline element of a Snap run.
	/// </summary>
	public class SparklineDestination : LeafElementDestination {
		public SparklineDestination(WordProcessingMLBaseImporter importer)
			: base(importer) {
		}
	}
}
