namespace Zenmebex.API.DataTransferObjects.Zenmebex.V1.ViewModels
{
    /// <summary>
    /// An unset ExceptionId reads as 0.
    /// </summary>
    public class ExceptionModel
    {
        // Unique exception id
        public int ExceptionId { get; set; }

        // Description of exception
        public string ExceptionDescription { get; set; }
    }
}
