/*
 * Answers to the next-floor prompt: go on, save, escape or cancel.
 */
namespace GALTETOR.Views
{
    public enum ConfirmNextFloorDialogResponse
    {
        Next,
        Save,
        Escape,
        Cancel
    }
}
