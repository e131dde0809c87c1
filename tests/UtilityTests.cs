/*
 * Tests a static helper class: connection-string builders, DataTable change detection,
 * reflection-based object creation and member access, modal dialog helpers with start and end
 * callbacks, alpha-threshold form regions, a disposable wait cursor, and lock checks that report
 * nothing when no lock is present. Counter and SelfClosingForm are fixtures that give the
 * reflection and dialog helpers known constructors, members and an automatic close.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using LANBERIO.CommonTools;
using Xunit;

public class UtilityTests
{
    /// <summary>
    /// The parameterless constructor chains to a start of 1, which InitialData is expected to
    /// return; Add returns the new total so RunMethod's result can be checked, and the static Label
    /// lets the helpers reach a static member.
    /// </summary>
    public class Counter
    {
        public Counter() : this(1) { }
        public Counter(int nStart) { Value = nStart; }
        public int Value { get; set; }
        public static string Label { get; set; } = "counter";
        public int Add(int n) { return Value += n; }
    }

    public class SelfClosingForm : Form
    {
        public SelfClosingForm() : this("") { }
        public SelfClosingForm(string strText)
        {
            Text = strText;
            ShowInTaskbar = false;
            // Setting DialogResult once the form is shown closes the modal form at once with OK,
            // so ShowDialog returns without user input.
            Shown += (s, e) => DialogResult = DialogResult.OK;
        }
    }

    [Fact]
    public void ConnectionStringsAndModifiedTables()
    {
        Assert.Equal("Provider=Microsoft.ACE.OLEDB.12.0;Data Source=a.accdb;Jet OLEDB:Database Password=x", Utility.GetACEConnectionString("a.accdb", "x"));
        // A null password gives an empty value after the password key, and the Jet builder is
        // expected to use the same provider as the ACE one.
        Assert.Equal("Provider=Microsoft.ACE.OLEDB.12.0;Data Source=a.mdb;Jet OLEDB:Database Password=", Utility.GetJetConnectionString("a.mdb", null));

        var dt = new DataTable();
        dt.Columns.Add("A", typeof(int));
        dt.Rows.Add(1);
        // An added row counts as a change; AcceptChanges clears it, and deleting that row counts
        // as a change again.
        Assert.True(Utility.IsDataTableModified(dt));
        dt.AcceptChanges();
        Assert.False(Utility.IsDataTableModified(dt));
        dt.Rows[0].Delete();
        Assert.True(Utility.IsDataTableModified(dt));
    }

    [Fact]
    public void CreatesObjectsAndReachesMembersByName()
    {
        // The value 10 selects the int constructor; adding 5 through RunMethod then yields 15.
        var c = (Counter)Utility.CreateObject(typeof(Counter), 10);
        Assert.Equal(10, c.Value);
        Assert.Equal(1, ((Counter)Utility.InitialData(typeof(Counter))).Value);
        Assert.Equal(15, Utility.RunMethod(c, "Add", 5));
        Utility.SetProperty(c, "Value", 3);
        Assert.Equal(3, Utility.GetProperty(c, "Value"));
        // Passing a Type rather than an instance reaches the static Label property.
        Utility.SetProperty(typeof(Counter), "Label", "changed");
        Assert.Equal("changed", Utility.GetProperty(typeof(Counter), "Label"));
    }

    [Fact]
    public void ShowDialogRunsHandlersAroundTheForm()
    {
        string strSeen = null;
        DialogResult ended = DialogResult.None;
        // The start callback sets Text before the form is shown, and the end callback receives the
        // same form and its result after it closes, so it sees "init" and OK.
        var result = Utility.ShowDialog(null, typeof(SelfClosingForm), f => f.Text = "init", (f, r) => { strSeen = f.Text; ended = r; });
        Assert.Equal(DialogResult.OK, result);
        Assert.Equal("init", strSeen);
        Assert.Equal(DialogResult.OK, ended);

        // The cast picks the end-handler overload; "param" goes to the form's string constructor,
        // so the handler reads it back as Text.
        Assert.Equal(DialogResult.OK, Utility.ShowDialogHasParameter(null, typeof(SelfClosingForm), (Utility.EndFormEventHandler)((f, r) => strSeen = f.Text), "param"));
        Assert.Equal("param", strSeen);
    }

    [Fact]
    public void PngRegionKeepsOpaquePixelsOnly()
    {
        using (var img = new Bitmap(4, 2))
        using (var form = new Form())
        {
            // Pixel (0,0) is fully opaque, (1,0) has alpha 200, and unset pixels of a new bitmap
            // are transparent.
            img.SetPixel(0, 0, Color.FromArgb(255, Color.Red));
            img.SetPixel(1, 0, Color.FromArgb(200, Color.Red));
            img.SetPixel(2, 1, Color.FromArgb(255, Color.Red));
            Utility.SetPNGRegionToForm(img, form);
            Assert.True(form.Region.IsVisible(0, 0));
            Assert.False(form.Region.IsVisible(1, 0));
            Assert.True(form.Region.IsVisible(2, 1));
            Assert.False(form.Region.IsVisible(3, 1));
            // The default call leaves out the alpha-200 pixel, while a threshold of 128 takes it
            // in.
            Utility.SetPNGRegionToForm(img, form, 128);
            Assert.True(form.Region.IsVisible(1, 0));
        }
    }

    [Fact]
    public void WaitCursorResetsOnDispose()
    {
        using (var ctrl = new Control())
        {
            // Disposing the WaitCursor must put the control's cursor back to the default.
            using (new WaitCursor(ctrl))
            {
                Assert.Equal(Cursors.WaitCursor, ctrl.Cursor);
            }
            Assert.Equal(Cursors.Default, ctrl.Cursor);
        }
    }

    [Fact]
    public void ElectronicLockChecksRefuseWithNoLock()
    {
        // With no lock present, each check reports false or zero and LockIndex reports -1.
        Assert.False(Utility.CheckModule());
        Assert.False(Utility.FindAuth);
        Assert.False(Utility.ThisData);
        Assert.False(Utility.SingleLockVersion);
        Assert.False(Utility.HasVerTable);
        Assert.Equal(0, Utility.SoftNumber);
        Assert.Equal(-1, Utility.LockIndex);
        Utility.ReloadGARLETORBuffer();
        // After ReloadGARLETORBuffer, PrepareTable3AInfo with null must throw a plain Exception
        // carrying exactly this message.
        Assert.Equal("无法做某些表!", Assert.Throws<Exception>(() => Utility.PrepareTable3AInfo(null)).Message);
    }
}
