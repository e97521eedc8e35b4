#pragma warning disable 1591

// The interfaces import this namespace; it holds no type of its own in this assembly.
namespace Ellemex.Framework.SmmContracts.PlaybackView
{
}
