// The example host: does Visio's part, with the stand-in in stubs/Visio, to load the add-in.
using System;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Core;
using VisioShapeExporter;
using Visio = Microsoft.Office.Interop.Visio;

static class Program
{
    /// <summary>Arguments: document name, then shape names; none: a new, empty Drawing1.</summary>
    [STAThread]
    static void Main(string[] args)
    {
        Visio.Application visio = new Visio.Application();
        Array custom = new object[0];
        Connect connect = new Connect();
        connect.OnConnection(visio, Extensibility.ext_ConnectMode.ext_cm_Startup, connect, ref custom);
        if (args.Length > 0)
        {
            visio.OpenDocument(args[0], args.Skip(1).ToArray());
        }
        else
        {
            visio.CreateDocument("Drawing1");
        }

        Form form = new Form { Text = "Visio host", Menu = new MainMenu() };
        foreach (CommandBar bar in visio.CommandBars)
        {
            MenuItem menu = form.Menu.MenuItems.Add(bar.Name);
            foreach (CommandBarButton button in bar.Controls)
            {
                menu.MenuItems.Add(button.Caption, (sender, e) => button.Execute());
            }
        }
        // The page's shapes; the ones chosen here are the window's selection.
        ListBox list = new ListBox { Dock = DockStyle.Fill, SelectionMode = SelectionMode.MultiExtended, DisplayMember = "Name" };
        Visio.Shapes shapes = ((Visio.Page)visio.ActiveWindow.PageAsObj).Shapes;
        for (int i = 1; i <= shapes.Count; i++)
        {
            list.Items.Add(shapes[i]);
        }
        list.SelectedIndexChanged += (sender, e) =>
        {
            visio.ActiveWindow.Selected.Clear();
            visio.ActiveWindow.Selected.AddRange(list.SelectedItems.Cast<Visio.Shape>());
        };
        form.Controls.Add(list);
        System.Windows.Forms.Application.Run(form);
    }
}
