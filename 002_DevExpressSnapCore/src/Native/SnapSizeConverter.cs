/*
 * Converts a size from document model units to pixels at a given dpi, using the Snap document
 * model's unit converter.
 */
using System.Drawing;
using DevExpress.Office;
using DevExpress.Office.Model;
namespace DevExpress.Snap.Core.Native {
	public static class SnapSizeConverter {
		public static Size ModelUnitsToPixels(SnapDocumentModel documentModel, Size size, float dpi) {
			// The cast to the base model type gives access to its UnitConverter.
			DocumentModelUnitConverter unitConverter = ((DocumentModelBase<DevExpress.XtraRichEdit.DocumentFormat>)documentModel).UnitConverter;
			int width = unitConverter.ModelUnitsToPixels(size.Width, dpi);
			int height = unitConverter.ModelUnitsToPixels(size.Height, dpi);
			return new Size(width, height);
		}
	}
}
