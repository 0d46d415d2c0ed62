using Blazored.Toast.Services;

namespace JalvaNia.Web.Extensions;

/// <summary>
/// The heading form of ShowError and ShowSuccess, which Blazored.Toast 4 no longer has: the
/// heading is shown before the message.
/// </summary>
public static class ToastExtensions
{
    public static void ShowError(this IToastService toastService, string message, string heading)
        => toastService.ShowError(ComHeading(message, heading));

    public static void ShowSuccess(this IToastService toastService, string message, string heading)
        => toastService.ShowSuccess(ComHeading(message, heading));

    private static string ComHeading(string message, string heading)
        => string.IsNullOrEmpty(heading) ? message : $"{heading} {message}";
}
