// Stand-in for the Codecrete.SwissQRBill.Generator package (written for this project, only the members the program calls).
namespace Codecrete.SwissQRBill.Generator
{
    /// <summary>
    /// One alternative scheme parameter line of the payload (at most 100 characters).
    /// </summary>
    public class AlternativeScheme
    {
        public string Instruction { get; set; }
    }
}
