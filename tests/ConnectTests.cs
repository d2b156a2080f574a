using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Extensibility;
using Microsoft.Office.Core;
using VisioShapeExporter;
using Xunit;
using Visio = Microsoft.Office.Interop.Visio;

// Each test joins Connect to the stand-in host as Visio does, and clicks its buttons.
public class ConnectTests : IDisposable
{
    private const string HEADER = "The following shapes have been sent to DALMELIO.";
    private readonly Visio.Application visio = new Visio.Application();
    private readonly string document = "Test" + Guid.NewGuid().ToString("N") + ".vsd";
    private readonly Connect connect = new Connect();
    private readonly Label label;

    public ConnectTests()
    {
        Array custom = new object[0];
        connect.OnConnection(visio, ext_ConnectMode.ext_cm_Startup, connect, ref custom);
        Form dialog = (Form)typeof(Connect).GetField("dialog", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(connect);
        label = dialog.Controls.OfType<Label>().Single();
        // The progress is shown from the dialog's own thread; else this ends the export.
        label.TextChanged += (sender, e) => Assert.False(label.InvokeRequired);
    }

    public void Dispose()
    {
        if (Directory.Exists(Folder))
        {
            Directory.Delete(Folder, true);
        }
    }

    private string Folder
    {
        get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".vpvisiosendto", document); }
    }

    private string[] Files()
    {
        return Directory.GetFiles(Folder).Select(Path.GetFileName).OrderBy(name => name, StringComparer.Ordinal).ToArray();
    }

    private static string[] Names(int count)
    {
        return Enumerable.Range(1, count).Select(i => "Shape" + i).ToArray();
    }

    private CommandBarButton[] Buttons()
    {
        CommandBar bar = visio.CommandBars.Cast<CommandBar>().Single();
        Assert.Equal(Connect.EXPORTER_NAME, bar.Name);
        return bar.Controls.Cast<CommandBarButton>().ToArray();
    }

    private static Form OpenForm(Func<Form, bool> match)
    {
        Form[] forms = new Form[0];
        try
        {
            forms = new ArrayList(System.Windows.Forms.Application.OpenForms).Cast<Form>().ToArray();
        }
        catch (ArgumentException)
        {
            // The list changed while it was copied; the caller asks again.
        }
        return forms.FirstOrDefault(match);
    }

    /// <summary>Clicks the button, then reads and closes the message box it ends with.</summary>
    private string Click(CommandBarButton button)
    {
        new Thread(button.Execute).Start();
        Form box = null;
        for (int i = 0; i < 400 && box == null; i++)
        {
            Thread.Sleep(50);
            box = OpenForm(form => form.GetType().Name == "MessageBoxForm" && form.IsHandleCreated);
        }
        Assert.NotNull(box);
        Assert.Null(OpenForm(form => form is ExporterProgressDialog && form.Visible));
        string text = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
        box.Invoke(new Action(box.Close));
        return text;
    }

    [Fact]
    public void CreatedAndOpenedDocumentsGetTheTwoButtonsOnce()
    {
        string[] captions = { Connect.MENU_SELECT_EXPORT, Connect.MENU_ALL_EXPORT };
        visio.CreateDocument("Drawing1");
        Assert.Equal(captions, Buttons().Select(button => button.Caption));

        visio.OpenDocument(document, "Rectangle");
        Assert.Equal(captions, Buttons().Select(button => button.Caption));
    }

    [Fact]
    public void SendSelectedWritesOneFilePerSelectedShape()
    {
        visio.OpenDocument(document, "Rectangle", "Flow/Start:1", "In\\Out", "Circle");
        Visio.Window window = visio.ActiveWindow;
        Visio.Shapes shapes = ((Visio.Page)window.PageAsObj).Shapes;
        window.Selected.AddRange(new[] { shapes[1], shapes[2], shapes[3] });
        // A later document is open, and the user goes back to the first one's window.
        visio.CreateDocument("Drawing1");
        visio.ActiveWindow = window;

        Assert.Equal(HEADER + "\n  Rectangle\n  Flow_Start_1\n  In_Out", Click(Buttons()[0]));
        Assert.Equal(new[] { "Flow_Start_1.svg", "In_Out.svg", "Rectangle.svg" }, Files());
    }

    [Fact]
    public void SendAllListsTwentyNamesAndTheTotal()
    {
        visio.OpenDocument(document, Names(24).Concat(new[] { "In\\Out" }).ToArray());

        string names = string.Concat(Names(20).Select(name => "\n  " + name));
        Assert.Equal(HEADER + names + "\n  ...\nTotal: 25", Click(Buttons()[1]));
        Assert.Equal(25, Files().Length);
        Assert.Contains("In_Out.svg", Files());
    }

    [Fact]
    public void NothingSelectedAndAnEmptyPageOnlyWarn()
    {
        visio.OpenDocument(document, "Rectangle");
        Assert.Equal("No shape is selected! Please select at least one shape in the page.", Click(Buttons()[0]));

        visio.CreateDocument(document);
        Assert.Equal("No shape is inside the Page! Please add at least one shape in the page.", Click(Buttons()[1]));
        Assert.Empty(Files());
    }

    [Fact]
    public void ReusedDialogRunsASecondExport()
    {
        visio.OpenDocument(document, Names(20));
        visio.ActiveWindow.Selected.Add(((Visio.Page)visio.ActiveWindow.PageAsObj).Shapes[3]);
        // The other command is clicked once while the selected shape is being exported. The export
        // is held for a moment here, so that the click's own thread tries to show the dialog while
        // it is still up.
        EventHandler clickAll = null;
        clickAll = (sender, e) => { label.TextChanged -= clickAll; Buttons()[1].Execute(); Thread.Sleep(500); };
        label.TextChanged += clickAll;

        Assert.Equal(HEADER + "\n  Shape3", Click(Buttons()[0]));
        // Exactly 20 shapes are all named, with no total.
        Assert.Equal(HEADER + string.Concat(Names(20).Select(name => "\n  " + name)), Click(Buttons()[1]));
        Assert.Equal(20, Files().Length);
    }
}
