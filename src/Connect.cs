using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Extensibility;
using Microsoft.Office.Core;
using Visio = Microsoft.Office.Interop.Visio;

namespace WelreRel.OpManager.Map.VisioAddin
{
    // This attribute sets the text that is displayed when you run the
    // Tools -> Add-In Manager or Tools -> Customise -> Add-In command from Visio. 
    // This attribute also specifies the ProgId for the add-in, which
    // you use in the Visio.UserOption.SetAddon method and in the
    // HKEY_CURRENT_USER\Software\Microsoft\Visio\Addins registry key.
    [ProgId("OpManagerAddInForMicrosoftVisio.Connect")]
    // This attribute specifies the GUID for the add-in, which
    // you use in the HKEY_CURRENT_USER\Software\Microsoft\Visio\Addins registry key.
    [Guid("2A001D3D-B322-4977-AB09-97A43F77BA86")]

    /// <summary>
    /// Added as part of the .NET interop to Visio
    /// </summary>
    public partial class Connect : IDTExtensibility2
    {
        // Declare new Object variables to hold event handler.
        private Visio.Application visioApplication;
        /// <summary>
        /// The command bar objects are kept in fields rather than locals, so the button whose Click
        /// event is hooked stays referenced for the life of the add-in.
        /// </summary>
        private CommandBars applicationCommandBars;
        private CommandBar menuBar;
        private CommandBarPopup menuPopup;
        private CommandBarButton menuItem;
        private OpManagerMapXMLToMicrosoftVisio opmXMLToVisio;
        // Declare object variables for add-in objects.
        private object applicationObject;
        private object addInInstance;

        /// <summary>
        /// Default constructor for Connect
        /// </summary>
        public Connect()
        {
            opmXMLToVisio = null;
            applicationObject = null;
            visioApplication = null;
            applicationCommandBars = null;
            menuBar = null;
            menuPopup = null;
            menuItem = null;
            addInInstance = null;
        }

        /// <summary>
        /// This method gets executed when the Visio Add-In is loaded.
        /// </summary>
        /// <param name="application">The current Visio application instance.</param>
        /// <param name="connectMode">Identifies how the add-in is loaded.</param>
        /// <param name="addInInst">The COMAddIn object for the add-in.</param>
        /// <param name="custom">External initialization data.</param>
        public void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref Array custom)
        {
            try
            {
                // Constructing this loads ADDIN_PROPS and APP_INSTALL_DIRECTORY, which SetMenus
                // and MenuItem_Click read later, so it must run first. If it throws, the later
                // assignments are skipped, visioApplication stays null and SetMenus adds no menu.
                opmXMLToVisio = new OpManagerMapXMLToMicrosoftVisio();
                applicationObject = application;
                // as yields null when the host object is not a Visio Application, which makes
                // SetMenus a no-op.
                visioApplication = applicationObject as Visio.Application;
                addInInstance = addInInst;
            }
            catch (Exception e)
            {
                MessageBox.Show("Unable to load the OpManager Add-in: " + e.Message);
            }
        }

        /// <summary>
        /// Gets called when the Add-In gets disconnected from Visio.
        /// </summary>
        /// <param name="disconnectMode">The Add-In disconnect mode.</param>
        /// <param name="custom">Custom parameters for the Add-In unloading process.</param>
        public void OnDisconnection(ext_DisconnectMode disconnectMode, ref System.Array custom)
        {
            
        }

        /// <summary>
        /// Gets called when the collection of add-ins changes.
        /// </summary>
        /// <param name="custom">Custom parameters.</param>
        public void OnAddInsUpdate(ref Array custom)
        {
        }

        /// <summary>
        /// Gets called when the Visio add-in has finished startum.
        /// </summary>
        /// <param name="custom">Custom initialization parameters.</param>
        public void OnStartupComplete(ref System.Array custom)
        {
            try
            {
                // Menus are built here, after Visio finishes starting, rather than in
                // OnConnection. Failures are only written to the log.
                SetMenus();
            }
            catch (System.Exception e)
            {
                opmXMLToVisio.LogMessageToFile("Exception while creating OpManager menus " + e.Message);
            }            
        }

        /// <summary>
        /// This method gets called when the Visio Add-In is being unloaded.
        /// </summary>
        /// <param name="custom">Custom application shutdown parameters.</param>
        public void OnBeginShutdown(ref Array custom)
        {
        }

        /// <summary>
        /// Does nothing when OnConnection did not obtain a Visio Application. Any exception goes
        /// back to OnStartupComplete, which logs it.
        /// </summary>
        public void SetMenus()
        {
            //Get the Visio application.
            try
            {
                if (visioApplication != null)
                {
                    // The popup must be created first, because AddOpManagerMenuItem receives the
                    // menuPopup field that AddOpManagerMenu sets. If no popup was added, that
                    // field is null and no item is added. A key missing from ADDIN_PROPS gives a
                    // null caption.
                    AddOpManagerMenu(visioApplication, (string)OpManagerMapXMLToMicrosoftVisio.ADDIN_PROPS["MENU_BAR_NAME"]);
                    // Call the AddMenuItem function and pass it the menu object and caption you want
                    // to appear on the custom menu.
                    AddOpManagerMenuItem(menuPopup, (string)OpManagerMapXMLToMicrosoftVisio.ADDIN_PROPS["MENU_ITEM_NAME"]);

                }
            }
            catch (System.Runtime.InteropServices.COMException ce)
            {
                throw ce;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// Add a custom menu to the active Visio menu bar.
        /// </summary>
        /// <param name="application">Visio application and the custom menu will be added.</param>
        /// <param name="caption">The caption of the custom menu.</param>
        public void AddOpManagerMenu(Visio.Application application, string caption)
        {
            // make sure we have an Application object
            if (application != null)
            {
                try
                {
                    // Get the CommandBars object from the application.
                    applicationCommandBars = application.CommandBars;
                    // Get the Visio menu bar object itself.
                    menuBar = applicationCommandBars.ActiveMenuBar;
                    // Add the custom menu to the menu bar.
                    menuPopup = (CommandBarPopup)menuBar.Controls.Add(MsoControlType.msoControlPopup, 1, "", 10, true);
                    // Set the caption of our new menu item.
                    menuPopup.Caption = caption;
                }
                catch (Exception e)
                {
                    //Any exception just logged and continue
                    opmXMLToVisio.LogMessageToFile(e.Message);
                    //Rethrow exception
                    throw;
                }
            }
        }

        /// <summary>
        /// Add a menu item to the custom menu and hook its Click event.
        /// </summary>
        /// <param name="popup">The custom menu to which the menu item will be added.</param>
        /// <param name="caption">The caption of the menu item.</param>
        public void AddOpManagerMenuItem(CommandBarPopup popup, string caption)
        {
            // make sure we have a menu object
            if (popup != null)
            {
                try
                {
                    // Add the menu item to the custom menu.
                    menuItem = (CommandBarButton)popup.Controls.Add(MsoControlType.msoControlButton, 1, "", 1, true);
                    // Set the caption of our new menu item.
                    menuItem.Caption = caption;
                    // Call MenuItem_Click when the menu item is clicked.
                    menuItem.Click += new _CommandBarButtonEvents_ClickEventHandler(MenuItem_Click);
                }
                catch (Exception e)
                {
                    //Any exception just logged and continue
                    opmXMLToVisio.LogMessageToFile(e.Message);
                    //Rethrow exception
                    throw;
                }
            }
        }

        /// <summary>
        /// This is the Click event handler for our custom menu item.
        /// </summary>
        /// <param name="control">The custom menu item that the user clicked.</param>
        /// <param name="cancelDefault">Indicates whether or not the built-in event
        /// handling mechanism should run.</param>
        private void MenuItem_Click(CommandBarButton control, ref bool cancelDefault)
        {
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = "All files (*.*)|*.*";
                string initialDirectory = "C://"; 
                openFileDialog.InitialDirectory = initialDirectory;
                string title = (string)OpManagerMapXMLToMicrosoftVisio.ADDIN_PROPS["FILE_CHOOSER_TITLE"];
                openFileDialog.Title = title;
                // Cancelling the dialog yields null. The log line below is still written, with
                // nothing after its message text.
                string selectedFile = openFileDialog.ShowDialog() == DialogResult.OK ? openFileDialog.FileName : null;
                opmXMLToVisio.LogMessageToFile("File Chosen for creating visio diagram " + selectedFile);
                if (selectedFile == null)
                {
                    System.Windows.Forms.MessageBox.Show("You have not selected a file. Select now.");
                }
                else
                {
                    opmXMLToVisio.GenerateVisioDiagram(selectedFile, visioApplication);
                }
            }
            catch (Exception e)
            {
                // Errors that escape GenerateVisioDiagram are logged only; no message is shown
                // from here.
                opmXMLToVisio.LogMessageToFile("Exception " + e.Message);
            }
        }
    }
}
