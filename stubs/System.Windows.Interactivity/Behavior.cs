// Stand-in for Blend's behavior base: a piece of logic for one element (AssociatedObject), with the OnAttached and OnDetaching hooks its subclasses override; nothing here attaches one.
namespace System.Windows.Interactivity
{
    public abstract class Behavior<T> : DependencyObject where T : DependencyObject
    {
        /// <summary>The element the behavior is attached to (null when detached).</summary>
        protected T AssociatedObject { get; private set; }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }
}
