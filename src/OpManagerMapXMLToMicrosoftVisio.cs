using System;
using System.Collections;
using Visio = Microsoft.Office.Interop.Visio;
using System.Xml;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Drawing;

namespace WelreRel.OpManager.Map.VisioAddin
{
    /// <summary>
    /// Turns an exported map XML file into a Visio drawing. The constructor fills the two static
    /// fields, which every instance shares and which Connect also reads.
    /// </summary>
    internal class OpManagerMapXMLToMicrosoftVisio
    {
        /// <summary>
        /// Stays "." until GetAppDirectory runs. The conf file, stencil, logs.txt and bg.png are
        /// all resolved against it.
        /// </summary>
        public static string APP_INSTALL_DIRECTORY = ".";
        public static Hashtable ADDIN_PROPS = null;

        private Microsoft.Office.Interop.Visio.Application visioApplication = null;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public OpManagerMapXMLToMicrosoftVisio()
        {
            // On the first construction APP_INSTALL_DIRECTORY is still "." here, so this line goes
            // to a logs.txt resolved against the working directory.
            LogMessageToFile("OpManagerMapXMLToMicrosoftVisio Instantiated");
            //Get the Installatin Directory
            GetAppDirectory();
            //Read Add-In Configuration from opmaddin.conf in conf directory
            GetAddInProperties(APP_INSTALL_DIRECTORY + "//conf//opmaddin.conf");
        }

        /// <summary>
        /// Generate the Visio Diagram.
        /// </summary>
        /// <param name="inputFile">input file</param>
        /// <param name="appIns">Visio application</param>
        public void GenerateVisioDiagram(string inputFile, Microsoft.Office.Interop.Visio.Application appIns)
        {
            try
            {
                visioApplication = appIns;
                //Get all Documents
                Microsoft.Office.Interop.Visio.Documents docs = visioApplication.Documents;
                //Create a new document
                Microsoft.Office.Interop.Visio.Document doc = docs.Add("");
                //Get first Page
                Microsoft.Office.Interop.Visio.Page page = doc.Pages[1];
                //Initial setup
                SetPageLayoutSettings(page);
                //Parse OpManager Generated XML and create a Visio diagram
                ParseFile(inputFile, page, doc);
            }
            catch (XmlException xmlex)
            {
                // Errors from reading the file arrive here; the drawing created above stays open.
                LogMessageToFile("Not a valid XML File chosen " + xmlex.Message);
                System.Windows.Forms.MessageBox.Show("Choose a valid XML file. Other file formats are not supported.");
            }
            catch (Exception e)
            {
                LogMessageToFile("Exception while generating " + e.Message);
                System.Windows.Forms.MessageBox.Show("Exception when generating Visio diagram. Refer to the log file for details.");
            }
        }

        #region Visio Helper Methods


        /// <summary>
        /// Drop a visio master on the page	
        /// </summary>
        /// <param name="dropOnPage">Page</param>
        /// <param name="masterName">Visio Master Name</param>
        /// <param name="stencilName">Visio Stencil</param>
        /// <returns></returns>
        private Microsoft.Office.Interop.Visio.Shape DropMasterOnPage(Microsoft.Office.Interop.Visio.Page dropOnPage, String masterName, String stencilName, double pinX, double pinY)
        {
            Microsoft.Office.Interop.Visio.Documents docs;
            Microsoft.Office.Interop.Visio.Document doc;
            Microsoft.Office.Interop.Visio.Master master;
            Microsoft.Office.Interop.Visio.Shape dropped = null;

            // Get reference to the documents collection
            docs = dropOnPage.Application.Documents;

            // Open the stencil, or get a handle to it if it's open
            doc = GetStencil(docs, stencilName);

            // Get a handle to the master in the stencil
            master = GetMasterItem(doc, masterName);

            // pinX and pinY are page positions in inches.
            dropped = dropOnPage.Drop(master, pinX, pinY);

            return dropped;
        }

        /// <summary>
        /// Try to get a document, return null otherwise.
        /// </summary>
        /// <param name="theDocuments">A Visio Documents collection</param>
        /// <param name="documentName">The document name</param>
        /// <returns>One document in the collection</returns>
        public Microsoft.Office.Interop.Visio.Document GetDocumentItem(Microsoft.Office.Interop.Visio.Documents theDocuments,
            String documentName)
        {
            // If no name or no collection passed in, return null.
            if (documentName == null || theDocuments == null) return null;

            // Indexing by a name that is not open throws COMException. Returning null lets
            // GetStencil open the file instead.
            try
            {
                // Get the document from the collection.
                return theDocuments[documentName];
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // Just return null.
                return null;
            }
        }

        /// <summary>
        /// Try to get an open stencil, open one if necessary.
        /// </summary>
        /// <param name="applicationDocuments">Visio Documents collection</param>
        /// <param name="stencilName">The stencil we are trying to open</param>
        /// <returns>An opened Visio Document for the stencil</returns>
        public Microsoft.Office.Interop.Visio.Document GetStencil(Microsoft.Office.Interop.Visio.Documents applicationDocuments,
            String stencilName)
        {
            // Use a stencil that is open or open the one we need.
            Microsoft.Office.Interop.Visio.Document stencilDocument = null;

            if (applicationDocuments == null || applicationDocuments.Application == null) return null;

            try
            {
                // First see if this stencil is already open.
                stencilDocument = GetDocumentItem(applicationDocuments, stencilName);

                // If it is not open, find and open it.
                if (stencilDocument == null)
                    stencilDocument = applicationDocuments.OpenEx(stencilName, (short)(Microsoft.Office.Interop.Visio.VisOpenSaveArgs.visOpenRO | Microsoft.Office.Interop.Visio.VisOpenSaveArgs.visOpenDocked));
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // The stencil name is logged and null is returned, and the master lookup then
                // returns null as well.
                String message = ("Stencil not found: \r\n" + stencilName);
                LogMessageToFile("Error " + message);
            }
            return stencilDocument;
        }

        /// <summary>
        /// Get the visio master item from the stencil
        /// </summary>
        /// <param name="currentDocument">Visio Stencil</param>
        /// <param name="masterName">Visio Master</param>
        /// <returns>Master item in the stencil</returns>
        public Microsoft.Office.Interop.Visio.Master GetMasterItem(Microsoft.Office.Interop.Visio.Document currentDocument, String masterName)
        {
            if (currentDocument == null || masterName == null) return null;

            try
            {
                if (currentDocument.Masters == null) throw new System.Runtime.InteropServices.COMException("NoMasters");
                long i;
                for (i = 1; i <= currentDocument.Masters.Count; i++)
                {
                    currentDocument.Masters.get_ItemU(i);
                }
                // Looked up by universal name. An absent master throws COMException, which is
                // handled below by falling back to the master named by UNKNOWN_MAPSYMBOL.
                return currentDocument.Masters.get_ItemU(masterName);
            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                LogMessageToFile("Exception while getting the Master " + masterName); 
                LogMessageToFile("Exception Message " + e.Message);
                // If the fallback master is absent too, this COMException leaves the method.
                return currentDocument.Masters.get_ItemU((String)ADDIN_PROPS["UNKNOWN_MAPSYMBOL"]);
            }
        }

        /// <summary>
        /// Connect shapeFrom and shapeTo with Dynamic Connectors
        /// </summary>
        /// <param name="shapeFrom">Start Shape </param>
        /// <param name="shapeTo">End Shape</param>
        /// /// <param name="color">Link Color</param>
        private void ConnectWithDynamicConnector(Microsoft.Office.Interop.Visio.Shape shapeFrom, Microsoft.Office.Interop.Visio.Shape shapeTo, string color)
        {
            // Dropped at the origin; gluing both ends below moves it between the two shapes.
            Microsoft.Office.Interop.Visio.Shape DynConnector = DropMasterOnPage(shapeFrom.ContainingPage, "Dynamic connector", "Basic Flowchart Shapes (US units).vss", 0, 0);
            //Set the Line color
            string colorFormula = GetColorValues(color);
            DynConnector.get_CellsU("LineColor").FormulaU = colorFormula;
            Microsoft.Office.Interop.Visio.Cell cell = DynConnector.get_CellsSRC((short)Microsoft.Office.Interop.Visio.VisSectionIndices.visSectionObject,
                  (short)Microsoft.Office.Interop.Visio.VisRowIndices.visRowXForm1D,
                    (short)Microsoft.Office.Interop.Visio.VisCellIndices.vis1DBeginX);
            // Gluing an endpoint to the shape's PinX cell (row visRowXFormOut, cell 0) gives
            // dynamic glue, so Visio attaches to whichever side of the shape is nearest.
            cell.GlueTo(shapeFrom.get_CellsSRC((short)Microsoft.Office.Interop.Visio.VisSectionIndices.visSectionObject,
                  (short)Microsoft.Office.Interop.Visio.VisRowIndices.visRowXFormOut,
                    0));

            Microsoft.Office.Interop.Visio.Cell cell2 = DynConnector.get_CellsSRC((short)Microsoft.Office.Interop.Visio.VisSectionIndices.visSectionObject,
                   (short)Microsoft.Office.Interop.Visio.VisRowIndices.visRowXForm1D,
                     (short)Microsoft.Office.Interop.Visio.VisCellIndices.vis1DEndX);
            cell2.GlueTo(shapeTo.get_CellsSRC((short)Microsoft.Office.Interop.Visio.VisSectionIndices.visSectionObject,
                  (short)Microsoft.Office.Interop.Visio.VisRowIndices.visRowXFormOut,
                    0));

            //No end arrow
            Microsoft.Office.Interop.Visio.Cell endArrowCell = DynConnector.get_CellsSRC((short)Microsoft.Office.Interop.Visio.VisSectionIndices.visSectionObject,
                (short)Microsoft.Office.Interop.Visio.VisRowIndices.visRowLine,
                   (short)Microsoft.Office.Interop.Visio.VisCellIndices.visLineEndArrow);
            // 0 means no arrowhead at the end point.
            endArrowCell.FormulaU = "0";
        }

        /// <summary>
        /// Set page layout settings to ensure correct positioning.
        /// </summary>
        /// <param name="visPg">Visio Page</param>
        private void SetPageLayoutSettings(Microsoft.Office.Interop.Visio.Page visPg)
        {
            Microsoft.Office.Interop.Visio.Cell placeTopToBottomCell = visPg.PageSheet.get_CellsSRC((short)Microsoft.Office.Interop.Visio.VisSectionIndices.visSectionObject,
               (short)Microsoft.Office.Interop.Visio.VisRowIndices.visRowPageLayout,
                  (short)Microsoft.Office.Interop.Visio.VisCellIndices.visPLOPlaceTopToBottom);
            // ResultIUForce sets the value even when the cell is guarded. Together these two cells
            // make layout place shapes top to bottom in block style.
            placeTopToBottomCell.ResultIUForce = (int)Microsoft.Office.Interop.Visio.VisPLOPlace.visPLOPlaceTopToBottom;

            Microsoft.Office.Interop.Visio.Cell placeBlockCell =
                           visPg.PageSheet.get_CellsSRC((short)Microsoft.Office.Interop.Visio.VisSectionIndices.visSectionObject,
               (short)Microsoft.Office.Interop.Visio.VisRowIndices.visRowPageLayout,
                  (short)Microsoft.Office.Interop.Visio.VisCellIndices.visPLOPlaceStyle);
            placeBlockCell.ResultIUForce = (int)Microsoft.Office.Interop.Visio.VisPLOPlaceStyle.visPLOPlaceStyleBlock;
        }

        /// <summary>
        /// Set Page Size
        /// </summary>
        /// <param name="page">Visio Page</param>
        /// <param name="height">Height</param>
        /// <param name="width">Width</param>
        public void SetPageSize(Microsoft.Office.Interop.Visio.Page page, double height, double width)
        {
            Microsoft.Office.Interop.Visio.Cell VisPageHeightCell = page.PageSheet.get_Cells("PageHeight");
            // Values are in Visio internal units (inches), because callers pass pixels divided by
            // 96.
            VisPageHeightCell.FormulaU = Convert.ToString(height);
            Microsoft.Office.Interop.Visio.Cell VisPageWidthCell = page.PageSheet.get_Cells("PageWidth");
            VisPageWidthCell.FormulaU = Convert.ToString(width);
        }

        #endregion

        #region Parser


        /// <summary>
        /// Parse the XML,get corresponding masters from the stencil and drop them over on a page
        /// </summary>
        /// <param name="strPath">Path to XML</param>
        /// <param name="currentPage">Visio Page</param>
        public void ParseFile(String strPath, Visio.Page currentPage, Visio.Document currentDocument)
        {
            // With XmlResolver set to null, the reader does not fetch external DTDs or entities
            // that the file refers to.
            XmlTextReader r = new XmlTextReader(strPath);
            r.XmlResolver = null;
            System.Collections.Hashtable storage = new System.Collections.Hashtable();
            Visio.Shape VisioShape = null;
            Visio.Layers layers = currentPage.Layers;

            // This pixel size is assumed until a Background element supplies the image size.
            // Dividing by 96 pixels per inch gives Visio inches, so 1000 px is about 10.42 in.
            double height = 1000, width = 1000;
            SetPageSize(currentPage, height / 96, width / 96);
            // Only a Header that has attributes and passes both checks sets this. Background,
            // MapSymbol and MapLink stop the parse while it is false, so the Header must come
            // before them.
            bool processingHeader = false;
            using (r)
            while (r.Read())
            {
                // do we have elements?
                switch (r.NodeType)
                {
                    case XmlNodeType.Element: // The node is an element.
                        Hashtable nodeInfo = new Hashtable();
                        string nodeName = r.Name;
                        Hashtable nodeAttributes = new Hashtable();
                        if (nodeName.Equals("Header") && r.HasAttributes)
                        {
                            //read Header
                            if (r.HasAttributes)
                            {
                                for (int i = 0; i < r.AttributeCount; i++)
                                {
                                    r.MoveToAttribute(i);
                                    nodeAttributes.Add(r.Name, r.Value);
                                }
                                string fileType = (string)nodeAttributes["FileType"];
                                if (fileType == null || (!fileType.Equals("OpManagerGeneratedVisioInput")))
                                {
                                    LogMessageToFile("You have chosen an unknown file type.");
                                    System.Windows.Forms.MessageBox.Show("You have chosen an unknown file type.");
                                    // Returning stops the parse. The document created by
                                    // GenerateVisioDiagram stays open with whatever was already
                                    // drawn.
                                    return;
                                }
                                string softwareVersion = (string)nodeAttributes["SoftwareVersion"];
                                // Only the exact string "1.0" is accepted.
                                if (softwareVersion == null || (!softwareVersion.Equals("1.0")))
                                {
                                    LogMessageToFile("File is generated with an incompatible OpManager version.");
                                    System.Windows.Forms.MessageBox.Show("File is generated with an incompatible OpManager version.");
                                    return;
                                }
                                string mapName = (string)nodeAttributes["MapName"];
                                LogMessageToFile("Setting the Name to " + mapName);
                                currentPage.Name = mapName;
                                processingHeader = true;
                            }
                        }
                        if (nodeName.Equals("Background"))
                        {
                            if (!processingHeader)
                                {
                                    LogMessageToFile("Background - Header information is not the first element in the XML file.");
                                    System.Windows.Forms.MessageBox.Show("You have chosen an unknown file type.");
                                return;
                            }
                            else
                            {
                                if (r.HasAttributes)
                                {
                                    for (int i = 0; i < r.AttributeCount; i++)
                                    {
                                        r.MoveToAttribute(i);
                                        if (r.Name.Equals("data"))
                                        {
                                            string bg = r.Value;
                                            // Malformed Base64 throws FormatException, which the
                                            // generic handler in GenerateVisioDiagram reports.
                                            byte[] image = Convert.FromBase64String(bg);
                                            // Each data background overwrites the same bg.png in
                                            // the add-in directory.
                                            string imagePath = APP_INSTALL_DIRECTORY + Path.DirectorySeparatorChar + "bg.png";
                                            try
                                            {
                                                FileStream fs = new FileStream(imagePath, FileMode.Create, FileAccess.ReadWrite);
                                                var bw = new BinaryWriter(fs);
                                                bw.Write(image);
                                                bw.Close();
                                            }
                                            catch (Exception e)
                                            {
                                                Console.WriteLine(e.StackTrace);
                                            }
                                            // SetBackgroundImage prefixes APP_INSTALL_DIRECTORY,
                                            // so the name is passed with a leading separator to
                                            // join it to the directory.
                                            string retImagePath = SetBackgroundImage(Path.DirectorySeparatorChar + "bg.png", currentPage, currentDocument);
                                            Image backgroundImage = Image.FromFile(retImagePath);
                                            // height stays in pixels because MapSymbol flips Y
                                            // against it. Symbols read before the Background use
                                            // the 1000 px default.
                                            height = backgroundImage.Height;
                                            width = backgroundImage.Width;
                                            backgroundImage.Dispose();
                                            SetPageSize(currentPage, height / 96, width / 96);
                                        } else
                                        if (r.Name.Equals("image"))
                                        {
                                            // Treated as a path under the add-in directory.
                                            // Because it is appended directly, it must begin with
                                            // a separator.
                                            string bg = r.Value;
                                            if (bg != null)
                                            {
                                                string retImagePath = SetBackgroundImage(bg, currentPage, currentDocument);
                                                Image backgroundImage = Image.FromFile(retImagePath);
                                                height = backgroundImage.Height;
                                                width = backgroundImage.Width;
                                                backgroundImage.Dispose();
                                                SetPageSize(currentPage, height / 96, width / 96);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        if (nodeName.Equals("MapSymbol"))
                        {
                            if (!processingHeader)
                                {
                                    LogMessageToFile("MapSymbol - Header information is not the first element in the XML file.");
                                    System.Windows.Forms.MessageBox.Show("You have chosen an unknown file type.");
                                return;
                            }
                            else
                            {
                                if (r.HasAttributes)
                                {
                                    for (int i = 0; i < r.AttributeCount; i++)
                                    {
                                        r.MoveToAttribute(i);
                                        nodeInfo.Add(r.Name, r.Value);
                                    }
                                }
                                String iconName = (String)nodeInfo["iconName"];
                                String key = (String) nodeInfo["objName"];
                                String displayNameForMapSymbol = (String) ADDIN_PROPS["DISPLAY_NAME_OF_MAPSYMBOL"];
                                string displayName = (string)nodeInfo[displayNameForMapSymbol];
                                String sPositionX = (String)nodeInfo["pinX"];
                                Double dPositionX = System.Convert.ToDouble(sPositionX);
                                dPositionX = dPositionX / 96;
                                String sPositionY = (String)nodeInfo["pinY"];
                                Double dPositionY = System.Convert.ToDouble(sPositionY);
                                // XML y grows downward from the top and Visio y grows upward from
                                // the bottom. With height 1000 and pinY 200, the pin lands at
                                // (1000 - 200) / 96, about 8.33 in.
                                dPositionY = (height - dPositionY) / 96;
                                // The master name is the text between the last '/' and the last
                                // '.', so "icons/router.png" gives "router". With no '/' it starts
                                // at 0; with no '.' the length is negative and Substring throws.
                                int startIndexForVisioMaster = iconName.LastIndexOf("/") + 1;
                                int endIndexForVisioMaster = iconName.LastIndexOf(".");
                                string visioMasterName = iconName.Substring(startIndexForVisioMaster, (endIndexForVisioMaster - startIndexForVisioMaster));
                                string visioStencilName = APP_INSTALL_DIRECTORY + "\\stencils\\opm.vss";
                                VisioShape = DropMasterOnPage(currentPage, visioMasterName, visioStencilName, dPositionX, dPositionY);
                                VisioShape.BringToFront();
                                // Adds a connection point and places it at the shape's center
                                // (Width*.5, Height*.5) for connectors to attach to.
                                VisioShape.AddRow(
                                           (short)Visio.VisSectionIndices.visSectionConnectionPts,
                                           (short)Visio.VisRowIndices.visRowLast,
                                           (short)Visio.VisRowTags.visTagCnnctPt
                                    );
                     
                                VisioShape.get_CellsSRC((short)Visio.VisSectionIndices.visSectionConnectionPts, 0, (short)Visio.VisCellIndices.visCnnctX).FormulaU = "Width*.5";
                                VisioShape.get_CellsSRC((short)Visio.VisSectionIndices.visSectionConnectionPts, 0, (short)Visio.VisCellIndices.visCnnctY).FormulaU = "Height*.5";
                                VisioShape.Text = displayName;
                                VisioShape.get_CellsU("Char.Color").FormulaU = "RGB(0, 0, 255)";
                                // The text block width follows the text, so the label is not
                                // wrapped to the icon width.
                                VisioShape.get_CellsSRC((short)Visio.VisSectionIndices.visSectionObject, (short)Visio.VisRowIndices.visRowTextXForm, (short)Visio.VisCellIndices.visXFormWidth).FormulaU = "TEXTWIDTH(TheText)";
                                // Keyed by objName so that MapLink can find the shape. A MapLink
                                // must come after both of its symbols, and a repeated or missing
                                // objName makes Add throw.
                                storage.Add(key, VisioShape);
                                Visio.Characters characters = VisioShape.Characters;
                                // Label font size is 7 points.
                                characters.set_CharProps((short)Visio.VisCellIndices.visCharacterSize, 7);
                            }
                        }
                        if (nodeName.Equals("MapLink"))
                        {
                            if (!processingHeader)
                            {
                                LogMessageToFile("Invalid Header Information.");
                                System.Windows.Forms.MessageBox.Show("You have chosen an unknown file type. Invalid Header Information.");
                                return;
                            }
                            else
                            {
                                if (r.HasAttributes)
                                {
                                    for (int i = 0; i < r.AttributeCount; i++)
                                    {
                                        r.MoveToAttribute(i);
                                        nodeInfo.Add(r.Name, r.Value);
                                    }
                                }
                                String sourceObj = (String)nodeInfo["source"];
                                String destObj = (String)nodeInfo["dest"];
                                String colorForDynamicConnector = (String) nodeInfo["bgColor"];
                                // The Hashtable indexer returns null for an unknown key, so a link
                                // naming an objName not yet stored passes a null shape on.
                                Visio.Shape shapeFrom = (Visio.Shape)storage[sourceObj];
                                Visio.Shape shapeTo = (Visio.Shape)storage[destObj];
                                ConnectWithDynamicConnector(shapeFrom, shapeTo, colorForDynamicConnector);
                            }
                        }
                        break;
                }//switch
            }//while (r.Read())
        }

        private string SetBackgroundImage(string image, Visio.Page currentPage, Visio.Document currentDoc)
        {
            string imagePath = APP_INSTALL_DIRECTORY + image;
            string baseDirectory = Path.GetFullPath(String.IsNullOrEmpty(APP_INSTALL_DIRECTORY) ? "." : APP_INSTALL_DIRECTORY)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // Full paths are resolved before the prefix test, so ".." segments cannot leave the
            // directory. baseDirectory ends with a separator, so with base C:\addin\ a file in
            // C:\addin2\ does not match.
            if (!Path.GetFullPath(imagePath).StartsWith(baseDirectory, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("Background image must be located in the add-in directory: " + image);
            }
            Visio.Shape newShape = currentPage.Import(imagePath);
            // SendBackward puts the picture behind the shapes already on the page.
            // ResizeToFitContents fits the page, and the caller then sets the size from the image
            // pixels.
            newShape.SendBackward();
            currentPage.ResizeToFitContents();
            return imagePath;
        }
        #endregion


        #region Helper Functions
        /// <summary>
        /// Covert HEX Color to 3 Valued Coordinate Color
        /// </summary>
        /// <param name="color">Color String</param>
        /// <returns></returns>
        private string GetColorValues(string color)
        {
            // Black is returned whenever parsing fails, including for a null color. The input must
            // start with six hex digits and no '#': "FF8000" gives RGB(255,128,0), while "#FF8000"
            // fails and gives black.
            string result = "RGB(0, 0 ,0)";
            try {
                string red = Convert.ToInt32(color.Substring(0, 2), 16).ToString();
                string green = Convert.ToInt32(color.Substring(2, 2), 16).ToString();
                string blue = Convert.ToInt32(color.Substring(4, 2), 16).ToString();
                result = "RGB(" + red + "," + green + "," + blue + ")";
            }catch (Exception e)
            {
                LogMessageToFile("Exception while converting color to color coordinates " + e.Message);
                LogMessageToFile("Using Default Color for " + color);
            }
            return result;
        }

        /// <summary>
        /// Log the given msg to a logs.txt in the installation directory
        /// </summary>
        /// <param name="msg">The msg to be logged to logs.txt</param>
        public void LogMessageToFile(string msg)
        {
            // The file is opened and closed on every call, so each message is written out before
            // the method returns.
            System.IO.StreamWriter sw = System.IO.File.AppendText(APP_INSTALL_DIRECTORY + "\\logs.txt");
            try
            {
                // {0:G} is the general date/time format of the current culture, and a period
                // follows every message.
                string logLine = System.String.Format(
                    "{0:G}: {1}.", System.DateTime.Now, msg);
                sw.WriteLine(logLine);
            }
            finally
            {
                sw.Close();
            }
        }

        /// <summary>
        /// Get the AddIn Installation Directory
        /// </summary>
        public void GetAppDirectory()
        {
            // The location of this add-in's assembly, so the directory is where the add-in is
            // installed, not where Visio is.
            string executablePath = Assembly.GetExecutingAssembly().Location;
            FileInfo executionFile = new FileInfo(executablePath);
            APP_INSTALL_DIRECTORY = executionFile.DirectoryName;
        }

        /// <summary>
        /// Populate the static properties from the conf props. This method would be 
        /// called when the add-in is instantiated.
        /// </summary>
        /// <param name="filePath">opmaddin.conf</param>
        public void GetAddInProperties(string filePath)
        {
            ADDIN_PROPS = new Hashtable();
            string[] lines = System.IO.File.ReadAllLines(filePath);

            foreach (string line in lines)
            {
                // Splits on every '=', so the value is only the text between the first and second
                // '=': "KEY=a=b" stores "a". Lines with no '=' are skipped and nothing is trimmed.
                // A repeated key makes Add throw, which ends the load.
                string[] parts = line.Split('=');
                if (parts.Length < 2) continue;
                ADDIN_PROPS.Add(parts[0], parts[1]);
            }
        }

        #endregion


    }//Class
}//namespace
