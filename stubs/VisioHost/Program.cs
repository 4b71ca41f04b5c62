// The stand-in Visio program, the start: Visio cannot run here. It loads the add-in as Visio does at
// start-up, clicks the add-in's menu item as a user would, prints each drawing that the click made,
// and unloads the add-in. It does Visio's part and no more.
using System;
using Extensibility;
using Microsoft.Office.Core;
using WelreRel.OpManager.Map.VisioAddin;
using Visio = Microsoft.Office.Interop.Visio;

namespace VisioHost
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Visio.Application visio = new Visio.Application();
            Connect addIn = new Connect();
            Array custom = new object[0];
            // AddInInst is null here, whereas Office passes the add-in's own COMAddIn object.
            addIn.OnConnection(visio, ext_ConnectMode.ext_cm_Startup, null, ref custom);
            addIn.OnStartupComplete(ref custom);

            CommandBarButton menuItem = null;
            foreach (CommandBarPopup menu in visio.CommandBars.ActiveMenuBar.Controls)
            {
                Console.WriteLine("Menu " + menu.Caption);
                foreach (CommandBarControl control in menu.Controls)
                {
                    Console.WriteLine("  Item " + control.Caption);
                    menuItem = control as CommandBarButton ?? menuItem;
                }
            }
            if (menuItem != null)
            {
                Console.WriteLine("Clicking " + menuItem.Caption);
                menuItem.Execute();
            }
            foreach (Visio.Document document in visio.Documents)
            {
                foreach (Visio.Page page in document.Pages)
                {
                    PrintPage(document, page);
                }
            }

            addIn.OnBeginShutdown(ref custom);
            addIn.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
        }

        private static void PrintPage(Visio.Document document, Visio.Page page)
        {
            // The PageSheet cells keep a null FormulaU unless the add-in set them, so the size
            // prints blank, whereas a Visio page always has PageWidth and PageHeight formulas.
            Console.WriteLine("{0}, page \"{1}\": {2} x {3} in", document.Name, page.Name,
                page.PageSheet.get_Cells("PageWidth").FormulaU, page.PageSheet.get_Cells("PageHeight").FormulaU);
            foreach (Visio.Shape shape in page.Shapes)
            {
                Visio.Cell begin = GlueCell(shape, Visio.VisCellIndices.vis1DBeginX);
                Visio.Cell end = GlueCell(shape, Visio.VisCellIndices.vis1DEndX);
                if (shape.Master == null)
                    Console.WriteLine("  #{0} image {1}", shape.ID, shape.Name);
                else if (begin.GluedTo != null && end.GluedTo != null)
                    Console.WriteLine("  #{0} {1} from #{2} to #{3}, LineColor {4}", shape.ID, shape.Master.Name,
                        begin.GluedTo.Shape.ID, end.GluedTo.Shape.ID, shape.get_CellsU("LineColor").FormulaU);
                else
                    Console.WriteLine("  #{0} {1} at PinX {2:0.###}, PinY {3:0.###} in, text \"{4}\"", shape.ID, shape.Master.Name,
                        shape.get_CellsU("PinX").ResultIU, shape.get_CellsU("PinY").ResultIU, shape.Text);
            }
        }

        private static Visio.Cell GlueCell(Visio.Shape connector, Visio.VisCellIndices cell)
        {
            return connector.get_CellsSRC((short)Visio.VisSectionIndices.visSectionObject,
                (short)Visio.VisRowIndices.visRowXForm1D, (short)cell);
        }
    }
}
