/*
 * Reply shape for a failed API call: a success flag and a list of error messages.
 */
namespace JalvaNia.Web.Models.ApiReponse;
public class FailResponse{
    public bool Success { get; set; }
    public List<string> Errors { get; set; }
}
