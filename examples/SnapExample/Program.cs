// Part 002 example: a document model and a control, a template field, a sparkline inserted and
// undone, the mail-merge command's state on an editable and a read-only document, and the
// collected data sources.
using System;
using System.Drawing;
using DevExpress.Office.Utils;
using DevExpress.Snap.Core;
using DevExpress.Snap.Core.Commands;
using DevExpress.Snap.Core.Native;
using DevExpress.Snap.Core.Native.Services;
using DevExpress.Utils.Commands;
using DevExpress.XtraRichEdit.Model;

class Program {
	/// <summary>
	/// Its document model is a SnapDocumentModel, which the cast below relies on, and ReadOnly is
	/// settable so the command's state can be switched later.
	/// </summary>
	class Control : ISnapControl {
		public DocumentModel DocumentModel { get; } = new SnapDocumentModel();
		public bool ReadOnly { get; set; }
	}

	static void Main() {
		Control control = new Control();
		SnapDocumentModel model = (SnapDocumentModel)control.DocumentModel;

		model.Selection.Start = new DocumentLogPosition(3);
		model.Selection.End = new DocumentLogPosition(7);
		new CreateFieldForTemplate(control).Execute();
		// The field is read back as Fields[0], because the freshly created model had no fields
		// before the command ran.
		Field field = model.MainPieceTable.Fields[0];
		Console.WriteLine($"template field {field.Start.Value}-{field.End.Value}, DisableUpdate={field.DisableUpdate}");

		using (Bitmap bitmap = new Bitmap(16, 8)) {
			new SparklineInserter(model.MainPieceTable, new OfficeImage(bitmap), new Size(160, 80)).Insert(new DocumentLogPosition(7));
		}
		Console.WriteLine($"sparkline inserted: {model.MainPieceTable.Runs.Count} run, history {model.History.Items[0].GetType().Name}");
		model.History.Undo();
		Console.WriteLine($"after undo: {model.MainPieceTable.Runs.Count} runs");

		ChangeMailMergeDataSourceCommand command = new ChangeMailMergeDataSourceCommand(control);
		DefaultCommandUIState state = new DefaultCommandUIState();
		command.UpdateUIState(state);
		Console.WriteLine($"'{command.MenuCaption}' enabled on an editable document: {state.Enabled}");
		control.ReadOnly = true;
		command.UpdateUIState(state);
		Console.WriteLine($"'{command.MenuCaption}' enabled on a read-only document: {state.Enabled}");

		// The dispatcher keeps data sources in the order they are added, and the collector service
		// reads them through the whole model.
		model.DataSourceDispatcher.AddDataSource("Orders");
		model.DataSourceDispatcher.AddDataSource("Customers");
		foreach (object dataSource in new DataSourceCollectorService(model).GetDataSources())
			Console.WriteLine("data source: " + dataSource);
	}
}
