/*
 * These xUnit tests drop the two example opener components onto a canvas document and check what
 * each one opens and logs. Each test gets its own temporary folder as XDG_CONFIG_HOME, and Place
 * writes example files under it where the openers are expected to find them. Drop calls AddObject,
 * which runs the opener's AddedToDocument, and captures what it writes to the console. The static
 * Instances state, Console.Out and the environment variable are shared by all tests, so the
 * constructor swaps them in and Dispose restores them.
 */
using System;
using System.IO;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using Termite;
using Termite_Open_Example;
using Xunit;

public class OpenerTests : IDisposable
{
    /// <summary>
    /// A new Guid-named folder is made for each test instance, which xUnit creates for each test,
    /// so no test sees another's files.
    /// </summary>
    readonly string home = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
    /// <summary>
    /// These saved values are what Dispose puts back on the shared statics.
    /// </summary>
    readonly string oldHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
    readonly GH_Canvas canvas = Instances.ActiveCanvas;
    readonly GH_Document oldCanvasDocument = Instances.ActiveCanvas.Document;
    readonly TextWriter console = Console.Out;
    readonly GH_Document canvasDocument = new GH_Document();

    public OpenerTests()
    {
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
        canvas.Document = canvasDocument;
    }

    public void Dispose()
    {
        // This must come first because ErrorsAreLoggedNotThrown sets the static ActiveCanvas to
        // null.
        Instances.ActiveCanvas = canvas;
        canvas.Document = oldCanvasDocument;
        // The static document server keeps every opened document across tests, so the Single and
        // Empty checks need it cleared.
        Instances.DocumentServer.Documents.Clear();
        Console.SetOut(console);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldHome);
        Directory.Delete(home, true);
    }

    /// <summary>
    /// The file name follows the pattern the openers look for. For example, n = 2 gives "Termite
    /// Example File 2 of 2.gh". Content defaults to non-empty because the stub's Open treats a
    /// zero-length file as failing.
    /// </summary>
    string Place(string folder, int n, string content = "x")
    {
        string path = Path.Combine(home, folder, $"Termite Example File {n} of 2.gh");
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, content);
        return path;
    }

    /// <summary>
    /// If AddObject throws, the console stays redirected until Dispose restores it.
    /// </summary>
    string Drop(GH_Component opener)
    {
        var log = new StringWriter();
        Console.SetOut(log);
        canvasDocument.AddObject(opener, false);
        Console.SetOut(console);
        return log.ToString();
    }

    [Fact]
    public void PluginLoadFindsInfoAndBothComponentsWithIcons()
    {
        var plugin = typeof(TermiteOpenExample1).Assembly;
        Assert.IsType<TermiteOpenExampleAssemblyInfo>(Host.Exported<GH_AssemblyInfo>(plugin).Single());
        var components = Host.Exported<GH_Component>(plugin).ToList();
        Assert.Equal(new[] { "Termite Example File 1 Opener", "Termite Example File 2 Opener" }, components.Select(c => c.Name).OrderBy(n => n));
        // Two distinct Guids mean the two components do not share an id.
        Assert.Equal(2, components.Select(c => c.ComponentGuid).Distinct().Count());
        foreach (var component in components)
        {
            Assert.Equal("Termite > Example", component.Category + " > " + component.SubCategory);
            Assert.Equal(24, component.Icon_24x24.Width);
            Assert.Equal(24, component.Icon_24x24.Height);
        }
    }

    [Fact]
    public void File1OpensFromPrimaryPathInNewTab()
    {
        string source = Place("Grasshopper/Libraries/Termite/Example Files", 1);
        var opener = new TermiteOpenExample1();
        string log = Drop(opener);
        GH_Document opened = Instances.DocumentServer.Documents.Single();
        Assert.Equal(Path.Combine(Path.GetDirectoryName(source), "Termite Example File 1 of 2 Automatically Opened.gh"), opened.FilePath);
        Assert.Same(opened, Instances.ActiveCanvas.Document);
        Assert.False(File.Exists(opened.FilePath));
        Assert.True(File.Exists(source));
        // After a successful open, the opener removes itself from the canvas. In the failure tests
        // it stays, which gives the Objects count of 2.
        Assert.DoesNotContain(opener, canvasDocument.Objects);
        Assert.Equal("Opened Termite Example File 1 of 2 in new tab as temporary copy.", log.Trim());
    }

    [Fact]
    public void File2OpensThroughPackagesFallback()
    {
        // The versioned subfolder under packages must still be found through the fallback
        // location.
        string source = Place("McNeel/Rhinoceros/packages/Termite/1.4", 2);
        string log = Drop(new TermiteOpenExample2());
        Assert.Equal("Opened Termite Example File 2 of 2 in new tab as temporary copy.", log.Trim());
        Assert.StartsWith(Path.GetDirectoryName(source), Instances.DocumentServer.Documents.Single().FilePath);
    }

    [Fact]
    public void MissingFilesAreLoggedAndOpenersStay()
    {
        Assert.Equal("Termite Example File 1 of 2 not found in either location.", Drop(new TermiteOpenExample1()).Trim());
        Assert.Equal("Termite Example File 2 of 2 not found in either location.", Drop(new TermiteOpenExample2()).Trim());
        Assert.Empty(Instances.DocumentServer.Documents);
        Assert.Equal(2, canvasDocument.Objects.Count);
    }

    [Fact]
    public void EmptyFilesFailToOpenAndOpenersStay()
    {
        Place("Grasshopper/Libraries/Termite/Example Files", 1, "");
        Place("McNeel/Rhinoceros/packages/Termite", 2, "");
        // An empty file makes the stub's Open return false, which the opener reports as a failure
        // rather than an error.
        Assert.Equal("Failed to open Termite Example File 1 of 2.", Drop(new TermiteOpenExample1()).Trim());
        Assert.Equal("Failed to open Termite Example File 2 of 2.", Drop(new TermiteOpenExample2()).Trim());
        Assert.Equal(2, canvasDocument.Objects.Count);
    }

    [Fact]
    public void ErrorsAreLoggedNotThrown()
    {
        Place("Grasshopper/Libraries/Termite/Example Files", 1);
        Place("Grasshopper/Libraries/Termite/Example Files", 2);
        // A null canvas makes the opener fail partway. The test expects that failure to be logged,
        // with the exception message following the prefix, rather than thrown.
        Instances.ActiveCanvas = null;
        Assert.StartsWith("Error opening Termite Example File 1 of 2: ", Drop(new TermiteOpenExample1()));
        Assert.StartsWith("Error opening Termite Example File 2 of 2: ", Drop(new TermiteOpenExample2()));
    }
}
