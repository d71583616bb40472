using System;
using Grasshopper.Kernel;

namespace Termite_Open_Example
{
    public class TermiteOpenExampleAssemblyInfo : GH_AssemblyInfo
    {
        public override string Name => "Termite Open Example";
        public override string Description => "Automatically inserts the content of the Termite Example file Grasshopper file into the current Grasshopper canvas when dropped.";
        public override Guid Id => new Guid("C46C4AC2-65B2-4B70-81AF-05A1D52756F8");
        public override string AuthorName => "Jordan Mercer";
        public override string AuthorContact => "jordan.mercer@mail.example";
    }
}
