// Stand-in for the Grasshopper and Rhino hosts, which cannot run here: only the members that the
// plug-in calls, and a start that loads a plug-in as Grasshopper does and drops its components.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using Grasshopper.Kernel;

namespace Rhino
{
    public static class RhinoApp
    {
        /// <summary>Rhino's command-line log, here standard output.</summary>
        public static void WriteLine(string message) => Console.WriteLine(message);
    }
}

namespace Grasshopper
{
    public static class Folders
    {
        public static string DefaultAssemblyFolder => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Grasshopper", "Libraries");
    }

    public class GH_DocumentServer
    {
        public List<GH_Document> Documents { get; } = new List<GH_Document>();
        public void AddDocument(GH_Document document) => Documents.Add(document);
    }

    public class GH_Canvas
    {
        public GH_Document Document { get; set; }
    }

    public static class Instances
    {
        public static GH_DocumentServer DocumentServer { get; } = new GH_DocumentServer();
        public static GH_Canvas ActiveCanvas { get; set; } = new GH_Canvas();
    }

    public static class Host
    {
        /// <summary>An instance of each public, concrete type of the plug-in that is a T.</summary>
        public static IEnumerable<T> Exported<T>(Assembly plugin) => plugin.GetExportedTypes()
            .Where(type => typeof(T).IsAssignableFrom(type) && !type.IsAbstract)
            .Select(type => (T)Activator.CreateInstance(type));

        /// <summary>Grasshopper.exe PLUGIN.gha [COMPONENT NAME...]</summary>
        public static void Main(string[] args)
        {
            Assembly plugin = Assembly.LoadFrom(args[0]);
            var document = new GH_Document();
            Instances.DocumentServer.AddDocument(document);
            Instances.ActiveCanvas.Document = document;
            foreach (var info in Exported<GH_AssemblyInfo>(plugin))
                Console.WriteLine($"{info.Name} {{{info.Id}}} by {info.AuthorName} <{info.AuthorContact}>: {info.Description}");
            foreach (var component in Exported<GH_Component>(plugin))
            {
                Bitmap icon = component.Icon_24x24;
                Console.WriteLine($"{component.Category} > {component.SubCategory}: {component.Name} {{{component.ComponentGuid}}}, icon "
                    + (icon == null ? "none" : $"{icon.Width}x{icon.Height}"));
            }
            // Each remaining argument is a component name; a fresh instance of every component
            // with that name is dropped on the active canvas's document.
            foreach (string name in args.Skip(1))
                foreach (var component in Exported<GH_Component>(plugin).Where(c => c.Name == name))
                    Instances.ActiveCanvas.Document.AddObject(component, false);
        }
    }
}

namespace Grasshopper.Kernel
{
    public interface IGH_DataAccess { }

    public abstract class GH_AssemblyInfo
    {
        public abstract string Name { get; }
        public abstract string Description { get; }
        public abstract Guid Id { get; }
        public abstract string AuthorName { get; }
        public abstract string AuthorContact { get; }
    }

    public abstract class GH_Component
    {
        public class GH_InputParamManager { }
        public class GH_OutputParamManager { }
        class DataAccess : IGH_DataAccess { }

        protected GH_Component(string name, string nickname, string description, string category, string subCategory)
        {
            Name = name;
            NickName = nickname;
            Description = description;
            Category = category;
            SubCategory = subCategory;
            RegisterInputParams(new GH_InputParamManager());
            RegisterOutputParams(new GH_OutputParamManager());
        }

        public string Name { get; }
        public string NickName { get; }
        public string Description { get; }
        public string Category { get; }
        public string SubCategory { get; }
        public abstract Guid ComponentGuid { get; }
        protected virtual Bitmap Icon => null;
        public Bitmap Icon_24x24 => Icon;

        protected abstract void RegisterInputParams(GH_InputParamManager pManager);
        protected abstract void RegisterOutputParams(GH_OutputParamManager pManager);
        protected abstract void SolveInstance(IGH_DataAccess DA);
        /// <summary>
        /// Components are always given an empty data accessor here, so SolveInstance can read no
        /// inputs and set no outputs, unlike Grasshopper, which passes each component its wired
        /// data.
        /// </summary>
        internal void Solve() => SolveInstance(new DataAccess());
        public virtual void AddedToDocument(GH_Document document) { }
    }

    public class GH_Document
    {
        public List<GH_Component> Objects { get; } = new List<GH_Component>();
        public string FilePath { get; set; }

        /// <summary>Adds the component as a drop on the canvas does, which it is told of.</summary>
        public void AddObject(GH_Component component, bool update)
        {
            Objects.Add(component);
            component.AddedToDocument(this);
        }

        public void RemoveObject(GH_Component component, bool update) => Objects.Remove(component);

        /// <summary>
        /// expireAllObjects is ignored in this stub, which solves every object in order each time,
        /// whatever the flag.
        /// </summary>
        public void NewSolution(bool expireAllObjects) => Objects.ForEach(component => component.Solve());
    }

    public class GH_DocumentIO
    {
        public GH_Document Document { get; private set; }

        /// <summary>An empty file holds no document. The .gh format itself is Grasshopper's own and not read.</summary>
        public bool Open(string path)
        {
            if (new FileInfo(path).Length == 0) return false;
            Document = new GH_Document { FilePath = path };
            return true;
        }
    }
}
