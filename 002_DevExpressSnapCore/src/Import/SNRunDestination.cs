/*
 * Run-level import handling is extended here so that "chart" and "sparkline" child elements each
 * get their own destination, on top of the handlers FillElementHandlerTable adds. The table is
 * built once and shared by every instance through the property override.
 */
namespace DevExpress.Snap.Core.Import {
    using DevExpress.XtraRichEdit.Import.OpenXml;
	using System.Xml;

    #region SNRunDestination
    public class SNRunDestination : RunDestination {
        static ElementHandlerTable CreateElementHandlerTable() {
            ElementHandlerTable result = new ElementHandlerTable();
            FillElementHandlerTable(result);
            // Added after FillElementHandlerTable so these entries sit alongside the filled
            // handlers.
            result.Add("chart", OnChart);
            result.Add("sparkline", OnSparkline);
            return result;
        }

        public SNRunDestination(WordProcessingMLBaseImporter importer)
            : base(importer) {
        }

        protected internal override ElementHandlerTable ElementHandlerTable { get { return handlerTable; } }

        /// <summary>
        /// Static, so the table is built once for the type rather than per destination.
        /// </summary>
        static readonly ElementHandlerTable handlerTable = CreateElementHandlerTable();

        /// <summary>
        /// Each chart element gets a fresh ChartDestination bound to the same importer.
        /// </summary>
        static DevExpress.Office.Destination OnChart(WordProcessingMLBaseImporter importer, XmlReader reader) {
            return new ChartDestination(importer);
        }

        static DevExpress.Office.Destination OnSparkline(WordProcessingMLBaseImporter importer, XmlReader reader) {
            return new SparklineDestination(importer);
        }
    }
    #endregion
}
