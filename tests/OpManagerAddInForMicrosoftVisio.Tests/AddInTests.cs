using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Extensibility;
using Microsoft.Office.Core;
using Xunit;
using Visio = Microsoft.Office.Interop.Visio;

// The tests share the add-in's statics and logs.txt.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WelreRel.OpManager.Map.VisioAddin.Tests
{
    public class AddInTests
    {
        /// <summary>
        /// The header the add-in accepts. Its MapName becomes the page name, and the refusal cases
        /// below each break one part of it.
        /// </summary>
        private const string Header = "<Header FileType=\"OpManagerGeneratedVisioInput\" SoftwareVersion=\"1.0\" MapName=\"Lab\"/>";
        /// <summary>
        /// pinX and pinY are pixels. With no background, MapBecomesADrawing expects PinX 96 / 96 =
        /// 1 in and PinY (1000 − 50) / 96 ≈ 9.896 in.
        /// </summary>
        private const string Router = "<MapSymbol objName=\"r1\" displayName=\"Core Router\" iconName=\"/images/router.png\" pinX=\"96\" pinY=\"50\"/>";

        // Runs action while closing each dialog that it opens, as a user would; returns each dialog's title or message.
        private static List<string> ClosingDialogs(Action action)
        {
            List<string> closed = new List<string>();
            bool done = false;
            // The action blocks while a dialog it opened stays up, so the dialogs are found and
            // closed from a second thread that polls Application.OpenForms every 50 ms.
            Thread closer = new Thread(() =>
            {
                HashSet<Form> seen = new HashSet<Form>();
                while (!Volatile.Read(ref done))
                {
                    try
                    {
                        foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                        {
                            // A form without a handle is skipped until the next poll, because
                            // BeginInvoke needs one. seen records each form once while its close
                            // is still pending.
                            if (!form.IsHandleCreated || !seen.Add(form)) continue;
                            // Mono's message box keeps its text in a field of its own.
                            object text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(form);
                            // A file chooser has no such field and gives its title, so the menu
                            // test expects the chooser's title before the message box's text.
                            closed.Add((string)text ?? form.Text);
                            // BeginInvoke runs Close on the thread that owns the form rather than
                            // on this polling thread.
                            form.BeginInvoke((MethodInvoker)form.Close);
                        }
                    }
                    catch (InvalidOperationException)
                    {
                        // The forms changed while they were read; read them again.
                    }
                    Thread.Sleep(50);
                }
            });
            closer.Start();
            try
            {
                action();
            }
            finally
            {
                // The finally ends the poller even when the action throws. Join makes closed
                // complete before it is returned and read.
                Volatile.Write(ref done, true);
                closer.Join();
            }
            return closed;
        }

        private static string Prop(string key) => (string)OpManagerMapXMLToMicrosoftVisio.ADDIN_PROPS[key];

        private static string LogFile => OpManagerMapXMLToMicrosoftVisio.APP_INSTALL_DIRECTORY + "\\logs.txt";

        // Draws a map file through the add-in; returns the page and what was logged meanwhile.
        private static (Visio.Page page, string log) Draw(string map)
        {
            OpManagerMapXMLToMicrosoftVisio opmXMLToVisio = new OpManagerMapXMLToMicrosoftVisio();
            string file = Path.GetTempFileName();
            File.WriteAllText(file, map);
            // A missing log counts as length 0. The Substring below relies on the log only growing
            // during the run, so that only this run's lines are returned.
            long logged = File.Exists(LogFile) ? new FileInfo(LogFile).Length : 0;
            Visio.Application visio = new Visio.Application();
            ClosingDialogs(() => opmXMLToVisio.GenerateVisioDiagram(file, visio));
            return (visio.Documents["Drawing1"].Pages[1], File.ReadAllText(LogFile).Substring((int)logged));
        }

        private static Visio.Shape GluedTo(Visio.Shape connector, Visio.VisCellIndices end)
        {
            // Reads the begin or end cell of the Object section's XForm1D row, the same key the
            // add-in glues through, and follows the recorded glue to its shape. An unglued end has
            // a null GluedTo and throws here.
            return connector.get_CellsSRC((short)Visio.VisSectionIndices.visSectionObject,
                (short)Visio.VisRowIndices.visRowXForm1D, (short)end).GluedTo.Shape;
        }

        [Fact]
        public void MenuItemAddedAtStartupOpensTheFileChooser()
        {
            Visio.Application visio = new Visio.Application();
            Connect addIn = new Connect();
            Array custom = new object[0];
            addIn.OnConnection(visio, ext_ConnectMode.ext_cm_Startup, null, ref custom);
            addIn.OnStartupComplete(ref custom);

            // Single fails unless the add-in added exactly one menu holding exactly one button.
            CommandBarPopup menu = visio.CommandBars.ActiveMenuBar.Controls.Cast<CommandBarPopup>().Single();
            CommandBarButton menuItem = menu.Controls.Cast<CommandBarButton>().Single();
            Assert.Equal(Prop("MENU_BAR_NAME"), menu.Caption);
            Assert.Equal(Prop("MENU_ITEM_NAME"), menuItem.Caption);

            List<string> closed = ClosingDialogs(menuItem.Execute);
            // With no file picked, the chooser is closed first and then the message box. No
            // document may be opened.
            Assert.Equal(new[] { Prop("FILE_CHOOSER_TITLE"), "You have not selected a file. Select now." }, closed);
            Assert.Empty(visio.Documents.Cast<object>());
        }

        [Fact]
        public void MapBecomesADrawing()
        {
            var (page, _) = Draw("<Map>" + Header + Router
                + "<MapSymbol objName=\"c1\" displayName=\"Camera\" iconName=\"images/camera.gif\" pinX=\"288\" pinY=\"400\"/>"
                + "<MapLink source=\"r1\" dest=\"c1\" bgColor=\"FF8000\"/>"
                // A colour that is not hex gets the default.
                + "<MapLink source=\"c1\" dest=\"r1\" bgColor=\"orange\"/></Map>");

            Assert.Equal("Lab", page.Name);
            // The shapes come in map order: symbols first, then links.
            Visio.Shape router = page.Shapes[0], camera = page.Shapes[1], link = page.Shapes[2], defaultLink = page.Shapes[3];
            Assert.Equal("router", router.Master.Name);
            Assert.Equal(Prop("UNKNOWN_MAPSYMBOL"), camera.Master.Name);
            // Router: 96 / 96 = 1 in across, and (1000 − 50) / 96 ≈ 9.896 in up.
            Assert.Equal(new[] { 1, (1000 - 50) / 96.0 }, new[] { router.get_CellsU("PinX").ResultIU, router.get_CellsU("PinY").ResultIU });
            // Camera: 288 / 96 = 3 in across, and (1000 − 400) / 96 = 6.25 in up.
            Assert.Equal(new[] { 3, (1000 - 400) / 96.0 }, new[] { camera.get_CellsU("PinX").ResultIU, camera.get_CellsU("PinY").ResultIU });
            Assert.Equal(new[] { "Core Router", "Camera" }, new[] { router.Text, camera.Text });
            Assert.Equal("Dynamic connector", link.Master.Name);
            Assert.Same(router, GluedTo(link, Visio.VisCellIndices.vis1DBeginX));
            Assert.Same(camera, GluedTo(link, Visio.VisCellIndices.vis1DEndX));
            // The hex colour FF8000 splits into 255, 128 and 0.
            Assert.Equal("RGB(255,128,0)", link.get_CellsU("LineColor").FormulaU);
            // The expected text keeps the default's spacing exactly, because it is compared as a
            // string.
            Assert.Equal("RGB(0, 0 ,0)", defaultLink.get_CellsU("LineColor").FormulaU);
        }

        [Theory]
        [InlineData("<Map><Header FileType=\"Other\" SoftwareVersion=\"1.0\" MapName=\"Lab\"/>" + Router + "</Map>", "You have chosen an unknown file type.")]
        [InlineData("<Map><Header FileType=\"OpManagerGeneratedVisioInput\" SoftwareVersion=\"2.0\" MapName=\"Lab\"/>" + Router + "</Map>",
            "File is generated with an incompatible OpManager version.")]
        [InlineData("<Map>" + Router + Header + "</Map>", "MapSymbol - Header information is not the first element")]
        [InlineData("not a map", "Not a valid XML File chosen")]
        [InlineData("<Map>" + Header + "<Background image=\"/../x.png\"/>" + Router + "</Map>", "Background image must be located in the add-in directory")]
        public void FileThatIsRefusedDrawsNothing(string map, string why)
        {
            var (page, log) = Draw(map);
            // The drawing and its page still exist, but no shape is dropped once the file is
            // refused. The reason is found only among the lines logged during this run.
            Assert.Empty(page.Shapes);
            Assert.Contains(why, log);
        }

        [Fact]
        public void EmbeddedBackgroundSizesThePage()
        {
            string data;
            using (Bitmap image = new Bitmap(300, 200))
            using (MemoryStream png = new MemoryStream())
            {
                image.Save(png, ImageFormat.Png);
                data = Convert.ToBase64String(png.ToArray());
            }
            // A 300 × 200 pixel PNG, embedded as base64 in the Background element.
            var (page, _) = Draw("<Map>" + Header + "<Background data=\"" + data + "\"/>" + Router + "</Map>");

            // The page becomes 200 / 96 ≈ 2.083 in tall and 300 / 96 = 3.125 in wide. Both are
            // compared through Convert.ToString, so the expected text follows the current
            // culture's number format.
            Assert.Equal(Convert.ToString(200 / 96.0), page.PageSheet.get_Cells("PageHeight").FormulaU);
            Assert.Equal(Convert.ToString(300 / 96.0), page.PageSheet.get_Cells("PageWidth").FormulaU);
            Assert.Equal("bg.png", page.Shapes[0].Name);
            // The image's height replaces 1000 as the base for y, so the router's PinY is (200 −
            // 50) / 96 = 1.5625 in. The imported background is shapes[0], so the router is second.
            Assert.Equal((200 - 50) / 96.0, page.Shapes[1].get_CellsU("PinY").ResultIU);
        }
    }
}
