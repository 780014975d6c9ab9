/*
 * Struct of four settable strings; assigning it copies all four values.
 */
namespace RalviDor
{
    public struct ImportValues
    {
        public string Author { get; set; }
        public string Schedule { get; set; }
        public string Rubrik { get; set; }
        public string Vorgang { get; set; }
    }
}
