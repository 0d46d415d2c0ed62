/*
 * Reply shape for a successful API call: a success flag and an untyped payload.
 */
namespace JalvaNia.Web.Models.ApiReponse;
public class SuccessResponse{
    public bool Success { get; set; }
    public object Data { get; set; }
}
