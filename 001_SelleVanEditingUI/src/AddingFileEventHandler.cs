/*
 * Callback signature for handlers that receive an AddingFileEventArgs with its sender.
 */
namespace SelleVan.EditingUI
{
    public delegate void AddingFileEventHandler(object sender, AddingFileEventArgs e);
}
