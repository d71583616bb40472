/*
 * Two Grasshopper components that, when dropped on a canvas, each find one bundled example .gh
 * file, open it as a separate document in its own tab, and then remove themselves from the
 * document they were dropped into. Neither has inputs, outputs or solve logic; all of the work
 * happens in AddedToDocument. The lookup first tries a fixed path under Grasshopper's default
 * assembly folder, then searches recursively under the user's Rhino packages folder in AppData and
 * takes the first match. The found file is copied beside itself under a new name, and the copy is
 * opened, registered with the document server, shown on the active canvas and then deleted.
 * Misses, failed opens and exceptions are reported on the Rhino command line instead of being
 * thrown.
 */
using System;
using Grasshopper.Kernel;
using System.Drawing;
using System.IO;
using Grasshopper;
using Rhino;
using System.Reflection;

namespace Termite
{
    /// <summary>
    /// The two classes differ only in the example file name, messages and GUID, so any change to
    /// the lookup or opening steps has to be made in both.
    /// </summary>
    public class TermiteOpenExample1 : GH_Component
    {
        public TermiteOpenExample1()
            : base("Termite Example File 1 Opener", "Termite Example File 1 Opener", "Opens Termite Example File 1 of 2 in a new Grasshopper tab\n\nTermite 1.4", "Termite", "Example") { }

        /// <summary>
        /// Grasshopper identifies this component type by this GUID, so it must stay fixed and
        /// differ from the other opener's GUID.
        /// </summary>
        public override Guid ComponentGuid => new Guid("8E2F1A45-1234-4B8D-9876-ABCDEF123456");

        protected override Bitmap Icon
        {
            get
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                // The resource name must match the embedded resource's full name exactly; if it
                // does not, the stream is null.
                using (Stream stream = assembly.GetManifestResourceStream("Termite_Open_Example.IAM_SL_TERMITE_GH_ICON_EXAMPLE_24x24.png"))
                {
                    // A null stream gives the component no icon instead of throwing.
                    return stream != null ? new Bitmap(stream) : null;
                }
            }
        }

        /// <summary>
        /// Empty registration and an empty solve mean the component carries no data; its only
        /// effect is the side effect of being added to a document.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager) { }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) { }
        protected override void SolveInstance(IGH_DataAccess DA) { }

        public override void AddedToDocument(GH_Document document)
        {
            base.AddedToDocument(document);

            // Any exception, such as an IO error from the copy or delete, is caught and logged,
            // and RemoveObject is then skipped, so the opener stays on the canvas.
            try
            {
                // Primary path
                string ghFilePath = Path.Combine(
                    Grasshopper.Folders.DefaultAssemblyFolder,
                    "Termite",
                    "Example Files",
                    "Termite Example File 1 of 2.gh"
                );

                // Fallback
                if (!File.Exists(ghFilePath))
                {
                    var appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    var userPath = Path.Combine(appData, "McNeel", "Rhinoceros", "packages");
                    if (Directory.Exists(userPath))
                    {
                        // AllDirectories walks every subfolder. If several package folders hold
                        // the file, files[0] is whichever one the enumeration returns first.
                        var files = Directory.GetFiles(userPath, "Termite Example File 1 of 2.gh", SearchOption.AllDirectories);
                        if (files.Length > 0) ghFilePath = files[0];
                    }
                }

                // Checked again because the fallback may have found nothing, leaving the missing
                // primary path in place.
                if (!File.Exists(ghFilePath))
                {
                    RhinoApp.WriteLine("Termite Example File 1 of 2 not found in either location.");
                    return;
                }

                // Create a temporary copy
                string tempFilePath = Path.Combine(
                    Path.GetDirectoryName(ghFilePath),
                    Path.GetFileNameWithoutExtension(ghFilePath) + " Automatically Opened.gh"
                );
                // For ".../Example Files/Termite Example File 1 of 2.gh", the copy is ".../Example
                // Files/Termite Example File 1 of 2 Automatically Opened.gh"; overwrite replaces
                // any copy left over from an earlier run.
                File.Copy(ghFilePath, tempFilePath, overwrite: true);

                // Open new document in Grasshopper (new tab)
                GH_DocumentIO docIo = new GH_DocumentIO();
                bool opened = docIo.Open(tempFilePath);
                // Both the return value and the resulting document are checked, so a null document
                // is never handed to the server or the canvas.
                if (!opened || docIo.Document == null)
                {
                    RhinoApp.WriteLine("Failed to open Termite Example File 1 of 2.");
                    return;
                }

                // Adding the document to the server gives it its own tab, and assigning it to the
                // active canvas switches the view to it.
                Instances.DocumentServer.AddDocument(docIo.Document);
                Instances.ActiveCanvas.Document = docIo.Document;
                // Runs a solution of the opened definition so its results show without manual
                // recomputation.
                docIo.Document.NewSolution(false);

                // Delete temp file
                File.Delete(tempFilePath);
                // The opener removes itself only after a successful open; the example file itself
                // is never opened directly, only its copy.
                document.RemoveObject(this, false);
                RhinoApp.WriteLine("Opened Termite Example File 1 of 2 in new tab as temporary copy.");
            }
            catch (Exception ex)
            {
                RhinoApp.WriteLine("Error opening Termite Example File 1 of 2: " + ex.Message);
            }
        }
    }

    public class TermiteOpenExample2 : GH_Component
    {
        public TermiteOpenExample2()
            : base("Termite Example File 2 Opener", "Termite Example File 2 Opener", "Opens Termite Example File 2 of 2 in a new Grasshopper tab\n\nTermite 1.4", "Termite", "Example") { }

        /// <summary>
        /// This GUID must stay distinct from TermiteOpenExample1's.
        /// </summary>
        public override Guid ComponentGuid => new Guid("6F5C1F1A-4E42-4D1C-9B6C-81E037E0F7A4");

        protected override Bitmap Icon
        {
            get
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                using (Stream stream = assembly.GetManifestResourceStream("Termite_Open_Example.IAM_SL_TERMITE_GH_ICON_EXAMPLE_24x24.png"))
                {
                    return stream != null ? new Bitmap(stream) : null;
                }
            }
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager) { }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) { }
        protected override void SolveInstance(IGH_DataAccess DA) { }

        public override void AddedToDocument(GH_Document document)
        {
            base.AddedToDocument(document);

            try
            {
                string ghFilePath = Path.Combine(
                    Grasshopper.Folders.DefaultAssemblyFolder,
                    "Termite",
                    "Example Files",
                    "Termite Example File 2 of 2.gh"
                );

                if (!File.Exists(ghFilePath))
                {
                    var appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    var userPath = Path.Combine(appData, "McNeel", "Rhinoceros", "packages");
                    if (Directory.Exists(userPath))
                    {
                        // Same fallback search as the first opener, with the second file name.
                        var files = Directory.GetFiles(userPath, "Termite Example File 2 of 2.gh", SearchOption.AllDirectories);
                        if (files.Length > 0) ghFilePath = files[0];
                    }
                }

                if (!File.Exists(ghFilePath))
                {
                    RhinoApp.WriteLine("Termite Example File 2 of 2 not found in either location.");
                    return;
                }

                string tempFilePath = Path.Combine(
                    Path.GetDirectoryName(ghFilePath),
                    Path.GetFileNameWithoutExtension(ghFilePath) + " Automatically Opened.gh"
                );
                // The copy is written to the source file's own folder, so an unwritable folder
                // ends in the catch block.
                File.Copy(ghFilePath, tempFilePath, overwrite: true);

                GH_DocumentIO docIo = new GH_DocumentIO();
                bool opened = docIo.Open(tempFilePath);
                if (!opened || docIo.Document == null)
                {
                    RhinoApp.WriteLine("Failed to open Termite Example File 2 of 2.");
                    return;
                }

                Instances.DocumentServer.AddDocument(docIo.Document);
                Instances.ActiveCanvas.Document = docIo.Document;
                docIo.Document.NewSolution(false);

                File.Delete(tempFilePath);
                document.RemoveObject(this, false);
                RhinoApp.WriteLine("Opened Termite Example File 2 of 2 in new tab as temporary copy.");
            }
            catch (Exception ex)
            {
                RhinoApp.WriteLine("Error opening Termite Example File 2 of 2: " + ex.Message);
            }
        }
    }
}
