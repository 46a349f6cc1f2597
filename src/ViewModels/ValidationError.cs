/*
 * Named codes for validation errors in start and end values and ranges.
 */
namespace HartFileConfigurationCommunication.ViewModels
{
    public enum ValidationError
    {
        /// <summary>
        /// Zero is the enum default, so an unset value reads as None.
        /// </summary>
        None = 0,
        StartValue  = 1,        
        StartRange  = 2,
        EndValue    = 3,
        EndRange    = 4
    }
}
