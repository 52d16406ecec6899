/*
 * One finding of the MSIX validation, as the output window lists it.
 */
namespace BriroVex.Models
{
    public class MsixValidationModel
    {
        public string Type { get; set; }
        public string Description { get; set; }
        public string Path { get; set; }
        public string Url { get; set; }
    }
}
