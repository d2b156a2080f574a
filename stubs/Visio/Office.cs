// A stand-in for the Office command-bar model that Visio's menus are built from.
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Office.Core
{
    public enum MsoControlType { msoControlButton = 1 }

    public delegate void _CommandBarButtonEvents_ClickEventHandler(CommandBarButton Ctrl, ref bool CancelDefault);

    public class CommandBars : IEnumerable
    {
        private readonly List<CommandBar> bars = new List<CommandBar>();

        public CommandBar Add(object Name)
        {
            CommandBar bar = new CommandBar { Name = (string)Name };
            bars.Add(bar);
            return bar;
        }

        public IEnumerator GetEnumerator() { return bars.GetEnumerator(); }
    }

    public class CommandBar
    {
        public string Name { get; set; }
        public bool Visible { get; set; }
        public CommandBarControls Controls { get; } = new CommandBarControls();
    }

    public class CommandBarControls : IEnumerable
    {
        private readonly List<CommandBarControl> controls = new List<CommandBarControl>();

        // Only buttons are asked for.
        public CommandBarControl Add(object Type)
        {
            // Type is ignored and a button is always made, whereas Office creates a control of the
            // type asked for.
            CommandBarControl control = new CommandBarButton();
            controls.Add(control);
            return control;
        }

        public IEnumerator GetEnumerator() { return controls.GetEnumerator(); }
    }

    public class CommandBarControl
    {
        public string Caption { get; set; }
    }

    public class CommandBarButton : CommandBarControl
    {
        public event _CommandBarButtonEvents_ClickEventHandler Click;

        /// <summary>Raises Click, as a click on the menu item does.</summary>
        public void Execute()
        {
            bool cancelDefault = false;
            Click?.Invoke(this, ref cancelDefault);
        }
    }
}
