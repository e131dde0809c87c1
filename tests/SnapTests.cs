/*
 * Exercises parts of a Snap document layer through a minimal ISnapControl stub: command text and
 * enabled state, template field insertion, form-controller parameter objects, run-element dispatch
 * in the OpenXml importer, design bindings and format dependencies, unit conversion, undoable
 * sparkline insertion and data-source listing. Each test that needs a document model builds its
 * own SnapDocumentModel, so tests share no model state.
 */
using System.Drawing;
using System.IO;
using System.Xml;
using DevExpress.Office.Utils;
using DevExpress.Snap.Core;
using DevExpress.Snap.Core.Commands;
using DevExpress.Snap.Core.Forms;
using DevExpress.Snap.Core.History;
using DevExpress.Snap.Core.Import;
using DevExpress.Snap.Core.Native;
using DevExpress.Snap.Core.Native.Data;
using DevExpress.Snap.Core.Native.Services;
using DevExpress.Utils.Commands;
using DevExpress.XtraRichEdit.Import.OpenXml;
using DevExpress.XtraRichEdit.Internal;
using DevExpress.XtraRichEdit.Model;
using Xunit;

public class SnapTests
{
    /// <summary>
    /// Stub control whose property initializer gives each instance a new SnapDocumentModel;
    /// ReadOnly starts false and is the only switch the tests flip.
    /// </summary>
    class Control : ISnapControl
    {
        public DocumentModel DocumentModel { get; } = new SnapDocumentModel();
        public bool ReadOnly { get; set; }
    }

    [Fact]
    public void MailMergeCommandIsLocalizedAndEnabledOnlyWhenEditable()
    {
        var control = new Control();
        var command = new ChangeMailMergeDataSourceCommand(control);
        Assert.Equal(SnapCommandId.MailMergeDataSource, command.Id);
        Assert.Equal("Datasource", command.ImageName);
        Assert.Equal("Mail Merge Data Source", command.MenuCaption);
        Assert.Equal("Choose the data source used for mail merge.", command.Description);
        // The same state object is reused, and each UpdateUIState call overwrites Enabled, so the
        // second call shows that setting ReadOnly alone turns the command off.
        var state = new DefaultCommandUIState();
        command.UpdateUIState(state);
        Assert.True(state.Enabled);
        control.ReadOnly = true;
        command.UpdateUIState(state);
        Assert.False(state.Enabled);
    }

    [Fact]
    public void TemplateFieldIsInsertedAtTheSelectionWithUpdatesDisabled()
    {
        var control = new Control();
        // A selection from 2 to 5 is expected to become the field's exact start and end, with
        // updates disabled on the new field.
        control.DocumentModel.Selection.Start = new DocumentLogPosition(2);
        control.DocumentModel.Selection.End = new DocumentLogPosition(5);
        new CreateFieldForTemplate(control).Execute();
        Field field = Assert.Single(control.DocumentModel.MainPieceTable.Fields);
        Assert.True(field.DisableUpdate);
        Assert.Equal(2, field.Start.Value);
        Assert.Equal(5, field.End.Value);
    }

    [Fact]
    public void FormParametersKeepTheirControlAndStyle()
    {
        var control = new Control();
        // Each parameter object must hand back the very control instance it was given, not a copy.
        Assert.Same(control, new ReportStructureEditorFormControllerParameters(control).Control);
        Assert.Same(control, new SortingFormControllerBaseParameters(control).Control);
        var style = new TableCellStyle("Cell");
        var parameters = new TableCellStyleFormControllerParameters(control, style);
        Assert.Same(style, parameters.SourceStyle);
        Assert.Same(control, parameters.Control);
    }

    [Fact]
    public void RunDestinationReachesTextChartAndSparklineHandlers()
    {
        var destination = new SNRunDestination(new WordProcessingMLBaseImporter());
        using (XmlReader reader = XmlReader.Create(new StringReader("<r><t/><chart/><sparkline/><other/></r>")))
        {
            // The first Read lands on the r element and the second on t; because the children are
            // empty elements with no end tags, each later Read moves straight to the next sibling.
            reader.Read();
            reader.Read();
            Assert.IsType<TextDestination>(destination.ProcessElementOpen(reader));
            reader.Read();
            Assert.IsType<ChartDestination>(destination.ProcessElementOpen(reader));
            reader.Read();
            Assert.IsType<SparklineDestination>(destination.ProcessElementOpen(reader));
            reader.Read();
            // An element the destination does not handle yields null rather than a destination.
            Assert.Null(destination.ProcessElementOpen(reader));
        }
    }

    [Fact]
    public void DesignBindingExportServiceAndFormatDependencies()
    {
        var info = new SNDataInfo();
        var binding = new SnapDesignBinding("source", "Orders.Total") { SelectedFieldDataInfo = info };
        Assert.Equal("source", binding.DataSource);
        Assert.Equal("Orders.Total", binding.DataMember);
        Assert.Same(info, binding.SelectedFieldDataInfo);

        var template = new SnapTemplateInfo();
        IExportService export = new SnapExportService { TemplateInfo = template };
        Assert.Same(template, export.TemplateInfo);

        // The factory must pair the Snap-specific import and export manager services with the
        // generic importer and exporter factories.
        DocumentFormatsDependencies dependencies = SnapDocumentFormatsDependecies.CreateDocumentFormatsDependencies();
        Assert.IsType<SnapDocumentExportManagerService>(dependencies.ExportManagerService);
        Assert.IsType<SnapDocumentImportManagerService>(dependencies.ImportManagerService);
        Assert.IsType<DocumentExportersFactory>(dependencies.ExportersFactory);
        Assert.IsType<DocumentImportersFactory>(dependencies.ImportersFactory);
    }

    [Fact]
    public void SizeConverterUsesTheModelUnitConverter()
    {
        // 1440 by 720 model units become 96 by 48 pixels at 96 DPI, so in this model 1440 units
        // make one inch.
        Assert.Equal(new Size(96, 48), SnapSizeConverter.ModelUnitsToPixels(new SnapDocumentModel(), new Size(1440, 720), 96));
    }

    [Fact]
    public void SparklineInsertionIsRecordedAndUndone()
    {
        var model = new SnapDocumentModel();
        // The bitmap is 8 by 4, yet the run's size comes from the 80 by 40 argument; the bitmap is
        // disposed before the assertions, which do not read it.
        using (var bitmap = new Bitmap(8, 4))
        {
            new SparklineInserter(model.MainPieceTable, new OfficeImage(bitmap), new Size(80, 40)).Insert(new DocumentLogPosition(0));
        }
        Assert.Equal(new Size(80, 40), Assert.Single(model.MainPieceTable.Runs).ActualSize);
        // Insertion must leave exactly one history item of the sparkline type, so a single Undo
        // removes the run.
        Assert.IsType<SparklineRunInsertedHistoryItem>(Assert.Single(model.History.Items));
        model.History.Undo();
        Assert.Empty(model.MainPieceTable.Runs);
    }

    [Fact]
    public void CollectorListsDataSourcesThenParameters()
    {
        var model = new SnapDocumentModel();
        model.DataSourceDispatcher.AddDataSource("orders");
        model.DataSourceDispatcher.AddDataSource("customers");
        // Data sources come back in the order they were added, with the model's parameters source
        // appended last.
        Assert.Equal(new object[] { "orders", "customers", model.ParametersDataSource }, new DataSourceCollectorService(model).GetDataSources());
    }
}
