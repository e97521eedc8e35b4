namespace Microsoft.WindowsAPICodePack.Taskbar
{

}
