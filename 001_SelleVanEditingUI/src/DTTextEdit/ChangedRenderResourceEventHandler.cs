/*
 * Internal callback signature for events that pass ChangedRenderRsourceEventArgs.
 */
namespace DTTextEdit
{
    delegate void ChangedRenderResourceEventHandler(object sender, ChangedRenderRsourceEventArgs e);
}
