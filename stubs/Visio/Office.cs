// Stand-in for Office's command bars (Microsoft.Office.Core), which ship with Office and no registry
// serves: menus that keep their controls, and buttons that raise Click when Execute() is called.
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Office.Core
{
    public enum MsoControlType { msoControlButton, msoControlPopup }

    public delegate void _CommandBarButtonEvents_ClickEventHandler(CommandBarButton Ctrl, ref bool CancelDefault);

    public class CommandBars
    {
        public CommandBar ActiveMenuBar { get; } = new CommandBar();
    }

    public class CommandBar
    {
        public CommandBarControls Controls { get; } = new CommandBarControls();
    }

    public class CommandBarControls : IEnumerable
    {
        private readonly List<CommandBarControl> controls = new List<CommandBarControl>();

        /// <summary>
        /// This stub ignores Id, Parameter, Before and Temporary and always appends the control at
        /// the end, whereas in Office, Before places the control ahead of an existing one.
        /// </summary>
        public CommandBarControl Add(object Type, object Id, object Parameter, object Before, object Temporary)
        {
            CommandBarControl control = (MsoControlType)Type == MsoControlType.msoControlPopup
                ? (CommandBarControl)new CommandBarPopup() : new CommandBarButton();
            controls.Add(control);
            return control;
        }

        public IEnumerator GetEnumerator() => controls.GetEnumerator();
    }

    public class CommandBarControl
    {
        public string Caption { get; set; }
    }

    public class CommandBarPopup : CommandBarControl
    {
        public CommandBarControls Controls { get; } = new CommandBarControls();
    }

    public class CommandBarButton : CommandBarControl
    {
        public event _CommandBarButtonEvents_ClickEventHandler Click;

        public void Execute()
        {
            bool cancelDefault = false;
            Click?.Invoke(this, ref cancelDefault);
        }
    }
}
