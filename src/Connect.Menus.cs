/*
 * Joins the add-in to Visio and builds its toolbar. OnConnection stores the application and the
 * add-in instance and subscribes to the document opened and created events; SetMenus adds one
 * command bar with two buttons whose clicks go to the export handlers.
 */
using Microsoft.Office.Core;

namespace VisioShapeExporter
{
    public partial class Connect
    {
        public void OnConnection(object application,
           Extensibility.ext_ConnectMode connectMode, object addInInst, ref System.Array custom)
        {
            visioApplication = (Microsoft.Office.Interop.Visio.Application)application;
            vsoApplication = visioApplication;
            addInInstance = addInInst;
            // Only documents opened or created after this subscription raise these events, so the
            // host must connect before it loads any document.
            vsoApplication.DocumentOpened += vsoApplication_DocumentOpened;
            vsoApplication.DocumentCreated += vsoApplication_DocumentCreated;
        }

        /// <summary>
        /// Adds the command bar with the two export buttons once; a later document finds them
        /// there.
        /// </summary>
        private void SetMenus()
        {
            // commandBar stays null until the first build, so repeated calls return here instead
            // of adding a second bar.
            if (commandBar != null)
            {
                return;
            }
            commandBars = (CommandBars)visioApplication.CommandBars;
            commandBar = commandBars.Add(EXPORTER_NAME);
            selectExportButton = (CommandBarButton)commandBar.Controls.Add(MsoControlType.msoControlButton);
            selectExportButton.Caption = MENU_SELECT_EXPORT;
            selectExportButton.Click += OnSelectExportClick;
            allExportButton = (CommandBarButton)commandBar.Controls.Add(MsoControlType.msoControlButton);
            allExportButton.Caption = MENU_ALL_EXPORT;
            allExportButton.Click += OnAllExportClick;
            commandBar.Visible = true;
        }
    }
}
