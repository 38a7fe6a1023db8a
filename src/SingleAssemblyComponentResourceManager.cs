using System;
using System.ComponentModel;

namespace RenraNex.QrZahlteilScanner.WinUi
{
    /// <summary>
    /// Reads the resources of a type from this one assembly.
    /// </summary>
    internal class SingleAssemblyComponentResourceManager : ComponentResourceManager
    {
        public SingleAssemblyComponentResourceManager(Type t) : base(t)
        {
        }
    }
}
