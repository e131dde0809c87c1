/*
 * Builds the format wiring for a Snap document on each call. Snap's own import and export manager
 * services are paired with the general rich-edit importer and exporter factories, and all four are
 * bundled into one new DocumentFormatsDependencies.
 */
using DevExpress.Snap.Core.Native.Services;
using DevExpress.XtraRichEdit.Internal;
using DevExpress.XtraRichEdit.Model;
namespace DevExpress.Snap.Core.Native {
	public static class SnapDocumentFormatsDependecies {
		public static DocumentFormatsDependencies CreateDocumentFormatsDependencies() {
			IDocumentExportManagerService snapDocumentExportManagerService = new SnapDocumentExportManagerService();
			IDocumentImportManagerService snapDocumentImportManagerService = new SnapDocumentImportManagerService();
			// Only the manager services are Snap-specific; the exporter and importer factories are
			// the shared rich-edit ones.
			IDocumentExportersFactory richDocumentExportersFactory = new DocumentExportersFactory();
			IDocumentImportersFactory richDocumentImportersFactory = new DocumentImportersFactory();
			return new DocumentFormatsDependencies(snapDocumentExportManagerService, snapDocumentImportManagerService, richDocumentExportersFactory, richDocumentImportersFactory);
		}
	}
}
