/*
 * Exports shapes of the active Visio page as one SVG file each, into a folder beside the Desktop
 * that is named after the active document. A menu handler builds and creates that folder;
 * exportSelectedShape or exportAllShape then stores the folder plus either the current selection
 * or the page's shapes in fields and, if there is at least one shape, shows the progress dialog on
 * a new thread. The dialog's first activation calls back into exe, which starts a worker thread
 * that picks the export by which of the two fields is set. The worker drives the dialog's bar and
 * label through Invoke, closes the dialog, then shows a summary of the exported names.
 */
using System.IO;
using System.Runtime.InteropServices;
using Extensibility;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Visio;
using System.Windows.Forms;
using System.Threading;
using System;

namespace VisioShapeExporter
{
    [GuidAttribute("267d4051-30e4-40b6-9a01-80549c89ea6c"), 
     ProgIdAttribute("VisioShapeExporter.Connect")]    
    /// <summary> 
    /// The object for implementing an Add-in.
    /// </summary>
    public partial class Connect : VPRunnable, IDTExtensibility2
    {
        /// <summary>
        /// Menu captions; each click handler acts only when the clicked button's caption equals its
        /// own constant.
        /// </summary>
        public const string EXPORTER_NAME = "Visio Sent To DALMELIO Plugin";
        public const string MENU_SELECT_EXPORT = "&Send Selected Shapes to DALMELIO";
        public const string MENU_ALL_EXPORT = "Send &All Shapes to DALMELIO";
        /// <summary>
        /// The summary lists at most this many names: with 25 shapes it lists the first 20, then
        /// "..." and "Total: 25"; with exactly 20 no total line is added, since 20 &lt; 20 is
        /// false.
        /// </summary>
        private const int MAX_SHAPE_NAME_ELEMENT = 20;

        /// <summary>
        /// When true, exceptions caught in the handlers are also shown in a message box before
        /// being rethrown.
        /// </summary>
        private bool _debug = false;
        private CommandBars commandBars;
        private CommandBar commandBar;
        private CommandBarButton selectExportButton;
        private CommandBarButton allExportButton;
        private Microsoft.Office.Interop.Visio.Application visioApplication;
        private Microsoft.Office.Interop.Visio.Application vsoApplication;
        private object addInInstance;
        private Document _currentdoc;
        /// <summary>
        /// Set by exportSelectedShape and cleared by exportAllShape; exe runs the selected-shapes
        /// export only while this is non-null.
        /// </summary>
        private Selection oldSelection = null;
        /// <summary>
        /// Shapes of the active page, set by exportAllShape and cleared by exportSelectedShape.
        /// </summary>
        private Microsoft.Office.Interop.Visio.Shapes shapes = null;
        /// <summary>
        /// Target folder of the last command, read by the worker threads to build each file path.
        /// </summary>
        private String oldPath = null;
        private ExporterProgressDialog dialog;
        /// <summary>
        /// The dialog and its controls as handed to exe; the worker threads change them only
        /// through oldForm.Invoke.
        /// </summary>
        private Form oldForm;
        private ProgressBar oldProgressBar;
        private Label oldProgressLabel;

        public Connect()
        {
            // One dialog is made here and shown again for each export; its Activated handler calls
            // exe on this object.
            dialog = new ExporterProgressDialog(this);
            System.Windows.Forms.Application.EnableVisualStyles();

            if (_debug)
            {
                MessageBox.Show("Start DALMELIO-UML");
            }
        }

        /// <summary>
        /// IDTExtensibility2 callbacks with nothing to do here.
        /// </summary>
        public void OnAddInsUpdate(ref System.Array custom)
        { }

        public void OnBeginShutdown(ref System.Array custom)
        {
        }

        public void OnDisconnection(
           Extensibility.ext_DisconnectMode disconnectMode, ref System.Array custom)
        { }

        public void OnStartupComplete(ref System.Array custom)
        { }

        private void vsoApplication_DocumentOpened(Document document)
        {
            try
            {
                // The document opened last; the export subfolder is named after the active
                // window's document.
                _currentdoc = document;
                
                SetMenus();
            }
            catch (System.Exception ex)
            {
                if (_debug)
                {
                    System.Windows.Forms.MessageBox.Show(ex.ToString(),
                        "VisioProject2 add-in");
                }
                // Rethrown so the host still sees the failure; the message box appears only in
                // debug mode.
                throw ex;
            }
        }

        private void vsoApplication_DocumentCreated(Document doc)
        {
            try
            {
                
                // Same handling as for an opened document: remember it and call SetMenus.
                _currentdoc = doc;
                SetMenus();
            }
            catch (System.Exception ex)
            {
                if (_debug)
                {
                    System.Windows.Forms.MessageBox.Show(ex.ToString(),
                        "VisioProject2 add-in");
                }
                throw ex;
            }
        }

        private String getPath()
        {
            // Base folder is a hidden-style folder beside the Desktop: for a Desktop at
            // C:\Home\Desktop this gives C:\Home\.vpvisiosendto.
            String path = System.IO.Directory.GetParent(System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop)).ToString();
            path += System.IO.Path.DirectorySeparatorChar + ".vp" + "visiosendto";
            return path;
        }

        /// <summary>
        /// Runs on a worker thread started by exe. It writes one SVG file per selected shape into
        /// oldPath and then shows a summary. The dialog's controls are set and closed through
        /// Invoke, on the dialog's own thread.
        /// </summary>
        private void threadExeForSelected()
        {
            // The other command resets the field while this runs, so the export keeps its own.
            Selection oldSelection = this.oldSelection;
            if (oldSelection != null)
            {
                int selected = oldSelection.Count;
                // Maximum is the shape count, so each shape moves the bar one step.
                oldForm.Invoke(new MethodInvoker(delegate { oldProgressBar.Maximum = selected; }));
                String res = "The following shapes have been sent to DALMELIO.";
                for (int i = 0; i < selected; i++)
                {
                    // Item i+1 is read because the collection is 1-based. A name such as
                    // "Page/1:x" becomes "Page_1_x".
                    String name = oldSelection[i + 1].Name;
                    //make sure the name will not include some special characters.
                    name = name.Replace('/', '_');
                    // Names that differ only by such characters (such as "a/b" and "a:b") end up at
                    // the same file path.
                    name = name.Replace(':', '_');
                    // '\\' joins the path below; the others are those a file name cannot hold.
                    name = name.Replace('\\', '_');
                    name = String.Join("_", name.Split(Path.GetInvalidFileNameChars()));
                    //update progress
                    oldForm.Invoke(new MethodInvoker(delegate { oldProgressLabel.Text = "Exporting... " + name; }));
                    if (MAX_SHAPE_NAME_ELEMENT > i)
                    {
                        res = res + "\n  " + name;
                    }
                    // Invoke waits until the dialog thread has run the delegate, so the captured i
                    // and name still hold this iteration's values.
                    oldForm.Invoke(new MethodInvoker(delegate { oldProgressBar.Value = (i + 1); }));
                    //construct the file name
                    String shapeFileName = oldPath + "\\" + name + ".svg";
                    //export the shapes as an image
                    oldSelection[i + 1].Export(shapeFileName);
                }
                if (MAX_SHAPE_NAME_ELEMENT < selected)
                {
                    res = res + "\n  ...\nTotal: " + selected;
                }
                // Closing the form ends ShowDialog on the dialog thread, and the Closing handler
                // clears the dialog's lock so the next command runs exe again.
                oldForm.Invoke(new MethodInvoker(oldForm.Close));

                if (selected > 0)
                {
                    MessageBox.Show(
                        res,
                        Connect.EXPORTER_NAME
                        );
                }
            }
        }

        /// <summary>
        /// Same per-shape steps as threadExeForSelected, over the page's shapes; the collection is
        /// copied into a local so a later command resetting this.shapes does not change this run.
        /// </summary>
        private void threadExeAll()
        {
            Microsoft.Office.Interop.Visio.Shapes shapes = this.shapes;
            if (shapes != null)
            {
                int count = shapes.Count;
                oldForm.Invoke(new MethodInvoker(delegate { oldProgressBar.Maximum = count; }));
                String res = "The following shapes have been sent to DALMELIO.";
                for (int i = 0; i < count; i++)
                {
                    String name = shapes[i + 1].Name;
                    //make sure the name will not include some special characters.
                    name = name.Replace('/', '_');
                    name = name.Replace(':', '_');
                    name = name.Replace('\\', '_');
                    name = String.Join("_", name.Split(Path.GetInvalidFileNameChars()));
                    //update progress
                    oldForm.Invoke(new MethodInvoker(delegate { oldProgressLabel.Text = "Exporting... " + name; }));
                    if (MAX_SHAPE_NAME_ELEMENT > i)
                    {
                        res = res + "\n  " + name;
                    }
                    oldForm.Invoke(new MethodInvoker(delegate { oldProgressBar.Value = (i + 1); }));
                    //construct the file name
                    String shapeFileName = oldPath + "\\" + name + ".svg";
                    //export the shapes as an image
                    shapes[i + 1].Export(shapeFileName);
                }
                oldForm.Invoke(new MethodInvoker(oldForm.Close));
                if (MAX_SHAPE_NAME_ELEMENT < count)
                {
                    res = res + "\n  ...\nTotal: " + count;
                }

                // A summary is shown only when at least one shape was exported.
                if (count > 0)
                {
                    MessageBox.Show(
                        res,
                        Connect.EXPORTER_NAME
                        );
                }
            }
        }

        /// <summary>
        /// Called from the dialog's Activated handler on the dialog thread; it stores the dialog
        /// and controls for the worker and returns true at once, so the dialog keeps handling
        /// messages while the worker runs. The branch follows the last command, because each export
        /// command nulls the other field.
        /// </summary>
        public bool exe(Form form, ProgressBar progressBar, Label progressLabel)
        {
            oldForm = form;
            oldProgressBar = progressBar;
            oldProgressLabel = progressLabel;
            if (oldSelection != null)
            {
                ThreadStart job = new ThreadStart(threadExeForSelected);
                Thread thread = new Thread(job);
                thread.Start();
            }
            else
            {
                ThreadStart job = new ThreadStart(threadExeAll);
                Thread thread = new Thread(job);
                thread.Start();
            }
            return true;
        }

        private void showDialog()
        {
            // Runs on its own thread, so ShowDialog blocks that thread and the dialog's messages
            // are handled there, which is the thread Invoke targets. If the active window is not a
            // Form the casts give null and the dialog has no owner; if modal showing throws, it is
            // shown modeless instead.
            IWin32Window win = visioApplication.ActiveWindow as IWin32Window;
            dialog.Owner = win as Form;
            try
            {
                dialog.ShowDialog(win as Form);
            }
            catch (Exception)
            {
                //to ensure the form can be shown
                dialog.Show();
            }
        }

        /// <summary>
        /// Stores the target folder and the active window's selection; clearing shapes first makes
        /// exe choose the selected-shapes export. With nothing selected it only shows a message,
        /// and neither dialog nor export starts.
        /// </summary>
        private void exportSelectedShape(String path)
        {
            try
            {
                oldPath = path;
                shapes = null;
                oldSelection = null;

                oldSelection = visioApplication.ActiveWindow.Selection;
                int selected = oldSelection.Count;

                if (selected <= 0)
                {
                    MessageBox.Show(
                        "No shape is selected! Please select at least one shape in the page.",
                        Connect.EXPORTER_NAME
                        );
                }
                else
                {
                    // Starting showDialog on a new thread lets this handler return while the
                    // dialog stays open.
                    ThreadStart job = new ThreadStart(showDialog);
                    Thread thread = new Thread(job);
                    thread.Start();
                }
            }
            catch (System.Exception ex)
            {
                if (_debug)
                {
                    System.Windows.Forms.MessageBox.Show(ex.ToString(),
                        "VisioProject2 add-in");
                }
                throw ex;
            }
        }

        /// <summary>
        /// Same as exportSelectedShape but over every shape on the active page; a null collection
        /// counts as zero shapes and gets the same message.
        /// </summary>
        private void exportAllShape(String path)
        {
            try
            {
                oldPath = path;
                oldSelection = null;
                shapes = null;

                shapes = ((Page)visioApplication.ActiveWindow.PageAsObj).Shapes;
               
                int count = 0;
                if (shapes != null)
                {
                    count = shapes.Count;
                }

                if (count <= 0)
                {
                    MessageBox.Show(
                        "No shape is inside the Page! Please add at least one shape in the page.",
                        Connect.EXPORTER_NAME
                        );
                }
                else
                {
                    ThreadStart job = new ThreadStart(showDialog);
                    Thread thread = new Thread(job);
                    thread.Start();
                }
            }
            catch (System.Exception ex)
            {
                if (_debug)
                {
                    System.Windows.Forms.MessageBox.Show(ex.ToString(),
                        "VisioProject2 add-in");
                }
                throw ex;
            }
        }

        /// <summary>
        /// Appends the active document's name to the base folder, for example
        /// &lt;base&gt;\Drawing1.vsd, creates it (CreateDirectory does nothing if it exists), then
        /// starts the all-shapes export.
        /// </summary>
        private void OnAllExportClick(CommandBarButton Ctrl, 
            ref bool CancelDefault)
        {
            try
            {
                if (MENU_ALL_EXPORT.Equals(Ctrl.Caption))
                {
                    String path = getPath();
                    if (path != null)
                    {
                        String documentName = visioApplication.ActiveWindow.Document.Name;
                        path = path + "\\" + documentName;
                        System.IO.Directory.CreateDirectory(path);
                        exportAllShape(path);
                    }
                }
            }
            catch (System.Exception ex)
            {
                if (_debug)
                {
                    System.Windows.Forms.MessageBox.Show(ex.ToString(),
                        "VisioProject2 add-in");
                }
                throw ex;
            }
        }

        /// <summary>
        /// Same as OnAllExportClick for the MENU_SELECT_EXPORT caption, ending in the
        /// selected-shapes export.
        /// </summary>
        private void OnSelectExportClick(CommandBarButton Ctrl, 
            ref bool CancelDefault)
        {
            try
            {
                if (MENU_SELECT_EXPORT.Equals(Ctrl.Caption))
                {
                    String path = getPath();
                    if (path != null)
                    {
                        String documentName = visioApplication.ActiveWindow.Document.Name;
                        path = path + "\\" + documentName;
                        System.IO.Directory.CreateDirectory(path);
                        exportSelectedShape(path);
                    }
                }
            }
            catch (System.Exception ex)
            {
                if (_debug)
                {
                    System.Windows.Forms.MessageBox.Show(ex.ToString(),
                        "VisioProject2 add-in");
                }
                throw ex;
            }
        }
    }
}
